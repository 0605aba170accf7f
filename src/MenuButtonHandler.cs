/*
 * Turns the UI system's click and press messages into game actions. Each button instance picks its
 * action with CurrentButtonAction, set in the inspector. RequireClickAction decides which message
 * is live: OnClick alone when it is set, otherwise OnPress, which can also act on release. Both
 * paths end in RunAction. RunAction applies a one-second per-button cooldown, dispatches through a
 * switch to the singleton managers, plays a click or deny sound depending on whether a case
 * handled the action, and then triggers haptic feedback.
 */
using System;
using UnityEngine;

public class MenuButtonHandler : MonoBehaviour
{
	/// <summary>
	/// Selects the case in RunAction's switch. Members with no case, such as LevelSelectNextPage or
	/// the IAB entries, fall to default and play the deny sound.
	/// </summary>
	public ButtonAction CurrentButtonAction;
	/// <summary>
	/// When true, only OnClick acts and OnPress is ignored outright. When false, only OnPress acts.
	/// </summary>
	public bool RequireClickAction;
	/// <summary>
	/// Lets the release half of a press reach RunAction as well. ToggleSpecial is the only case
	/// that reads the resulting IsDown value.
	/// </summary>
	public bool SendAgainOnRelease;
	/// <summary>
	/// Unscaled time of this button's last accepted action. It starts at 0, so every press within
	/// the first second of real time after startup is rejected.
	/// </summary>
	private float SelfButtonLastClick;
	/// <summary>
	/// When true, every event reaches the switch and SelfButtonLastClick is never updated.
	/// </summary>
	public bool IgnoreCooldown;

	/// <summary>
	/// RunAction's IsDown defaults to true here, because a click has no release state.
	/// </summary>
	void OnClick() 
	{
		if(RequireClickAction == false) return;		

		RunAction();
	}
	
	/// <summary>
	/// IsDown is true on press and false on release. Without the RequireClickAction check, a
	/// click-mode button would act on both the press and the click.
	/// </summary>
	void OnPress(bool IsDown) 
	{	
		if(SendAgainOnRelease == false && IsDown == false) 
			return;
		if(RequireClickAction == true) 
			return;		
		
		RunAction(IsDown);
	}

	/// <summary>
	/// Cooldown example: with the last accepted action at 10.0, a tap at 10.6 gives 0.6 &lt; 1, so
	/// it returns with no sound and no haptic. A tap at 11.0 is accepted and becomes the new stamp.
	/// A release counts too: a press accepted at 5.0 makes a release at 5.4 be dropped.
	/// </summary>
	void RunAction(bool IsDown = true)
	{
		if(IgnoreCooldown == false) 
		{	
			// Real (unscaled) time, which runs on while the game is paused and across scene loads.
			if((Time.unscaledTime - SelfButtonLastClick) >= 1f) 
				SelfButtonLastClick = Time.unscaledTime;
			else 
				return;
		}

		// Only the default case clears this. Cases that do nothing, such as ShowScreenLock, still
		// count as a success.
		bool ClickSuccess = true;

		switch(CurrentButtonAction)
		{		
			case ButtonAction.Back: 
				MenuScreenManager.Instance.PreviousScreen(); 
			break;
		
			case ButtonAction.IntroPlay:		
				// Requests an interstitial the first time only. Later Play taps skip this because
				// HasIntroIntBeenSet stays true.
				if(GameManager.Instance.HasIntroIntBeenSet == false) 
				{
					GameManager.Instance.InterstitialWanted = true;
					GameManager.Instance.HasIntroIntBeenSet = true;
				}

				// The float overload of Random.Range can return 24 itself, since both bounds are
				// inclusive.
				SkyboxManager.Instance.SetWantedTime(UnityEngine.Random.Range(0f, 24f));
				// The int overload excludes the upper bound, so the index runs from 0 to Count -
				// 1. With an empty Planes list it returns 0.
				LevelManager.Instance.PrepareMission(UnityEngine.Random.Range(0, PlaneManager.Instance.Planes.Count));
				break;
					
			case ButtonAction.IntroMoreGames: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "More Games Tapped", string.Empty, 0);
				Application.OpenURL(GameManager.Instance.MoreGamesURL); 
				break;			
	
			case ButtonAction.BriefContinue:					
				Debug.Log("This button shouldn't exist in this game!");
				LevelManager.Instance.SetLevelState(LevelManager.PlayerLevelStates.PlaneSelection);				
				break;
			
			case ButtonAction.CloseRewardsNotify: RewardNotifyManager.Instance.Close(); break;
			case ButtonAction.CloseMessagePopup: MessagePopupHandler.Instance.Close(); break;
			case ButtonAction.QuestionPopupYes: QuestionPopupManager.Instance.OnYesClick(); break;
			case ButtonAction.QuestionPopupNo: QuestionPopupManager.Instance.OnNoClick(); break;
			case ButtonAction.Options: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Options Tapped", string.Empty, 0);
				MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.Options, false); break;
				
