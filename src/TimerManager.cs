using UnityEngine;

/// <summary>
/// Singleton for the level countdown, also used as the engine-failure countdown. At zero the level
/// fails once through LevelManager.OutOfTime.
/// </summary>
public class TimerManager : MonoBehaviour
{
	public static TimerManager Instance;

	public GameObject TimerContainer;
	public UILabel TimerLabel;

	public float TimeRemaining { get; set; }

	bool IsRunning;
	bool IsEngineFailureCountdown;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// EngineFailure marks the countdown started by an engine failure; the timer shows only while
	/// running.
	/// </summary>
	public void SetTimerRunning(bool Running, bool EngineFailure)
	{
		IsRunning = Running;
		IsEngineFailureCountdown = EngineFailure;

		TimerContainer.SetActive(Running);
		UpdateLabel();
	}

	void Update()
	{
		if (!IsRunning || LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
		{
			return;
		}

		TimeRemaining -= Time.deltaTime;

		if (TimeRemaining <= 0f)
		{
			TimeRemaining = 0f;
			IsRunning = false;

			LevelManager.Instance.OutOfTime();
		}

		UpdateLabel();
	}

	void UpdateLabel()
	{
		int Seconds = (int)System.Math.Ceiling(TimeRemaining);

		TimerLabel.text = (IsEngineFailureCountdown ? "[FF3333]Engine failure! " : "Time left: ") + (Seconds / 60) + ":" + (Seconds % 60).ToString("00") + (IsEngineFailureCountdown ? "[-]" : string.Empty);
	}
}
