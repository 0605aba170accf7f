using UnityEngine;

/// <summary>
/// Singleton for the cockpit tutorials' state. The two analytics flags, once set, make the next
/// camera change or time switch log a tutorial reaction.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	public static TutorialManager Instance;

	public bool AnalyticsSpecialCameraRecord;
	public bool AnalyticsSpecialTimeProgressionRecord;

	void Awake()
	{
		Instance = this;
	}

	public void ResetTutorials()
	{
		AnalyticsSpecialCameraRecord = false;
		AnalyticsSpecialTimeProgressionRecord = false;
	}

	// Called while a control mode is chosen; nothing shows a tutorial, so there is nothing to pause.
	public void SetTutorialsPaused(bool Paused)
	{
	}
}
