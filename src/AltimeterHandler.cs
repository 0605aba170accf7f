/*
 * Shows the current altitude as a label and as an inverted bar against a fixed 4000 ceiling, only
 * while in game.
 */
using UnityEngine;

public class AltimeterHandler : MonoBehaviour {
	public UIProgressBar SelfProgressBar;
	public UILabel AltitudeLabel;

	void Update() {
		if(LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
			return; //Not ingame no updates

		float MaxAltitude = 4000;
		float CurAltitude = FlightManager.Instance.Altitude;
		// At 1000 altitude the bar is set to 0.75.
		SelfProgressBar.Set(1.0f - CurAltitude / MaxAltitude, true);
        AltitudeLabel.text = CurAltitude.ToString("N0") + " FT";
    }
}
