/*
 * Holds the flight state of the active plane for one level and applies the level's flight rules.
 * Awake sets a static singleton and builds a small pool of stopped explosion effects. StartLevel
 * first calls ResetPlane, which clears flags, timers and cockpit controls, and then sets the
 * starting flags and hands off to the active FlightHandler. While the level state is Ingame,
 * Update switches gravity and wheel friction on IsControllable and tracks distance, no-fly time,
 * chatter and time spent airborne. It then fails or completes the level, or forces an engine
 * malfunction. Most members index FlightHandlerList and PlaneManager.Planes with
 * PlaneManager.Instance.CurrentPlane, so both lists must line up with the plane indices.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Serializable so that its values can be edited in the inspector through
/// FlightManager.PlaneSettings.
/// </summary>
[System.Serializable]
public class GlobalPlaneConfig
{
    [Header("Simple settings")]
    public float GroundHitForceForGroundCrash = 10000;
    public float MinLimitAltitude = 2000;
    public float MaxLimitAltitude = 10000;
    [Header("Cooldown before showing a new alert after a previous one")]
    public float AlertCooldownTime = 5f;
    public float PitchAutoResetSpeed = 1f;
    public float RollAutoResetSpeed = 1f;
}

public class FlightManager : MonoBehaviour 
{
    /// <summary>
    /// OnCrashed and DelayedFailLevel use this to pick a crash sound and a failure reason. Other
    /// and Water both report Crashed, and OutOfTime reports TimeUp.
    /// </summary>
    public enum CrashTypes
    {
        Water,
        OutOfTime,
        ShotDown,
        Other
    }

    /// <summary>
    /// UpdateDistanceFromDest measures DistanceFromDest against this point.
    /// </summary>
    public Vector3 CurrentTargetDestination { get; set; }

    /// <summary>
    /// Set in Awake. If more than one FlightManager wakes, the last one to wake is kept.
    /// </summary>
    public static FlightManager Instance;

    public LayerMask GroundLayerMask;
    public Material ActiveWaypointMaterial;
    public Material InactiveWaypointMaterial;
    public Material CollectedWaypointMaterial;
    public GlobalPlaneConfig PlaneSettings;
    public GameObject SplashEffect;
    public GameObject FireEffect;

    float Angle;

    public bool IsCrashed { get; set; }
    public bool IsControllable { get; set; }
    public bool IsInNoFlyZone { get; set; }
    public bool IsOverWater { get; set; }
    public bool IsOnGround { get; set; }
    public bool IsEngineStarted { get; set; }
    public bool IsLowAltitudeAlertActive { get; set; }
    public bool IsInLandingZone { get; set; }
    public int CurFlightStage { get; set; }
    public bool IsDoorLocked { get; set; }
    public bool IsComsActive { get; set; }
    public bool IsSeatbeltActive { get; set; }
    public bool IsElectricEnabled { get; set; }
    public bool IsElectricLocked { get; set; }
    public bool IsBacklightEnabled { get; set; }
    public bool IsLandingGearDown { get; set; }
    public bool IsDrivingGearForward { get; set; }
    public bool HasLeftGround { get; set; }
    public bool HasTouchedJoystick { get; set; }
    public float FlightSpeed { get; set; }
    public float GroundHitForce { get; set; }
    public bool BonusStarCollected { get; set; }
    public float Altitude { get; set; }
    public float PrevAltitude { get; set; }
    public float FixedAltitude { get; set; }
    public float PrevFixedAltitude { get; set; }
    /// <summary>
    /// Grows only while the plane is controllable and off the ground. Only ResetPlane clears it, so
    /// it adds up every airborne stretch of the level before it is compared with
    /// WantedMalfunctionTime.
    /// </summary>
    public float TimeOffGround { get; set; }

    public MenuButtonHandler SpecialButtonHandler;

    public PhysicMaterial FakeWheelPhysicsMaterial;

    /// <summary>
    /// Counts real seconds through unscaledDeltaTime, so double speed does not make it run faster.
    /// </summary>
    public float TotalTimeInLevel { get; private set; }
    public float TimeInNoFlyZone { get; private set; }
    public float BreakForceMultiplier = 1f;
    /// <summary>
    /// Seconds of scaled time the plane may spend beyond the 95000-unit boundary before the level
    /// fails.
    /// </summary>
    public float NoFlyZoneTime = 10f;

    public bool HasMadeValidLandingTouchDown { get; private set; }

    public int TotalChainedCrashes { get; set; }

    /// <summary>
    /// ResetPlane sets this to a random value between 60 and 240 seconds of airborne time.
    /// </summary>
    public float WantedMalfunctionTime { get; set; }

    public bool IsMalfunctionActive { get; set; }
    /// <summary>
    /// A random index from 0 up to TotalEngines minus 1, or 0 when the plane has no engines.
    /// </summary>
    public int MalfunctionEngineID { get; set; }

    public LevelDataHandler LoadedLevelPrefab { get; set; }

    /// <summary>
    /// Indexed by PlaneManager.Instance.CurrentPlane, so its order must match PlaneManager.Planes.
    /// </summary>
    public List<FlightHandler> FlightHandlerList = new List<FlightHandler>();

    /// <summary>
    /// DelayedFailLevel destroys every entry and then clears the list.
    /// </summary>
    public List<GameObject> ActiveSplashEffects { get; set; }

    float TimeRemaningToGetAltitude;
    float TargetAltitude;

    float TimeSinceLastChatter;
    /// <summary>
    /// ResetPlane sets this to 0. The first Ingame frame therefore passes the delay check without
    /// playing any chatter and only picks the first real 10 to 40 second delay.
    /// </summary>
    float RandChatterDelay;

    bool DebugHasCalledPlaneMalfunction;

    public float DistanceFromDest { get; private set; }

    public int CurExplosionPoolID { get; set; }

    public List<GameObject> ExplosionPool { get; set; }
    /// <summary>
    /// Number of explosion objects CreatePooledExplosions makes.
    /// </summary>
    int MaxExplosionPool = 3;

    void Awake()
    {
        // Must be assigned before CreatePooledExplosions, because that method reads FireEffect
        // through Instance.
        Instance = this;

        ActiveSplashEffects = new List<GameObject>();
        ExplosionPool = new List<GameObject>();
        CreatePooledExplosions();
    }

    // Create the pool of explosion prefabs
    void CreatePooledExplosions()
    {
        // Makes MaxExplosionPool copies of FireEffect at the origin. Each copy's particle system
        // is stopped together with its children, so none plays until it is used.
        for(int i = 0; i < MaxExplosionPool; i++)
        {
            // Instantiate the prefab
            GameObject NewExplosionEffect = (GameObject) GameObject.Instantiate(Instance.FireEffect, Vector3.zero, Quaternion.identity);

            // Don't play on awake
            NewExplosionEffect.GetComponent<ParticleSystem>().Stop(true); 

            // Add this created explosion to the pool.
            ExplosionPool.Add(NewExplosionEffect);
        }
    }

    /// <summary>
    /// Does nothing outside Ingame. Otherwise it takes the straight-line distance from the active
    /// plane's cached position to CurrentTargetDestination.
    /// </summary>
    public void UpdateDistanceFromDest()
    {
        // Don't update if we are in the menu.
        if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame) { return; }

        // Update the variable by comparing the current destination and player position.
        DistanceFromDest = Vector3.Distance(FlightHandlerList[PlaneManager.Instance.CurrentPlane].CachedPlanePosition, CurrentTargetDestination);
    }

    /// <summary>
    /// Multiplies by 4 and rounds to the displayed value. For example, a FixedAltitude of 12.6
    /// gives 50.4, which shows as 50.
    /// </summary>
    public int GetPublicFixedAltitude()
    {
        return Mathf.RoundToInt(FixedAltitude * 4);
    }

    /// <summary>
    /// Same scaling as GetPublicFixedAltitude, applied to Altitude instead.
    /// </summary>
    public int GetPublicAltitude()
    {
        return Mathf.RoundToInt((Altitude * 4));
    }

    /// <summary>
    /// Returns the settings of the current plane. MaxRoll from these settings limits the roll
    /// checks further down.
    /// </summary>
    public PlaneConfig GetActivePlaneConfig()
    {
        return PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].PlaneSettings;
    }

    public bool IsDoubleSpeedActive { get; set; }

    /// <summary>
    /// Sets double speed to the given value instead of flipping it.
    /// </summary>
    public void ToggleDoubleSpeed(bool Force)
    {
        IsDoubleSpeedActive = Force;
        UpdateTimescaleDoubleSpeed();
    }

    public void ToggleDoubleSpeed()
    {
        // Flips the flag. The new time scale is applied only under the rule in
        // UpdateTimescaleDoubleSpeed.
        IsDoubleSpeedActive = IsDoubleSpeedActive ? false : true;
        UpdateTimescaleDoubleSpeed();
    }

    public void UpdateTimescaleDoubleSpeed()
    {
        // Leaves the time scale alone when it is below 1, for example 0 while paused. The flag is
        // still stored and takes effect the next time this runs with a scale of 1 or more.
        if (Time.timeScale >= 1f)
        {
            Time.timeScale = IsDoubleSpeedActive ? 2f : 1f;
        }
    }

    /// <summary>
    /// Marks the malfunction, starts the timer, logs the failure and sounds the alarm, then picks
    /// the failing engine. Random.Range with int arguments excludes the upper bound, so 4 engines
    /// give an ID from 0 to 3.
    /// </summary>
    public void StartPlaneMalfunction()
    {
        IsMalfunctionActive = true;

        // Timer.
        TimerManager.Instance.SetTimerRunning(true, true);
        MessageLogManager.Instance.AddMessage("Critial engine failure!", MessageLogManager.MessageType.Critical, false);

        // Alarm.
        SoundManager.Instance.PlaySound(SoundManager.SoundList.FireAlarm, 1f, 0.5f, true);

        if (PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].TotalEngines > 0)
        {
            MalfunctionEngineID = UnityEngine.Random.Range(0, PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].TotalEngines);
        }
        else
        {
            MalfunctionEngineID = 0;
        }
    }

    /// <summary>
    /// Every step is skipped until the level state is Ingame.
    /// </summary>
    void Update()
    {
        // Wait until initialized.
        if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame) { return; }

        // Debug.
        if(Input.GetKeyDown(KeyCode.K))
        {
            // The K key forces a malfunction even when the plane is not controllable.
            StartPlaneMalfunction();
        }

        // Plane movement handling and fake wheel friction.
        if (IsControllable)
        {
            // Physics.gravity is global and affects every rigidbody. Normal gravity and
            // frictionless fake wheels apply while the player has control. Once control is lost,
            // gravity doubles and wheel friction rises to 0.5, which brings the plane down and
            // stops it.
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            FakeWheelPhysicsMaterial.dynamicFriction = 0f;
        }
        else
        {
            Physics.gravity = new Vector3(0f, -19.62f, 0f);
            FakeWheelPhysicsMaterial.dynamicFriction = .5f;
        }

        UpdateDistanceFromDest();

        // Update minimap plane for the active plane.
        if(PlaneManager.Instance.CurrentPlane >= 0)
        {
            MinimapManager.Instance.SetMarkerLocation(MinimapManager.MarkerType.SelfMarker, 0, FlightHandlerList[PlaneManager.Instance.CurrentPlane].CachedPlanePosition);
        }

        if (IsControllable)
        {
            CheckInNoFlyZone();

            // Chatter.
            TimeSinceLastChatter += Time.deltaTime;
            // A delay of 0 (straight after ResetPlane) only picks a new delay. After that, chatter
            // plays once every 10 to 40 seconds.
            if (TimeSinceLastChatter >= RandChatterDelay)
            {
                if(RandChatterDelay > 0f)
                {
                    SoundManager.Instance.PlayChatter();
                }
                RandChatterDelay = UnityEngine.Random.Range(10f, 40f);
                TimeSinceLastChatter = 0f;
            }

            // Timers.
            TotalTimeInLevel += Time.unscaledDeltaTime;

            // If timer is too high, crash the plane.
            if(IsInNoFlyZone)
            {
                // The warning is logged again every frame while the plane stays out of bounds.
                // With NoFlyZoneTime at 10 and 3.4 seconds elapsed, it shows 7s, because 6.6
                // rounds to 7.
                TimeInNoFlyZone += Time.deltaTime;

                // Notify player that he's out of bounds.
                MessageLogManager.Instance.AddMessage("You're leaving the map! Failure in (" + Mathf.RoundToInt(NoFlyZoneTime - TimeInNoFlyZone).ToString() + "s)", MessageLogManager.MessageType.Critical, false);

                // Clearing IsControllable stops this whole block from the next frame on, so
                // LevelFailed is called only once.
                if (TimeInNoFlyZone >= NoFlyZoneTime)
                {
                    LevelManager.Instance.LevelFailed(LevelManager.FailureReason.OutOfBounds, true);
                    IsControllable = false;
                }
            }

            // Any contact with the ground inside the landing zone completes the level. After that,
            // IsControllable is false, so the completion does not repeat.
            if (IsInLandingZone && IsOnGround)
            {
                LevelManager.Instance.LevelComplete();
                IsControllable = false;
            }

            // Forcing a malfunction after a while of being in air.
            if(!IsOnGround)
            {
                TimeOffGround += Time.deltaTime;
                // IsMalfunctionActive stays true until ResetPlane, so this forced malfunction
                // happens at most once per level.
                if(TimeOffGround >= WantedMalfunctionTime && !IsMalfunctionActive)
                {
                    StartPlaneMalfunction();
                }
            }
        }
    }

    /// <summary>
    /// The order matters here. ResetPlane clears the flags, including IsControllable and
    /// IsOnGround, and the assignments below then set the starting values. A play is counted and
    /// saved before anything else runs.
    /// </summary>
    public void StartLevel()
    {
        // Analytics.
        SaveDataManager.Instance.PlayerAnalytics.TotalPlays++;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);

        // Reset the plane.
        ResetPlane();

        // Change the player state.
        LevelManager.Instance.SetLevelState(LevelManager.PlayerLevelStates.Ingame);

        // Update the controls pane.
        GameManager.Instance.UpdateControlsIngame();

        // Show game UI.
        GameManager.Instance.SetTopBarState(false);

        // Set acceerometer angle if enabled.
        AccelerometerManager.Instance.SetCalibrationAngle(); // Set the accelerometer offset to current rotation.

        // The plane starts parked, with the gear down, the engine off and control given to the
        // player.
        IsOnGround = true;
        IsLandingGearDown = true;
        IsControllable = true;
        IsEngineStarted = false;
        IsDoorLocked = false;
        IsDrivingGearForward = true;
        TargetAltitude = 0f;

        // Begin this plane's hangar task.
        FlightHandlerList[PlaneManager.Instance.CurrentPlane].StartLevel();

        // Bind the minimap player transform to the selected plane.
        MinimapManager.Instance.PlayerTransform = FlightHandlerList[PlaneManager.Instance.CurrentPlane].SelfRigidbody.transform;
        MinimapManager.Instance.UpdatingEnabled = true;

        // Put the camera in first person mode asap (weird bug).
        CameraFollow.Instance.ResetCamera();

        // Starting a new jeep dropping task (choppa follow + jeep delive)
        JeepDropManager.Instance.SpawnJeep();

        // Set states for buttons that aren't triggering events but are visual.
        MenuScreenManager.Instance.UpdateButtonStateHandlers();
    }

    /// <summary>
    /// Returns all shared state to its pre-level values and resets the active plane. It leaves
    /// IsControllable false, so StartLevel or GivePlayerControl must hand control back.
    /// </summary>
    public void ResetPlane()
    {
        // cheaty but necessary.
        GameManager.Instance.SetPrimaryRenderPlane(false);

        // Reset plane model positions.
        PlaneManager.Instance.ResetPlanePositions();

        // Reset states.
        IsCrashed = false;
        IsControllable = false;
        IsInNoFlyZone = false;
        IsOverWater = false;
        IsOnGround = false;
        IsInLandingZone = false;
        HasLeftGround = false;
        HasTouchedJoystick = false;
        HasMadeValidLandingTouchDown = false;
        IsMalfunctionActive = false;
        IsElectricLocked = false;
        IsElectricEnabled = true;
        IsBacklightEnabled = false;
        BonusStarCollected = false;
        CurFlightStage = 0;
        RandChatterDelay = 0f;
        Angle = 110f;
        // A new random airborne time is chosen for the forced malfunction on each reset.
        WantedMalfunctionTime = UnityEngine.Random.Range(60f, 240f);

        // Turns double speed off. The time scale returns to 1 only if it is already 1 or higher.
        ToggleDoubleSpeed(false);

        // Stop voice clip.
        SoundManager.Instance.StopChatter();

        // Disable spray.
        if (WaterSprayerManager.Instance != null)
        {
            WaterSprayerManager.Instance.SetWaterSpray(false);
            WaterSprayerManager.Instance.WaterLevel = 1f;
            WaterSprayerManager.Instance.HasLoggedOutOfWater = false;
        }

        // Reset speed and related.
        FlightSpeed = 0f;
        GroundHitForce = 0f;

        // Reset altitude and related.
        Altitude = 0f;
        PrevAltitude = 0f;
        FixedAltitude = 0f;
        PrevFixedAltitude = 0f;
        TimeOffGround = 0f;

        // Reset timers.
        TotalTimeInLevel = 0f;
        TimeInNoFlyZone = 0f;

        // Set default state for cockpit.
        SetComsState(false);
        SetDoorState(false, false); // Make sure no locked items are overwritten.
        // IsOnGround was just cleared, so this forces the forward gear and logs no message.
        SetDrivingGearState(true);
        // Not manual, so it makes no sound and logs nothing. It returns early if the gear is
        // already down.
        SetLandingGearState(true, false);
        SetSeatbeltState(false, false);
        // With Manual false, this skips the IsControllable check (which is false at this point)
        // and logs nothing.
        SetEngine(false, false);

        if(ThrottleStateHandler.Instance != null)
        {
            ThrottleStateHandler.Instance.SetThrottle(0f, ThrottleStateHandler.ThrottleType.Left);
            ThrottleStateHandler.Instance.SetThrottle(0f, ThrottleStateHandler.ThrottleType.Right);
            ThrottleStateHandler.Instance.SetThrottle(0f, ThrottleStateHandler.ThrottleType.Middle);
        }

        if(Joystick_NGUI.Instance != null)
        {
            Joystick_NGUI.Instance.ResetPosition();
        }

        // The plane-specific reset and the marker need a valid plane index.
        if (PlaneManager.Instance.CurrentPlane >= 0)
        {
            // Reset the plane position system.
            FlightHandlerList[PlaneManager.Instance.CurrentPlane].ResetPlane();

            // Create an updated marker for this plane.
            MinimapManager.Instance.CreateMarker(MinimapManager.MarkerType.SelfMarker, FlightHandlerList[PlaneManager.Instance.CurrentPlane].CachedPlanePosition, 0f, Vector3.one, Color.white, true, false, false, MinimapManager.MarkerStates.Hidden, MinimapManager.MarkerSprites.SelfMarker, MinimapManager.MarkerSprites.SelfMarker);

            // A toggle-style special button sends its event only once. Otherwise the button sends
            // again when it is released.
            if (FlightHandlerList[PlaneManager.Instance.CurrentPlane].SpecialIsToggle)
            {
                SpecialButtonHandler.SendAgainOnRelease = false;
            }
            else
            {
                SpecialButtonHandler.SendAgainOnRelease = true;
            }

            // This Updates the state of all attached buttons.
            MenuScreenManager.Instance.UpdateButtonStateHandlers();
        }

        // Hide the respawn button in case it was on.
        RespawnButtonManager.Instance.SetRespawnButtonActive(false);
    }

    /// <summary>
    /// Both starting-pose getters pass the request to the loaded level prefab. LoadedLevelPrefab
    /// must be set before they are called.
    /// </summary>
    public Vector3 GetStartingPosition()
    {
        return LoadedLevelPrefab.GetStartingPosition();
    }

    public Quaternion GetStartingRotation()
    {
        return LoadedLevelPrefab.GetStartingRotation();
    }

    /// <summary>
    /// Maps the saved quality level to the camera far clip range: Low gives 50000, Mid 75000 and
    /// High 100000. Any other value leaves the range as it is.
    /// </summary>
    public void QualitySettingsChanged()
    {
        // Call this manually since no event and metsa slow.
        GameManager.QualityLevels QualityLevel = SaveDataManager.Instance.PlayerSettings.QualityLevel;

        switch (QualityLevel)
        {
            case GameManager.QualityLevels.Low:
                CameraFollow.Instance.SetFarClipRange(50000);
                break;
            case GameManager.QualityLevels.Mid:
                CameraFollow.Instance.SetFarClipRange(75000);
                break;
            case GameManager.QualityLevels.High:
                CameraFollow.Instance.SetFarClipRange(100000);
                break;
        }
    }

    public void GivePlayerControl()
    {
        IsControllable = true;
    }

    /// <summary>
    /// Acts only on the first crash while the player has control. IsCrashed blocks repeats until
    /// ResetPlane clears it.
    /// </summary>
    public void OnCrashed(CrashTypes CrashReason = CrashTypes.Other)
    {
        if (!IsCrashed)
        {
            if (IsControllable)
            {
                // Done before plane actually crashes.
                ToggleEngine(true);
                LevelManager.Instance.SetWaterTriggerMode(true); // Pointless when water crash but more logic.

                // Use an active render, not a pooled cam.
                GameManager.Instance.SetPrimaryRenderPlane(true);

                // Enable respawn button.
                RespawnButtonManager.Instance.SetRespawnButtonActive(true);

                // Anti alert.
                LevelManager.Instance.SetWaterTriggerMode(true);
                MessageLogManager.Instance.AddMessage("Major collision! Plane wrecked!", MessageLogManager.MessageType.Critical, false);

                // Mark as crashed.
                IsCrashed = true;
                IsControllable = false;

                // The coroutine reports the failure after the end of the frame, so the crash
                // effects start first.
                StartCoroutine(DelayedFailLevel(CrashReason));
            }
        }
    }

    /// <summary>
    /// Plays a sound for the crash reason and waits for the end of the frame. It then forces the
    /// time scale, and the value restored after a pause, to 1, which also cancels double speed.
    /// Finally it removes the splashes, detaches the pooled explosions and fails the level with the
    /// mapped reason.
    /// </summary>
    public IEnumerator DelayedFailLevel(CrashTypes CrashReason)
    {
        // Delay for effects before failing a level.
        float RealtimeDelay = 0f;

        int RandVal = UnityEngine.Random.Range(0, 3);

        switch(CrashReason)
        {
            case CrashTypes.Other:
                break;
            case CrashTypes.OutOfTime:
                SoundManager.Instance.PlaySound(SoundManager.SoundList.ClockAlarm, 1f, 1f, false);
                break;
            case CrashTypes.Water:
                SoundManager.Instance.PlaySound(SoundManager.SoundList.WaterCrash, 1f, 1f, false);
                break;
            case CrashTypes.ShotDown:
                break;
        }

        // Wait a frame.
        yield return new WaitForEndOfFrame();

        Time.timeScale = 1f;
        GameManager.Instance.TimeScalePrePause = 1f;

        // Destroy all water splash instances.
        foreach (GameObject CurSplashEffect in ActiveSplashEffects)
        {
            Destroy(CurSplashEffect);
        }

        // Unparent the particles so that the pooler stays connected to the prefab.
        foreach (GameObject CurExplosionEffect in ExplosionPool)
        {
            // The explosions are detached so they are not destroyed along with whatever they were
            // attached to.
            CurExplosionEffect.transform.parent = null;
        }

        ActiveSplashEffects.Clear();

        switch(CrashReason)
        {
            case CrashTypes.Other:
                LevelManager.Instance.LevelFailed(LevelManager.FailureReason.Crashed);
                break;
            case CrashTypes.OutOfTime:
                LevelManager.Instance.LevelFailed(LevelManager.FailureReason.TimeUp);
                break;
            case CrashTypes.Water:
                LevelManager.Instance.LevelFailed(LevelManager.FailureReason.Crashed);
                break;
            case CrashTypes.ShotDown:
                break;
        }
    }

    /// <summary>
    /// The boundary is a sphere of 95000 units around the world origin. For example, a plane 96000
    /// units out enters the no-fly zone on every frame it stays there.
    /// </summary>
    void CheckInNoFlyZone()
    {
        // If is too far
        if (Vector3.Distance(FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane].CachedPlanePosition, Vector3.zero) >= 95000f)
        {
            OnEnterNoFlyZone();
        }

        // If second condition is true and flag is enabled.
        else if (IsInNoFlyZone)
        {
            OnExitNoFlyZone();
        }
    }

    public void OnEnterNoFlyZone()
    {
        IsInNoFlyZone = true;
    }

    /// <summary>
    /// Clearing the timer means that each return inside the boundary restarts the full
    /// NoFlyZoneTime countdown.
    /// </summary>
    public void OnExitNoFlyZone()
    {
        IsInNoFlyZone = false;
        TimeInNoFlyZone = 0f;
    }

    /// <summary>
    /// Plays a wheel sound when the gear is down and a scraping sound when it is up. A gear-up
    /// landing also logs a warning.
    /// </summary>
    public void OnPlaneGrounded()
    {
        // Grounded.
        IsOnGround = true;

        // Transmit to the SFX script.
        SoundManager.Instance.PlaySound(IsLandingGearDown ? SoundManager.SoundList.WheelBrushing : SoundManager.SoundList.StopPlaneScrapingAir, 1f, 1f, false);

        if (!IsLandingGearDown)
        {
            MessageLogManager.Instance.AddMessage("Landed without lowering landing gear! Lower landing gear to allow ground turning!", MessageLogManager.MessageType.Warning, false);
        }

        MenuScreenManager.Instance.UpdateButtonStateHandlers();
    }

    /// <summary>
    /// Reverse gear is only allowed on the ground, so lifting off forces the forward gear.
    /// </summary>
    public void OnPlaneLiftOff()
    {
        // No longer on ground.
        IsOnGround = false;
        IsDrivingGearForward = true;

        MenuScreenManager.Instance.UpdateButtonStateHandlers();
    }

    /// <summary>
    /// Player toggles work only while the plane is controllable. A forced call always stops the
    /// engine, whatever the current state.
    /// </summary>
    public void ToggleEngine(bool ForceStoppedByScript = false)
    {
        if(!(ForceStoppedByScript) && !IsControllable) { return; }

        // Turn it on or off.
        if (ForceStoppedByScript)
        {
            IsEngineStarted = false;
        }
        else
        {
            IsEngineStarted = IsEngineStarted ? false : true;
        }

        // Print a message in the status log.
        MessageLogManager.Instance.AddMessage(IsEngineStarted ? "Engine started" : "Engine stopped", MessageLogManager.MessageType.Normal, true);

        // Transmit to the SFX script.
        FlightHandlerList[PlaneManager.Instance.CurrentPlane].UpdateEngineSFXState();
    }

    /// <summary>
    /// A manual change is refused while the plane is not controllable, and only a manual change is
    /// logged. Script calls always apply.
    /// </summary>
    public void SetEngine(bool State, bool Manual)
    {
        if(Manual)
        {
            if(!IsControllable)
            {
                return;
            }
        }

        IsEngineStarted = State;

        if(Manual)
        {
            MessageLogManager.Instance.AddMessage(IsEngineStarted ? "Engine started" : "Engine stopped", MessageLogManager.MessageType.Normal, true);
        }

        // Needed since this can be called in hangar and the handler hasn't been initialized.
        if(PlaneManager.Instance.CurrentPlane >= 0)
        {
            // The sound update is skipped while no plane is selected.
            FlightHandlerList[PlaneManager.Instance.CurrentPlane].UpdateEngineSFXState();
        }
    }

    /// <summary>
    /// The Manual argument is not read. The state is stored as given.
    /// </summary>
    public void SetDoorState(bool State, bool Manual)
    {
        IsDoorLocked = State;
    }

    public void SetComsState(bool State)
    {
        IsComsActive = State;
    }

    /// <summary>
    /// The Manual argument is not read. The state is stored as given.
    /// </summary>
    public void SetSeatbeltState(bool State, bool Manual)
    {
        IsSeatbeltActive = State;
    }

    /// <summary>
    /// While airborne, the gear is forced forward and nothing is logged, whatever State asks for.
    /// </summary>
    public void SetDrivingGearState(bool State)
    {
        // Can't set reverse in air.
        IsDrivingGearForward = IsOnGround ? State : true;

        if (IsOnGround)
        {
            MessageLogManager.Instance.AddMessage(State ? "Forward gear set" : "Reverse gear set", MessageLogManager.MessageType.Normal, true);
        }
    }

    /// <summary>
    /// Returns at once when nothing would change. Planes without landing gear always stay
    /// gear-down. For example, a manual request to raise the gear on such a plane logs a warning,
    /// and the part and the flag both stay down.
    /// </summary>
    public void SetLandingGearState(bool State, bool Manual = true)
    {
        if (IsLandingGearDown == State)
        {
            return;
        }
        
        bool HasLandingGear = PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].HasLandingGear;

        // Play sound if player is manually setting.
        if (HasLandingGear)
        {
            // If manual, log it.
            if(Manual)
            {
                MessageLogManager.Instance.AddMessage(State ? "Landing gear lowered" : "Landing gear raised", MessageLogManager.MessageType.Normal, true);
            }

            // If true when manual.
            if(Manual)
            {
                SoundManager.Instance.PlaySound(State ? SoundManager.SoundList.LowerGear : SoundManager.SoundList.RaiseGear, 1f, 1f, false);
            }
        }

        // If plane doesn't have landing gear, log it.
        else if(Manual)
        {
            MessageLogManager.Instance.AddMessage("The landing gear of this plane cannot be raised!", MessageLogManager.MessageType.Warning, false);
        }

        // Set plane part state.
        FlightHandlerList[PlaneManager.Instance.CurrentPlane].SelfPlanePartHandler.SetLandingGear(HasLandingGear ? State : true);

        // If plane has landing gear, set it's new state, otherwise stays true
        IsLandingGearDown = HasLandingGear ? State : true;
    }

    /// <summary>
    /// Once a call has locked the electrics, every later call is ignored until ResetPlane clears
    /// IsElectricLocked. The lock applies after the given state is stored.
    /// </summary>
    public void SetElectricState(bool State, bool Locked = false)
    {
        if(IsElectricLocked)
        {
            return;
        }

        IsElectricLocked = Locked;
        IsElectricEnabled = State;
    }

    public void SetBacklightState(bool State)
    {
        IsBacklightEnabled = State;
    }

    // Returns Degrees in -180 to 180 format.
    public float GetFixedDegrees(float Angle)
    {
        // Brings the angle into the range 0 to 360, then shifts values above 180 down by 360. For
        // example, 370 becomes 10, 190 becomes -170, -90 stays -90, and 360 becomes 0. The result
        // lies between just above -180 and 180.
        while (Angle < 0 ) { Angle += 360; }
        while (Angle > 360) { Angle -= 360; }
        if (Angle > 180) { Angle -= 360; }

        return Angle;
    }

    // Check if the current X Rotation is allowed.
    public bool IsValidPitch(float XRotation)
    {
        // Every pitch is currently accepted.
        return true;
    }

    // Check if the current Y Rotation is allowed.
    public bool IsValidYaw(float YRotation)
    {
        // Only an angle that normalises to exactly 180 fails. For example, 540 becomes 180 and
        // returns false.
        return Mathf.Abs(GetFixedDegrees(YRotation)) < 180f;
    }

    // Check if the current Z Rotation is allowed.
    public bool IsValidRoll(float ZRotation, int Direction)
    {
        // Direction 1 checks the angle against +MaxRoll. Any other value checks it against
        // -MaxRoll.
        return Direction == 1 ? GetFixedDegrees(ZRotation) < GetActivePlaneConfig().MaxRoll : GetFixedDegrees(ZRotation) > -GetActivePlaneConfig().MaxRoll;
    }

    // Get (from 0 to 1) value for the roll rotation. Used by the ailerons to know wich amount of lift per move.
    public float GetRollPercent(float ZRotation, int Direction)
    {
        // For example, with a MaxRoll of 60, Z 30 and Direction 1 give 0.5, and Z 330 (which is
        // -30) with Direction -1 also gives 0.5. Rolling the other way clamps the result to 0.
        return Mathf.Clamp(Direction == 1 ? GetFixedDegrees(ZRotation) / GetActivePlaneConfig().MaxRoll : GetFixedDegrees(ZRotation) / -GetActivePlaneConfig().MaxRoll, 0f, 1f);
    }
}
