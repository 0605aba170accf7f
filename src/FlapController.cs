using UnityEngine;

/// <summary>
/// A control surface: turns around its local RotationAxis by the player's roll input times
/// RollAngle plus pitch input times PitchAngle (degrees), until the part breaks off.
/// </summary>
public class FlapController : MonoBehaviour
{
	public Vector3 RotationAxis = Vector3.right;
	public float RollAngle = 0f;
	public float PitchAngle = 0f;

	private Quaternion DefaultLocalRot;
	private bool HasDefaultLocalRot;
	private bool IsBroken;

	/// <summary>
	/// The rest pose is taken on the first call, when PartData has just set the part's default.
	/// </summary>
	public void ResetFlap()
	{
		CaptureDefaultLocalRot();
		IsBroken = false;
		transform.localRotation = DefaultLocalRot;
	}

	public void PartBroken()
	{
		IsBroken = true;
	}

	void Update()
	{
		if (IsBroken || LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame || PlaneManager.Instance.CurrentPlane < 0)
		{
			return;
		}

		CaptureDefaultLocalRot();

		FlightHandler Handler = FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane];
		float Angle = Handler.PlayerRollInput * RollAngle + Handler.PlayerPitchInput * PitchAngle;

		transform.localRotation = DefaultLocalRot * Quaternion.Euler(RotationAxis * Angle);
	}

	private void CaptureDefaultLocalRot()
	{
		if (!HasDefaultLocalRot)
		{
			DefaultLocalRot = transform.localRotation;
			HasDefaultLocalRot = true;
		}
	}
}
