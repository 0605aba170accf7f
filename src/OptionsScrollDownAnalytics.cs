/*
 * Logs one analytics event each time the options panel is enabled and its scroll bar first reaches
 * 0.8 or more; OnEnable clears the flag so the next opening can log again.
 */
using UnityEngine;

public class OptionsScrollDownAnalytics : MonoBehaviour
{
	public UIScrollBar SelfScrollBar;
	private bool HasLoggedScrollThisOpen;

	private void OnEnable ()
	{
		HasLoggedScrollThisOpen = false;
	}

	public void ScrollValueChanged ()
	{
		if (SelfScrollBar.value >= 0.8f && HasLoggedScrollThisOpen == false) {
			GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Options Scrolled Bottom", string.Empty, 0);
			HasLoggedScrollThisOpen = true;
		}
	}
}
