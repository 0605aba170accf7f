/*
 * Hosts the shared AI flight state and helpers: editor context-menu tools that place, read back,
 * clear and randomly generate waypoint positions; a small explosion pool; and the level-start
 * routine that shuffles a copy of the waypoints into spawn locations and resets every AI handler.
 * During play, AI handlers draw spawns from that shrinking list through GetRandomUnoccupiedSpawn
 * and targets through GetTargetDestination. Angle helpers fold euler angles into a signed range so
 * pitch, yaw and roll can be checked against plane limits. Awake must run before Start, because it
 * creates the lists that the pool fill writes to.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIFlightManager : MonoBehaviour {
#region Singleton
	/// <summary>
	/// Set in Awake, so the last instance to wake is the one every caller reaches.
	/// </summary>
	public static AIFlightManager Instance;
#endregion

	public float BreakForceMultiplier = 1.0f;
	public LayerMask GroundLayerMask;
	public float AISpeedAdjustmentFactor = 0.5f;
	public GlobalPlaneConfig GlobalAIPlaneSettings;
	public float GlobalTeleportCooldown;

	//Waypoint
	public GameObject AIWaypointEditorObject;
	/// <summary>
	/// Created lazily by AddAIWaypointsToScene and used only as the parent for spawned editor
	/// markers.
	/// </summary>
	GameObject AIWaypointContainer;
	public List<GameObject> AIWaypointsInScene = new List<GameObject>();
	public List<Vector3> AIWaypointPositions = new List<Vector3>();
	public LayerMask AIWaypointCollisionLayers;

	void Awake() {
		Instance = this;

		ExplosionPool = new List<GameObject>();
		ActiveSplashEffects = new List<GameObject>();
	}

	void Start () {
		CreatePooledExplosions();
	}

	//Waypoint
	[ContextMenu("Add AI waypoints to scene")]
	public void AddAIWaypointsToScene() {
		//Check for empty
		if(AIWaypointContainer == null) {
			AIWaypointContainer = new GameObject("Ring Container");
		}

		//Loop through each indice
		for(int i = 0; i < AIWaypointPositions.Count; i++) {
			// Markers are appended without clearing first, so running this twice leaves two
			// markers per position; the new marker is always the last entry, which the next line
			// parents.
			AIWaypointsInScene.Add((GameObject)GameObject.Instantiate(AIWaypointEditorObject, AIWaypointPositions[i], Quaternion.identity));
			AIWaypointsInScene[AIWaypointsInScene.Count - 1].transform.parent = AIWaypointContainer.transform;
		}
	}

	[ContextMenu("Copy AI waypoints from scene")]
	public void CopyAIWaypointsFromScene() {
		//Check if counts are the same
		if(AIWaypointsInScene.Count != AIWaypointPositions.Count) {
			Debug.Log("Ring count does not match debug ring count in scene!");
			return;
		}

		//Loop through each indice
		for(int i = 0; i < AIWaypointsInScene.Count; i++) {
			AIWaypointPositions[i] = AIWaypointsInScene[i].transform.position;
		}
	}

	[ContextMenu("Remove AI waypoints from scene")]
	public void RemoveAIWaypointsFromScene() {
		//Loop through each
		for(int i = 0; i < AIWaypointsInScene.Count; i++) {
			DestroyImmediate(AIWaypointsInScene[i]);
			DestroyImmediate(AIWaypointContainer);
			AIWaypointContainer = null;
		}
		AIWaypointsInScene.Clear();

		//One last backup
		if (AIWaypointContainer != null) {
			Destroy(AIWaypointContainer);
			AIWaypointContainer = null;
		}
	} [ContextMenu("Generate Random AI waypoints")]
	public void GenerateRandomAIWaypointPositions() {
		AIWaypointPositions.Clear();
		// A rejected point decrements i, so the loop runs until 1000 points are accepted or
		// 100000 points were tried. Points span ±70000 on X and Z at height 25000. A point needs
		// nothing on the layers within 10 units and a hit within 100000 straight down.
		for(int i = 0, Tries = 0; i < 1000 && Tries < 100000; i++, Tries++) {
			bool inValidPoint = false;
			// Random.Range with int arguments excludes the maximum, so X and Z are whole numbers
			// from -70000 to 69999.
			Vector3 checkPosition = new Vector3(Random.Range(-70000,70000),25000,Random.Range(-70000,70000));
			//First check for no valid sphere
			inValidPoint = Physics.CheckSphere(checkPosition, 10.0f, AIWaypointCollisionLayers, QueryTriggerInteraction.Collide);
			//Fallback: No parallel object hit
			if(!inValidPoint) inValidPoint = !Physics.Raycast(checkPosition, -Vector3.up, 100000, AIWaypointCollisionLayers, QueryTriggerInteraction.Collide);
			if(!inValidPoint) {
				AIWaypointPositions.Add(checkPosition);
			}
			if(inValidPoint) {i--;}
		}
    }

	//Pooled explosions
	int MaxExplosionPool = 2;
	public List<GameObject> ExplosionPool { get; set; }
	public int CurExplosionPoolID { get; set; }
	/// <summary>
	/// Fills the pool with MaxExplosionPool copies of the fire effect, parked at the origin with
	/// their particles and child particles stopped until used.
	/// </summary>
	void CreatePooledExplosions() {
		for(int i = 0; i < MaxExplosionPool; i++) {
			GameObject NewExplosion = (GameObject)GameObject.Instantiate(FlightManager.Instance.FireEffect, Vector3.zero, Quaternion.identity);
			NewExplosion.GetComponent<ParticleSystem>().Stop(true);
			ExplosionPool.Add(NewExplosion);
		}
	}

	//Active FX
	public List<GameObject> ActiveSplashEffects { get; set; }

	public List<AIFlightHandler> FlightHandlerList = new List<AIFlightHandler>();

	void Update() {
		if(LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
			return; //Not ingame no updates

		// The cooldown only falls while in game and is not clamped, so it keeps going below zero.
		GlobalTeleportCooldown -= Time.deltaTime;
	}

	public void SetAIActive(bool IsActive) {
		for(int i = 0; i < FlightHandlerList.Count; i++) {
			FlightHandlerList[i].gameObject.SetActive(IsActive);
		}
	}

	public List<Vector3> RemainingAIPlaneSpawnLocations { get; set; }

	public void StartLevel() {
		//Reset last used spawn positions
		//Randomize spawn points
		RemainingAIPlaneSpawnLocations = new List<Vector3>(AIWaypointPositions);

		List<Vector3> ShuffledRemainingAIplaneSpawnLocations = new List<Vector3>();
		// Both names refer to the same list, so each step appends a random element and removes it
		// from its old slot, moving it to the end; with [A,B,C] and index 0 the list becomes
		// [B,C,A], and the count never changes.
		ShuffledRemainingAIplaneSpawnLocations = RemainingAIPlaneSpawnLocations;
		int NumRemainingSpawns = RemainingAIPlaneSpawnLocations.Count;
		for(int i = 0; i < NumRemainingSpawns; i++) { //Just different index they're same count
			int RandomRemainingIndex = Random.Range(0,(NumRemainingSpawns)); //Same count as above atm
			ShuffledRemainingAIplaneSpawnLocations.Add(RemainingAIPlaneSpawnLocations[RandomRemainingIndex] );
			ShuffledRemainingAIplaneSpawnLocations.RemoveAt(RandomRemainingIndex); //Remove the old location one
		}

		for(int i = 0; i < FlightHandlerList.Count; i++) {
			FlightHandlerList[i].ResetPlane();
			FlightHandlerList[i].StartLevel();
		}

		MinimapManager.Instance.ClearMarkers(MinimapManager.MarkerType.AIPlane);
		// One minimap marker per AI handler, recreated each level after the old markers are
		// cleared.
		MinimapManager.Instance.CreateMarkerPool(MinimapManager.MarkerType.AIPlane, FlightHandlerList.Count, null, MinimapManager.MarkerSprites.SelfMarker);
	}

	//Settings
	#region Settings
	public PlaneConfig GetAIPlaneConfig(int PlaneID = 0) {
		return PlaneManager.Instance.Planes[PlaneID].PlaneSettings;
	}
	#endregion

	#region Common functions
	/// <summary>
	/// Takes one location out of the remaining list, so each spawn is used at most once per level;
	/// the list must hold at least one entry or the first index lookup fails.
	/// </summary>
	public Vector3 GetRandomUnoccupiedSpawn() {
		//Get player plane
		Vector3 PlayerPlanePosition = FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane].CachedPlanePosition;

		Vector3 CalculatedSpawn = RemainingAIPlaneSpawnLocations[0];

		// Only X and Z count toward the 15000 limit, so height differences from the player are
		// ignored.
		for(int i = 0; i < RemainingAIPlaneSpawnLocations.Count; i++) {
			//Check distance
			if(Vector3.Distance(new Vector3(RemainingAIPlaneSpawnLocations[i].x, 0 ,RemainingAIPlaneSpawnLocations[i].z), new Vector3(PlayerPlanePosition.x , 0 ,PlayerPlanePosition.z) ) <= 15000) {
				//Check for ground below
				RaycastHit pHit = new RaycastHit();
				if (Physics.Raycast(RemainingAIPlaneSpawnLocations[i], -Vector3.up, out pHit, 50000, GroundLayerMask, QueryTriggerInteraction.Ignore))
				{
					// Ground height plus 1000: a location at y 25000 with ground 20000 below gives
					// 6000, so the spawn height is random between 6000 and 25000.
					float StartHeight = RemainingAIPlaneSpawnLocations[i].y - pHit.distance + 1000;
					CalculatedSpawn =  new Vector3(RemainingAIPlaneSpawnLocations[i].x, Random.Range(StartHeight, RemainingAIPlaneSpawnLocations[i].y), RemainingAIPlaneSpawnLocations[i].z);
					RemainingAIPlaneSpawnLocations.RemoveAt(i);
					return CalculatedSpawn;
				}
			}
		}

		//Fallback: Return first
		CalculatedSpawn =  new Vector3(RemainingAIPlaneSpawnLocations[0].x, RemainingAIPlaneSpawnLocations[0].y, RemainingAIPlaneSpawnLocations[0].z);
		// No nearby location had ground below, so the first entry is used at its stored height.
		RemainingAIPlaneSpawnLocations.RemoveAt(0);
		return CalculatedSpawn;

	} public Vector3 GetTargetDestination(Vector3 Position, Quaternion Rotation) {
		//1. Get user plane position
		Vector3 PlayerPlanePosition = FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane].CachedPlanePosition;
		//2. Get all waypoints within distance
        for (int i = 0; i < AIWaypointPositions.Count; i++)
        {
            // The first waypoint in list order that is within 10000 horizontally of the player
            // wins.
            if (Vector3.Distance(new Vector3(AIWaypointPositions[i].x, 0, AIWaypointPositions[i].z), new Vector3(PlayerPlanePosition.x, 0, PlayerPlanePosition.z)) <= 10000f)
            {
                //3. Set waypoint as target, swap position
                Vector3 TargetPosition = AIWaypointPositions[i];
                //Randomize array
                int NewTargetPos = Random.Range(0, AIWaypointPositions.Count);
                // Swapping the chosen waypoint to a random slot changes the search order, so later
                // calls are less likely to return the same point.
                Vector3 swapPos = AIWaypointPositions[NewTargetPos];
                AIWaypointPositions[NewTargetPos] = AIWaypointPositions[i];
                AIWaypointPositions[i] = swapPos;
                return TargetPosition;
            }
        }

        //3. Value fallback
        return PlayerPlanePosition;
    }

	/// <summary>
	/// Folds any angle into -180 to 180: -190 becomes 170, 370 becomes 10, 270 becomes -90, while
	/// 540 ends at 180.
	/// </summary>
	public float GetFixedDegrees(float Angle) {
		while(Angle < 0) { Angle+=360; }
		while(Angle > 360) { Angle-=360; }
		if(Angle > 180) { Angle -= 360; }

		return Angle;
	}

	public bool IsValidPitch(float XRotation) {
        // Any pitch is accepted.
        return true;
    }

    public bool IsValidYaw(float YRotation) {
		// After folding, only exactly 180 gives false.
		return Mathf.Abs(GetFixedDegrees(YRotation)) < 180;
	}

	public bool IsValidRoll(float ZRotation, int Direction) {
		// Direction 1 checks the roll is under MaxRoll; any other value checks it is above
		// -MaxRoll, using the settings of plane 0.
		return Direction == 1 ? GetFixedDegrees(ZRotation) < GetAIPlaneConfig().MaxRoll : GetFixedDegrees(ZRotation) > -GetAIPlaneConfig().MaxRoll;
	}

	public float GetRollPercent(float ZRotation, int Direction) {
		// With MaxRoll 60, a roll of 30 at Direction 1 or -30 at another Direction both give 0.5;
		// rolls toward the other side clamp to 0.
		return Mathf.Clamp01(Direction == 1 ? GetFixedDegrees(ZRotation) / GetAIPlaneConfig().MaxRoll : GetFixedDegrees(ZRotation) / -GetAIPlaneConfig().MaxRoll);
	}
	#endregion
}
