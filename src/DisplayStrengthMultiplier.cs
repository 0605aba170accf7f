/*
 * Shows FlightManager's break force multiplier in the attached label, such as "X1.5" for 1.5,
 * refreshed on enable or when UpdateDisplay is called.
 */
using UnityEngine;

public class DisplayStrengthMultiplier : MonoBehaviour {
	public static DisplayStrengthMultiplier Instance;

	UILabel SelfLabel;

	void Awake () {
		Instance = this;
		SelfLabel = GetComponent<UILabel>();
    }

	void OnEnable() {
		UpdateDisplay();
	}

	public void UpdateDisplay() {
		SelfLabel.text = "X" + FlightManager.Instance.BreakForceMultiplier.ToString();
	}
}
