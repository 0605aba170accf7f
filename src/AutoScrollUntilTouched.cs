using UnityEngine;

/// <summary>
/// Once activated, scrolls a scroll bar back and forth until this object is pressed.
/// </summary>
public class AutoScrollUntilTouched : MonoBehaviour
{
	public UIScrollBar TargetScrollBar;
	public float ScrollSpeed = 0.05f;

	private bool IsScrolling;
	private float ScrollDirection = 1f;

	public void Activate()
	{
		IsScrolling = true;
	}

	void Update()
	{
		if (IsScrolling == false)
			return;

		float NextValue = TargetScrollBar.value + ScrollDirection * ScrollSpeed * Time.deltaTime;
		if (NextValue >= 1f || NextValue <= 0f)
			ScrollDirection = -ScrollDirection;
		TargetScrollBar.value = Mathf.Clamp01(NextValue);
	}

	void OnPress(bool IsDown)
	{
		if (IsDown)
			IsScrolling = false;
	}
}
