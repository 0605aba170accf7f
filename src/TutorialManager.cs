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

	/// <summary>
	/// Paused while the player still has to choose a control mode.
	/// </summary>
	public bool TutorialsPaused { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	public void ResetTutorials()
	{
		TutorialsPaused = false;
		AnalyticsSpecialCameraRecord = false;
		AnalyticsSpecialTimeProgressionRecord = false;
	}

	public void SetTutorialsPaused(bool Paused)
	{
		TutorialsPaused = Paused;
	}
}