			// Backscreen
			case ButtonAction.BackscreenNo: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Backscreen No Tapped", string.Empty, 0);
				MenuScreenManager.Instance.CloseScreen(MenuScreenManager.ScreenNames.Backscreen); 
				// Restores the pause state kept in StoredPauseState instead of unpausing
				// unconditionally, so a game paused before the backscreen stays paused.
				GameManager.Instance.TogglePause(MenuScreenManager.Instance.StoredPauseState);
				
                IAS_Manager.Instance.ResetBackscreenBanners();
                AdMob_Manager.Instance.ShowBanner();

				break;
				
			case ButtonAction.BackscreenYes: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Backscreen Quit Tapped", string.Empty, 0);
				Application.Quit(); 
				break;
				
			case ButtonAction.BackscreenRate: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Backscreen Rate Tapped", string.Empty, 0);
				// The store page address is built from the running app's bundle identifier, so it
				// follows whatever package is installed.
				Application.OpenURL(string.Format("https://play.google.com/store/apps/details?id={0}", Application.bundleIdentifier)); 
				break;
				
			case ButtonAction.RightPlaneSelectButton: PlaneManager.Instance.PlaneSelectRightInfo.ButtonClicked(); break;
			case ButtonAction.StarsTotalClicked: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Coin Total Tapped", string.Empty, 0);
				MessagePopupHandler.Instance.SetValues("Total stars earned!", "Complete levels to earn stars.\n\nBetter flying earns more stars!", "Tap to continue!", false);			
				break;				
			case ButtonAction.RingTotalClicked: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Ring Total Tapped", string.Empty, 0);
				RingPopupHandler.Instance.ShowRingPopup(false); 
				break;			
			case ButtonAction.CloseRingPopup: RingPopupHandler.Instance.Close(); break;

			case ButtonAction.GiveFeedback: FeedbackPopupHandler.Instance.ShowFeedbackPopup(false); GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Feedback screen open", string.Empty, 0); break;
			case ButtonAction.CloseFeedbackPopup: FeedbackPopupHandler.Instance.Close(); GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Feedback screen close", string.Empty, 0); break;

