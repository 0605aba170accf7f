/*
 * Draws one of five HUD toggle buttons in a pressed or raised look that matches the current flight
 * state. Awake records the starting top and bottom anchor offsets of the icon, the label or both,
 * and UpdateButton rebuilds from them each time, so repeated updates never add to the shift. The
 * button is redrawn when it is enabled and when it is clicked; a pressed button moves its icon
 * down by 11 or 8 pixels and uses the pressed background, and unavailable functions are dimmed to
 * 0.4 alpha.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonStateHandler : MonoBehaviour {
	public enum ButtonType {Engine, LandingGear, DrivingGear, DoubleSpeed, Special};
	public ButtonType Type;

	UIWidget SelfWidget;

	public UISprite BackgroundSprite;
	public UISprite IconSprite;
	public UILabel IconLabel;

	/// <summary>
	/// Index 0 holds the first recorded widget; only DoubleSpeed also stores the label at index 1.
	/// </summary>
	List<int> TopAnchorInit = new List<int>();
	List<int> BottomAnchorInit = new List<int>();

	void Awake() {
		SelfWidget = GetComponent<UIWidget>();

		switch(Type) {
			case ButtonType.Engine:
			case ButtonType.LandingGear:
				TopAnchorInit.Add(IconSprite.topAnchor.absolute);
				BottomAnchorInit.Add(IconSprite.bottomAnchor.absolute);

				break;
			case ButtonType.DrivingGear:
				TopAnchorInit.Add(IconLabel.topAnchor.absolute);
				BottomAnchorInit.Add(IconLabel.bottomAnchor.absolute);

				break;
			case ButtonType.DoubleSpeed:
				TopAnchorInit.Add(IconSprite.topAnchor.absolute);
				TopAnchorInit.Add(IconLabel.topAnchor.absolute);

				BottomAnchorInit.Add(IconSprite.bottomAnchor.absolute);
				BottomAnchorInit.Add(IconLabel.bottomAnchor.absolute);

				break;
			case ButtonType.Special:
				TopAnchorInit.Add(IconLabel.topAnchor.absolute);
				BottomAnchorInit.Add(IconLabel.bottomAnchor.absolute);
				break;
		}
	}

	void OnEnable() {
		UpdateButton();
	}

	void OnClick() {
		UpdateButton();
	}

	public void UpdateButton() {
		bool IsDown = false;
		// Read for every type, although only the Special case uses it.
		FlightHandler SelfFlightHandler = FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane];
		switch(Type) {
			case ButtonType.Engine:
				IsDown = FlightManager.Instance.IsEngineStarted; //Pressed down if engine is running

				IconSprite.topAnchor.absolute = TopAnchorInit[0] - (IsDown ? 11 : 0);
				IconSprite.bottomAnchor.absolute = BottomAnchorInit[0] - (IsDown ? 11 : 0);
				IconSprite.ResetAndUpdateAnchors();
				break;

			case ButtonType.DrivingGear:
                bool IsOnGround = FlightManager.Instance.IsOnGround;
				// Shown as forward whenever airborne; the button is only fully opaque on the
				// ground.
				IsDown = !IsOnGround || FlightManager.Instance.IsDrivingGearForward; //On when forward
				SelfWidget.alpha = IsOnGround ? 1.0f : 0.4f;
				IconLabel.text = IsDown ? "F" : "R";

				IconLabel.topAnchor.absolute = TopAnchorInit[0] - (IsDown ? 11 : 0);
				IconLabel.bottomAnchor.absolute = BottomAnchorInit[0] - (IsDown ? 11 : 0);
				IconLabel.ResetAndUpdateAnchors();
			break;

			case ButtonType.LandingGear:
				bool HasLandingGear = PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].HasLandingGear;
				// A plane without landing gear never shows pressed and is dimmed.
				IsDown = HasLandingGear && FlightManager.Instance.IsLandingGearDown; //Pressed when gear are down
				SelfWidget.alpha = HasLandingGear ? 1.0f : 0.4f;
				IconSprite.flip = IsDown ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;

				IconSprite.topAnchor.absolute = TopAnchorInit[0] - (IsDown ? 11 : 0);
				IconSprite.bottomAnchor.absolute = BottomAnchorInit[0] - (IsDown ? 11 : 0);
				IconSprite.ResetAndUpdateAnchors();
				break;
			
			case ButtonType.DoubleSpeed:
				IsDown = FlightManager.Instance.IsDoubleSpeedActive; //Pressed when double speed is active
				IconSprite.topAnchor.absolute = TopAnchorInit[0] - (IsDown ? 08 : 0);
				IconSprite.bottomAnchor.absolute = BottomAnchorInit[0] - (IsDown ? 08 : 0);

				IconLabel.text = IsDown ? "X2" : "X1";
				IconLabel.topAnchor.absolute = TopAnchorInit[1] - (IsDown ? 8 : 0);
				IconLabel.bottomAnchor.absolute = BottomAnchorInit[1] - (IsDown ? 8 : 0);

				IconSprite.ResetAndUpdateAnchors();
				IconLabel.ResetAndUpdateAnchors();
				break;

			case ButtonType.Special:
				// Pressed only when the plane has a special and it is enabled; a locked special
				// stays dimmed even when active.
				IsDown = SelfFlightHandler.PlaneHasSpecial() ? SelfFlightHandler.SpecialEnabled : false; //Pressed when special act.
				SelfWidget.alpha = (SelfFlightHandler.PlaneHasSpecial() && !SelfFlightHandler.SpecialLocked) ? 1.0f : 0.4f; //Grey when not in use

				IconLabel.topAnchor.absolute = TopAnchorInit[0] - (IsDown ? 08 : 0);
				IconLabel.bottomAnchor.absolute = BottomAnchorInit[0] - (IsDown ? 08 : 0);

				// The label text depends on the current plane index; indexes not listed show
				// "???".
				switch(PlaneManager.Instance.CurrentPlane) {
					case 0:
					case 11:
						IconLabel.text = "Smoke";
						break;
					case 2:
					case 7:
						IconLabel.text = "Water";
						break;
					case 6:
					case 8:
						IconLabel.text = "Brake";
						break;
					case 9:
						IconLabel.text = "Drop";
						break;
					default:
						IconLabel.text = "???";
						break;
				}

				IconLabel.ResetAndUpdateAnchors();
				break;
		}

		// The background swap is the one step shared by all five types.
		BackgroundSprite.spriteName = IsDown ? "DarkButton2_press" : "DarkButton2";
	}
}
