// Stand-in for NGUI's UIProgressBar: a 0..1 value and the calls made when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	[SerializeField] float mValue;

	/// <summary>Called when the value changes (set up in the scene).</summary>
	public List<System.Action> onChange = new List<System.Action>();

	/// <summary>The bar's fill, clamped to 0..1.</summary>
	public float value
	{
		get { return mValue; }
		set { Set(value, true); }
	}

	/// <summary>Sets the value, clamped to 0..1; with notify, a change calls onChange.</summary>
	public void Set(float newValue, bool notify)
	{
		float old = mValue;
		mValue = Mathf.Clamp01(newValue);
		if (notify && old != mValue)
			foreach (System.Action call in onChange.ToArray())
				call();
	}
}
