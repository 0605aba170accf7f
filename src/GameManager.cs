using System;
using UnityEngine;

/// <summary>
/// Singleton for the menu scene's start, the player settings, pause and the device back key.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	public enum ControlModes
	{
		None,
		Buttons,
		Accelerometer
	}

	public enum QualityLevels
	{
		Low,
		Mid,
		High
	}

	/// <summary>
	/// None until the player picks a mode; LevelManager clears it after each failure.
	/// </summary>
	public ControlModes ActiveControlMode;

	/// <summary>
	/// Start of Unix time in UTC, for PlaneManager's timestamps.
	/// </summary>
	public readonly DateTime EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public bool HasIntroIntBeenSet;
	public bool InterstitialWanted;
	public float TimeSinceLastInterstitial;
	public float TimeScalePrePause = 1f;
	public string MoreGamesURL = "https://play.google.com/store/apps";

	// Scene objects
	public GameObject JoystickControls;
	public GameObject TopBar;
	public GameObject PrimaryRenderPlane;
	public GameObject InvalidSaveScreen;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The menu scene's start: restores the saved settings and the map, readies the planes and their
	/// selection, then opens the intro with the menu music, and the invalid save screen over it when
	/// the save couldn't be read.
	/// </summary>
	void Start()
	{
		RestoreSaveData();

		PlaneManager.Instance.Init();
		PlaneManager.Instance.OnEnterPlaneSelection();

		MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.Intro, true);
		SoundManager.Instance.PlaySound(SoundManager.SoundList.MenuMusic, 1f, 1f, true);
		InvalidSaveScreen.SetActive(SaveDataManager.Instance.IsSaveInvalid);
	}

	/// <summary>
	/// Applies the save data through the option buttons and the map, at start and again after the
	/// save data is cleared (then the defaults).
	/// </summary>
	public void RestoreSaveData()
	{
		SaveDataManager.PlayerSettingsData Settings = SaveDataManager.Instance.PlayerSettings;
		OptionsButtonManager Options = OptionsButtonManager.Instance;

		Options.SetButton(OptionsButtonManager.ButtonAction.ToggleSound, Settings.Sound, ScriptAction: true);
		Options.SetButton(OptionsButtonManager.ButtonAction.ToggleSoundMusic, Settings.SoundMusic, ScriptAction: true);
		Options.SetButton(OptionsButtonManager.ButtonAction.ToggleSoundEffects, Settings.SoundEffects, ScriptAction: true);
		Options.SetButton(OptionsButtonManager.ButtonAction.ToggleNotifications, Settings.Notifications, ScriptAction: true);
		Options.SetButton(OptionsButtonManager.ButtonAction.ToggleNotificationsVibration, Settings.NotificationsVibration, ScriptAction: true);
		Options.SetButton(OptionsButtonManager.ButtonAction.ToggleNotificationsSound, Settings.NotificationsSound, ScriptAction: true);
		Options.SetButton(OptionsButtonManager.ButtonAction.ToggleBatterySave, Settings.BatterySave, ScriptAction: true);

		switch (Settings.QualityLevel)
		{
			case QualityLevels.Low:
				Options.SetButton(OptionsButtonManager.ButtonAction.SetQualityLow, true, ScriptAction: true);
				break;
			case QualityLevels.Mid:
				Options.SetButton(OptionsButtonManager.ButtonAction.SetQualityMedium, true, ScriptAction: true);
				break;
			default:
				Options.SetButton(OptionsButtonManager.ButtonAction.SetQualityHigh, true, ScriptAction: true);
				break;
		}

		// No saved mode leaves it None, with neither button on, so the first flight asks for one.
		if (Settings.ControlMode == ControlModes.Buttons)
		{
			Options.SetButton(OptionsButtonManager.ButtonAction.SetButtonControls, true, ScriptAction: true);
		}
		else if (Settings.ControlMode == ControlModes.Accelerometer)
		{
			Options.SetButton(OptionsButtonManager.ButtonAction.SetTiltControls, true, ScriptAction: true);
		}
		else
		{
			SetControlMethod(ControlModes.None);

			foreach (OptionsButtonHandler Handler in Options.FindOptionButtonGroup(OptionsButtonManager.ButtonAction.SetButtonControls).OptionButtonHandlers)
			{
				Handler.ToggleState(false);
			}
		}

		MapChunkManager.Instance.Init();

		// Set once the Options screen has opened; opening it updates the button too.
		if (SetHDMapButtonState.Instance != null)
		{
			SetHDMapButtonState.Instance.UpdateState();
		}
	}

	void Update()
	{
		TimeSinceLastInterstitial += Time.unscaledDeltaTime;

		// The device back key
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (LevelManager.Instance.ActiveLevelState == LevelManager.PlayerLevelStates.Ingame)
			{
				TogglePause(true);
				MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.PauseScreen, false);
			}
			else if (!MenuScreenManager.Instance.IsScreenOpen(MenuScreenManager.ScreenNames.Backscreen))
			{
				// Kept so BackscreenNo returns to the same pause state.
				MenuScreenManager.Instance.StoredPauseState = Time.timeScale == 0f;
				TogglePause(true);
				MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.Backscreen, false);
			}
		}
	}

	/// <summary>
	/// Pausing keeps the running time scale in TimeScalePrePause; resuming restores it. Either does
	/// nothing when the game is already in that state.
	/// </summary>
	public void TogglePause(bool Pause)
	{
		if (Pause)
		{
			if (Time.timeScale > 0f)
			{
				TimeScalePrePause = Time.timeScale;
				Time.timeScale = 0f;
			}
		}
		else if (Time.timeScale == 0f)
		{
			Time.timeScale = TimeScalePrePause;
		}
	}

	#region Settings
	public void SetControlMethod(ControlModes Mode)
	{
		ActiveControlMode = Mode;
		SaveDataManager.Instance.PlayerSettings.ControlMode = Mode;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);

		UpdateControlsIngame();
	}

	/// <summary>
	/// The joystick shows in game for button controls only.
	/// </summary>
	public void UpdateControlsIngame()
	{
		bool IsIngame = LevelManager.Instance.ActiveLevelState == LevelManager.PlayerLevelStates.Ingame;

		JoystickControls.SetActive(IsIngame && ActiveControlMode == ControlModes.Buttons);
	}

	/// <summary>
	/// Save false applies a level for now only (the HD map download), leaving the saved one.
	/// </summary>
	public void SetQualityLevel(QualityLevels Level, bool Save)
	{
		QualitySettings.SetQualityLevel((int)Level);

		if (Save)
		{
			SaveDataManager.Instance.PlayerSettings.QualityLevel = Level;
			SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Settings);
		}

		FlightManager.Instance.QualitySettingsChanged();
	}

	// The option setters only store; OptionsButtonManager saves once per change.
	public void SetSound(bool Enabled)
	{
		SaveDataManager.Instance.PlayerSettings.Sound = Enabled;
	}

	public void SetSoundMusic(bool Enabled)
	{
		SaveDataManager.Instance.PlayerSettings.SoundMusic = Enabled;
	}

	public void SetSoundEffects(bool Enabled)
	{
		SaveDataManager.Instance.PlayerSettings.SoundEffects = Enabled;
	}

	public void SetNotifications(bool Enabled)
	{
		SaveDataManager.Instance.PlayerSettings.Notifications = Enabled;
	}

	public void SetNotificationsVibration(bool Enabled)
	{
		SaveDataManager.Instance.PlayerSettings.NotificationsVibration = Enabled;
	}

	public void SetNotificationsSound(bool Enabled)
	{
		SaveDataManager.Instance.PlayerSettings.NotificationsSound = Enabled;
	}

	public void SetBatterySave(bool Enabled)
	{
		SaveDataManager.Instance.PlayerSettings.BatterySave = Enabled;
		Application.targetFrameRate = Enabled ? 30 : 60;
	}
	#endregion

	#region Scene objects
	public void SetTopBarState(bool Visible)
	{
		TopBar.SetActive(Visible);
	}

	public void SetPrimaryRenderPlane(bool Enabled)
	{
		PrimaryRenderPlane.SetActive(Enabled);
	}

	public void HideInvalidSaveScreen()
	{
		InvalidSaveScreen.SetActive(false);
	}
	#endregion
}
