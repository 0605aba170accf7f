/*
 * Routes option-button changes to game settings. SetButton finds the handler and group for an
 * action, updates the button visuals, calls the matching GameManager setter, logs an analytics
 * event unless the change came from script, and saves the settings slot. Groups with
 * OnlyAllowOneActive behave like radio buttons: every member is switched off before the requested
 * one is switched on, and a request to switch one off is refused. Awake publishes the component
 * through the static Instance, so callers need it to have awoken first.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionsButtonManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so the last instance to awaken replaces any earlier one.
	/// </summary>
	public static OptionsButtonManager Instance;

	public string EnabledSpriteName;
	public string DisabledSpriteName;

	public enum ButtonAction
	{
		ToggleNotifications,
		ToggleNotificationsVibration,
		ToggleNotificationsSound,
		ToggleSound,
		ToggleSoundMusic,
		ToggleSoundEffects,
		SetQualityHigh,
		SetQualityMedium,
		SetQualityLow,
		SetTiltControls,
		SetButtonControls,
		ToggleBatterySave,
		SetDifficultyHard,
		SetDifficultyNormal,
		SetDifficultyEasy
	}

	/// <summary>
	/// Both finders scan this list in order and stop at the first handler with a matching action,
	/// so an action should belong to only one handler.
	/// </summary>
	public List<OptionHandlerGroups> OptionButtonHandlers = new List<OptionHandlerGroups> ();

	private void Awake ()
	{
		Instance = this;
	}

	#region Button Finders
	/// <summary>
	/// Returns the group holding the first handler whose CurrentButtonAction matches, or null when
	/// no handler matches.
	/// </summary>
	public OptionHandlerGroups FindOptionButtonGroup (ButtonAction RequestedButtonAction)
	{
		foreach (OptionHandlerGroups TempOptionGroup in OptionButtonHandlers) {
			foreach (OptionsButtonHandler TempOptionButton in TempOptionGroup.OptionButtonHandlers) {
				if (TempOptionButton.CurrentButtonAction == RequestedButtonAction) {
					return TempOptionGroup;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Uses the same scan order as FindOptionButtonGroup, so for one action the two finders return
	/// a handler and the group that contains it.
	/// </summary>
	public OptionsButtonHandler FindOptionButtonHandler (ButtonAction RequestedButtonAction)
	{
		foreach (OptionHandlerGroups TempOptionGroup in OptionButtonHandlers) {
			foreach (OptionsButtonHandler TempOptionButton in TempOptionGroup.OptionButtonHandlers) {
				if (TempOptionButton.CurrentButtonAction == RequestedButtonAction) {
					return TempOptionButton;
				}
			}
		}

		return null;
	}
	#endregion

	#region Button Setters
	/// <summary>
	/// Returns true only when the action has a handler and a group and is handled by a case below;
	/// only then are settings saved. ScriptAction true suppresses analytics and the battery-save
	/// popup. Example: SetButton(SetQualityLow, true) in a one-active group switches every member
	/// off, switches Low on, sets Low quality and saves.
	/// </summary>
	public bool SetButton (ButtonAction RequestedButtonAction, bool Enabled, bool ScriptAction = false)
	{
		bool bValidAction = true;

		OptionHandlerGroups FoundOptionGroup = FindOptionButtonGroup (RequestedButtonAction);
		OptionsButtonHandler FoundOptionButtonhandler = FindOptionButtonHandler (RequestedButtonAction);

		// Check value validity
		if (FoundOptionButtonhandler == null || FoundOptionGroup == null) {
			return false;
		}

		// Determine if this group only allows one active button at a time
		if (FoundOptionGroup.OnlyAllowOneActive) {
			// A one-active group never switches a member off directly; a member turns off only
			// when another one is enabled, so false is returned before any visuals change.
			if (!Enabled) {
				return false;
			}
		}

		// Fire and forget: deactivate buttons, if requred
		if (Enabled && FoundOptionGroup.OnlyAllowOneActive) {
			// The loop includes the requested button itself, which the next step switches back on.
			foreach (OptionsButtonHandler OptionButtonHandler in FoundOptionGroup.OptionButtonHandlers) {
				OptionButtonHandler.ToggleState (false);
			}
		}
			
		// The visual state changes before the switch, so an action with no case below still leaves
		// its button toggled while the method returns false.
		FoundOptionButtonhandler.ToggleState (Enabled);
			
		// Now set the actual value
		switch (RequestedButtonAction) {
		// Notifications
		case ButtonAction.ToggleNotifications:
			GameManager.Instance.SetNotifications (Enabled);

			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Notifications " + (Enabled ? "enabled" : "disabled"), string.Empty, 0);
			}
			break;
		case ButtonAction.ToggleNotificationsVibration:
			GameManager.Instance.SetNotificationsVibration (Enabled);

			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Notification vibration " + (Enabled ? "enabled" : "disabled"), string.Empty, 0);
			}
			break;
		case ButtonAction.ToggleNotificationsSound:
			GameManager.Instance.SetNotificationsSound (Enabled);

			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Notification sound " + (Enabled ? "enabled" : "disabled"), string.Empty, 0);
			}
			break;

		// Sounds
		case ButtonAction.ToggleSound:
			GameManager.Instance.SetSound (Enabled);

			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Master sound " + (Enabled ? "enabled" : "disabled"), string.Empty, 0);
			}
			break;
		case ButtonAction.ToggleSoundMusic:
			GameManager.Instance.SetSoundMusic (Enabled);

			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Music " + (Enabled ? "enabled" : "disabled"), string.Empty, 0);
			}
			break;
		case ButtonAction.ToggleSoundEffects:
			GameManager.Instance.SetSoundEffects (Enabled);

			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Effects " + (Enabled ? "enabled" : "disabled"), string.Empty, 0);
			}
			break;

		// Battery save
		case ButtonAction.ToggleBatterySave:
			// The explanatory popup appears only when a user turns the mode on, not when it is
			// turned off or set by script.
			if (!ScriptAction) {
				if (Enabled) {
					MessagePopupHandler.Instance.SetValues ("Battery Save Mode", "Battery save mode limits the framerate of the game so your device doesn't need to work as hard!\n\n[c][FF3333]Lowering quality level will also improve battery usage![-][/c]", "Tap to continue!", false);
				}

				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Battery save " + (Enabled ? "enabled" : "disabled"), string.Empty, 0);
			}
			GameManager.Instance.SetBatterySave (Enabled);
			break;

		// Quality
		case ButtonAction.SetQualityHigh:
			GameManager.Instance.SetQualityLevel (GameManager.QualityLevels.High, true);

			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "High quality set", string.Empty, 0);
			}
			break;
		case ButtonAction.SetQualityMedium:
			GameManager.Instance.SetQualityLevel (GameManager.QualityLevels.Mid, true);

			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Medium quality set", string.Empty, 0);
			}
			break;
		case ButtonAction.SetQualityLow:
			GameManager.Instance.SetQualityLevel (GameManager.QualityLevels.Low, true);

			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Low quality set", string.Empty, 0);
			}
			break;

		// Controls
		case ButtonAction.SetTiltControls:
			GameManager.Instance.SetControlMethod (GameManager.ControlModes.Accelerometer);
			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Options tilt controls set", string.Empty, 0);
			}
			break;
		case ButtonAction.SetButtonControls:
			GameManager.Instance.SetControlMethod (GameManager.ControlModes.Buttons);
			if (!ScriptAction) {
				GoogleAnalytics.Instance.LogEvent ("Manual Tap Events", "Options button controls set", string.Empty, 0);
			}
			break;
		// The SetDifficulty actions have no case, so they reach this branch, return false and skip
		// the save.
		default:
			// No valid action was taken
			bValidAction = false;
			break;
		}


		// Save settings as we are making changes here
		if (bValidAction) {
			// Only the settings slot is written, once per valid change.
			SaveDataManager.Instance.SaveSingle (SaveDataManager.SaveDataTypes.SavedData_Settings);
		}

		return bValidAction;
	}
	#endregion
}
