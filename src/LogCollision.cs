/*
 * Marks itself activated the first time a Motorcycle-layer collider enters its trigger while
 * FlightManager reports being on the ground.
 */
using UnityEngine;

public class LogCollision : MonoBehaviour {
    private bool HasActivated;
    public bool isReverseNo;

    void OnTriggerEnter(Collider Obj) {
        if (HasActivated) {
            return;
        }

        if (Obj.gameObject.layer == LayerMask.NameToLayer("Motorcycle")) {
            if (!FlightManager.Instance.IsOnGround) {
                return;
            }

	        HasActivated = true;
        }
    }
}
