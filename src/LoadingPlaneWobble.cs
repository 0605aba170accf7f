/*
 * Makes an object wobble by jittering its local rotation and position around their starting values
 * every frame.
 */
using UnityEngine;

public class LoadingPlaneWobble : MonoBehaviour
{
	private Vector3 InitialRotation;
	private Vector3 InitialPosition;

	public float WobbleAmount = 0.2f;
	public float Speed = 1.0f;

	void Awake()
	{
		InitialRotation = transform.localEulerAngles;
		InitialPosition = transform.localPosition;
	}

	void Update()
	{
		// Each frame picks a new random offset of up to WobbleAmount on each axis and eases toward
		// it. Rotation eases ten times faster than position.
		transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(InitialRotation + new Vector3(Random.Range(-WobbleAmount, WobbleAmount), Random.Range(-WobbleAmount, WobbleAmount), Random.Range(-WobbleAmount, WobbleAmount))), Time.deltaTime * (50.0f * Speed));
		transform.localPosition = Vector3.Lerp(transform.localPosition, InitialPosition + new Vector3(Random.Range(-WobbleAmount, WobbleAmount), Random.Range(-WobbleAmount, WobbleAmount), Random.Range(-WobbleAmount, WobbleAmount)), Time.deltaTime * (5.0f * Speed));
	}
}
