/*
 * Shows one shared yes/no dialog and acts on the answer according to the question type recorded by
 * SetValues. OnYesClick hides the dialog before dispatching, which lets two-step questions open
 * their second confirmation through SetValues again. The other answers quit or restart a level,
 * open the rating page, download or remove the HD map, or lower quality. OnNoClick logs an
 * analytics event for two question types and then closes.
 */
using UnityEngine;

public class QuestionPopupManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one other code reaches.
	/// </summary>
	public static QuestionPopupManager Instance;

	public GameObject MessageContainer;
	public UILabel MessageTitleLabel;
	public UILabel MessageBodyLabel;
	public UILabel YesLabel;
	public UILabel NoLabel;
	public QuestionTypes ActiveQuestion
	{
		get;
		private set;
	}

	public enum QuestionTypes
	{
		ResetProgressPT1,
		ResetProgressPT2,
		PurchasePlane,
		QuitLevel,
		ReplayTutorialPT1,
		ReplayTutorialPT2,
		FinalRateGame,
		DownloadHDMap,
		RemoveHDMap,
		AskPoorPerformance,
		Invalid
	}
	
	void Awake ()
	{
		Instance = this;
	}

	public void SetValues(string Title, string Message, QuestionTypes Question, string YesMessage = "Yes", string NoMessage = "No")
	{
		MessageContainer.SetActive(true);
		MessageTitleLabel.text = Title;
		MessageBodyLabel.text = Message;
		YesLabel.text = YesMessage;
		NoLabel.text = NoMessage;
		// OnYesClick and OnNoClick read this, so a new SetValues call replaces any pending
		// question.
		ActiveQuestion = Question;
	}

	public void OnYesClick()
	{
		MessageContainer.SetActive(false);
		// PurchasePlane and Invalid have no case, so Yes only closes the dialog for them.
		switch (ActiveQuestion)
		{
			case QuestionTypes.ResetProgressPT1:
				SetValues("Delete everything?!?", "If you're completely sure you want to reset your save, press yes to finish..", QuestionTypes.ResetProgressPT2);
				break;

			// Erases every saved PlayerPrefs key and then quits the application.
			case QuestionTypes.ResetProgressPT2:
				PlayerPrefs.DeleteAll();
				Application.Quit();
				break;

			case QuestionTypes.QuitLevel:
				RingPopupHandler.Instance.ShowRingPopup(false);
				LevelManager.Instance.QuitLevel();
                MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.Intro, true);
				PlaneManager.Instance.OnEnterPlaneSelection();
				break;

			case QuestionTypes.ReplayTutorialPT1:
				SetValues("Confirm Replay Tutorial?", "Are you sure you want to replay the tutorial?\n\n[c][FF0000]Progress in the current level will be lost![-][/c]", QuestionTypes.ReplayTutorialPT2);
				break;

			case QuestionTypes.ReplayTutorialPT2:
				// The plane ID is read before QuitLevel, so the level can start again with the same
				// plane; PrepareMission resets the tutorials.
				int PlaneID = PlaneManager.Instance.CurrentPlane;
				LevelManager.Instance.QuitLevel();
				PlaneManager.Instance.SelectPlane(PlaneID, false);
				LevelManager.Instance.PrepareMission(PlaneID);
				break;

			case QuestionTypes.FinalRateGame:
				GoogleAnalytics.Instance.LogEvent("Final Rate Stats", "Rate now tapped", "CLIENT_ID", 0);
				// Opens the store listing built from the app's bundle identifier.
				Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
				break;

			case QuestionTypes.DownloadHDMap:
				GoogleAnalytics.Instance.LogEvent("HD Map Download", "Download tapped", "CLIENT_ID", 0);
				MessagePopupHandler.Instance.SetValues("Download started!", "The HD map is downloading! [c][FF0000]Game performance may be affected during the download![-][/c] The game will run in very low quality mode until downloaded!", "Tap to continue..", false);
				MapChunkManager.Instance.DownloadHDMap();
				break;

			case QuestionTypes.RemoveHDMap:
				GoogleAnalytics.Instance.LogEvent("HD Map Download", "Map removed", "CLIENT_ID", 0);
				// The flag is cleared and saved only when the cache was cleaned. Otherwise the map
				// stays marked available and a failure message is shown.
				if (Caching.CleanCache() == true)
				{
					SaveDataManager.Instance.PlayerAnalytics.HasDownloadedHDMap = false;
					SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
					MapChunkManager.Instance.IsHDMapAvailable = false;
					SetHDMapButtonState.Instance.UpdateState();
				}
				else
				{
					MessagePopupHandler.Instance.SetValues("Failed to remove HD map!", "The file seems to be in use, try again later!", "Tap to continue..", false);
				}
				
				break;

			case QuestionTypes.AskPoorPerformance:
				OptionsButtonManager.Instance.SetButton(OptionsButtonManager.ButtonAction.SetQualityLow, true, false);
				GoogleAnalytics.Instance.LogEvent("Poor Performance", "Yes Selected", string.Empty, 0);
				break;
		}
	}

	public void OnNoClick()
	{
		switch (ActiveQuestion)
		{
			case QuestionTypes.FinalRateGame:
				GoogleAnalytics.Instance.LogEvent("Final Rate Stats", "Return to menu tapped", "CLIENT_ID", 0);
				break;

			case QuestionTypes.AskPoorPerformance:
				GoogleAnalytics.Instance.LogEvent("Poor Performance", "No Selected", string.Empty, 0);
				break;
		}
		MessageContainer.SetActive(false);
	}
}
