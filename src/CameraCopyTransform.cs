/*
 * Makes this transform match the target's rotation, and its position unless RotationOnly is set,
 * in LateUpdate after the target has moved.
 */
using UnityEngine;

public class CameraCopyTransform : MonoBehaviour {
	public Transform Target;
	public bool RotationOnly;

	void LateUpdate() {
		if(!RotationOnly) {
			transform.position = Target.position;
		}
		transform.rotation = Target.rotation;
	}
}
