/*
 * Passes each drag delta on this widget straight to the camera follow's rotation input.
 */
using UnityEngine;

public class DragCameraRotation : MonoBehaviour {
	public CameraFollow PrimaryCameraFollow;

	void OnDrag(Vector2 Delta) {
		PrimaryCameraFollow.UserRotationAngleInput(Delta);
	}
}
