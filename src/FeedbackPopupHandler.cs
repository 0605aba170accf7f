using UnityEngine;

/// <summary>
/// Popup asking the player for feedback; its contact and close buttons are MenuButtonHandlers.
/// </summary>
public class FeedbackPopupHandler : MonoBehaviour
{
	public static FeedbackPopupHandler Instance;

	public GameObject FeedbackContainer;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// IsAutomatic: shown by the game rather than by a tap; the only caller (a tap) passes false.
	/// </summary>
	public void ShowFeedbackPopup(bool IsAutomatic)
	{
		FeedbackContainer.SetActive(true);
	}

	public void Close()
	{
		FeedbackContainer.SetActive(false);
	}
}
