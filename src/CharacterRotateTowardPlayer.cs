using UnityEngine;

public class CharacterRotateTowardPlayer : MonoBehaviour {

	void Update () {
		if(LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
			return; //Not ingame no updates

        Vector3 PlanePos = FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane].CachedPlanePosition;
        Vector3 Direction = (transform.position - PlanePos).normalized;
        // Only the X euler angle is replaced, by the pitch of Direction; Y and Z keep their current values.
        Vector3 Angles = transform.eulerAngles;
		transform.eulerAngles = new Vector3(Quaternion.LookRotation(Direction).eulerAngles.x, Angles.y, Angles.z);
	}
}
