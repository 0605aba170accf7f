// Menus, settings, save data, popups and taps, played from the menu scene.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Sound = SoundManager.SoundList;

public class MenuTests : IDisposable
{
	/// <summary>
	/// A prefs file unique to each test, in the temp folder; the N format leaves the hyphens out of
	/// the Guid.
	/// </summary>
	readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

	/// <summary>
	/// xUnit makes a new instance for each test and disposes of it afterwards, so each prefs file
	/// is removed; File.Delete does not throw when the file was never created.
	/// </summary>
	public void Dispose() => File.Delete(prefs);

	// ---- what the player does ----

	[Fact]
	public void StartLoadsTheMenuWithMusic()
	{
		string screen = Play.Start();

		// The loading screen shows a percentage before the menu appears.
		Assert.Matches(@"Loading please wait! \(\d+%\)", screen);
		Assert.Contains("Screens: Intro", screen);
		Assert.Contains("[Analytics] init", Play.Printed);
		Assert.Contains("[Ads] init", Play.Printed);
		Assert.True(Play.Sound(Sound.MenuMusic).isPlaying);
		Assert.Equal("MenuMusic", Play.Sound(Sound.MenuMusic).clip.name);
		// Plane 0's selection model is shown on a start without a prefs file.
		Assert.True(PlaneManager.Instance.Planes[0].PlaneSelectModel.activeSelf);
	}

	[Fact]
	public void OptionsAreSavedAndRestoredAtTheNextStart()
	{
		Play.Start(prefs);
		Play.Do("tap Options", "tap SetQualityLow", "tap ToggleSound", "tap SetTiltControls");

		// A second boot on the same prefs file reads the options that the first boot saved.
		Play.Start(prefs);
		string screen = Play.Do("tap Options");

		Assert.Contains("SetQualityLow(on)", screen);
		Assert.Contains("SetQualityHigh(off)", screen);
		Assert.Contains("ToggleSound(off)", screen);
		Assert.Equal(GameManager.QualityLevels.Low, SaveDataManager.Instance.PlayerSettings.QualityLevel);
		// Low quality shortens the camera's far clip to 50000, against 100000 with the defaults.
		Assert.Equal(50000f, CameraFollow.Instance.SelfCamera.farClipPlane);
		Assert.True(Play.Sound(Sound.MenuMusic).mute);

		// Clearing the save applies the defaults.
		screen = Play.Do("tap ClearSaveData");
		Assert.Contains("ToggleSound(on)", screen);
		Assert.Contains("SetQualityHigh(on)", screen);
		// After clearing, neither control option is on, so the active mode falls back to None.
		Assert.Contains("SetTiltControls(off) SetButtonControls(off)", screen);
		Assert.Equal(GameManager.ControlModes.None, GameManager.Instance.ActiveControlMode);
		Assert.Equal(100000f, CameraFollow.Instance.SelfCamera.farClipPlane);
		Assert.False(Play.Sound(Sound.MenuMusic).mute);
	}

	[Fact]
	public void PlaysCrashesAndPlayTimeAreSavedAndCleared()
	{
		Play.Start(prefs);
		Play.Fly(0);
		// With half a second left, the one-second wait runs the timer out, and the saved data
		// counts this as a crash.
		TimerManager.Instance.TimeRemaining = 0.5f;
		Play.Do("wait 1", "tap QuitLevelToMenu", "tap QuestionPopupYes");

		Play.Start(prefs);
		SaveDataManager.PlayerAnalyticsData saved = SaveDataManager.Instance.PlayerAnalytics;
		Assert.Equal(1, saved.TotalPlays);
		Assert.Equal(1, saved.TotalCrashes);
		Assert.True(saved.TotalPlayTime > 1f);

		Play.Do("tap Options", "tap ClearSaveData");
		Assert.Equal(0, SaveDataManager.Instance.PlayerAnalytics.TotalPlays);
		// Clearing removes the analytics key from PlayerPrefs and from the prefs file on disk.
		Assert.Equal("", PlayerPrefs.GetString("SavedData_Analytics", ""));
		Assert.DoesNotContain("SavedData_Analytics", File.ReadAllText(prefs));

		// A slot that can't be read keeps its defaults and opens the invalid save screen.
		PlayerPrefs.SetString("SavedData_Settings", "{not json");
		// Saved to the file so that the next boot reads the broken slot.
		PlayerPrefs.Save();
		Play.Start(prefs);
		Assert.True(GameManager.Instance.InvalidSaveScreen.activeSelf);
		// Clearing from the invalid save screen closes that screen.
		Play.Do("tap ClearSaveData");
		Assert.False(GameManager.Instance.InvalidSaveScreen.activeSelf);
	}

