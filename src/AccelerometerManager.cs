using UnityEngine;

/// <summary>
/// Tilt input: the device acceleration relative to the one stored as level.
/// </summary>
public class AccelerometerManager : MonoBehaviour
{
	public static AccelerometerManager Instance;

	private Vector3 CalibrationAngle = Vector3.zero;

	void Awake()
	{
		Instance = this;
	}

	public void SetCalibrationAngle()
	{
		CalibrationAngle = Input.acceleration;
	}

	/// <summary>
	/// x is the roll tilt (positive to the right), y the pitch tilt (positive up), in g.
	/// </summary>
	public Vector3 GetAngle()
	{
		return Input.acceleration - CalibrationAngle;
	}
}
