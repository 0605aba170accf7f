/*
 * Catalogue entry for one plane: names and icon, lock messages, stats, price and level
 * requirements, engine count, flags, flight tuning and its plane-select model. OriginalPos and
 * OriginalRot are auto-properties, so Unity doesn't serialize them; PlaneManager fills them during
 * Init.
 */
using UnityEngine;

[System.Serializable]
public class PlaneInternalData
{
	public string PlaneName;
	public string PlaneShortName;
	public string IconSpriteName;

	[Multiline]
	public string UnlockViaRewardLockMessage;
	[Multiline]
	public string ShortRewardLockMessage;

	public float Speed;
	public float Handling;
	public float Weight;
	public float Fuel;
	public float ZoomDistance;

	public int Seats;
	public int Price;
	public int MinRequiredLevel;
	/// <summary>
	/// PartData.UpdatePart uses this count to split engines between the left and right throttles.
	/// </summary>
	public int TotalEngines;

	public bool IsSeaPlane;
	public bool IsUnlockedViaRewardOnly;
	public bool HasLandingGear;

	public PlaneConfig PlaneSettings;
	public GameObject PlaneSelectModel;
	public PlaneManager.CockpitReferences CockpitRef;

	public Vector3 OriginalPos { get; set; }

	public Quaternion OriginalRot { get; set; }
}
