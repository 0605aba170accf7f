/*
 * Maps the GameObjects of a plane's parts to their PartData and sends lifecycle calls out to every
 * part. PartStorage holds the named part slots plus turbine and miscellaneous lists, and
 * PlanePartHandler finds a part's data by scanning those slots, caching hits by instance ID. Start
 * sends InitializePart to all parts and records the root rigidbody mass, and only after that does
 * InstantRepair act. Update forwards UpdatePart each frame for the player's plane while in game.
 * When a part breaks, its rigidbody is released into the simulation over the next physics steps,
 * and losing the middle or rear body or either wing crashes the plane.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so Unity can store and show the part slots and lists as a field of the handler.
/// </summary>
[System.Serializable]
public class PartStorage
{
	public PartData BodyFront;
	public PartData BodyMiddle;
	public PartData BodyRear;
	public PartData WingRight;
	public PartData WingLeft;
	public PartData WingInnerFlapRight;
	public PartData WingInnerFlapLeft;
	public PartData WingMiddleFlapRight;
	public PartData WingMiddleFlapLeft;
	public PartData WingOuterFlapRight;
	public PartData WingOuterFlapLeft;
	public PartData TailWingRight;
	public PartData TailWingLeft;
	public PartData TailWingRear;
	public PartData TailWingFlapRight;
	public PartData TailWingFlapLeft;
	public PartData TailWingFlapRear;
	public PartData LandingGearLeft;
	public PartData LandingGearRight;
	public PartData LandingGearFront;
	public PartData LandingGearLeft2;
	public PartData LandingGearRight2;
	public PartData LandingGearLeft3;
	public PartData LandingGearRight3;
	public PartData LandingGearLeft4;
	public PartData LandingGearRight4;
	public PartData WindowsFront;
	public PartData WindowsRear;
	public PartData FlightStickRight;
	public PartData FlightStickLeft;
	public PartData Propeller;
	public PartData Propeller2;
	public PartData Propeller3;
	public PartData Propeller4;

	/// <summary>
	/// Turbines are kept in a list because InvokeOnAllParts passes each one its list index during
	/// initialization.
	/// </summary>
	public List<PartData> EngineTurbine = new List<PartData>();
	public List<PartData> OtherMisc = new List<PartData>();

	/// <summary>
	/// Finds the slot whose part component sits on CompareObj. It checks the named slots in
	/// declaration order, then the turbine list, then the misc list, and the first match wins, so a
	/// GameObject assigned to two slots resolves to the earlier one. Slots with no part assigned
	/// are skipped, and null is returned when nothing matches.
	/// </summary>
	public PartData GetPart(GameObject CompareObj)
	{
		if (BodyFront.Part != null && CompareObj == BodyFront.Part.gameObject)
		{
			return BodyFront;
		}

		if (BodyMiddle.Part != null && CompareObj == BodyMiddle.Part.gameObject)
		{
			return BodyMiddle;
		}

		if (BodyRear.Part != null && CompareObj == BodyRear.Part.gameObject)
		{
			return BodyRear;
		}

		if (WingRight.Part != null && CompareObj == WingRight.Part.gameObject)
		{
			return WingRight;
		}

		if (WingLeft.Part != null && CompareObj == WingLeft.Part.gameObject)
		{
			return WingLeft;
		}

		if (WingInnerFlapRight.Part != null && CompareObj == WingInnerFlapRight.Part.gameObject)
		{
			return WingInnerFlapRight;
		}

		if (WingInnerFlapLeft.Part != null && CompareObj == WingInnerFlapLeft.Part.gameObject)
		{
			return WingInnerFlapLeft;
		}

		if (WingMiddleFlapRight.Part != null && CompareObj == WingMiddleFlapRight.Part.gameObject)
		{
			return WingMiddleFlapRight;
		}

		if (WingMiddleFlapLeft.Part != null && CompareObj == WingMiddleFlapLeft.Part.gameObject)
		{
			return WingMiddleFlapLeft;
		}

		if (WingOuterFlapRight.Part != null && CompareObj == WingOuterFlapRight.Part.gameObject)
		{
			return WingOuterFlapRight;
		}

		if (WingOuterFlapLeft.Part != null && CompareObj == WingOuterFlapLeft.Part.gameObject)
		{
			return WingOuterFlapLeft;
		}

		if (TailWingRight.Part != null && CompareObj == TailWingRight.Part.gameObject)
		{
			return TailWingRight;
		}

		if (TailWingLeft.Part != null && CompareObj == TailWingLeft.Part.gameObject)
		{
			return TailWingLeft;
		}

		if (TailWingRear.Part != null && CompareObj == TailWingRear.Part.gameObject)
		{
			return TailWingRear;
		}

		if (TailWingFlapRight.Part != null && CompareObj == TailWingFlapRight.Part.gameObject)
		{
			return TailWingFlapRight;
		}

		if (TailWingFlapLeft.Part != null && CompareObj == TailWingFlapLeft.Part.gameObject)
		{
			return TailWingFlapLeft;
		}

		if (TailWingFlapRear.Part != null && CompareObj == TailWingFlapRear.Part.gameObject)
		{
			return TailWingFlapRear;
		}

		if (LandingGearLeft.Part != null && CompareObj == LandingGearLeft.Part.gameObject)
		{
			return LandingGearLeft;
		}

		if (LandingGearRight.Part != null && CompareObj == LandingGearRight.Part.gameObject)
		{
			return LandingGearRight;
		}

		if (LandingGearFront.Part != null && CompareObj == LandingGearFront.Part.gameObject)
		{
			return LandingGearFront;
		}

		if (LandingGearLeft2.Part != null && CompareObj == LandingGearLeft2.Part.gameObject)
		{
			return LandingGearLeft2;
		}

		if (LandingGearRight2.Part != null && CompareObj == LandingGearRight2.Part.gameObject)
		{
			return LandingGearRight2;
		}

		if (LandingGearLeft3.Part != null && CompareObj == LandingGearLeft3.Part.gameObject)
		{
			return LandingGearLeft3;
		}

		if (LandingGearRight3.Part != null && CompareObj == LandingGearRight3.Part.gameObject)
		{
			return LandingGearRight3;
		}

		if (LandingGearLeft4.Part != null && CompareObj == LandingGearLeft4.Part.gameObject)
		{
			return LandingGearLeft4;
		}

		if (LandingGearRight4.Part != null && CompareObj == LandingGearRight4.Part.gameObject)
		{
			return LandingGearRight4;
		}

		if (WindowsFront.Part != null && CompareObj == WindowsFront.Part.gameObject)
		{
			return WindowsFront;
		}

		if (WindowsRear.Part != null && CompareObj == WindowsRear.Part.gameObject)
		{
			return WindowsRear;
		}

		if (FlightStickRight.Part != null && CompareObj == FlightStickRight.Part.gameObject)
		{
			return FlightStickRight;
		}

		if (FlightStickLeft.Part != null && CompareObj == FlightStickLeft.Part.gameObject)
		{
			return FlightStickLeft;
		}

		if (Propeller.Part != null && CompareObj == Propeller.Part.gameObject)
		{
			return Propeller;
		}

		if (Propeller2.Part != null && CompareObj == Propeller2.Part.gameObject)
		{
			return Propeller2;
		}

		if (Propeller3.Part != null && CompareObj == Propeller3.Part.gameObject)
		{
			return Propeller3;
		}

		if (Propeller4.Part != null && CompareObj == Propeller4.Part.gameObject)
		{
			return Propeller4;
		}

		foreach (PartData partData in EngineTurbine)
		{
			if (partData.Part != null && CompareObj == partData.Part.gameObject)
			{
				return partData;
			}
		}

		foreach (PartData partData in OtherMisc)
		{
			if (partData.Part != null && CompareObj == partData.Part.gameObject)
			{
				return partData;
			}
		}

		return null;
	}
}

public class PlanePartHandler : MonoBehaviour 
{
	public enum Axis
	{
		None,
		X,
		Y,
		Z
	}

	public enum Dir
	{
		Forward,
		Right,
		Backward,
		Left,
		Up,
		Down
	}

	/// <summary>
	/// Every named slot is expected to hold a PartData, since both GetPart and InvokeOnAllParts
	/// read a member of each slot without a null check.
	/// </summary>
	public PartStorage PlaneParts;
	/// <summary>
	/// Passed to every part at initialization, and its Rigidbody supplies TotalRigidbodyMass, so it
	/// must carry a Rigidbody before Start runs.
	/// </summary>
	public Transform RootPart;

	/// <summary>
	/// Set at the end of Start, so parts are never reset before they were initialized.
	/// </summary>
	private bool HasInitialized = false;
	/// <summary>
	/// The mass of the root part's rigidbody, set in Start; the lift of FlightHandler and
	/// AIFlightHandler scales with it.
	/// </summary>
	public float TotalRigidbodyMass
	{
		get;
		set;
	}

	public bool IsPlayerControlledPlane = false;
	public int UniquePlaneID;
	/// <summary>
	/// Maps GameObject instance IDs to PartData so repeated lookups skip the linear scan in
	/// GetPart.
	/// </summary>
	public Dictionary<int, PartData> CachedPartData = new Dictionary<int, PartData>();

	/// <summary>
	/// Static, so one value is shared by every plane handler in the scene.
	/// </summary>
	public static PlanePartCollisionHandler ActiveCollisionHandler
	{
		get;
		set;
	}

	public static AIPlanePartCollisionHandler ActiveAICollisionHandler
	{
		get;
		set;
	}

	private void OnEnable()
	{
		ResetDefaults();
	}

	/// <summary>
	/// Physics.gravity is global, so enabling any plane handler resets gravity for every physics
	/// object in the scene, not just this plane.
	/// </summary>
	private void ResetDefaults()
	{
		Physics.gravity = new Vector3(0, -9.81f, 0);
	}

	private void Update()
	{
		// Outside the Ingame state, parts of the player's plane receive no UpdatePart calls.
		if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
		{
			return;
		}

		if (IsPlayerControlledPlane == true)
		{
			InvokeOnAllParts("UpdatePart");
		}
	}

	/// <summary>
	/// Sent to every part, not only the landing gear slots.
	/// </summary>
	public void SetLandingGear(bool IsDown)
	{
		InvokeOnAllParts("SetLandingGear", new object[] { IsDown });
	}

	/// <summary>
	/// Returns the rigidbody produced by BreakPart, or null when the object is not a known part or
	/// BreakPart returns none. The rigidbody is handed to UnfreezeBrokenPart so it starts
	/// simulating on a physics step.
	/// </summary>
	public Rigidbody OnPartBreak(GameObject Part, int PlaneID, bool IsPlayer)
	{
		Rigidbody BrokenPartRigidbody = null;

		PartData Data = GetPartData(Part, PlaneID, IsPlayer);
		if (Data != null)
		{
			BrokenPartRigidbody = Data.BreakPart();
			if (BrokenPartRigidbody != null)
			{
				StartCoroutine(UnfreezeBrokenPart(BrokenPartRigidbody));
			}

			// These four slots are the only fatal ones, compared by reference against the stored
			// slots; losing the front body, tail, flaps, gear or other parts leaves the plane
			// flying.
			if (Data == PlaneParts.BodyMiddle ||
				Data == PlaneParts.BodyRear ||
				Data == PlaneParts.WingLeft ||
				Data == PlaneParts.WingRight)
			{
				// AI crashes go to the handler at index PlaneID, so PlaneID must be a valid index
				// into FlightHandlerList.
				if (IsPlayer == true)
				{
					// Plane outright crashing
					FlightManager.Instance.OnCrashed(FlightManager.CrashTypes.Other);
				}
				else
				{
					// Then its an AI plane, so break it
					AIFlightManager.Instance.FlightHandlerList[PlaneID].OnCrashed();
				}
				
			}
		}

		return BrokenPartRigidbody;
	}

	/// <summary>
	/// Waits for one FixedUpdate before making the body non-kinematic, so it joins the simulation
	/// on a physics step. Half a second later it switches the body to discrete collision detection.
	/// </summary>
	private IEnumerator UnfreezeBrokenPart(Rigidbody BrokenPartRigidbody)
	{
		if (BrokenPartRigidbody == null)
		{
			yield break;
		}

		yield return new WaitForFixedUpdate();
		BrokenPartRigidbody.isKinematic = false;
		yield return new WaitForSeconds(0.5f);
		BrokenPartRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
	}

	/// <summary>
	/// Checks the instance ID cache first and falls back to PartStorage.GetPart. Only non-null
	/// results are cached, so an object that is not a part is scanned again on every call.
	/// </summary>
	public PartData GetPartData(GameObject Part, int PlaneID, bool IsPlayer)
	{
		PartData Data;
		int PartID = Part.GetInstanceID();
		CachedPartData.TryGetValue(PartID, out Data);

		if (Data == null)
		{
			Data = PlaneParts.GetPart(Part);
			if (Data != null)
			{
				CachedPartData.Add(PartID, Data);
			}
		}

		return Data;
	}

	/// <summary>
	/// An object that is not a known part counts as not broken.
	/// </summary>
	public bool IsPartBroken(GameObject Part, int PlaneID, bool IsPlayer)
	{
		PartData Data = GetPartData(Part, PlaneID, IsPlayer);
		if (Data != null)
		{
			return Data.IsPartBroken;
		}

		return false;
	}

	public bool IsPartBroken(PartData Part)
	{
		if (Part != null)
		{
			return Part.IsPartBroken;
		}

		return false;
	}

	/// <summary>
	/// Calls the named method on every part, in this order: the named slots, then the turbines by
	/// index, then the misc list. For InitializePart one extra slot is appended. Start's three
	/// values become {RootPart, UniquePlaneID, IsPlayerControlledPlane, -1}. Named slots see -1 in
	/// that slot, turbine i sees i, and misc parts see -1.
	/// </summary>
	private void InvokeOnAllParts(string Func, object[] Param = null)
	{
		// Param must be non-null for InitializePart, since its length is read here.
		if (Func == "InitializePart")
		{
			// Append part ID
			object[] ExtendedParam = new object[Param.Length + 1];
			for (int i = 0; i < ExtendedParam.Length - 1; i++)
			{
				 ExtendedParam[i] = Param[i];
			}
			ExtendedParam[ExtendedParam.Length - 1] = -1;
			Param = ExtendedParam;
		}

		PartStorage parts = PlaneParts;

		parts.BodyFront.InvokePart(Func, Param);
		parts.BodyMiddle.InvokePart(Func, Param);
		parts.BodyRear.InvokePart(Func, Param);

		parts.WingRight.InvokePart(Func, Param);
		parts.WingLeft.InvokePart(Func, Param);

		parts.WingInnerFlapRight.InvokePart(Func, Param);
		parts.WingInnerFlapLeft.InvokePart(Func, Param);

		parts.WingMiddleFlapRight.InvokePart(Func, Param);
		parts.WingMiddleFlapLeft.InvokePart(Func, Param);

		parts.WingOuterFlapRight.InvokePart(Func, Param);
		parts.WingOuterFlapLeft.InvokePart(Func, Param);

		parts.TailWingRight.InvokePart(Func, Param);
		parts.TailWingLeft.InvokePart(Func, Param);
		parts.TailWingRear.InvokePart(Func, Param);

		parts.TailWingFlapRight.InvokePart(Func, Param);
		parts.TailWingFlapLeft.InvokePart(Func, Param);
		parts.TailWingFlapRear.InvokePart(Func, Param);

		parts.LandingGearLeft.InvokePart(Func, Param);
		parts.LandingGearRight.InvokePart(Func, Param);
		parts.LandingGearFront.InvokePart(Func, Param);

		parts.LandingGearLeft2.InvokePart(Func, Param);
		parts.LandingGearRight2.InvokePart(Func, Param);

		parts.LandingGearLeft3.InvokePart(Func, Param);
		parts.LandingGearRight3.InvokePart(Func, Param);

		parts.LandingGearLeft4.InvokePart(Func, Param);
		parts.LandingGearRight4.InvokePart(Func, Param);

		parts.WindowsFront.InvokePart(Func, Param);
		parts.WindowsRear.InvokePart(Func, Param);

		parts.FlightStickRight.InvokePart(Func, Param);
		parts.FlightStickLeft.InvokePart(Func, Param);

		parts.Propeller.InvokePart(Func, Param);
		parts.Propeller2.InvokePart(Func, Param);
		parts.Propeller3.InvokePart(Func, Param);
		parts.Propeller4.InvokePart(Func, Param);

		for (int i = 0; i < PlaneParts.EngineTurbine.Count; i++)
		{
			// The same array is mutated for each turbine, so any part that needs its index must
			// read it during the call. After the loop it is -1 again for the OtherMisc parts.
			if (Func == "InitializePart")
			{
				Param[Param.Length - 1] = i;
			}
			parts.EngineTurbine[i].InvokePart(Func, Param);
		}
		if (Func == "InitializePart")
		{
			Param[Param.Length - 1] = -1;
		}

		foreach (PartData OtherPart in parts.OtherMisc)
		{
			OtherPart.InvokePart(Func, Param);
		}
	}

	/// <summary>
	/// Parts are initialized first and then the root mass is read. HasInitialized is set last, so
	/// InstantRepair waits for both.
	/// </summary>
	private void Start()
	{
		InvokeOnAllParts("InitializePart", new object[] { RootPart, UniquePlaneID, IsPlayerControlledPlane});
		TotalRigidbodyMass = RootPart.GetComponent<Rigidbody>().mass;
		HasInitialized = true;
	}

	/// <summary>
	/// Restores global gravity and sends ResetDefaults with false to every part. Calls made before
	/// Start are ignored.
	/// </summary>
	public void InstantRepair()
	{
		if (HasInitialized == false)
		{
			return;
		}

		ResetDefaults();
		InvokeOnAllParts("ResetDefaults", new object[] { false });
	}

	public void UnfreezePlane()
	{
		InvokeOnAllParts("UnfreezePlane");
	}

	public void SetExplodeAmount(float Value)
	{
		InvokeOnAllParts("SetExplodeAmount", new object[] { Value });
	}
}
