using UnityEngine;

/// <summary>
/// Added to a plane's root part: while the plane is inside water (a water trigger, as for a
/// crashed plane) its rigidbody is slowed by WaterDrag per second, so the wreck sinks slowly.
/// </summary>
public class PartWaterDrag : MonoBehaviour
{
	public float WaterDrag = 2f;

	private Rigidbody SelfRigidbody;
	private int WaterContacts;

	void Awake()
	{
		SelfRigidbody = GetComponent<Rigidbody>();
	}

	public void Reset()
	{
		WaterContacts = 0;
	}

	void FixedUpdate()
	{
		if (WaterContacts <= 0 || SelfRigidbody.isKinematic)
		{
			return;
		}

		SelfRigidbody.AddForce(-SelfRigidbody.velocity * WaterDrag, ForceMode.Acceleration);
		SelfRigidbody.angularVelocity *= Mathf.Clamp01(1f - WaterDrag * Time.deltaTime);
	}

	private void WaterContactChange(GameObject Other, int Amount)
	{
		if (Other.tag == "Water")
		{
			WaterContacts = Mathf.Max(0, WaterContacts + Amount);
		}
	}

	void OnTriggerEnter(Collider Other)
	{
		WaterContactChange(Other.gameObject, 1);
	}

	void OnTriggerExit(Collider Other)
	{
		WaterContactChange(Other.gameObject, -1);
	}
}
