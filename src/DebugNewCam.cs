/*
 * Exposes a single debug camera object whose active state Toggle flips.
 */
using UnityEngine;

public class DebugNewCam : MonoBehaviour {
	public static DebugNewCam Instance;
	public GameObject NewCam;

	void Awake () {
		Instance = this;
	}

	public void Toggle() {
		NewCam.SetActive(!NewCam.activeSelf);
	}
}
