using UnityEngine;

/// <summary>
/// An options screen button: a tap asks OptionsButtonManager to flip its setting, which calls
/// ToggleState back. Taps behave as MenuButtonHandler's.
/// </summary>
public class OptionsButtonHandler : MonoBehaviour
{
	public OptionsButtonManager.ButtonAction CurrentButtonAction;
	public UISprite ButtonSprite;

	private bool IsEnabled;
	private float SelfButtonLastClick;

	public void ToggleState(bool Enabled)
	{
		IsEnabled = Enabled;
		ButtonSprite.spriteName = Enabled ? OptionsButtonManager.Instance.EnabledSpriteName : OptionsButtonManager.Instance.DisabledSpriteName;
	}

	void OnPress(bool IsDown)
	{
		if (IsDown == false)
			return;

		if ((Time.unscaledTime - SelfButtonLastClick) >= 1f)
			SelfButtonLastClick = Time.unscaledTime;
		else
			return;

		// An active button in a one-active group is asked to disable, which the manager refuses.
		bool ClickSuccess = OptionsButtonManager.Instance.SetButton(CurrentButtonAction, !IsEnabled);

		SoundManager.Instance.PlaySound(ClickSuccess ? SoundManager.SoundList.MenuButtonClick : SoundManager.SoundList.MenuButtonDeny, 1f, 1f, false);
		JarLoader.DoHapticFeedback(3);
	}
}
