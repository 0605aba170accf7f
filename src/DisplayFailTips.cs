/*
 * Fills TipsLabel with advice matched to a LevelManager failure reason, reached through the
 * Instance that Awake sets, so the object must have woken before any call.
 */
using UnityEngine;

/// <summary>
/// The Fail screen's tip for avoiding the failure that just happened.
/// </summary>
public class DisplayFailTips : MonoBehaviour
{
	public static DisplayFailTips Instance;

	public UILabel TipsLabel;

	/// <summary>
	/// Each instance that wakes overwrites Instance, so the last one wins.
	/// </summary>
	void Awake()
	{
		Instance = this;
	}

	public void SetFailTipsReason(LevelManager.FailureReason Reason)
	{
		switch (Reason)
		{
			case LevelManager.FailureReason.Crashed:
				TipsLabel.text = "Touch down gently: slow down, lower the landing gear and keep clear of hills and water (unless flying a sea plane).";
				break;
			case LevelManager.FailureReason.TimeUp:
				TipsLabel.text = "Keep an eye on the timer: after an engine failure head straight for the destination runway and land quickly.";
				break;
			case LevelManager.FailureReason.OutOfBounds:
				TipsLabel.text = "Stay inside the map: follow the minimap's landing zone marker to your destination.";
				break;
			// Any other FailureReason value falls back to this general tip.
			default:
				TipsLabel.text = "Follow the minimap to the destination runway and land safely.";
				break;
		}
	}
}
