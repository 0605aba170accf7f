/*
 * Runs one level's lifecycle in a flight game: loading a mission, spawning collectable rings,
 * choosing spawn and destination airports, and tearing everything back down to the menu. Awake
 * publishes the component as the static Instance, which the other methods also use to reach
 * themselves. PrepareMission starts the LoadMission coroutine, which steps through the loading
 * screen, map readiness, plane and AI setup, rings, airports and timer before starting the flight.
 * LevelComplete ends through QuitLevel, RetryLevel runs QuitLevel and then PrepareMission, and
 * LevelFailed acts only while ActiveLevelState is Ingame. Context-menu methods generate ring
 * positions, preview them in the scene and copy edited positions back into
 * CollectableRingPositions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class LevelManager : MonoBehaviour {

    //	-------------------------------------------------

    public static LevelManager Instance;

    //	-------------------------------------------------

    public LevelManager() {
    }

    //	-------------------------------------------------

    public void RandomizeRingPositions(int LimitSorting = -1) {
        // Draws positions without replacement: each pick is removed from the source list, so no
        // position is chosen twice. For example, with 5 stored positions and LimitSorting 2, two
        // distinct random positions remain and the other three are discarded.
        List<Vector3> RandomizedPositions = new List<Vector3>();
        int InitialCount = CollectableRingPositions.Count;

        // A negative LimitSorting shuffles every position. A LimitSorting of zero leaves the list
        // empty.
        for (int i = 0; i < ((LimitSorting >= 0) ? LimitSorting : InitialCount); i++) {
            int SelectedID = Random.Range(0, CollectableRingPositions.Count);
            RandomizedPositions.Add(CollectableRingPositions[SelectedID]);

            CollectableRingPositions.RemoveAt(SelectedID); //This keeps us from getting repeats
        }

        // Positions that were not drawn are dropped, so after a limited call the pool is shorter
        // and later calls work from the reduced set.
        CollectableRingPositions = RandomizedPositions;
    }

    public bool DebugUnlockAllLevels;
	
	public int LevelsPerPage = 4;

	/// <summary>
	/// LoadMission reads only Levels[0], taking its spawn and destination airports from it.
	/// </summary>
	public List<LevelData> Levels = new List<LevelData>();
	public List<string> PageNames = new List<string>();

	public int DistanceFromDebug;

	//Flares
	public ProFlareBatch PrimaryProFlaresBatch;
	public ProFlareBatch MinimapProFlaresBatch;

	/// <summary>
	/// LoadMission fills its spawn points and goal positions and hands it to FlightManager as the
	/// loaded level. QuitLevel hides the parents of its spawn points.
	/// </summary>
	public LevelDataHandler CurLevelDataHandler;

	public enum TimeOfDay {
        Morning,
        Midday,
        Afternoon,
        Dusk,
        Night
    }

    public enum WeatherStates {
        Sunny,
        Clear,
        Cloudy,
        MinRain,
        MidRain,
        HeavyRain,
        ThunderStorms
    }

    public enum PlayerLevelStates {
        Menu,
        PlaneSelection,
        Loading,
        Ingame,
        Win,
        Fail
    }

    public enum FailureReason {
        Unknown,
        Crashed,
        TimeUp,
        OutOfBounds
    }
	
    /// <summary>
    /// Changed only through SetLevelState, which also sets the background loading priority.
    /// </summary>
    public PlayerLevelStates ActiveLevelState {
        get;
        private set;
    }

    /// <summary>
    /// Each LevelManager that wakes overwrites the static Instance, so the last one awakened is the
    /// one used.
    /// </summary>
    private void Awake() {
        Instance = this;
    }
	
    /// <summary>
    /// Entering Ingame logs a screen view and lowers Application.backgroundLoadingPriority to Low,
    /// which limits the time asynchronous loading takes per frame during play. Every other state
    /// restores Normal.
    /// </summary>
    public void SetLevelState(PlayerLevelStates NewLevelState) {
        if (NewLevelState == PlayerLevelStates.Ingame) {
            GoogleAnalytics.Instance.LogScreen("Ingame");

            Application.backgroundLoadingPriority = ThreadPriority.Low;
        } else {
            Application.backgroundLoadingPriority = ThreadPriority.Normal;
        }

        ActiveLevelState = NewLevelState;
    }

    /// <summary>
    /// Incremented by LevelFailed, alongside the saved PlayerAnalytics.TotalCrashes.
    /// </summary>
    public int TotalFailsThisSession {
        get;
        set;
    }

    //-------------------------------------------------

    public int LastBriefLevel {
        get;
        set;
    }

    public int ActiveLevelStage {
        get;
        set;
    }

    /// <summary>
    /// Index into Levels[0].DestinationAirport that LoadMission chose for this run.
    /// </summary>
    public int LastDestinationAirportID {
        get;
        set;
    }

    /// <summary>
    /// After SelectSpawnPoint runs, LoadMission reads this value as an index into both
    /// CurLevelDataHandler.SpawnPoints and Levels[0].SpawnAirports. LoadMission builds SpawnPoints
    /// in SpawnAirports order, so both lists share the same indices.
    /// </summary>
    public int SelectedSpawnAirportID {
        get;
        set;
    }

    /// <summary>
    /// Gates ring spawning in LoadMission and ring cleanup in CleanupStartingRings.
    /// </summary>
    public bool CollectableEnabled;

    public GameObject RingsButton;

    public LevelSuccessMessageHandler SuccessMessageHandler;

    /// <summary>
    /// Prefab that is instantiated for both the live rings and the editor preview rings.
    /// </summary>
    public GameObject CollectableRing;

    /// <summary>
    /// Layers that GenerateRandomRingPositions tests for overlap and for ground below a candidate
    /// position.
    /// </summary>
    public LayerMask RingCollisionLayers;

    public bool DifficultyChangedDuringLevel {
        get;
        set;
    }

    /// <summary>
    /// Pool of ring positions. RandomizeRingPositions reorders it and may shrink it, and the editor
    /// tools overwrite it.
    /// </summary>
    public List<Vector3> CollectableRingPositions = new List<Vector3>();
    /// <summary>
    /// Live rings spawned by LoadMission, in the same order as CollectableRingPositions. QuitLevel
    /// destroys them and clears the list.
    /// </summary>
    public List<GameObject> CollectableRings = new List<GameObject>();
    public List<GameObject> StartingCollectableRings = new List<GameObject>();

	public List <GameObject> DebugRingsInScene = new List <GameObject>();
	/// <summary>
	/// Parent object for both the live rings and the preview rings, created only when needed.
	/// </summary>
	private GameObject RingContainer;
	
	//	-------------------------------------------------

    public void SetWaterTriggerMode(bool IsTrigger) {
        // Without a loaded main map there are no water colliders to change.
        if (!MenuScreenManager.Instance.MainMap) {
            return;
        }

        WaterReferences LoadedMap = MenuScreenManager.Instance.MainMap.GetComponent<WaterReferences>();

        // LoadMission passes !IsSeaPlane, so the water colliders stay solid (non-trigger) only
        // when the current plane is a sea plane.
        if (LoadedMap != null) {
            foreach (BoxCollider CurWater in LoadedMap.WaterColliders) {
                CurWater.isTrigger = IsTrigger;
            }
        }
    }

    /// <summary>
    /// Reverses LoadMission. It saves play time, hides spawn airports, returns to the Menu state
    /// and closes the in-game screen. It also resets the plane, tutorials, markers and AI, hides
    /// the map and in-game objects, destroys rings and the jeep, and finally unpauses.
    /// </summary>
    public void QuitLevel() {
        #region Level Analytics

        SaveDataManager.Instance.PlayerAnalytics.TotalPlayTime += FlightManager.Instance.TotalTimeInLevel;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        #endregion

        // Each spawn point is a runway transform. Disabling its parent, the object LoadMission
        // compares against airport objects, hides that airport. Null entries are skipped.
        for (int i = 0; i < Instance.CurLevelDataHandler.SpawnPoints.Count; i++) {
            if (Instance.CurLevelDataHandler.SpawnPoints[i] != null) {
                Instance.CurLevelDataHandler.SpawnPoints[i].parent.gameObject.SetActive(false);
            }
        }

        Instance.SetLevelState(PlayerLevelStates.Menu);

        MenuScreenManager.Instance.CloseScreen(MenuScreenManager.ScreenNames.Ingame);
        GameManager.Instance.UpdateControlsIngame();
        GameManager.Instance.SetTopBarState(true);

        PlaneManager.Instance.HideAllPlaneSelectPlanes();

        FlightManager.Instance.ResetPlane();

        TutorialManager.Instance.ResetTutorials();

        MinimapManager.Instance.ClearAllMarkers();

        SoundManager.Instance.PlaySound (SoundManager.SoundList.MenuMusic, 1.0f, 1.0f, true);

        if (MenuScreenManager.Instance.MainMap != null) {
            MenuScreenManager.Instance.MainMap.SetActive(false);
        }

        List<GameObject> IngameObjects = MenuScreenManager.Instance.IngameOnlyObjects;
        foreach (GameObject CurIngameObj in IngameObjects) {
            CurIngameObj.SetActive(false);
        }
        AIFlightManager.Instance.SetAIActive(false);

        if (CollectableRings.Count > 0) {
            // Rings that were already destroyed compare equal to null in Unity and are skipped
            // before the list is cleared.
            for (int i = 0; i < CollectableRings.Count; i++) {
                if (CollectableRings[i] != null) {
                    Destroy(CollectableRings[i]);
                }
            }

            CollectableRings.Clear();
        }

        CleanupStartingRings();

        JeepDropManager.Instance.CleanupJeep();

        GameManager.Instance.TogglePause(false);
    }

    public void RetryLevel(bool SetRandomPlane = false) {
        // The current plane is read before QuitLevel resets the plane.
        int InitialPlane = PlaneManager.Instance.CurrentPlane;

        QuitLevel();

        // Keeps drawing until the result differs from the previous plane. With 3 planes and plane
        // 1 current, it loops until 0 or 2 comes up.
        if (SetRandomPlane) { //Randomize which plane the player uses
            int OldPlaneID = InitialPlane;

            while (InitialPlane == OldPlaneID) {
                InitialPlane = Random.Range(0, PlaneManager.Instance.Planes.Count);
            }
        }

        PrepareMission(InitialPlane);

        // Runs right after StartCoroutine returns, while LoadMission is paused at its first
        // end-of-frame wait. LoadMission itself later calls SelectPlane again with false.
        PlaneManager.Instance.SelectPlane(InitialPlane, true);

        SkyboxManager.Instance.ReSetTime();

        SaveDataManager.Instance.PlayerAnalytics.LastUsedPlaneID = InitialPlane;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
    }

    //	-------------------------------------------------
    //	-------------------------------------------------

    [ContextMenu("Add Ring Positions to scene")]
	public void AddRingsToScene ()
    {
		// Instantiates one preview ring per stored position under RingContainer and appends each
		// to DebugRingsInScene, so CopyRingsFromScene can read moved rings back by index.
		if (RingContainer == null)
        {
			RingContainer = new GameObject("Ring Container");
		}

		for (int i = 0; i < CollectableRingPositions.Count; i++)
        {
			DebugRingsInScene.Add((GameObject)(Instantiate (CollectableRing, CollectableRingPositions [i], Quaternion.identity)));
			DebugRingsInScene [DebugRingsInScene.Count - 1].transform.parent = RingContainer.transform;
		}
	}

	//	-------------------------------------------------

	[ContextMenu("Copy Ring Positions from scene")]
	public void CopyRingsFromScene ()
    {
        // The copy needs previews and positions to match one to one. Running AddRingsToScene twice
        // without removing the previews doubles DebugRingsInScene, and this check then refuses to
        // copy.
        if (DebugRingsInScene.Count != CollectableRingPositions.Count)
        {
            Debug.Log("Ring count does not match debug ring count in scene!");

            return;
        }

        for (int i = 0; i < DebugRingsInScene.Count; i++)
        {
            CollectableRingPositions[i] = DebugRingsInScene[i].transform.position;
        }
    }

    //	-------------------------------------------------

    [ContextMenu("Remove Rings from scene")]
    public void RemoveRingsFromScene()
    {
		for (int i = 0; i < DebugRingsInScene.Count; i++) {
			DestroyImmediate (DebugRingsInScene [i]);
			DestroyImmediate (RingContainer);
			RingContainer = null;
		}

		// Emptying the list lets the next AddRingsToScene start again at index 0.
		DebugRingsInScene.Clear ();

		if (RingContainer != null) {
			Destroy (RingContainer);
			RingContainer = null;
		}
	}

    //	-------------------------------------------------

    [ContextMenu("Generate Random Ring Positions")]
    public void GenerateRandomRingPositions ()
    {
		// Rejection sampling over an area 60000 by 60000 wide, at heights from 100 to 2000, until
		// 250 positions are accepted. A candidate is rejected if a 10-unit sphere around it
		// overlaps RingCollisionLayers, triggers included, or if a 100000-unit ray straight down
		// hits nothing on those layers.
		CollectableRingPositions.Clear ();

		for (int i = 0; i < 250; i++) {
			bool BadSpawn = false;

			Vector3 PosAttempt = new Vector3 (Random.Range (-30000, 30000), Random.Range (100, 2000), Random.Range (-30000, 30000));
			//Look for a problem
			BadSpawn = Physics.CheckSphere (PosAttempt, 10, RingCollisionLayers, QueryTriggerInteraction.Collide);
			if (!BadSpawn) {
				BadSpawn = !Physics.Raycast (PosAttempt, Vector3.down, 100000, RingCollisionLayers, QueryTriggerInteraction.Collide);
			}

			if (!BadSpawn) {
				CollectableRingPositions.Add (PosAttempt);
			}

			if (BadSpawn) {
				// Decrementing i retries the same slot, so the loop counts accepted positions
				// rather than attempts.
				i--;
			}
		}
	}

    //	-------------------------------------------------

    public void CleanupStartingRings()
    {
        // When collectables are off, StartingCollectableRings is left untouched.
        if (!Instance.CollectableEnabled)
        {
			return;
		}

		for (int i = 0; i < StartingCollectableRings.Count; i++) {
			Destroy (StartingCollectableRings [i]);
		}

		StartingCollectableRings.Clear ();
	}

    //	-------------------------------------------------

    public void PrepareMission(int PlaneID)
    {
        // Records the plane, resets tutorials and fades out the menu music, then hands off to
        // LoadMission. This call returns at once while loading continues over later frames.
        PlaneManager.Instance.CurrentPlane = PlaneID;

		TutorialManager.Instance.ResetTutorials();
        SoundManager.Instance.FadeOutAudio(SoundManager.SoundList.MenuMusic, false);

        StartCoroutine(LoadMission());
    }
	
    private IEnumerator LoadMission()
    {
        // WaitForSeconds runs on scaled time, so timeScale is reset to 1 first; otherwise the
        // 1.5-second wait below would stall if the game was left paused.
        Time.timeScale = 1.0f;

        yield return new WaitForEndOfFrame();

        MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.Loading, true);

		yield return new WaitForSeconds(1.5f);

        Instance.SetLevelState(PlayerLevelStates.Loading);

        // A pending interstitial is shown during loading only when one is ready; otherwise the
        // InterstitialWanted flag stays set.
        if (GameManager.Instance.InterstitialWanted)
        {
            if (AdMob_Manager.Instance.IntIsReady) {
                AdMob_Manager.Instance.LoadInterstitial(true, true);
                GameManager.Instance.InterstitialWanted = false;
            }
        }

        yield return new WaitForEndOfFrame();

		SkyboxManager.Instance.SetTimeAsWanted();

        // Polls once per frame until the map chunks report ready, and only then activates the main
        // map.
        while (!MapChunkManager.Instance.IsPreMapReady)
        {
            yield return null;
        }

        MenuScreenManager.Instance.MainMap.SetActive(true);

        yield return new WaitForEndOfFrame();

        PlaneManager.Instance.SelectPlane(PlaneManager.Instance.CurrentPlane, false); //Sets Appropriate Runway

        AIFlightManager.Instance.SetAIActive(true);

        yield return new WaitForEndOfFrame();

        List<GameObject> IngameObjects = MenuScreenManager.Instance.IngameOnlyObjects;
        foreach (GameObject CurIngameObj in IngameObjects) {
            if (CurIngameObj != null) {
                CurIngameObj.SetActive(true);
            } else {
                Debug.Log("MenuScreenManager has a null object in the IngameObjects list!");
            }
        }

        // Spawns rings only for those still uncollected out of 100. With 37 collected, 63
        // positions are drawn, 63 rings are instantiated with RingID 0 to 62, and a pool of 63
        // minimap markers is built from the same reduced position list.
        if (CollectableEnabled) {
            RandomizeRingPositions(100 - SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected);

            if (RingContainer == null) {
                RingContainer = new GameObject("Ring Container");
            }

            // Requires RandomizeRingPositions to have left at least this many positions in the
            // pool.
            for (int i = 0; i < (100 - SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected); i++) {
                CollectableRings.Add((GameObject)(Instantiate(CollectableRing, CollectableRingPositions[i], Quaternion.identity)));
                // Indexing by i assumes CollectableRings started empty, which its initializer and
                // QuitLevel's Clear ensure.
                CollectableRings[i].transform.parent = RingContainer.transform;
                CollectableRings[i].GetComponent<CollectableHandler>().RingID = i;
            }
			
            MinimapManager.Instance.CreateMarkerPool(MinimapManager.MarkerType.Collectable, (100 - SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected), CollectableRingPositions, MinimapManager.MarkerSprites.GoldRing);
        }

        List<Transform> SpawnPositions = new List<Transform>();

        int SpawnAirportID = 0;

        // Hides every spawn airport and its runway marker, and configures its lights. Each
        // airport's spawn transform is taken from the forward position unless its mode is Reverse,
        // so SpawnPoints follows SpawnAirports order.
        while (SpawnAirportID < Levels[0].SpawnAirports.Count) {
            Levels[0].SpawnAirports[SpawnAirportID].Obj.SetActive(false);
            Levels[0].SpawnAirports[SpawnAirportID].Obj.GetComponent<RunwayData>().RunwayPos.gameObject.SetActive(false);


            switch (Levels[0].SpawnAirports[SpawnAirportID].RunwayMode) {
                    default:
                        {
                            SpawnPositions.Add(Levels[0].SpawnAirports[SpawnAirportID].Obj.GetComponent<RunwayData>().SpawnPosFwd);
                            break;
                        }
                    case (RunwayLightFlash.RunwayModes.Reverse):
                        {
                            SpawnPositions.Add(Levels[0].SpawnAirports[SpawnAirportID].Obj.GetComponent<RunwayData>().SpawnPosBkwd);
                            break;
                        }
            }

            Levels[0].SpawnAirports[SpawnAirportID].Obj.GetComponent<RunwayLightFlash>().SetColor(Levels[0].SpawnAirports[SpawnAirportID].RunwayLightColor);
            Levels[0].SpawnAirports[SpawnAirportID].Obj.GetComponent<RunwayLightFlash>().SetRunwayMode(Levels[0].SpawnAirports[SpawnAirportID].RunwayMode);

            SpawnAirportID++;
        }

        // SelectSpawnPoint runs only after SpawnPoints is filled, and its choice is read back
        // below through SelectedSpawnAirportID.
        CurLevelDataHandler.SpawnPoints = SpawnPositions;
        CurLevelDataHandler.SelectSpawnPoint();
		
        List<Transform> DestPositions = new List<Transform>();

        int DestAirportID = 0;

        // Destinations other than the spawn airport are hidden, but they keep their runway marker
        // active and are collected as goal positions. The spawn airport is recognised by comparing
        // each destination object with the parent of the selected spawn transform.
        while (DestAirportID < Levels[0].DestinationAirport.Count) {
            if (Levels[0].DestinationAirport[DestAirportID].Obj == CurLevelDataHandler.SpawnPoints[SelectedSpawnAirportID].parent.gameObject) {
                DestAirportID++;

                continue;
            }

            Levels[0].DestinationAirport[DestAirportID].Obj.SetActive(false);
            Levels[0].DestinationAirport[DestAirportID].Obj.GetComponent<RunwayData>().RunwayPos.gameObject.SetActive(true);

            DestPositions.Add(Levels[0].DestinationAirport[DestAirportID].Obj.GetComponent<RunwayData>().RunwayPos);

            Levels[0].DestinationAirport[DestAirportID].Obj.GetComponent<RunwayLightFlash>().SetColor(Levels[0].DestinationAirport[DestAirportID].RunwayLightColor);
            Levels[0].DestinationAirport[DestAirportID].Obj.GetComponent<RunwayLightFlash>().SetRunwayMode(Levels[0].DestinationAirport[DestAirportID].RunwayMode);

            DestAirportID++;
        }

        // A destination that shares this parent with the spawn airport, or that is the spawn
        // airport itself, is rejected by the draw below.
        Transform PreviousRunwayParent = Instance.Levels [0].SpawnAirports [SelectedSpawnAirportID].Obj.transform.parent;

        int TotalDestinations = Levels[0].DestinationAirport.Count;

        int SelectedRunway = -1;

        // With more than 3 destinations, one is drawn at random until it passes both checks. For
        // example, with 5 destinations and 2 under the spawn's parent, the loop repeats until one
        // of the other 3 comes up. With 3 or fewer, index 0 is used without any check.
        if (Levels[0].DestinationAirport.Count > 3) {
			while (SelectedRunway < 0 ||
	                Levels[0].DestinationAirport[SelectedRunway].Obj.transform.parent == PreviousRunwayParent ||
	                Levels[0].DestinationAirport[SelectedRunway].Obj == Levels[0].SpawnAirports[SelectedSpawnAirportID].Obj)
			{
				//Random selection
				SelectedRunway = Random.Range(0, TotalDestinations);
			}
        } else {
            SelectedRunway = 0;

			Debug.Log ("Not enough DestinationAirports set to safely select a random airport! Make sure you didn't forget to setup destinations for this mission!");
        }

		LastDestinationAirportID = SelectedRunway;
		// Only the chosen spawn and destination airports are reactivated after all of them were
		// hidden above.
		Levels [0].SpawnAirports [SelectedSpawnAirportID].Obj.SetActive (true);
		Levels [0].DestinationAirport [SelectedRunway].Obj.SetActive (true);

		FlightManager.Instance.CurrentTargetDestination = Levels [0].DestinationAirport [SelectedRunway].Obj.transform.position;

		MinimapManager.Instance.CreateMarker(
			MinimapManager.MarkerType.LandingZone,
			Levels [0].DestinationAirport [SelectedRunway].Obj.transform.position, 0.0f, new Vector3 (1.75f, 1.75f, 1.75f),
			new Color (1.0f, 1.0f, 1.0f, 0.9f), 
			true, false, true, MinimapManager.MarkerStates.Hidden,
			MinimapManager.MarkerSprites.LandingZone, MinimapManager.MarkerSprites.DefaultOffScreen);

		CurLevelDataHandler.GoalPositions = DestPositions;

		FlightManager.Instance.LoadedLevelPrefab = CurLevelDataHandler;

		// The timer always receives the level's total time, but it only runs when the level is
		// timed.
		TimerManager.Instance.TimeRemaining = FlightManager.Instance.LoadedLevelPrefab.TotalLevelTime;
		if (FlightManager.Instance.LoadedLevelPrefab.IsLevelTimed) {
			TimerManager.Instance.SetTimerRunning (true, false);
		} else {
			TimerManager.Instance.SetTimerRunning (false, false);
		}

        Instance.SetWaterTriggerMode(!PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].IsSeaPlane);

        // An interstitial still flagged as visible at this point is cancelled and flagged as
        // wanted again.
        if (AdMob_Manager.Instance.IntWantedVisible) {
            GameManager.Instance.InterstitialWanted = true;
            AdMob_Manager.Instance.CancelInterstitial();
        }

		PrimaryProFlaresBatch.ForceRefresh(true);
		
        yield return new WaitForEndOfFrame();

        // Last loading step: swaps the loading UI for the in-game UI, then starts the flight.
        MenuScreenManager.Instance.CloseAllScreens(false);
        MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.Ingame, true);

        FlightManager.Instance.StartLevel();

        // A control mode of None, which LevelFailed sets, opens the control selection screen and
        // pauses tutorials.
        if (GameManager.Instance.ActiveControlMode == GameManager.ControlModes.None)
        {
            MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.ControlSelection, false);
            TutorialManager.Instance.SetTutorialsPaused(true);
        }

        yield return new WaitForEndOfFrame();

        // The AI starts one frame after the player's level has started.
        AIFlightManager.Instance.StartLevel();
    }

    //	-------------------------------------------------

    public void OutOfTime() {
        // Control is taken away before the level is failed with TimeUp.
        FlightManager.Instance.IsControllable = false;

        LevelFailed(FailureReason.TimeUp);
    }

    //	-------------------------------------------------

    public void LevelComplete() {
		// Counts and saves the completion before the rest of the end-of-level steps. QuitLevel at
		// the end sets the state to Menu, so Win lasts only for the duration of this call.
		SaveDataManager.Instance.PlayerAnalytics.TotalCompleted++;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        GameManager.Instance.InterstitialWanted = true;

        #region Sounds

        SoundManager.Instance.StopSound(SoundManager.SoundList.PullUpWarn);
        SoundManager.Instance.StopSound(SoundManager.SoundList.FireAlarm);
        SoundManager.Instance.StopSound(SoundManager.SoundList.ClockAlarm);
        SoundManager.Instance.StopSound(SoundManager.SoundList.Alarm1);
        SoundManager.Instance.StopSound(SoundManager.SoundList.Alarm2);
        SoundManager.Instance.StopSound(SoundManager.SoundList.TerrainWarn);

        #endregion

        if (FlightManager.Instance != null) {
            FlightManager.Instance.IsControllable = false;
        }

        Instance.SetLevelState(PlayerLevelStates.Win);

        MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.Pass, true);

        GoogleAnalytics.Instance.LogEvent("Level Completed", "(" + ((GameManager.Instance.ActiveControlMode == GameManager.ControlModes.Accelerometer) ? "tilt" : "joystick") + ")", "(Total Plays: " + SaveDataManager.Instance.PlayerAnalytics.TotalPlays + ") (Total Completed: " + SaveDataManager.Instance.PlayerAnalytics.TotalCompleted + ")", 0);
        // The passenger count is random, from 0 up to but not including the plane's Seats value.
        SuccessMessageHandler.SetLevelEndStats(Random.Range(0, PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].Seats), TimerManager.Instance.TimeRemaining, PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].PlaneShortName);

        QuitLevel();
    }

    //	-------------------------------------------------

    public void LevelFailed(FailureReason FailReason = FailureReason.Unknown, bool ShowScreen = true) {
        // Once ShowScreen moves the state to Fail, later calls are ignored, so one level counts
        // one failure. With ShowScreen false the state stays Ingame, and each further call counts
        // again.
        if (Instance.ActiveLevelState != PlayerLevelStates.Ingame) {
            return;
        }

        GoogleAnalytics.Instance.LogEvent("Level Failed", "(" + ((GameManager.Instance.ActiveControlMode == GameManager.ControlModes.Accelerometer) ? "tilt" : "joystick") + ") (" + ((FlightManager.Instance.HasMadeValidLandingTouchDown) ? "touchdown true" : "touchdown false") + ")", FailReason.ToString(), 0);

        if (ShowScreen) {
            GameManager.Instance.SetTopBarState(true);
        }

        #region Sounds

        SoundManager.Instance.StopSound(SoundManager.SoundList.PullUpWarn);
        SoundManager.Instance.StopSound(SoundManager.SoundList.FireAlarm);
        SoundManager.Instance.StopSound(SoundManager.SoundList.ClockAlarm);
        SoundManager.Instance.StopSound(SoundManager.SoundList.Alarm1);
        SoundManager.Instance.StopSound(SoundManager.SoundList.Alarm2);
        SoundManager.Instance.StopSound(SoundManager.SoundList.TerrainWarn);

        #endregion

        if (FlightManager.Instance != null) {
            FlightManager.Instance.IsControllable = false;
        }

        TotalFailsThisSession++;
        SaveDataManager.Instance.PlayerAnalytics.TotalCrashes++;
        // Resetting the control mode to None makes the next LoadMission open the control selection
        // screen.
        GameManager.Instance.ActiveControlMode = GameManager.ControlModes.None;
        
        GameManager.Instance.InterstitialWanted = true;

        if (ShowScreen) {
            Instance.SetLevelState(PlayerLevelStates.Fail);
        }

        if (ShowScreen) {
            MenuScreenManager.Instance.OpenScreen(MenuScreenManager.ScreenNames.Fail, true);
        }

        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        if (ShowScreen) {
            DisplayShortFailureReason.Instance.SetShortFailReason(FailReason);
            DisplayFailTips.Instance.SetFailTipsReason(FailReason);
        }
    }
	
    //	-------------------------------------------------
}
