/*
 * Writes a short label for a LevelManager failure reason into ReasonLabel, reached through the
 * Instance set in Awake.
 */
using UnityEngine;

/// <summary>
/// The Fail screen's short failure reason.
/// </summary>
public class DisplayShortFailureReason : MonoBehaviour
{
	public static DisplayShortFailureReason Instance;

	public UILabel ReasonLabel;

	void Awake()
	{
		Instance = this;
	}

	public void SetShortFailReason(LevelManager.FailureReason Reason)
	{
		switch (Reason)
		{
			case LevelManager.FailureReason.Crashed: ReasonLabel.text = "Plane crashed"; break;
			case LevelManager.FailureReason.TimeUp: ReasonLabel.text = "Time up"; break;
			case LevelManager.FailureReason.OutOfBounds: ReasonLabel.text = "Out of bounds"; break;
			// Any other reason shows the generic text.
			default: ReasonLabel.text = "Mission failed"; break;
		}
	}
}
