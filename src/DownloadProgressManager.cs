/*
 * Shows a download progress label with a settable prefix and lowers graphics quality while it is
 * visible. Enabling saves the player's chosen quality and switches to Low; disabling restores the
 * saved value, so each disable should follow an enable.
 */
using UnityEngine;

public class DownloadProgressManager : MonoBehaviour {
	public static DownloadProgressManager Instance;

	public GameObject ProgressContainer;
	public UILabel ProgressLabel;
	string PrependString;

	GameManager.QualityLevels PreDownloadQuality;
	void Awake() {
		Instance = this;
	}

	public void SetPrependString(string SetString) {
		PrependString = SetString;
	}

	public void SetDownloadProgressState(bool IsEnabled) {
		//On use low quality
		if(IsEnabled) {
			PreDownloadQuality = SaveDataManager.Instance.PlayerSettings.QualityLevel;
			GameManager.Instance.SetQualityLevel(GameManager.QualityLevels.Low, false);
		} else {
			GameManager.Instance.SetQualityLevel(PreDownloadQuality, false);
		}
		ProgressContainer.SetActive(IsEnabled);
		// Each state change resets the display to 0%.
		UpdateProgress(0);
	}

	public void UpdateProgress(float Percent) {
		// With prefix "Loading" and 0.456, this shows "Loading.. (46%)" with the figure inside a
		// yellow color tag.
		ProgressLabel.text = PrependString + ".. [FFFF00](" + Mathf.RoundToInt(Percent * 100) + "%)[-]";
	}
}
