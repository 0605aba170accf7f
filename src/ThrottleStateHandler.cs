using UnityEngine;

/// <summary>
/// Holds the engine throttles (0 to 1). The player's only throttle input is the lever: each frame
/// its PercentMovement.y, from 0 to LeverTravel, is mapped onto 0..1 for every throttle.
/// </summary>
public class ThrottleStateHandler : MonoBehaviour
{
	public static ThrottleStateHandler Instance;

	public enum ThrottleType
	{
		Left,
		Right,
		Middle
	}

	public Lever_2DNGUI ThrottleLever;
	public float LeverTravel = 100f;

	private float[] Throttles = new float[3];

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (ThrottleLever == null)
		{
			return;
		}

		float LeverValue = Mathf.Clamp01(ThrottleLever.PercentMovement.y / LeverTravel);

		for (int i = 0; i < Throttles.Length; i++)
		{
			Throttles[i] = LeverValue;
		}
	}

	public float GetThrottle(ThrottleType Type)
	{
		return Throttles[(int)Type];
	}

	/// <summary>
	/// Also moves the lever to the new value, so the next frame reads it back unchanged.
	/// </summary>
	public void SetThrottle(float Value, ThrottleType Type)
	{
		Throttles[(int)Type] = Mathf.Clamp01(Value);

		if (ThrottleLever != null)
		{
			ThrottleLever.SetPosition(new Vector2(0, Throttles[(int)Type] * LeverTravel));
		}
	}
}
