using UnityEngine;

/// <summary>
/// The main camera. Angle 0 follows LookAtTransform at the current plane's CameraX/Y/ZAdjust
/// (a local offset), facing it; angles from 1 sit on the plane's ExtraCameraAngles. Dragging
/// turns the view around it.
/// </summary>
public class CameraFollow : MonoBehaviour
{
	public static CameraFollow Instance;

	public Camera SelfCamera;
	public Transform LookAtTransform;
	public float DefaultNearClip = 0.3f;
	public float RotationSpeed = 0.2f;

	public int CameraAngleID { get; private set; }

	private Vector2 UserRotationAngle = Vector2.zero;

	void Awake()
	{
		Instance = this;
	}

	private FlightHandler GetActiveFlightHandler()
	{
		if (PlaneManager.Instance.CurrentPlane < 0)
		{
			return null;
		}

		return FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane];
	}

	public void NextCameraAngle()
	{
		FlightHandler Handler = GetActiveFlightHandler();
		int TotalAngles = (Handler != null && Handler.ExtraCameraAngles.Count > 0) ? Handler.ExtraCameraAngles.Count : 1;

		CameraAngleID = (CameraAngleID + 1) % TotalAngles;
		UserRotationAngle = Vector2.zero;
		LateUpdate();
	}

	public void ResetCamera()
	{
		CameraAngleID = 0;
		UserRotationAngle = Vector2.zero;
		LateUpdate();
	}

	public void SetFarClipRange(float Range)
	{
		SelfCamera.farClipPlane = Range;
	}

	/// <summary>
	/// Never below DefaultNearClip, so 0 restores the default.
	/// </summary>
	public void SetNearClipRange(float Range)
	{
		SelfCamera.nearClipPlane = Mathf.Max(DefaultNearClip, Range);
	}

	/// <summary>
	/// Drag delta in pixels: x turns the view sideways, y up and down (limited to 80 degrees).
	/// </summary>
	public void UserRotationAngleInput(Vector2 Delta)
	{
		UserRotationAngle = new Vector2(UserRotationAngle.x + Delta.x * RotationSpeed, Mathf.Clamp(UserRotationAngle.y - Delta.y * RotationSpeed, -80f, 80f));
	}

	void LateUpdate()
	{
		if (LookAtTransform == null)
		{
			return;
		}

		FlightHandler Handler = GetActiveFlightHandler();
		Quaternion UserRotation = Quaternion.Euler(new Vector3(UserRotationAngle.y, UserRotationAngle.x, 0));

		if (Handler != null && CameraAngleID > 0 && CameraAngleID < Handler.ExtraCameraAngles.Count)
		{
			Transform CameraAngle = Handler.ExtraCameraAngles[CameraAngleID];
			transform.position = CameraAngle.position;
			transform.rotation = CameraAngle.rotation * UserRotation;
			return;
		}

		Vector3 Adjust = (Handler != null) ? new Vector3(Handler.CameraXAdjust, Handler.CameraYAdjust, Handler.CameraZAdjust) : Vector3.zero;
		Quaternion Orbit = LookAtTransform.rotation * UserRotation;
		Vector3 Offset = Orbit * Adjust;

		transform.position = LookAtTransform.position + Offset;
		// With no offset the camera sits on the target and looks the way the plane faces.
		transform.rotation = (Offset != Vector3.zero) ? Quaternion.LookRotation(-Offset) : Orbit;
	}
}
