/*
 * Per-plane flight tuning, serialized and edited in the inspector. It covers acceleration and
 * force, decay values limited to 0–1, yaw, roll and pitch rates for each control method limited to
 * 0–2, pitch and roll limits with reset multipliers, and acceleration rates split by throttle band
 * and by grounded versus airborne. Header and Space only affect inspector layout.
 */
using UnityEngine;

[System.Serializable]
public class PlaneConfig
{
	public float UpliftFactor = 1f;

	[Header ("Simple settings")]
	public float AccelerationSpeed = 0.05f;
	public float MaxSpeed = 30000f;
	public float ForwardForce = 700f;

	/// <summary>
	/// Range constrains only the inspector slider; a value assigned from code is not clamped.
	/// </summary>
	[Range (0f, 1f)][Header ("Velocity decay rates")]
	public float GroundAngVeloNoControlDecay = 0.84f;
	[Range (0f, 1f)]
	public float GroundVeloNoControlDecay = 0.96f;
	[Range (0f, 1f)]
	public float FlightAngVeloNoControlDecay = 0.9f;
	[Range (0f, 1f)]
	public float FlightVeloNoControlDecay = 0.96f;

	[Range (0f, 1f), Space]
	public float GroundAngVeloControlDecay = 0.8f;
	[Range (0f, 1f)]
	public float GroundVeloControlDecay = 0.94f;
	[Range (0f, 1f)]
	public float FlightAngVeloControlDecay = 0.8f;
	[Range (0f, 1f)]
	public float FlightVeloControlDecay = 0.95f;

	[Range (0f, 2f)][Header ("Yaw, roll and pitch speeds for different control methods")]
	public float AccelerometerYawSpeed = 0.3f;
	[Range (0f, 2f)]
	public float AccelerometerRollSpeed = 0.15f;
	[Range (0f, 2f)]
	public float AccelerometerPitchSpeed = 0.15f;

	[Space, Range (0f, 2f)]
	public float ButtonYawSpeed = 0.3f;
	[Range (0f, 2f)]
	public float ButtonRollSpeed = 0.03f;
	[Range (0f, 2f)]
	public float ButtonPitchSpeed = 0.2f;

	[Header ("Pitch, altitude and roll limits")]
	public float MaxPitchAngle = 35f;
	public float MaxRoll = 25f;

	[Space]
	public float RollResetSpeedMultiplier = 1f;
	public float YawResetSpeedMultiplier = 1f;

	/// <summary>
	/// Each throttle band pairs a speed-up and slow-down rate for grounded and airborne states.
	/// </summary>
	[Header ("Acceleration rates from X speed to Y speed based on throttle position")]
	public float AccelSpeedUpMaxGrounded = 1f;
	public float AccelSpeedUpMax = 1f;
	public float AccelSlowDownMaxGrounded = 3f;
	public float AccelSlowDownMax = 0.5f;

	[Space]
	public float AccelSpeedUpMidHighGrounded = 0.8f;
	public float AccelSpeedUpMidHigh = 1f;
	public float AccelSlowDownMidHighGrounded = 4f;
	public float AccelSlowDownMidHigh = 1f;

	[Space]
	public float AccelSpeedUpMidLowGrounded = 0.8f;
	public float AccelSpeedUpMidLow = 1f;
	public float AccelSlowDownMidLowGrounded = 5f;
	public float AccelSlowDownMidLow = 2f;

	[Space]
	public float AccelSpeedUpMinGrounded = 0.8f;
	public float AccelSpeedUpMin = 1f;
	public float AccelSlowDownMinGrounded = 6.5f;
	public float AccelSlowDownMin = 2.5f;

	/// <summary>
	/// The reverse band has grounded rates only, with no airborne counterpart.
	/// </summary>
	[Space]
	public float AccelSpeedUpReverseGrounded = 4f;
	public float AccelSlowDownReverseGrounded = 50f;
}
