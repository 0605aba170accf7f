// Stand-in for NGUI's UIRect: the base of the widgets, holding their side anchors.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: a fraction of the target's side (relative) plus pixels (absolute).</summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public float relative;
		public int absolute;
	}

	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	/// <summary>Applies changed anchors; nothing is drawn here, so the anchors just keep their values.</summary>
	public void ResetAndUpdateAnchors()
	{
	}
}