				// Level
			case ButtonAction.ResumeGame: 
				MenuScreenManager.Instance.CloseScreen(MenuScreenManager.ScreenNames.PauseScreen); 
				GameManager.Instance.TogglePause(false);			
				AccelerometerManager.Instance.SetCalibrationAngle();
				break;
			case ButtonAction.GameHelp:
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "GameHelp Tapped", string.Empty, 0);
				QuestionPopupManager.Instance.SetValues("Replay Tutorial?", "Would you like to replay the tutorial for this cockpit?\n\nYou'll be guided through the features of this plane step by step!", QuestionPopupManager.QuestionTypes.ReplayTutorialPT1, "Yes", "No"); 
				break;
			case ButtonAction.RetryLevel: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Retry Tapped (Same Plane)", string.Empty, 0);
				// Each retry counts as a failure, and the interstitial flag is raised just before
				// the check that consumes it.
				LevelManager.Instance.TotalFailsThisSession++;
			
				GameManager.Instance.InterstitialWanted = true;
				
				if(GameManager.Instance.InterstitialWanted == true) {
					// Loading the interstitial, zeroing TimeSinceLastInterstitial and clearing the
					// flag go together, so one request is spent per retry.
					AdMob_Manager.Instance.LoadInterstitial(true, false);					
					GameManager.Instance.TimeSinceLastInterstitial = 0f;			
					GameManager.Instance.InterstitialWanted = false;
				}
				// false keeps the current plane. RetryLevelRandomPlane below passes true.
				LevelManager.Instance.RetryLevel(false); 
				break;
			case ButtonAction.RetryLevelRandomPlane: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Retry Tapped (Random Plane)", string.Empty, 0);
				LevelManager.Instance.TotalFailsThisSession++;
			
				GameManager.Instance.InterstitialWanted = true;
				
				if(GameManager.Instance.InterstitialWanted == true) {
					AdMob_Manager.Instance.LoadInterstitial(true, false);					
					GameManager.Instance.TimeSinceLastInterstitial = 0f;			
					GameManager.Instance.InterstitialWanted = false;
				}
				LevelManager.Instance.RetryLevel(true); 
				break;
			case ButtonAction.QuitLevelToMenu: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Quit to Menu Tapped", string.Empty, 0);			
				QuestionPopupManager.Instance.SetValues("Quit to menu?", "Quit level and return to the main menu?\n\n[c][FF3333](All progress in this level will be lost!)[-][/c]", QuestionPopupManager.QuestionTypes.QuitLevel, "Yes", "No");
			break;
			case ButtonAction.CompleteReturnToMenu:
				RingPopupHandler.Instance.ShowRingPopup(false);
				// Unlike the retry cases, this loads an interstitial only if something else
				// already set InterstitialWanted.
				if(GameManager.Instance.InterstitialWanted == true) {
					AdMob_Manager.Instance.LoadInterstitial(true, false);					
					GameManager.Instance.TimeSinceLastInterstitial = 0f;			
					GameManager.Instance.InterstitialWanted = false;
				}
				// The level is quit before the state changes to Menu and the intro opens; plane
				// selection is entered last.
				LevelManager.Instance.QuitLevel();
				LevelManager.Instance.SetLevelState(LevelManager.PlayerLevelStates.Menu);
				MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.Intro, true);
				PlaneManager.Instance.OnEnterPlaneSelection();
			break;

			// Options
			case ButtonAction.ClearSaveData: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Clear Save Data Tapped", string.Empty, 0);
				GameManager.Instance.HideInvalidSaveScreen(); 
				// Deletion runs before RestoreSaveData, so the restore works on the emptied save
				// rather than the old one.
				SaveDataManager.Instance.DeleteSaveData();
				GameManager.Instance.RestoreSaveData();
				break;			

			// Deliberately empty: it plays the click sound and haptic with no other effect.
			case ButtonAction.ShowScreenLock: break;			
			
			case ButtonAction.SetButtonControls: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Button Controls Tapped", string.Empty, 0);
				// Sets the control mode, closes the selection screen and then resumes tutorials.
				// SetTiltControls below does the same with the accelerometer mode.
				GameManager.Instance.SetControlMethod(GameManager.ControlModes.Buttons);
				MenuScreenManager.Instance.CloseScreen(MenuScreenManager.ScreenNames.ControlSelection);
				TutorialManager.Instance.SetTutorialsPaused(false);
				break;
			
			case ButtonAction.SetTiltControls: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Tilt Controls Tapped", string.Empty, 0);
				GameManager.Instance.SetControlMethod(GameManager.ControlModes.Accelerometer);
				MenuScreenManager.Instance.CloseScreen(MenuScreenManager.ScreenNames.ControlSelection);
				TutorialManager.Instance.SetTutorialsPaused(false);				
				break;			

			case ButtonAction.ExplainCashPerStar: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Cash Per Star Tapped", string.Empty, 0);
				MessagePopupHandler.Instance.SetValues("Cash per star earned!", "Completing missions from this page will reward this amount of cash per new star earned!", "Tap to continue!", false);
				break;

			case ButtonAction.FeedbackContactButton:
				
				string email = "admin@studio.example,support@studio.example";
				string subject = "Airplane Emergency Landing Feedback";
				// The empty body is still appended as an empty body parameter.
				string body = string.Empty;
				
				// Each part of the mailto link is escaped on its own so commas, spaces and
				// ampersands do not break the query; mail clients read spaces as %20, not +.
				Application.OpenURL("mailto:" + WWW.EscapeURL(email) + "?subject=" + WWW.EscapeURL(subject).Replace("+", "%20") + "&body=" + WWW.EscapeURL(body).Replace("+", "%20"));
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Feedback email button", string.Empty, 0);
			break;	

			case ButtonAction.EngineToggle : FlightManager.Instance.ToggleEngine(false); break;
			
			// Flips the gear from its current reported state.
			case ButtonAction.LandingGearToggle: FlightManager.Instance.SetLandingGearState(!FlightManager.Instance.IsLandingGearDown, true); break;
			
			case ButtonAction.ResetAndFreezePlane: 
				GoogleAnalytics.Instance.LogEvent("Manual Tap Events", "Quick Retry Tapped", string.Empty, 0);
				LevelManager.Instance.RetryLevel(false);				
				break;
			
			case ButtonAction.UnFreezePlane: 
				// Acts on the flight handler at the current plane's index, so CurrentPlane must be
				// a valid index into FlightHandlerList.
				FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane].DebugUnfreezePlane(); 
				break;
			
			case ButtonAction.ReverseToggle: 
				FlightManager.Instance.SetDrivingGearState(!FlightManager.Instance.IsDrivingGearForward); 
				break;
			
			// Map handlers
			case ButtonAction.DownloadHDMap: 				
				// Only the confirmation question is shown here. The download itself depends on how
				// QuestionPopupManager handles the DownloadHDMap answer.
				if(MapChunkManager.Instance.IsHDMapDownloading == true)
					MessagePopupHandler.Instance.SetValues("Already downloading!", "The HD map is already downloading! Please wait until it completes.", "Tap to continue..", false);
				else
					QuestionPopupManager.Instance.SetValues("Download High Quality Map?", "Download the HD map? (95MB)\nThe [c][FF0000]download may take a few minutes[-][/c] but you can still play whilst downloading. Closing the app will cancel the download!", QuestionPopupManager.QuestionTypes.DownloadHDMap, "Download", "No thanks");
				break;
			case ButtonAction.RemoveHDMap: QuestionPopupManager.Instance.SetValues("Delete High Quality Map?", "Would you like to revert back to the standard map quality? This will free up space on your device but if you want to switch back to the High Quality map you can still re-download it at any time!", QuestionPopupManager.QuestionTypes.RemoveHDMap, "Revert to standard map", "Keep high quality map"); break;
			
			case ButtonAction.DebugThunder: SkyboxManager.Instance.SetWeather(LevelManager.WeatherStates.ThunderStorms); MessageLogManager.Instance.AddMessage("Weather set to ThunderStorms", MessageLogManager.MessageType.Success, true); break;	
			case ButtonAction.DebugSunny: SkyboxManager.Instance.SetWeather(LevelManager.WeatherStates.Sunny); MessageLogManager.Instance.AddMessage("Weather set to Sunny", MessageLogManager.MessageType.Success, true); break;	

			// Both zoom buttons use a fixed step of 2.
			case ButtonAction.MinimapZoomIn: MinimapManager.Instance.ZoomIn(2f); break;
			case ButtonAction.MinimapZoomOut: MinimapManager.Instance.ZoomOut(2f); break;
			
			case ButtonAction.NextCamera: 
				CameraFollow.Instance.NextCameraAngle(); 
				
				// One-shot flag: only the first camera change after the flag is set is logged,
				// because it is cleared straight away.
				if(TutorialManager.Instance.AnalyticsSpecialCameraRecord == true) {
					GoogleAnalytics.Instance.LogEvent("Tutorial Reactions", "Camera changed after tutorial", string.Empty, 0);
					TutorialManager.Instance.AnalyticsSpecialCameraRecord = false;
				}				
				break;
			case ButtonAction.ToggleDoubleSpeed: 
				FlightManager.Instance.ToggleDoubleSpeed(); 
				
				if(TutorialManager.Instance.AnalyticsSpecialTimeProgressionRecord == true) {
					GoogleAnalytics.Instance.LogEvent("Tutorial Reactions", "Time switched after tutorial", string.Empty, 0);
					TutorialManager.Instance.AnalyticsSpecialTimeProgressionRecord = false;
				}
				break;

			case ButtonAction.ToggleSpecial: 
				// In release mode the press state is passed through, so press and release drive
				// the special separately. Otherwise each press simply toggles it.
				if(SendAgainOnRelease == true)
					FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane].ToggleSpecial(IsDown);
				else
					FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane].ToggleSpecial();
				// Refreshes the on-screen button states after the special changes.
				MenuScreenManager.Instance.UpdateButtonStateHandlers();
				break;

			case ButtonAction.LowerPlaneStrengthMultiplier: 
					// Steps down by 0.5 with a floor of 0.5. For example, 1.0 gives 0.5, and 0.8
					// gives 0.3, which is not above 0.5, so the value becomes 0.5.
					FlightManager.Instance.BreakForceMultiplier = FlightManager.Instance.BreakForceMultiplier - 0.5f > 0.5f ? FlightManager.Instance.BreakForceMultiplier - 0.5f : 0.5f;
					DisplayStrengthMultiplier.Instance.UpdateDisplay();
				break;

			case ButtonAction.RaisePlaneStrengthMultiplier: 
					// Steps up by 0.5 with a cap of 100. For example, 99.7 gives 100.2, so the
					// value becomes 100.
					FlightManager.Instance.BreakForceMultiplier = FlightManager.Instance.BreakForceMultiplier + 0.5f < 100f ? FlightManager.Instance.BreakForceMultiplier + 0.5f : 100f;
					DisplayStrengthMultiplier.Instance.UpdateDisplay();
				break;

			case ButtonAction.DebugToggleNewCam:
				DebugNewCam.Instance.Toggle();	
					break;
		
			// Reached by members with no case, such as ClassStatsInfo, DebugMode and
			// PlaneUnlockedPopupBoxSkip.
			default: ClickSuccess = false; break;
		}
	
		if(ClickSuccess == true)
			SoundManager.Instance.PlaySound(SoundManager.SoundList.MenuButtonClick, 1f, 1f, false);
		else
			SoundManager.Instance.PlaySound(SoundManager.SoundList.MenuButtonDeny, 1f, 1f, false);

		// Runs for every event that passed the cooldown, whether it was handled or denied.
		JarLoader.DoHapticFeedback(3);
	}
	
	/// <summary>
	/// Unity stores enum fields as integers, so inserting or reordering members changes the action
	/// of every button already set in the inspector. New members belong at the end.
	/// </summary>
	public enum ButtonAction
	{
		// General
		Back,
		
		// Intro
		IntroPlay,
		IntroMoreGames,
		
		// LevelSelect
		LevelSelectNextPage,
		LevelSelectPrevPage,
		
		// Store
		BriefContinue,
		CloseRewardsNotify,
		IABMoreCoins,
		IABPurchaseCoinPack1,
		IABPurchaseCoinPack2,
		IABPurchaseCoinPack3,
		CloseMessagePopup,
		CloseIABMoreCoins,
		QuestionPopupYes,
		QuestionPopupNo,
		Options,
		BackscreenYes,
		BackscreenNo,
		BackscreenRate,
		ScreenLockOverlay,
		RightPlaneSelectButton,
		PlaneUnlockedPopupBox,
		StarsTotalClicked,
		
		// Level
		ResumeGame,
		GameHelp,
		RetryLevel,
		QuitLevelToMenu,
		CompleteReturnToMenu,
		
		// Options
		ClearSaveData,
		ShowScreenLock,
		SetButtonControls,
		SetTiltControls,
		
		// End popups
		PlaneUnlockedPopupBoxSkip,
		
		// Missions
		ExplainCashPerStar,
		RingTotalClicked, 
		CloseRingPopup,
		
		// Feedback
		GiveFeedback,
		FeedbackContactButton,
		CloseFeedbackPopup,
		
		// Game controls
		EngineToggle,
		LandingGearToggle,
		ResetAndFreezePlane,
		UnFreezePlane,
		ReverseToggle,
		
		// Map handlers
		DownloadHDMap,
		RemoveHDMap,
		
		DebugThunder,
		DebugSunny,
		
		MinimapZoomIn,
		MinimapZoomOut,
		
		NextCamera, ToggleDoubleSpeed, ToggleSpecial,
		
		LowerPlaneStrengthMultiplier, RaisePlaneStrengthMultiplier,
		
		ClassStatsInfo,

		DebugMode,
		RetryLevelRandomPlane,
		DebugToggleNewCam
	}
}
