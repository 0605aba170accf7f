/*
 * Holds the plane catalogue and drives the plane-select screen. Awake publishes Instance and
 * caches TotalPlanes from Planes.Count. Init records each select model's starting pose and creates
 * one icon per plane under the container. OnEnterPlaneSelection refreshes those icons and shows
 * the last-used plane's model. Init must run before UpdatePlaneList, which indexes the icons that
 * Init created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class PlaneManager : MonoBehaviour
{
    public static PlaneManager Instance;

	public enum CockpitReferences
	{
		Beluga,
		Airbus,
		Cessna,
		Default,
		SeaPlane
	}

	public List<PlaneInternalData> Planes = new List<PlaneInternalData> ();

	public GameObject PlaneSelectIconContainer;
	public GameObject PlaneSelectIconTemplate;
	public RightPlaneInfoHandler PlaneSelectRightInfo;
	public AutoScrollUntilTouched AutoScroller;
	public UICenterOnChild PlaneSelectCenterOnChild;
	public UITable PlaneSelectUITable;

	public int TotalPlanes { get; set; }

	/// <summary>
	/// Index into Planes that PartData.UpdatePart reads for the engine count and the flight
	/// handler. It is separate from SelectedPlaneID, which SelectPlane sets.
	/// </summary>
	public int CurrentPlane { get; set; }

	public int SelectedPlaneID { get; private set; }

	public Camera PlaneReflectionCamera;

	#region Generated Objects Cache
	private List<GameObject> GeneratedPlaneIcons = new List<GameObject>();
	#endregion

	void Awake ()
	{
		Instance = this;
		TotalPlanes = Planes.Count;
	}

	public void Init ()
    {
		SetOriginalPlanePositions ();
		GeneratePlaneList ();
    }

	public void OnEnterPlaneSelection ()
	{
		UpdatePlaneList ();
		SelectPlane (SaveDataManager.Instance.PlayerAnalytics.LastUsedPlaneID, false);
	}

	private void SetOriginalPlanePositions ()
	{
		foreach (PlaneInternalData TempPlaneData in Planes) {
			TempPlaneData.OriginalPos = TempPlaneData.PlaneSelectModel.transform.position;
			TempPlaneData.OriginalRot = TempPlaneData.PlaneSelectModel.transform.rotation;
		}
	}

	public void ResetPlanePositions ()
	{
		foreach (PlaneInternalData TempPlaneData in Planes) {
			// Restores the poses captured by SetOriginalPlanePositions; calling this before Init
			// would apply default property values instead.
			TempPlaneData.PlaneSelectModel.transform.position = TempPlaneData.OriginalPos;
			TempPlaneData.PlaneSelectModel.transform.rotation = TempPlaneData.OriginalRot;
		}
	}

	public void MarkSelectedPlane (int PlaneID)
	{
		SelectedPlaneID = PlaneID;
	}

    // Called from HangarPlaneScroller & PlaneSelectManager
	public void SelectPlane (int PlaneID, bool ManualSelection = true)
    {
		HideAllPlaneSelectPlanes ();

		// All models are hidden before the index is used, so an out-of-range ID throws after every
		// model is already hidden.
		PlaneInternalData PlanePickedData = Instance.Planes [PlaneID];
		PlanePickedData.PlaneSelectModel.SetActive (true);

		// We wont physically select a plane till the correct time
		MarkSelectedPlane (PlaneID);
    }

	/// <summary>
	/// Helps perfecting plane centering
	/// </summary>
	/// <param name="ObjTransform">Object transform.</param>
	private IEnumerator CenterOnNextFrame (Transform ObjTransform)
	{
		yield return new WaitForEndOfFrame ();
		PlaneSelectCenterOnChild.CenterOn (ObjTransform);
	}

	public void FinishedInitialCentering ()
	{
		PlaneSelectCenterOnChild.enabled = false;
		AutoScroller.Activate ();	// Start auto scroll
	}

	#region Plane Select Functions
	/// <summary>
	/// Generates the initial plane list
	/// </summary>
	private void GeneratePlaneList ()
	{
		// Whole seconds since GameManager.Instance.EpochStart; the cast drops the fraction.
		long Timestamp = (long)(DateTime.UtcNow - GameManager.Instance.EpochStart).TotalSeconds;

		for (int i = 0; i < TotalPlanes; i++) {
			// Create a new plane icon
			GameObject TempPlaneIcon = NGUITools.AddChild (PlaneSelectIconContainer, PlaneSelectIconTemplate);
			// Icons are stored in plane order, so UpdatePlaneList can reach each one by its plane
			// index.
			GeneratedPlaneIcons.Add (TempPlaneIcon);

			CalculatePlaneIconInfo (Timestamp, i, TempPlaneIcon);
		}

		// The table is laid out once, after all icons have been added.
		PlaneSelectUITable.Reposition ();
	}

	public void UpdatePlaneList ()
	{
		// GET TIMESTAMP FROM PHONE
		long Timestamp = (long)(DateTime.UtcNow - GameManager.Instance.EpochStart).TotalSeconds;
	
		for (int i = 0; i < TotalPlanes; i++) {
			CalculatePlaneIconInfo (Timestamp, i, GeneratedPlaneIcons [i]);
		}

		PlaneSelectUITable.Reposition ();
	}

	/// <summary>
	/// Every plane gets a white, undiscounted, usable icon with its short name in lower case; the
	/// timestamp is not read.
	/// </summary>
	public void CalculatePlaneIconInfo (long Timestamp, int PlaneID, GameObject PlaneSelectIcon)
	{
		Color TempColor = Color.white;
		string TempIcon = Planes [PlaneID].IconSpriteName;
		string TempPlaneName = Planes [PlaneID].PlaneShortName.ToLower ();
		bool IsDiscounted = false;

		int DiscountAmount = 0;

		bool IsUsable = true;

		PlaneSelectIcon.GetComponent<PlaneSelectIconDataHandler> ().SetValues (PlaneID, TempColor,
			TempIcon, TempPlaneName, IsDiscounted, Planes[PlaneID].PlaneSelectModel, IsUsable, DiscountAmount);
	}

	public void HideAllPlaneSelectPlanes ()
	{
		// Loops to TotalPlanes, which is fixed in Awake, rather than to the current list count.
		for (int i = 0; i < TotalPlanes; i++) {
			Planes [i].PlaneSelectModel.SetActive (false);
		}
	}
	#endregion

	#region Accessors

	public PlaneInternalData GetPlaneData (int ID)
	{
		return Planes [ID];
	}
	#endregion
}
