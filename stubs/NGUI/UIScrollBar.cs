// Stand-in for NGUI's UIScrollBar: a progress bar whose value is the scroll position (0 top, 1 bottom), moved by dragging.
using UnityEngine;

public class UIScrollBar : UIProgressBar
{
	/// <summary>How far a drag moves the whole length, in screen units.</summary>
	public float length = 100f;

	void OnDrag(Vector2 delta)
	{
		value -= delta.y / length;
	}
}