	[Fact]
	public void MenuPopupsOpenAndClose()
	{
		Play.Start();

		Assert.Contains("[MessageTitle] Total stars earned!", Play.Do("tap StarsTotalClicked"));
		Assert.DoesNotContain("MessageTitle", Play.Do("tap CloseMessagePopup"));
		// A fresh save shows no rings collected out of 100.
		Assert.Contains("[RingCount] 0 / 100", Play.Do("tap RingTotalClicked"));
		Assert.DoesNotContain("RingCount", Play.Do("tap CloseRingPopup"));
		Assert.Contains("FeedbackContactButton", Play.Do("tap GiveFeedback"));
		Play.Do("tap FeedbackContactButton");
		// The feedback button opens a mail link, which shows up only as a printed line.
		Assert.Contains("OpenURL: mailto:", Play.Printed);
		Assert.DoesNotContain("FeedbackContactButton", Play.Do("tap CloseFeedbackPopup"));
		Assert.Contains("[MessageTitle] Cash per star earned!", Play.Do("tap ExplainCashPerStar"));
		Play.Do("tap IntroMoreGames");
		Assert.Contains("OpenURL: " + GameManager.Instance.MoreGamesURL, Play.Printed);
	}

	[Fact]
	public void PickedPlaneIsShownAndFlown()
	{
		string screen = Play.Start(prefs);
		// The list holds at least three plane icons, numbered from 0.
		Assert.Contains("PlaneSelectIcon(Clone)#2", screen);
		Assert.Contains("[PlaneTitle] twin", screen);

		Play.Do("tap PlaneSelectIcon(Clone)#1");
		// Tapping an icon changes which plane's selection model is shown.
		Assert.True(PlaneManager.Instance.Planes[1].PlaneSelectModel.activeSelf);
		Assert.False(PlaneManager.Instance.Planes[0].PlaneSelectModel.activeSelf);

		screen = Play.Do("tap RightPlaneSelectButton", "wait 1");
		Assert.Contains("View: Twin at", screen);
		// Flying a plane records it as the last used one.
		Assert.Equal(1, SaveDataManager.Instance.PlayerAnalytics.LastUsedPlaneID);

		// The selection opens on the last used plane, after the flight and at the next start.
		Play.Do("key Escape", "tap QuitLevelToMenu", "tap QuestionPopupYes");
		Assert.True(PlaneManager.Instance.Planes[1].PlaneSelectModel.activeSelf);
		Play.Start(prefs);
		Assert.True(PlaneManager.Instance.Planes[1].PlaneSelectModel.activeSelf);
		Assert.Contains("View: Twin at", Play.Do("tap RightPlaneSelectButton", "wait 1"));
	}

	[Fact]
	public void EveryTapClicksAndBuzzesOncePerSecond()
	{
		Play.Start();
		Play.Do("tap GiveFeedback");
		Assert.True(Play.Sound(Sound.MenuButtonClick).isPlaying);
		// So far there is exactly one haptic line for the one tap.
		Assert.Single(Regex.Matches(Play.Printed, @"\[Haptic\] feedback 3"));

		// A quick double tap on one button: the second, within a second, is ignored.
		GameObject close = Game.Find("CloseFeedbackPopup");
		GameObject give = Game.Find("GiveFeedback");
		close.SendMessage("OnPress", true);
		give.SendMessage("OnPress", true);
		give.SendMessage("OnPress", true);
		// The count is 1 from before, plus the close, plus the first GiveFeedback press; the
		// second press is dropped, which gives 3.
		Assert.Equal(3, Regex.Matches(Play.Printed, @"\[Haptic\] feedback 3").Count);
		// The feedback popup is open again after the close and the first GiveFeedback press.
		Assert.NotNull(Game.Find("CloseFeedbackPopup"));

		// A refused option (the active one of its group) plays the deny sound.
		Assert.False(Play.Sound(Sound.MenuButtonDeny).isPlaying);
		Play.Do("tap Options", "tap SetQualityHigh");
		// High quality is already on by default, so tapping it is refused.
		Assert.True(Play.Sound(Sound.MenuButtonDeny).isPlaying);
	}

