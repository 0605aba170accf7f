using UnityEngine;

/// <summary>
/// Popup showing the collectable rings collected so far out of 100.
/// </summary>
public class RingPopupHandler : MonoBehaviour
{
	public static RingPopupHandler Instance;

	public GameObject RingPopupContainer;
	public UILabel RingCountLabel;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// JustCollected is true when a ring was collected in flight; the new total is then highlighted.
	/// </summary>
	public void ShowRingPopup(bool JustCollected)
	{
		string Total = SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected.ToString();
		RingPopupContainer.SetActive(true);
		RingCountLabel.text = (JustCollected ? "[c][FF8800]" + Total + "[-][/c]" : Total) + " / 100";
	}

	public void Close()
	{
		RingPopupContainer.SetActive(false);
	}
}
