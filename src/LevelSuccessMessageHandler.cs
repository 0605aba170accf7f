using UnityEngine;

/// <summary>
/// Fills the Pass screen with the flight's stats and hands them on to its flight review.
/// </summary>
public class LevelSuccessMessageHandler : MonoBehaviour
{
	public UILabel PassengersLabel;
	public UILabel TimeRemainingLabel;
	public UILabel PlaneNameLabel;
	public FlightReview SelfFlightReview;

	public void SetLevelEndStats(int passengers, float timeRemaining, string planeName)
	{
		string TimeText = string.Format("{0}:{1:00}", Mathf.FloorToInt(timeRemaining / 60f), Mathf.FloorToInt(timeRemaining % 60f));
		PassengersLabel.text = passengers.ToString();
		TimeRemainingLabel.text = TimeText;
		PlaneNameLabel.text = planeName;

		BetterList<string> Feedback = new BetterList<string>();
		Feedback.Add("Landed the " + planeName + " safely");
		Feedback.Add(passengers + " passengers delivered");
		Feedback.Add(TimeText + " left on the clock");

		// The rating is the share of the level's time still left at landing.
		float TotalTime = FlightManager.Instance.LoadedLevelPrefab.TotalLevelTime;
		SelfFlightReview.UpdateValues(Feedback, TotalTime > 0f ? Mathf.Clamp01(timeRemaining / TotalTime) : 1f);
	}
}