	// ---- rules ----

	[Fact]
	public void OnlyOneOptionOfAGroupIsOn()
	{
		Play.Start();
		// The second SetQualityMedium tap is refused, so Medium stays on instead of being toggled
		// off.
		string screen = Play.Do("tap Options", "tap SetQualityMedium", "tap SetQualityMedium", "tap SetTiltControls", "tap ToggleSoundMusic");

		Assert.Contains("SetQualityHigh(off) SetQualityMedium(on) SetQualityLow(off)", screen);
		Assert.Contains("SetTiltControls(on) SetButtonControls(off)", screen);
		Assert.Contains("ToggleSound(on) ToggleSoundMusic(off)", screen);
		Assert.Equal(GameManager.ControlModes.Accelerometer, GameManager.Instance.ActiveControlMode);
		// Turning music off mutes the menu music while sound stays on.
		Assert.True(Play.Sound(Sound.MenuMusic).mute);

		screen = Play.Do("tap ToggleBatterySave");
		Assert.Contains("[MessageTitle] Battery Save Mode", screen);
		// Battery save caps the frame rate at 30.
		Assert.Equal(30, Application.targetFrameRate);
	}

	[Fact]
	public void ScrollingTheOptionsToTheBottomIsLoggedOncePerOpening()
	{
		Play.Start();
		Play.Do("tap Options", "drag OptionsScrollBar 0 -100", "drag OptionsScrollBar 0 50", "drag OptionsScrollBar 0 -50");
		// Scrolling down, up and down again within one opening logs reaching the bottom only once.
		Assert.Single(Regex.Matches(Play.Printed, "Options Scrolled Bottom"));

		Play.Do("tap Back", "tap Options", "drag OptionsScrollBar 0 50", "drag OptionsScrollBar 0 -50");
		// Reopening the options allows one more log, which makes two.
		Assert.Equal(2, Regex.Matches(Play.Printed, "Options Scrolled Bottom").Count);
	}

	[Fact]
	public void ScreensOpenFromTheQueueAndBackClosesTheNewest()
	{
		Play.Start();
		MenuScreenManager screens = MenuScreenManager.Instance;

		screens.OpenScreen(MenuScreenManager.ScreenNames.Options, false);
		// OpenScreen queues the screen; it opens only on the next engine step.
		Assert.False(screens.IsScreenOpen(MenuScreenManager.ScreenNames.Options));
		EngineHost.Step();
		Assert.True(screens.IsScreenOpen(MenuScreenManager.ScreenNames.Options));
		// With false, the Intro screen stays open beside Options.
		Assert.True(screens.IsScreenOpen(MenuScreenManager.ScreenNames.Intro));

		// Back closes the newest screen, Options, and leaves Intro.
		Assert.StartsWith("Screens: Intro\n", Play.Do("tap Back"));

		screens.OpenScreen(MenuScreenManager.ScreenNames.Fail, true);
		EngineHost.Step();
		// With true, the other screens close and Fail is left alone.
		Assert.StartsWith("Screens: Fail\n", Game.Screen());

		screens.OpenScreen(MenuScreenManager.ScreenNames.Intro, false);
		screens.CloseAllScreens(true);
		EngineHost.Step();
		// After CloseAllScreens(true), the queued Intro does not open, and no screen is listed.
		Assert.StartsWith("Screens: -", Game.Screen());
	}

	[Fact]
	public void BackKeyInTheMenuAsksToQuit()
	{
		Play.Start();

		// Escape in the menu opens the Backscreen over Intro and pauses the game.
		Assert.StartsWith("Screens: Intro, Backscreen (paused)", Play.Do("key Escape"));
		Assert.StartsWith("Screens: Intro\n", Play.Do("tap BackscreenNo"));
		// Answering No unpauses the game: the time scale is back at 1.
		Assert.Equal(1f, Time.timeScale);

		Play.Do("key Escape", "tap BackscreenRate");
		// Rate opens the store page for this app's bundle identifier.
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier, Play.Printed);
		Play.Do("tap BackscreenYes");
		// Yes asks the engine to quit.
		Assert.True(EngineHost.QuitRequested);
	}
}
