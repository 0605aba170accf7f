using UnityEngine;

/// <summary>
/// A control surface: turns around its local RotationAxis by its plane's roll input times
/// RollAngle plus pitch input times PitchAngle (degrees), until the part breaks off.
/// </summary>
public class FlapController : MonoBehaviour
{
	public Vector3 RotationAxis = Vector3.right;
	public float RollAngle = 0f;
	public float PitchAngle = 0f;

	// The plane it belongs to: the player's or an AI plane.
	private FlightHandler PlayerHandler;
	private AIFlightHandler AIHandler;

	private Quaternion DefaultLocalRot;
	private bool HasDefaultLocalRot;
	private bool IsBroken;

	void Awake()
	{
		PlayerHandler = GetComponentInParent<FlightHandler>();
		AIHandler = GetComponentInParent<AIFlightHandler>();
	}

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
		if (IsBroken || LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
		{
			return;
		}

		CaptureDefaultLocalRot();

		float Roll = (PlayerHandler != null) ? PlayerHandler.PlayerRollInput : AIHandler.AIRollInput;
		float Pitch = (PlayerHandler != null) ? PlayerHandler.PlayerPitchInput : AIHandler.AIPitchInput;
		float Angle = Roll * RollAngle + Pitch * PitchAngle;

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
