using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlightHandler : MonoBehaviour
{
    /// <summary>
    /// The main <see cref="Rigidbody"/> used to control the flight physics.
    /// </summary>
    public Rigidbody SelfRigidbody;
    /// <summary>
    /// The transform whos position defines the plane's center of mass.
    /// </summary>
    public Transform CenterOfMassTransform;
    /// <summary>
    /// The extra local position added onto the camera when directed to look at the main <see cref="Rigidbody"/> attached to this <see cref="GameObject"/>.
    /// </summary>
    public float CameraXAdjust = 0;
    public float CameraYAdjust = 0;
    public float CameraZAdjust = 0;
    /// <summary>
    /// The <see cref="AudioSource"/> used to play the wind SFX, its volume and pitch is adjusted based on speed.
    /// </summary>
    public AudioSource WindSource;
    /// <summary>
    /// The <see cref="AudioSource"/> used to play the engine SFX, its volume and pitch is adjusted based on speed.
    /// </summary>
    public AudioSource EngineSource;
    /// <summary>
    /// The first trail of 2 trails rendered which represent the wing tips creating visible wings tips trails at high speeds.
    /// </summary>
    public TrailRenderer LeftTrail;
    /// <summary>
    /// The second trail of 2 trails rendered which represent the wing tips creating visible wings tips trails at high speeds.
    /// </summary>
    public TrailRenderer RightTrail;
    /// <summary>
    /// The shared trail material used to fade the wing tip trails out at low speeds and fade in at high speeds.
    /// </summary>
    public Material TrailMaterial;
    /// <summary>
    /// The cached last <see cref="GroundHit"/> used to check the altitude when on the ground or flying above it.
    /// </summary>
    RaycastHit GroundHit;
    /// <summary>
    /// A shorthand reference to the <see cref="FlightManager"/> instance (for the currently selected plane).
    /// </summary>
    FlightManager FM;
    /// <summary>
    /// The special smoke <see cref="ParticleSystem"/> visible behind the plane used by early planes at high speed (can be used to produce a variety of extra effects as the game developed).
    /// </summary>
    public ParticleSystem Special_SmokeTrail;
    /// <summary>
    /// A small reference to the emission setting of <see cref="Special_SmokeTrail"/>, if that is null then none of this matters and you can remove it.
    /// </summary>
    ParticleSystem.EmissionModule Special_SmokeTrailEmission;
    /// <summary>
    /// The <see cref="PlanePartHandler"/> for this plane, used to calculate accurate <see cref="Rigidbody.mass"/> for the main <see cref="Rigidbody"/> (made up of its parts).
    /// </summary>
    public PlanePartHandler SelfPlanePartHandler;
    /// <summary>
    /// The previous projected force direction during the last <see cref="FixedUpdate"/>, used when not controllable.
    /// </summary>
    Vector3 PrevForceDirection;
    /// <summary>
    /// The previous <see cref="Rigidbody.velocity"/> as of the last <see cref="FixedUpdate"/>, used when not controllable or when restoring a game state.
    /// </summary>
    Vector3 PrevVelocity;
    /// <summary>
    /// The previous <see cref="Rigidbody.angularVelocity"/> as of the last <see cref="FixedUpdate"/>, used when not controllable or when restoring a game state.
    /// </summary>
    Vector3 PrevAngVelocity;
    /// <summary>
    /// The speed this plane was travelling at during the last frame, used when not controllable or when restoring a game state.
    /// </summary>
    float PrevPlaneSpeed;
    /// <summary>
    /// Whether or not this plane had hit a <see cref="Collider"/> with this plane's "Ground" LayerMask during the last <see cref="Update"/>.
    /// </summary>
    bool ForwardRaycastHit = false;
    /// <summary>
    /// The previous roll value induced by the malfunction of an engine during the last frame.
    /// </summary>
    float PrevMalfunctionVal;
    /// <summary>
    /// A <see cref="List{T}"/> of <see cref="MeshCollider"/> which, if any <see cref="MeshCollider"/> is attached which are used as wheel colliders.
    /// Even though this is a <see cref="List{T}"/> only specify 2 <see cref="MeshCollider"/> when used (main left and main right wheels) this list is used to cycle through them.
    /// </summary>
    public List<MeshCollider> WheelMeshColliders = new List<MeshCollider>();
    /// <summary>
    /// An alternative approach to <see cref="WheelMeshColliders"/> used to calculate plane altitude, if <see cref="WheelMeshColliders"/> are not specified.
    /// This list can contain as many <see cref="Transform"/> references as there are wheels (if there are none specified the plane will not know if it's OnGround and will not be able to move).
    /// </summary>
    public List<Transform> AlternativeColliderTransforms = new List<Transform>();
    /// <summary>
    /// The cached <see cref="Collider"/> last collided with for the wheels of this plane.
    /// This is used to check when the plane has landed and to register that collision.
    /// </summary>
    List<Collider> WheelCollisions = new List<Collider>();
    /// <summary>
    /// A <see cref="List{T}"/> of <see cref="Transform"/> where zero should be the origin camera angle in a plane.
    /// Any additional references added to this list are extra camera angles which can be accessed by clicking on the camera button.
    /// </summary>
    public List<Transform> ExtraCameraAngles = new List<Transform>();
    /// <summary>
    /// Whether this plane's special action should be a toggle, to keep it constantly on, or held button, to disable it when releasing the button.
    /// </summary>
    public bool SpecialIsToggle = true;
    /// <summary>
    /// The fire <see cref="ParticleSystem"/> effects for each engine, played when that engine is malfunctioning.
    /// </summary>
    public List<ParticleSystem> EngineMalfunctionFire = new List<ParticleSystem>();
    /// <summary>
    /// The current overall movement speed and target speed respectively from 0.0 to 1.0.
    /// </summary>
    public float EnginePercent { get; set; }
    public float AntiGravityValue { get; set; }
    public float EngineTarget { get; set; }
    /// <summary>
    /// The current speed the plane is moving forward on the Z axis.
    /// </summary>
    public float PlaneSpeed { get; set; }
    /// <summary>
    /// The last recorded altitude difference between this frame and during the last frame which the plane was falling.
    /// </summary>
    public float FallingSpeed { get; set; }
    /// <summary>
    /// Fixed local position offset applied to the plane overtime when banking to roll left or right in degrees.
    /// </summary>
    public Vector3 PlaneRollValue { get; set; }
    /// <summary>
    /// The time in seconds since the last altitude based alert was given (this is used throughout the following ____AlertActive bools.
    /// </summary>
    public float AlertCooldown { get; private set; }
    /// <summary>
    /// The time in seconds that the plane has been too low to the ground for landing.
    /// </summary>
    public float LowAltitudeTime { get; private set; }
    /// <summary>
    /// The time in seconds that has passed since we hit terrain.
    /// </summary>
    public float TerrainWarnTime { get; private set; }
    /// <summary>
    /// The time in seconds that the plane has been losing altitude.
    /// </summary>
    public float LosingAltitudeWarnTime { get; private set; }
    /// <summary>
    /// Whether or not we are currently hitting the ground.
    /// </summary>
    public bool IsTerrainHitAlertActive { get; private set; }
    /// <summary>
    /// Whether or not we are currently flying too low for lanidng and currently in a low flight.
    /// </summary>
    public bool IsLowAltitudeAlertActive { get; private set; }
    /// <summary>
    /// Whether or not we are currently flying too high for the plane.
    /// </summary>
    public bool IsHighAltitudeAlertActive { get; private set; }
    public bool IsLosingAltitudeAlertActive { get; private set; }
    /// <summary>
    /// Whether or not the plane has stalled and if it's stalled, the plane will behave a little more sluggish and play a special SFX.
    /// </summary>
    public bool IsStalled { get; set; }
    public bool IsBraking { get; set; }
    /// <summary>
    /// Whether this plane's special action (if it has one) is currently active and in use.
    /// </summary>
    public bool SpecialEnabled { get; set; }
    /// <summary>
    /// This is currently only used by the water spraying plane and activated when you are too low to the ground and are unable to spray water.
    /// </summary>
    public bool SpecialLocked { get; set; }
    /// <summary>
    /// The position of the main <see cref="Rigidbody"/> as of the last update.
    /// </summary>
    public Vector3 CachedPlanePosition { get; set; }
    /// <summary>
    /// Call this method to override the current value of the toggle state for the plane's special action.
    /// </summary>
    public void ToggleSpecial(bool Force)
    {
        if (SpecialEnabled != Force)
        {
            ToggleSpecial();
        }
    }
    /// <summary>
    /// Check if the currently selected plane has a special action.
    /// </summary>
    /// <returns></returns>
    public bool PlaneHasSpecial()
    {
        // These plane indices are the ones treated as having a special action. Adding a special to
        // another plane needs a matching case here and in ToggleSpecial().
        switch (PlaneManager.Instance.CurrentPlane)
        {
            case 0:
            case 2:
            case 6:
            case 11:
                {
                    return true;
                }
        }
        return false;
    }
    /// <summary>
    /// Toggles the plane's special action between enabled and disabled states.
    /// </summary>
    public void ToggleSpecial()
    {
        if (!PlaneHasSpecial())
        {
            MessageLogManager.Instance.AddMessage("This plane does not have a special action!", MessageLogManager.MessageType.Normal);
        }
        else
        {
            // While locked, SpecialEnabled is left unchanged. Only plane 2 explains the refusal;
            // other planes ignore the request silently.
            if (SpecialLocked)
            {
                switch (PlaneManager.Instance.CurrentPlane)
                {
                    case 2:
                        {
                            MessageLogManager.Instance.AddMessage("Must be higher off the ground to spray water!", MessageLogManager.MessageType.Warning);
                            break;
                        }
                }
            }
            else
            {
                // The flag is flipped before the switch so each effect below is driven by the new
                // state.
                SpecialEnabled = !SpecialEnabled;
                switch (PlaneManager.Instance.CurrentPlane)
                {
                    case 0:
                    case 6:
                        {
                            // The emission module is only cached in Awake when a smoke trail is
                            // assigned, so it must not be touched otherwise.
                            if (Special_SmokeTrail != null)
                            {
                                Special_SmokeTrailEmission.enabled = SpecialEnabled;
                            }
                            break;
                        }
                    case 2:
                        {
                            WaterSprayerManager.Instance.SetWaterSpray(SpecialEnabled);
                            break;
                        }
                }
            }
        }
    }
    /// <summary>
    /// The direction the plane will continue to travel until it begins accelerating again, used to create a slow break and glide effect.
    /// </summary>
    public Vector3 ForceDirection { get; set; }
    private void Awake()
    {
        if (Special_SmokeTrail != null)
        {
            // EmissionModule is a Unity struct that refers back to its particle system. Setting
            // enabled on this cached copy changes the live system.
            Special_SmokeTrailEmission = Special_SmokeTrail.emission;
        }
    }
    private void Start()
    {
        if (!FM)
        {
            FM = FlightManager.Instance;
        }
    }
    private void OnEnable()
    {
        if (!FM)
        {
            FM = FlightManager.Instance;
        }
        ResetPlane();
    }
    /// <summary>
    /// Reset the plane, reset any velocities, calculated values, repairs specific to this plane and unfreeze it.
    /// </summary>
    public void ResetPlane()
    {
        if (!FM)
        {
            FM = FlightManager.Instance;
        }
        // Freezing all axes and zeroing both velocities stops the body dead. StartLevel later sets
        // constraints back to None.
        SelfRigidbody.constraints = RigidbodyConstraints.FreezeAll;
        SelfRigidbody.velocity = Vector3.zero;
        SelfRigidbody.angularVelocity = Vector3.zero;
        // Zero is the "no previous position" value for RaycastCollisionTest. Resetting it skips
        // one ground linecast, so no sweep is made from the pre-reset location to the new one.
        PrevPlanePosition = Vector3.zero;
        FallingSpeed = PlaneSpeed = EngineTarget = AntiGravityValue = EnginePercent = LosingAltitudeWarnTime = TerrainWarnTime = LowAltitudeTime = AlertCooldown = 0;
        IsLosingAltitudeAlertActive= IsHighAltitudeAlertActive = IsLowAltitudeAlertActive = IsTerrainHitAlertActive = IsStalled = IsBraking = false;
        WindSource.Stop();
        EngineSource.Stop();
        WheelCollisions.Clear();
        ToggleSpecial(false);
        SpecialLocked = false;
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.StopSound(SoundManager.SoundList.Alarm1);
            SoundManager.Instance.StopSound(SoundManager.SoundList.TooFast);
            SoundManager.Instance.StopSound(SoundManager.SoundList.Alarm2);
            SoundManager.Instance.StopSound(SoundManager.SoundList.PullUpWarn);
            SoundManager.Instance.StopSound(SoundManager.SoundList.TerrainWarn);
            SoundManager.Instance.StopSound(SoundManager.SoundList.FireAlarm);
        }
        if(EngineMalfunctionFire.Count > 0)
        {
            for(int i = 0; i < EngineMalfunctionFire.Count; i++)
            {
                // Every fire effect follows the single malfunction flag here. Update later narrows
                // this to the engine at MalfunctionEngineID.
                if(FM.IsMalfunctionActive && !EngineMalfunctionFire[i].isPlaying)
                {
                    EngineMalfunctionFire[i].Play(true);
                }
                else if(!FM.IsMalfunctionActive && EngineMalfunctionFire[i].isPlaying)
                {
                    EngineMalfunctionFire[i].Stop(true);
                }
            }
        }
        IsHighAltitudeAlertActive = IsLowAltitudeAlertActive = false;
        PartCollisions.Clear();
        // The camera follows the root part's rigidbody transform, which is not necessarily
        // SelfRigidbody.
        CameraFollow.Instance.LookAtTransform = SelfPlanePartHandler.RootPart.GetComponent<Rigidbody>().transform;
        // This ends with the body kinematic and repaired. StartLevel must be called to make it fly
        // again.
        ResetPlaneUnfreeze();
    }
    /// <summary>
    /// Start/Unfreeze the level and place the plane in the center of the runway ready to take off.
    /// </summary>
    public void StartLevel()
    {
        if (!FM)
        {
            FM = FlightManager.Instance;
        }
        // SetPlanePosition raycasts with FM.GroundLayerMask, so FM must be resolved first.
        SetPlanePosition(FM.GetStartingPosition(), FM.GetStartingRotation());
        CachedPlanePosition = SelfRigidbody.transform.position;
        SelfRigidbody.constraints = RigidbodyConstraints.None;
        WindSource.Play();
        EngineSource.Play();
        // Both sources start silent. Wind volume is set from speed each Update, and engine volume
        // is faded in by TweenEngineSFX.
        WindSource.volume = EngineSource.volume = 0;
        // ForceDirection must be valid before the first FixedUpdate applies thrust along it.
        ForceDirection = SelfRigidbody.transform.forward;
        SelfPlanePartHandler.UnfreezePlane();
        FM.IsCrashed = false;
        FM.IsControllable = true;
        SelfRigidbody.isKinematic = false;
        RespawnButtonManager.Instance.SetRespawnButtonActive(false);
    }
    /// <summary>
    /// Instantly cancel any plane movement and lock it so it can no longer move until unfrozen.
    /// </summary>
    public void ResetPlaneUnfreeze()
    {
        SelfRigidbody.angularVelocity = Vector3.zero;
        SelfRigidbody.velocity = Vector3.zero;
        SelfRigidbody.isKinematic = true;
        SelfPlanePartHandler.InstantRepair();
    }
    /// <summary>
    /// Debug method which is not used by is helpful to have as a context menu button to unfreeze the plane on demand.
    /// </summary>
    [ContextMenu("DebugResetPlane")]
    public void DebugUnfreezePlane()
    {
        StartLevel();
        FM.IsCrashed = false;
        FM.IsControllable = true;
        SelfRigidbody.isKinematic = false;
        SelfPlanePartHandler.UnfreezePlane();
        RespawnButtonManager.Instance.SetRespawnButtonActive(false);
    }
    private void Update()
    {
        if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
        {
            return;
        }
        // The index guard matters because a plane may list fewer fire effects than its engine
        // count.
        if (EngineMalfunctionFire.Count > 0 && EngineMalfunctionFire.Count > FM.MalfunctionEngineID)
        {
            if (FM.IsMalfunctionActive && !EngineMalfunctionFire[FM.MalfunctionEngineID].isPlaying)
            {
                EngineMalfunctionFire[FM.MalfunctionEngineID].Play(true);
            }
            else if (!FM.IsMalfunctionActive && EngineMalfunctionFire[FM.MalfunctionEngineID].isPlaying)
            {
                EngineMalfunctionFire[FM.MalfunctionEngineID].Stop(true);
            }
        }
        CachedPlanePosition = SelfRigidbody.transform.position;
        // Clearing each Update lets PlanePartCollisionStay forward each tag at most once per
        // frame, whatever the number of parts touching it.
        if (PartCollisionsStay.Count > 0)
        {
            PartCollisionsStay.Clear();
        }
        if (FM.IsControllable)
        {
            // Assigning centerOfMass only when it differs avoids writing to the rigidbody every
            // frame.
            if (SelfRigidbody.centerOfMass != CenterOfMassTransform.localPosition)
            {
                SelfRigidbody.centerOfMass = CenterOfMassTransform.localPosition;
            }
        }
        else
        {
            // When control is lost, the centre of mass goes back to the one Unity computes from
            // the colliders.
            SelfRigidbody.ResetCenterOfMass();
        }
        if (FM.IsControllable)
        {
            // The grounded state from before this frame's check is kept so touchdown and lift-off
            // can be detected as transitions.
            bool GroundedLastFrame = FM.IsOnGround;
            FM.IsOnGround = CheckPlaneGrounded();
            // This must run after IsOnGround is refreshed and receive the old value. It uses the
            // "was airborne" frame to record impact force and fire wheel enter events.
            MonitorWheelForce(GroundedLastFrame);
            if (FM.IsOnGround && !GroundedLastFrame)
            {
                FM.OnPlaneGrounded();
            }
            else if(!FM.IsOnGround && GroundedLastFrame)
            {
                FM.OnPlaneLiftOff();
            }
            UpdateEngineTarget();
            UpdateEnginePercent();
            AltitudeAlertCheck();
            // Wind volume is the speed fraction plus up to 0.2 from falling. For example, half of
            // MaxSpeed while falling 20 units per frame gives 0.5 + 0.1 = 0.6, and the sum is
            // clamped to 1.
            WindSource.volume = Mathf.Clamp(PlaneSpeed / FM.GetActivePlaneConfig().MaxSpeed + Mathf.Clamp((FallingSpeed / 200f), 0, 0.2f), 0, 1);
            WindSource.pitch = Random.Range(0.9f, 1.2f);
        }
        CalculateSpeed();
        CalculateAltitude();
        // These snapshots are taken every in-game Update, controllable or not.
        // RestorePreviousForces writes them back.
        PrevForceDirection = ForceDirection;
        PrevPlaneSpeed = PlaneSpeed;
        PrevVelocity = SelfRigidbody.velocity;
        PrevAngVelocity = SelfRigidbody.angularVelocity;
    }
    /// <summary>
    /// Update the visible effect of the engines being turned on and off.
    /// </summary>
    public void UpdateEngineSFXState()
    {
        if (isActiveAndEnabled)
        {
            // Each call starts a new fade. An older fade stops by itself because its State no
            // longer matches FM.IsEngineStarted.
            StartCoroutine(TweenEngineSFX(FM.IsEngineStarted));
        }
    }
    IEnumerator TweenEngineSFX(bool State)
    {
        // The loop ends when the target volume is reached, when the engine state changes, or when
        // the level leaves the in-game state.
        while (EngineSource.volume != (State ? 1 : 0) && 
            FM.IsEngineStarted == State && 
            LevelManager.Instance.ActiveLevelState == LevelManager.PlayerLevelStates.Ingame)
        {
            // Volume and pitch move together by Time.deltaTime per frame, so a full fade between 0
            // and 1 takes about one second.
            EngineSource.volume = EngineSource.pitch = State ? 
                EngineSource.volume + Time.deltaTime > 1 ? 1 : EngineSource.volume + Time.deltaTime : 
                EngineSource.volume - Time.deltaTime < 0 ? 0 : EngineSource.volume - Time.deltaTime;
            yield return null;
        }
        yield break;
    }
    private void FixedUpdate()
    {
        if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
        {
            return;
        }
        if (FM.IsControllable)
        {
            DoRotations();
        }
        RaycastCollisionTest();
        CalculateUpLift();
        DampenPlane();
        if (FM.IsControllable)
        {
            // Acceleration mode ignores mass. Inside FixedUpdate, Time.deltaTime is the fixed
            // step, so the thrust per step scales with that step length.
            SelfRigidbody.AddForce(ForceDirection * FM.GetActivePlaneConfig().ForwardForce * EnginePercent * Time.deltaTime, ForceMode.Acceleration);
        }
    }
    /// <summary>
    /// Called when the game is expected to resume or to restore the plane's state after ignoring plane control.
    /// </summary>
    public void RestorePreviousForces()
    {
        ForceDirection = PrevForceDirection;
        SelfRigidbody.velocity = PrevVelocity;
        SelfRigidbody.angularVelocity = PrevAngVelocity;
        PlaneSpeed = PrevPlaneSpeed;
    }
    Vector3 PrevPlanePosition = Vector3.zero;
    private void RaycastCollisionTest()
    {
        RaycastHit HitData = new RaycastHit();
        // The zero vector doubles as "no previous position". The linecast is skipped on the first
        // step and whenever the plane has not moved.
        if (PrevPlanePosition != SelfRigidbody.transform.position && PrevPlanePosition != Vector3.zero)
        {
            // A linecast from last step's position to the current one catches the plane passing
            // through ground between physics steps. The plane is moved back to the previous
            // position.
            if (Physics.Linecast(PrevPlanePosition, SelfRigidbody.transform.position, out HitData, FM.GroundLayerMask, QueryTriggerInteraction.Ignore))
            {
                // sqrMagnitude above 100 means a speed above 10. Such a speed is cut to exactly 10
                // in the same direction before the plane is moved back.
                if (SelfRigidbody.velocity.sqrMagnitude > 100)
                {
                    SelfRigidbody.velocity = SelfRigidbody.velocity.normalized * 10;
                }
                    SelfRigidbody.transform.position = PrevPlanePosition;
            }
        }
        PrevPlanePosition = SelfRigidbody.transform.position;
    }
    Vector2 PlayerInput = Vector2.zero;
    private void AltitudeAlertCheck()
    {
        AlertCooldown = AlertCooldown > 0 ? AlertCooldown - Time.deltaTime : 0;
        bool SkipLowAltitudeStopAlert = false;
        // Low-altitude checks apply at or below 100 units of public altitude, and only with the
        // gear up or over water.
        if (FM.GetPublicAltitude() <= 100)
        {
            if (!FM.IsLandingGearDown || FM.IsOverWater)
            {
                // A sea plane over water is exempt from the low-altitude warning.
                if (!FM.IsOverWater || !PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].IsSeaPlane)
                {
                    LowAltitudeTime += Time.deltaTime;
                    // The warning needs 3 seconds of continuous low flight and an expired shared
                    // cooldown. It replaces any active terrain warning.
                    if (LowAltitudeTime >= 3 && !IsLowAltitudeAlertActive && AlertCooldown <= 0)
                    {
                        AlertCooldown = FM.PlaneSettings.AlertCooldownTime;
                        TerrainWarnTime = 0;
                        MessageLogManager.Instance.AddMessage("Low Altitude! (Pull up or lower landing gear)", MessageLogManager.MessageType.Warning);
                        IsTerrainHitAlertActive = false;
                        SoundManager.Instance.StopSound(SoundManager.SoundList.TerrainWarn);
                        SoundManager.Instance.PlaySound(SoundManager.SoundList.PullUpWarn, 1, 1, true);
                        IsLowAltitudeAlertActive = true;
                    }
                    // While the plane is still low, the stop logic and the terrain check below are
                    // skipped, so the pull-up alarm keeps playing.
                    SkipLowAltitudeStopAlert = true;
                }
            }
        }
        if (!SkipLowAltitudeStopAlert)
        {
            if (IsLowAltitudeAlertActive)
            {
                // LowAltitudeTime is only reset when an active alert ends. Brief dips that never
                // raised an alert keep accumulating time.
                LowAltitudeTime = 0;
                SoundManager.Instance.StopSound(SoundManager.SoundList.PullUpWarn);
                IsLowAltitudeAlertActive = false;
            }
            // The forward terrain ray is cast every 6th frame. ForwardRaycastHit keeps the last
            // result in between.
            if (Time.frameCount % 6 == 0)
            {
                // The ray starts 20 units ahead and 8 units up. Its direction takes x and z from
                // ForceDirection and y from Vector3.forward, which is 0, so it is cast level for
                // up to 1500 units.
                ForwardRaycastHit = Physics.Raycast(SelfRigidbody.transform.position + ForceDirection * 20 + (SelfRigidbody.transform.up * 8), new Vector3(ForceDirection.x, Vector3.forward.y, ForceDirection.z), 1500, FM.GroundLayerMask);
            }
            // The terrain warning needs at least 30% of MaxSpeed, the plane airborne, and a ground
            // hit ahead for one continuous second.
            if (FM.IsControllable && !IsLowAltitudeAlertActive && (PlaneSpeed / FM.GetActivePlaneConfig().MaxSpeed) >= 0.3f && ForwardRaycastHit && !FlightManager.Instance.IsOnGround)
            {
                TerrainWarnTime += Time.deltaTime;
                if (!IsTerrainHitAlertActive && TerrainWarnTime >= 1f && AlertCooldown <= 0)
                {
                    AlertCooldown = FM.PlaneSettings.AlertCooldownTime;
                    IsTerrainHitAlertActive = true;
                    MessageLogManager.Instance.AddMessage("Terrain Collision Warning! Pull away to avoid collision!", MessageLogManager.MessageType.Warning);
                    SoundManager.Instance.PlaySound(SoundManager.SoundList.TerrainWarn, 1, 1, true);
                }
            }
            else
            {
                TerrainWarnTime = 0;
                if (IsTerrainHitAlertActive)
                {
                    SoundManager.Instance.StopSound(SoundManager.SoundList.TerrainWarn);
                    IsTerrainHitAlertActive = false;
                }
            }
        }
        // Altitude must fall by at least 1 unit since the last Update, and the plane must be at or
        // below 2000, for the drop warning to build.
        if (FM.PrevFixedAltitude - FM.FixedAltitude >= 1)
        {
            if (FM.GetPublicAltitude() <= 2000)
            {
                LosingAltitudeWarnTime += Time.deltaTime;
                // The drop timer restarts whenever the plane stops dropping, so it takes a full
                // second of continuous descent to alert.
                if (LosingAltitudeWarnTime >= 1 && !IsLosingAltitudeAlertActive)
                {
                    SoundManager.Instance.PlaySound(SoundManager.SoundList.Alarm1, 1, 1, false);
                    MessageLogManager.Instance.AddMessage("Altitude dropping quickly!", MessageLogManager.MessageType.Warning);
                    IsLosingAltitudeAlertActive = true;
                }
            }
        }
        else
        {
            LosingAltitudeWarnTime = 0;
            if (IsLosingAltitudeAlertActive)
            {
                SoundManager.Instance.StopSound(SoundManager.SoundList.Alarm1);
                IsLosingAltitudeAlertActive = false;
            }
        }
    }
    void MonitorWheelForce(bool GroundedLastFrame)
    {
        // GroundHitForce decays toward 0 at a rate of about 10 per second. A hard touchdown must
        // cross the crash threshold on the frame it is recorded.
        FM.GroundHitForce = Mathf.Lerp(FM.GroundHitForce, 0, 10 * Time.deltaTime);
        for (int i = 0; i < WheelMeshColliders.Count; i++)
        {
            // Only the first two wheel colliders are tracked. The return also skips the
            // hard-landing check when three or more wheels are listed.
            if (i >= 2)
            {
                return;
            }
            // The list is padded with null so index i is valid before it is read.
            if (WheelCollisions.Count <= i)
            {
                WheelCollisions.Add(null);
            }
            if (FM.IsOnGround)
            {
                RaycastHit WheelHit = new RaycastHit();
                // The ray starts 150 units above the wheel and reaches 155 units along the wheel's
                // down axis, about 5 units past the wheel.
                if (Physics.Raycast((WheelMeshColliders[i].transform.position + (Vector3.up * 150)), -WheelMeshColliders[i].transform.up, out WheelHit, 155, FM.GroundLayerMask, QueryTriggerInteraction.Ignore))
                {
                    // On the touchdown frame the current falling speed is stored as the impact
                    // force when it exceeds the decayed value.
                    if (!GroundedLastFrame)
                    {
                        if (FallingSpeed > FM.GroundHitForce)
                        {
                            FM.GroundHitForce = FallingSpeed;
                        }
                        if (WheelCollisions[i] != null)
                        {
                            WheelCollisionExit(WheelCollisions[i].gameObject);
                        }
                        WheelCollisions[i] = WheelHit.collider;
                        WheelCollisionEnter(WheelCollisions[i].gameObject);
                    }
                    else if(WheelCollisions[i] == WheelHit.collider)
                    {
                        WheelCollisionStay(WheelCollisions[i].gameObject);
                    }
                    else
                    {
                        if (WheelCollisions[i] != null)
                        {
                            WheelCollisionExit(WheelCollisions[i].gameObject);
                        }
                        WheelCollisions[i] = WheelHit.collider;
                        WheelCollisionEnter(WheelCollisions[i].gameObject);
                    }
                }
            }
            else
            {
                if (WheelCollisions[i] != null)
                {
                    WheelCollisionExit(WheelCollisions[i].gameObject);
                    WheelCollisions[i] = null;
                }
            }
        }
        // For example, with GroundHitForceForGroundCrash 0.5 and gravity -9.81, the threshold is
        // 4.905 with the gear down and 2.45 with it up.
        if (FM.GroundHitForce >= FM.PlaneSettings.GroundHitForceForGroundCrash * Mathf.Abs(Physics.gravity.y) * (FM.IsLandingGearDown ? 1 : 0.5f))
        {
            GoogleAnalytics.Instance.LogEvent("Landed too hard", "ControlMode: " + GameManager.Instance.ActiveControlMode.ToString() + " Level: " + 0, "Landing gear down? " + (FM.IsLandingGearDown ? "YES" : "NO"));
            FM.OnCrashed(FlightManager.CrashTypes.Other);
        }
    }
    bool CheckPlaneGrounded()
    {
        if (WheelMeshColliders.Count > 0)
        {
            for (int i = 0; i < WheelMeshColliders.Count; i++)
            {
                // Wheels without a parent are ignored, so detached wheels never count as touching
                // the ground.
                if (WheelMeshColliders[i].transform.parent != null)
                {
                    // The ray starts 150 units up and reaches 150 units plus half the collider
                    // height plus three contact offsets, just below the wheel's bottom. Any one
                    // wheel hitting counts as grounded.
                    if (Physics.Raycast((WheelMeshColliders[i].transform.position + (Vector3.up * 150)), Vector3.down, WheelMeshColliders[i].bounds.extents.y + Physics.defaultContactOffset * 3 + 150, FM.GroundLayerMask))
                    {
                        return true;
                    }
                }
            }
        }
        else if (AlternativeColliderTransforms.Count > 0)
        {
            for (int i = 0; i < AlternativeColliderTransforms.Count; i++)
            {
                if (AlternativeColliderTransforms[i].parent != null)
                {
                    // For transforms the ray reaches 153 units from a start 150 units above, so
                    // contact is detected within 3 units below the transform.
                    if (Physics.Raycast(AlternativeColliderTransforms[i].position + (Vector3.up * 150), -AlternativeColliderTransforms[i].up, 153, FM.GroundLayerMask))
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            Debug.Log("This plane does not have WheelMeshColliders OR AlternativeColliderTransforms set! This plane does not know if it's on the ground and will fly incorrectly!");
        }
        return false;
    }
    /// <summary>
    /// A value for the left (-1.0) and right (1.0) roll input from the player.
    /// </summary>
    public float PlayerRollInput { get; private set; }
    public float PlayerPitchInput { get; private set; }
    private void DoRotations()
    {
        //Make it so the plane will correct itself over a little time to fix specific rotations
        Vector3 NextAngularVelocity = Vector3.zero;
        // SpeedFix is EnginePercent to the 4th power, clamped to 0.2–0.45, then scaled relative to
        // a 0.033 s step. EnginePercent 0.8 gives 0.41, and with a 0.02 s step about 0.41 × 0.606
        // ≈ 0.25.
        float SpeedFix = Mathf.Clamp(Mathf.Pow(EnginePercent, 4), 0.2f, 0.45f) * (Time.deltaTime / 0.033f);
        float TurnSpeed = 0;
        float AngleSpeed = 0;
        float PitchSpeed = 0;
        bool RollRightPressed = false;
        bool RollLeftPressed = false;
        bool PitchUpPressed = false;
        bool PitchDownPressed = false;
        Vector3 RollConstraintValue = Vector3.zero;
        // ForceMaxRotation is never set to true in this method, so the plane config speeds are
        // always used.
        bool ForceMaxRotation = false;
        switch (GameManager.Instance.ActiveControlMode)
        {
            default:
            case GameManager.ControlModes.Buttons:
                {
                    // Lerping by deltaTime / 0.5 smooths the input, so a full stick move reaches
                    // the target over roughly half a second.
                    PlayerInput.x = Mathf.Lerp(PlayerInput.x, Mathf.Clamp(InputManager.Instance.GetAxis("Horizontal"), -1, 1), Time.deltaTime / 0.5f);
                    PlayerInput.y = Mathf.Lerp(PlayerInput.y, Mathf.Clamp(InputManager.Instance.GetAxis("Vertical"), -1, 1), Time.deltaTime / 0.5f);
                    TurnSpeed = (ForceMaxRotation ? 0.8f : FM.GetActivePlaneConfig().ButtonYawSpeed) * SpeedFix;
                    AngleSpeed = (ForceMaxRotation ? 0.003f : FM.GetActivePlaneConfig().ButtonRollSpeed) * SpeedFix;
                    PitchSpeed = FM.GetActivePlaneConfig().ButtonPitchSpeed * SpeedFix;
                    TurnSpeed *= 1.1f;
                    AngleSpeed *= 1.1f;
                    PitchSpeed *= 1.05f;
                    break;
                }
            case GameManager.ControlModes.Accelerometer:
                {
                    Vector3 TiltValue = AccelerometerManager.Instance.GetAngle();
                    // Tilt is amplified, ×2 for roll and ×4 for pitch, before clamping to ±1.
                    PlayerInput.x = Mathf.Lerp(PlayerInput.x, Mathf.Clamp(TiltValue.x * 2, -1, 1), Time.deltaTime / 0.5f);
                    PlayerInput.y = Mathf.Lerp(PlayerInput.y, Mathf.Clamp(TiltValue.y * 4, -1, 1), Time.deltaTime / 0.5f);
                    TurnSpeed = (ForceMaxRotation ? 0.8f : FM.GetActivePlaneConfig().AccelerometerYawSpeed) * SpeedFix;
                    AngleSpeed = (ForceMaxRotation ? 0.003f : FM.GetActivePlaneConfig().AccelerometerRollSpeed) * SpeedFix;
                    PitchSpeed = FM.GetActivePlaneConfig().AccelerometerPitchSpeed * SpeedFix;
                    TurnSpeed *= 0.8f;
                    AngleSpeed *= 0.8f;
                    PitchSpeed *= 0.75f;
                    break;
                }
        }
        // Input is ignored for the first 2 seconds in the level.
        if (FM.TotalTimeInLevel < 2)
        {
            PlayerInput = Vector2.zero;
        }
        PlayerRollInput = PlayerInput.x;
        PlayerPitchInput = PlayerInput.y;
        float PitchDegrees = GetPitchDegrees();
        float PitchMaxRotation = (ForceMaxRotation ? 360f : FM.GetActivePlaneConfig().MaxPitchAngle);
        float RollDegrees = GetRollDegrees();
        float RollMaxRotation = (ForceMaxRotation ? 360f : FM.GetActivePlaneConfig().MaxRoll);
        // Roll beyond ±90 degrees counts as inverted. Roll correction and pitch signs flip on that
        // basis below.
        bool IsUpsideDown = (RollDegrees < -90 || RollDegrees > 90);
        float PlaneSpeedPercent = (PlaneSpeed / FM.GetActivePlaneConfig().MaxSpeed);
        float MalfunctionVal = 0;
        if(FlightManager.Instance.IsMalfunctionActive && !FlightManager.Instance.IsOnGround)
        {
            int EngineCount = PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].TotalEngines;
            if (EngineCount <= 1)
            {
                MalfunctionVal += Random.Range(-0.8f, 0.8f);
            }
            else
            {
                // Engines in the first half of the index range push MalfunctionVal one way, the
                // rest the other way. A single-engine plane wobbles randomly both ways.
                if(FM.MalfunctionEngineID < (EngineCount / 2))
                {
                    MalfunctionVal += Random.Range(-0.2f, -0.6f);
                }
                else
                {
                    MalfunctionVal += Random.Range(0.2f, 0.6f);
                }
            }
            // The random pull is smoothed against the previous value by Time.deltaTime.
            // MalfunctionVal stays 0 when there is no malfunction or when grounded.
            PrevMalfunctionVal = MalfunctionVal = Mathf.Lerp(PrevMalfunctionVal, MalfunctionVal, Time.deltaTime);
        }
        RollRightPressed = (PlayerInput.x > 0);
        RollLeftPressed = (PlayerInput.x < -0);
        PitchUpPressed = (PlayerInput.y > 0.05f);
        PitchDownPressed = (PlayerInput.y < -0.05f);
        if (FM.IsOnGround)
        {
            //If the player is on the ground with landing gear down we will implement rotation for turning.
            if (FM.IsLandingGearDown || FM.IsOverWater)
            {
                // Ground steering yaws with roll input and reverses with negative EnginePercent.
                // The rate is capped by 2×|EnginePercent| and by a limit falling from 0.3 at rest
                // to 0.05 at 50 speed or more.
                NextAngularVelocity += Quaternion.identity * ((EnginePercent < 0 ? -1f : 1f) * Vector3.up * PlayerInput.x *
                    Mathf.Clamp(Mathf.Abs(EnginePercent) * 2, 0, Mathf.Clamp(((1 - Mathf.Clamp01(PlaneSpeed / 50f)) * 0.3f), 0.05f, 0.3f)));
            }
        }
        else
        {
            //Update the Z (roll) axis for the plane if it is not on the ground and adjust the plane's roll to how the plane player wants to travel.
            float RollPercent = FM.GetRollPercent(SelfRigidbody.transform.localRotation.eulerAngles.z, RollRightPressed ? 2 : (RollLeftPressed ? 1 : 1));
            if (RollRightPressed)
            {
                // While inverted, a roll only applies with at least 0.4 of stick deflection.
                if (!IsUpsideDown || Mathf.Abs(PlayerInput.x) >= 0.4f)
                {
                    RollConstraintValue = Quaternion.identity * ForceDirection * -RollMaxRotation * AngleSpeed;
                    if (IsUpsideDown)
                    {
                        RollConstraintValue *= PlayerInput.x;
                    }
                    else
                    {
                        // Upright, the roll is scaled by the gap between the current roll
                        // percentage and the input, so it eases in as the bank approaches the
                        // requested amount.
                        RollConstraintValue *= RollPercent >= PlayerInput.x ? -(RollPercent - PlayerInput.x) : PlayerInput.x - RollPercent;
                    }
                }
            }
            else if (RollLeftPressed)
            {
                if (!IsUpsideDown || Mathf.Abs(PlayerInput.x) >= 0.4f)
                {
                    RollConstraintValue = Quaternion.identity * ForceDirection * RollMaxRotation * AngleSpeed;
                    if (IsUpsideDown)
                    {
                        RollConstraintValue *= PlayerInput.x;
                    }
                    else
                    {
                        RollConstraintValue *= RollPercent >= PlayerInput.x ? -(RollPercent - Mathf.Abs(PlayerInput.x)) : Mathf.Abs(PlayerInput.x) - RollPercent;
                    }
                }
            }
        }
        if (FM.IsDrivingGearForward)
        {
            //If the plane is on the ground and we are travelling forward we will check if we must obey standard pitch rotation to fly properly.
            if (FM.IsOnGround)
            {
                // Ground pitch authority grows with speed up to UpliftFactor of MaxSpeed, so the
                // nose can only lift near take-off speed.
                NextAngularVelocity += Quaternion.identity * ((SelfRigidbody.transform.right * PitchSpeed * PlayerInput.y)*
                    Mathf.InverseLerp(0, FM.GetActivePlaneConfig().UpliftFactor, PlaneSpeedPercent)); // Do not allow flying on the ground, so if gaining speed the rotation will be faster to make the plane take off.
            }
            else
            {
                //If the player is flying the plane we will obey normal pitch rotation rules.
                bool IsAltatitudeFixKicking = IsUpsideDown ?
                    (PitchDegrees >= 0 && PitchDownPressed) ||
                    (PitchDegrees < 0 && PitchDownPressed) : (PitchDegrees >= 0 && PitchUpPressed) || (PitchDegrees < 0 && PitchUpPressed);
                Vector3 NewAngularVelocity = Vector3.zero;
                NewAngularVelocity += Quaternion.identity * (SelfRigidbody.transform.right * PitchSpeed * (PlayerInput.y + (IsUpsideDown ? -1 : 1) * (Mathf.Abs(MalfunctionVal) / 3f)));
                // Pitching in the same direction as the pressed input gets 20% more rate.
                NewAngularVelocity *= IsAltatitudeFixKicking ? 1.2f : 1f;
                NewAngularVelocity *= PlaneSpeedPercent;
                // Pitch limiting only applies when MaxPitchAngle is under 90. The rate fades
                // linearly to 0 as |pitch| approaches that limit.
                if (PitchMaxRotation < 90)
                {
                    NewAngularVelocity *= (!IsAltatitudeFixKicking && PitchDegrees < 0 ? 1.0f - Mathf.Clamp01(Mathf.Abs(PitchDegrees) / PitchMaxRotation) : 1);
                    NewAngularVelocity *= (IsAltatitudeFixKicking && PitchDegrees > 0 ? 1.0f - Mathf.Clamp01(Mathf.Abs(PitchDegrees) / PitchMaxRotation) : 1);
                }
                // Below a third of MaxSpeed an extra pitch term is added with factor (1 − 3p) / 2.
                // For example, p = 0.2 gives 0.2, and p = 0.333 gives 0.
                if (PlaneSpeedPercent <= 0.333f)// If the plane is going s l o w  let's continue to face forwards and not slow down completely / allow stalling.
                {
                    if (IsUpsideDown)
                    {
                        if (PitchDegrees < 60)
                        {
                            NewAngularVelocity -= Quaternion.identity * SelfRigidbody.transform.right * (PitchSpeed * 1.25f) * (1 - PlaneSpeedPercent * 3) / 2f;
                        }
                    }
                    else
                    {
                        if (PitchDegrees < 60)
                        {
                            NewAngularVelocity += Quaternion.identity * SelfRigidbody.transform.right * (PitchSpeed * 1.25f) * (1 - PlaneSpeedPercent * 3) / 2f;
                        }
                    }
                }
                NextAngularVelocity += NewAngularVelocity;
            }
        }
        // Turbulence amplitude is 0.2 per weather state step, scaled by the speed fraction, so it
        // is 0 at rest.
        float RandomMaxRollValue = ((int)SkyboxManager.Instance.CurrentWeatherState * 0.2f) * PlaneSpeedPercent;
        RollConstraintValue = Vector3.Lerp(RollConstraintValue, RollConstraintValue + (ForceDirection * (Random.Range(-RandomMaxRollValue, RandomMaxRollValue) - MalfunctionVal)), 5f * Time.deltaTime);
        PlaneRollValue = Vector3.Lerp(PlaneRollValue, RollConstraintValue, 5f * Time.deltaTime);
        if (!IsUpsideDown)
        {
            // Yaw follows bank. A roll of −RollMax gives +TurnSpeed and +RollMax gives −TurnSpeed,
            // plus the malfunction pull.
            NextAngularVelocity += Quaternion.identity * (Vector3.up * TurnSpeed * (-(RollDegrees / RollMaxRotation) + MalfunctionVal)); //Correct the direction of the player while rolling.
        }
        else //Otherwise we are upside down, don't do spinning direction correction.
        {
            NextAngularVelocity += Quaternion.identity * (Vector3.up * TurnSpeed * MalfunctionVal);
        }
        if (PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].TotalEngines > 1)
        {
            float LeftThrottle = ThrottleStateHandler.Instance.GetThrottle(ThrottleStateHandler.ThrottleType.Left);
            float RightThrottle = ThrottleStateHandler.Instance.GetThrottle(ThrottleStateHandler.ThrottleType.Right);
            // Unequal left and right throttles add yaw (0.25) and opposite roll (0.18), scaled by
            // the speed fraction.
            NextAngularVelocity += Quaternion.identity * ((SelfRigidbody.transform.up * 0.25f) * (LeftThrottle - RightThrottle) * PlaneSpeedPercent);
            NextAngularVelocity -= Quaternion.identity * ((SelfRigidbody.transform.forward * 0.18f) * (LeftThrottle - RightThrottle) * PlaneSpeedPercent);
        }
        // The smoothed roll term is only added while FM.IsValidRoll accepts the current roll.
        NextAngularVelocity = FM.IsValidRoll(transform.localRotation.eulerAngles.z, RollRightPressed ? 2 : (RollLeftPressed ? 1 : 1)) ? NextAngularVelocity + PlaneRollValue : NextAngularVelocity;
        // Angular velocity is blended toward the target at 20 × deltaTime, and is not set
        // directly.
        SelfRigidbody.angularVelocity = Vector3.Lerp(SelfRigidbody.angularVelocity, NextAngularVelocity, 20 * Time.deltaTime);
        if (FM.IsControllable)
        {
            //Update the force direction based on the transform's new forward (for unclamped physics).
            ForceDirection = SelfRigidbody.transform.forward;
        }
    }
    void UpdateEnginePercent()
    {
        if (!FM.IsDrivingGearForward)
        {
            if (EngineTarget <= EnginePercent)
            {
                EnginePercent = CalculateEnginePercent(FM.GetActivePlaneConfig().AccelSpeedUpReverseGrounded);
            }
            else
            {
                EnginePercent = CalculateEnginePercent(FM.GetActivePlaneConfig().AccelSlowDownReverseGrounded, !FM.IsOnGround);
            }
        }
        else
        {
            // Throttle targets fall into bands (≥0.8, ≥0.5, ≥0.1, below) that pick different
            // config acceleration rates for speeding up and slowing down.
            if (EngineTarget >= 0.8f) // Max engine detection.
            {
                if (EngineTarget >= EnginePercent) // Speed up
                {
                    EnginePercent = CalculateEnginePercent(FM.IsOnGround ? FM.GetActivePlaneConfig().AccelSpeedUpMaxGrounded : FM.GetActivePlaneConfig().AccelSpeedUpMax);
                }
                else // Slow down
                {
                    EnginePercent = CalculateEnginePercent(FM.IsOnGround ? FM.GetActivePlaneConfig().AccelSlowDownMaxGrounded : FM.GetActivePlaneConfig().AccelSlowDownMax, !FM.IsOnGround);
                }
            }
            else if (EngineTarget >= 0.5f)
            {
                if (EngineTarget >= EnginePercent) // Speed up
                {
                    EnginePercent = CalculateEnginePercent(FM.IsOnGround ? FM.GetActivePlaneConfig().AccelSpeedUpMidHighGrounded : FM.GetActivePlaneConfig().AccelSpeedUpMidHigh);
                }
                else // Slow down
                {
                    EnginePercent = CalculateEnginePercent(FM.IsOnGround ? FM.GetActivePlaneConfig().AccelSlowDownMidHighGrounded : FM.GetActivePlaneConfig().AccelSlowDownMidHigh, !FM.IsOnGround);
                }
            }
            else if (EngineTarget >= 0.1f)
            {
                if (EngineTarget >= EnginePercent) // Speed up
                {
                    EnginePercent = CalculateEnginePercent(FM.IsOnGround ? FM.GetActivePlaneConfig().AccelSpeedUpMidLowGrounded : FM.GetActivePlaneConfig().AccelSpeedUpMidLow);
                }
                else // Slow down
                {
                    EnginePercent = CalculateEnginePercent(FM.IsOnGround ? FM.GetActivePlaneConfig().AccelSlowDownMidLowGrounded : FM.GetActivePlaneConfig().AccelSlowDownMidLow, !FM.IsOnGround);
                }
            }
            else
            {
                if (EngineTarget < 0.1f)
                {
                    if (EngineTarget >= EnginePercent) // Speed up
                    {
                        EnginePercent = CalculateEnginePercent(FM.IsOnGround ? FM.GetActivePlaneConfig().AccelSpeedUpMinGrounded : FM.GetActivePlaneConfig().AccelSpeedUpMin);
                    }
                    else // Slow down
                    {
                        EnginePercent = CalculateEnginePercent(FM.IsOnGround ? FM.GetActivePlaneConfig().AccelSlowDownMinGrounded : FM.GetActivePlaneConfig().AccelSlowDownMin, !FM.IsOnGround);
                    }
                }
                else
                {
                    EnginePercent = CalculateEnginePercent(1);
                }
            }
        }
    }
    void UpdateEngineTarget()
    {
        if (FM.IsControllable)
        {
            if (FM.IsEngineStarted)
            {
                if ((PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].TotalEngines == 1))
                {
                    float CenterThrottle = ThrottleStateHandler.Instance.GetThrottle(ThrottleStateHandler.ThrottleType.Middle);
                    // In reverse gear the throttle maps to a negative target.
                    EngineTarget = (FM.IsDrivingGearForward ? 1 : -1) * CenterThrottle;
                }
                else
                {
                    float LeftThrottle = ThrottleStateHandler.Instance.GetThrottle(ThrottleStateHandler.ThrottleType.Left);
                    float RightThrottle = ThrottleStateHandler.Instance.GetThrottle(ThrottleStateHandler.ThrottleType.Right);
                    EngineTarget = (FM.IsDrivingGearForward ? 1 : -1) * ((LeftThrottle + RightThrottle) / 2f);
                }
                if (IsBraking)
                {
                    if (PlaneSpeed > 0)
                    {
                        // Braking above 10% of MaxSpeed targets full reverse against the direction
                        // of travel. Slower than that it targets 0.
                        EngineTarget = (PlaneSpeed / FM.GetActivePlaneConfig().MaxSpeed) >= 0.1f ? -1 : 0;
                    }
                    else
                    {
                        EngineTarget = (-PlaneSpeed / FM.GetActivePlaneConfig().MaxSpeed) >= 0.1f ? 1 : 0;
                    }
                }
            }
            else
            {
                if (FM.IsOnGround)
                {
                    EngineTarget = 0;
                }
                else
                {
                    EngineTarget = (IsBraking && (PlaneSpeed / FM.GetActivePlaneConfig().MaxSpeed) >= 0.1f) ? -1 : 0;
                }
            }
            //Check if stall speed not achieved then lower the plane towards the ground.
            if (FM.GetPublicAltitude() >= 50 && !FM.IsOnGround)
            {
                float GravityForceAddition = 0;
                float RollDegrees = GetRollDegrees();
                float PitchDegrees = GetPitchDegrees();
                float PitchMaxRotation = (FM.GetActivePlaneConfig().MaxPitchAngle);
                if (PitchDegrees < -20) //Angle detection fixing.
                {
                    // Pitch from −20 to −MaxPitchAngle maps linearly to a target change of 0 to
                    // −1.5. A speed of 50 or less in that range raises the stall once.
                    GravityForceAddition = Mathf.Lerp(0, -1.5f, Mathf.InverseLerp(20, PitchMaxRotation, Mathf.Abs(PitchDegrees)));
                    if (PlaneSpeed <= 50) //Let the player know they must speed up!
                    {
                        if (!IsStalled)
                        {
                            IsStalled = true;
                            SoundManager.Instance.PlaySound(SoundManager.SoundList.TooFast, 1, 1, true);
                            MessageLogManager.Instance.AddMessage("Engine Stalled! Lower pitch and restart engine!", MessageLogManager.MessageType.Warning);
                            FM.ToggleEngine(true);
                            MenuScreenManager.Instance.UpdateButtonStateHandlers();
                        }
                    }
                    else if (IsStalled)
                    {
                        IsStalled = false;
                        SoundManager.Instance.StopSound(SoundManager.SoundList.TooFast);
                    }
                }
                else if (PitchDegrees > 20) //If the plane has a high pitch add speed.
                {
                    if (IsStalled)
                    {
                        IsStalled = false;
                        SoundManager.Instance.StopSound(SoundManager.SoundList.TooFast);
                    }
                    if (PitchDegrees <= 45)
                    {
                        // Pitch 20–45 adds 0 to 0.5, or 0 to 0.25 with the gear down. Pitch 45–60
                        // adds 0.5 to 1.5, and beyond 60 stays at 1.5.
                        GravityForceAddition = Mathf.Lerp(0, FM.IsLandingGearDown ? 0.25f : 0.5f, Mathf.InverseLerp(20, 45, PitchDegrees));
                    }
                    else
                    {
                        GravityForceAddition = Mathf.Lerp(0.5f, 1.5f, Mathf.InverseLerp(45, 60, PitchDegrees));
                    }
                }
                //Else the players pitch is between -20 and 20 so don't do anything.
                EngineTarget += GravityForceAddition;
                // The clamp to −2.5..2 lets the pitch term push EngineTarget beyond the normal
                // throttle range.
                EngineTarget = Mathf.Clamp(EngineTarget, -2.5f, 2f);
            }
        }
    }
    float CalculateEnginePercent(float ThrottleAcceleration, bool IsSlower = false)
    {
        if (IsSlower)
        {
                // When slowing, the lerp rate is also scaled by EnginePercent × (1 −
                // EngineTarget). With EnginePercent 0.8 and target 0.2 that factor is 0.64.
                return Mathf.Lerp(EnginePercent, EngineTarget, FM.GetActivePlaneConfig().AccelerationSpeed * (ThrottleAcceleration * (EnginePercent - (EnginePercent * EngineTarget))) * Time.deltaTime);
        }
        return Mathf.Lerp(EnginePercent, EngineTarget, FM.GetActivePlaneConfig().AccelerationSpeed * ThrottleAcceleration * Time.deltaTime);
    }
    void DampenPlane()
    {
        //If the plane's controls are frozen or the plane has crashed we want to slow it down to a stop.
        if (FM.IsCrashed || !FM.IsControllable)
        {
            // When crashed or uncontrollable only spin is damped. Linear velocity is left to the
            // physics.
            SelfRigidbody.angularVelocity *= 0.98f;
        }
        else
        {
            if (FM.IsOnGround)
            {
                SelfRigidbody.angularVelocity *= 0.99f;
                // Velocity loses 4% per physics step, so the total damping depends on the fixed
                // timestep.
                SelfRigidbody.velocity *= 0.96f;
            }
            else
            {
                SelfRigidbody.angularVelocity *= 0.99f;
                SelfRigidbody.velocity *= 0.96f;
            }
            if (FM.IsOnGround)
            {
                if (!FM.IsLandingGearDown)
                {
                    // Sliding on the ground with the gear up uses ten times the drag of rolling on
                    // wheels.
                    SelfRigidbody.drag = 2f;
                }
                else
                {
                    SelfRigidbody.drag = 0.2f;
                }
                SelfRigidbody.angularDrag = 0f;
            }
            else
            {
                if (FM.IsLandingGearDown && PlaneSpeed >= 0)
                {
                    SelfRigidbody.drag = 0.2f;
                    SelfRigidbody.angularDrag = 0f;
                }
                else
                {
                    SelfRigidbody.drag = 0f;
                    SelfRigidbody.angularDrag = 0f;
                }
            }
        }
    }
    void CalculateSpeed()
    {
        Vector3 LocalVelocity = SelfRigidbody.transform.InverseTransformDirection(SelfRigidbody.velocity);
        // PlaneSpeed is the signed local forward speed and is negative when moving backwards.
        PlaneSpeed = Mathf.Clamp(LocalVelocity.z, float.MinValue, float.MaxValue);
        if (LeftTrail != null && RightTrail != null)
        {
            float Percent = PlaneSpeed / FM.GetActivePlaneConfig().MaxSpeed;
            // Trail alpha is the speed fraction minus 0.4, clamped to 0–0.5. Trails are invisible
            // below 40% of MaxSpeed and reach 0.5 at 90%.
            TrailMaterial.SetColor("_Color", new Color(1, 1, 1, Mathf.Clamp((Percent - 0.4f), 0f, 0.5f)));
        }
    }
    void CalculateAltitude()
    {
        // The previous altitude must be stored before the new one is written. AltitudeAlertCheck
        // reads the difference.
        FM.PrevFixedAltitude = FM.FixedAltitude;
        FM.FixedAltitude = SelfRigidbody.transform.position.y;
        FallingSpeed = FM.PrevFixedAltitude - FM.FixedAltitude;
        // Climbing gives 0, so FallingSpeed only measures descent per frame.
        FallingSpeed = (FallingSpeed < 0 ? 0 : FallingSpeed);
        FM.PrevAltitude = Mathf.Lerp(FM.PrevAltitude, FM.Altitude, 5f * Time.deltaTime);
        FM.Altitude = 0;
        FM.IsOverWater = false;
        int AltitudeRaysHit = 0;
        if (WheelMeshColliders.Count > 0 || AlternativeColliderTransforms.Count > 0)
        {
            if (WheelMeshColliders.Count > 0)
            {
                for (int i = 0; i < WheelMeshColliders.Count; i++)
                {
                    // The ray starts 250 units above the wheel. Subtracting 250 from the hit
                    // distance gives the height of the wheel above the ground.
                    if (Physics.Raycast((WheelMeshColliders[i].transform.position + (Vector3.up * 250)), Vector3.down, out GroundHit, FM.PlaneSettings.MaxLimitAltitude + 250, FM.GroundLayerMask))
                    {
                        // A water hit only sets IsOverWater and adds no altitude sample.
                        if (GroundHit.collider.tag == "Water")
                        {
                            FM.IsOverWater = true;
                        }
                        else
                        {
                            FM.Altitude += GroundHit.distance - 250;
                            AltitudeRaysHit++;
                        }
                    }
                    break;
                }
            }
            else
            {
                for (int i = 0; i < AlternativeColliderTransforms.Count; i++)
                {
                    if (Physics.Raycast((AlternativeColliderTransforms[i].transform.position + (Vector3.up * 250)), Vector3.down, out GroundHit, FM.PlaneSettings.MaxLimitAltitude + 250, FM.GroundLayerMask))
                    {
                        if (GroundHit.collider.tag == "Water")
                        {
                            FM.IsOverWater = true;
                        }
                        else
                        {
                            FM.Altitude += GroundHit.distance - 250;
                            AltitudeRaysHit++;
                        }
                    }
                    break;
                }
            }
            if (AltitudeRaysHit > 0)
            {
                // On the ground the altitude is forced to 0. Otherwise the sample average minus
                // 0.05 is used, never negative.
                FM.Altitude = Mathf.Clamp(FM.IsOnGround ? 0 : (FM.Altitude / AltitudeRaysHit) - 0.05f, 0, int.MaxValue);
            }
            else
            {
                // With no ground sample, for example over water only, the altitude falls back to
                // world Y.
                FM.Altitude = FM.FixedAltitude;
            }
            // An altitude below −10 counts as a crash. Only the world-Y fallback can produce it,
            // since the clamped value is never negative.
            if(FM.Altitude < -10)
            {
                FM.OnCrashed(FlightManager.CrashTypes.Other);
            }
            if (FM.Altitude > 250 && !FM.IsCrashed && CameraFollow.Instance.CameraAngleID <= 0)
            {
                // The near clip plane grows with height above 250. For example, an altitude of
                // 1000 gives 100.
                CameraFollow.Instance.SetNearClipRange(FM.Altitude * 0.1f);
            }
            else
            {
                CameraFollow.Instance.SetNearClipRange(0);
            }
        }
        if (!FM.HasLeftGround)
        {
            // HasLeftGround latches once the plane is airborne at 30 or more. It is not cleared in
            // this class.
            if (FM.GetPublicAltitude() >= 30 && !FM.IsOnGround)
            {
                FM.HasLeftGround = true;
            }
        }
    }
    void CalculateUpLift()
    {
        // More up lift is cancelled the faster the plane is going, su slower flight has slower gain in altitude.
        if (FM.IsControllable)
        {
            // Lift is the speed fraction over UpliftFactor times the weight. For example,
            // UpliftFactor 0.5 at 25% speed cancels half the weight, and it is capped at the full
            // weight.
            float AntiGravityForce = Mathf.InverseLerp(0, FM.GetActivePlaneConfig().UpliftFactor, (PlaneSpeed / FM.GetActivePlaneConfig().MaxSpeed)) * Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass);
            if (AntiGravityForce > Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass)) //Incase .UpliftFactor adds more than the maximum factor.
            {
                AntiGravityForce = Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass);
            }
            // After a valid touchdown, or when slow above 6000, lift is replaced by a downward
            // force of one full weight.
            if (FM.HasMadeValidLandingTouchDown)
            {
                // ToggleSpecial() is called only when the requested state differs from the current
                // one. On reset with the special already off, ToggleSpecial(false) therefore does
                // nothing and posts no "no special action" message.
                AntiGravityForce = -1 * Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass);
            }
            if ((PlaneSpeed / FM.GetActivePlaneConfig().MaxSpeed) < 0.3f && FM.GetPublicAltitude() > 6000f)
            {
                AntiGravityForce = -1 * Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass);
            }
            //Altitude loss increases the faster you're falling down to prevent stalling when travelling slowly and still being fast (always remaining on the ground).
            float AntiGravityFallingForce = Mathf.Clamp(FallingSpeed * Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass) * Mathf.InverseLerp(1f, 0f, Mathf.Clamp(((PlaneSpeed / FM.GetActivePlaneConfig().MaxSpeed) * 3f), 0f, 1f)) * 10f, 0, 150000);
            Vector3 FinalGravityForceAdjust = (Vector3.down * AntiGravityFallingForce) + (Vector3.up * AntiGravityForce);
            if (FM.IsDrivingGearForward)
            {
                // Lift is only applied in forward gear.
                SelfRigidbody.AddForce(FinalGravityForceAdjust, ForceMode.Force);
            }
        }
    }
    /// <summary>
    /// Teleport the plane to a specific position and rotation, typically after adjusting it to match runway heights.
    /// </summary>
    /// <param name="Position"></param>
    /// <param name="Rotation"></param>
    public void SetPlanePosition(Vector3 Position, Quaternion Rotation)
    {
        SelfRigidbody.transform.position = Position;
        SelfRigidbody.transform.rotation = Rotation;
        RaycastHit WheelColliderHitInfo;
        bool FoundHeight = false;
        float LowestHeight = float.MaxValue;
        for (int i = 0; i < WheelMeshColliders.Count; i++)
        {
            if (Physics.Raycast((WheelMeshColliders[i].transform.position + (Vector3.up * 250)), Vector3.down, out WheelColliderHitInfo, 500, FM.GroundLayerMask))
            {
                float NewHeight = WheelColliderHitInfo.point.y;
                // The full collider height is added on top of the hit point, along with the
                // wheel's vertical offset from the body.
                NewHeight += WheelMeshColliders[i].bounds.size.y;
                NewHeight += Mathf.Abs(SelfRigidbody.transform.position.y - WheelMeshColliders[i].transform.position.y);
                if (NewHeight < LowestHeight)
                {
                    LowestHeight = NewHeight;
                    FoundHeight = true;
                }
            }
        }
        // Alternative transforms are only used when no wheel collider found ground. They need a
        // MeshFilter.
        if (!FoundHeight)
        {
            for (int i = 0; i < AlternativeColliderTransforms.Count; i++)
            {
                if (Physics.Raycast((AlternativeColliderTransforms[i].transform.position + (Vector3.up * 250)), Vector3.down, out WheelColliderHitInfo, 500, FM.GroundLayerMask))
                {
                    float NewHeight = WheelColliderHitInfo.point.y;
                    NewHeight += AlternativeColliderTransforms[i].GetComponent<MeshFilter>().mesh.bounds.size.y;
                    NewHeight += Mathf.Abs(SelfRigidbody.transform.position.y - AlternativeColliderTransforms[i].transform.position.y);
                    if (NewHeight < LowestHeight)
                    {
                        LowestHeight = NewHeight;
                    }
                }
            }
        }
        LowestHeight += Physics.defaultContactOffset; // To remove collisions with the runway.
        // Without any hit the value stays near float.MaxValue and the plane keeps the given
        // Position.
        if (LowestHeight < float.MaxValue)
        {
            SelfRigidbody.transform.position = new Vector3(Position.x, LowestHeight, Position.z); //Center the plane on the runway so it appears correct, forget hit distance as this looks correct.
        }
    }
    /// <summary>
    /// Handles all collisions for all colliders with this plane's collider(s), this will distribute to all other collision specific events based on the collider's tag.
    /// </summary>
    /// <param name="CollisionData"></param>
    public void OnCollisionEnter(Collision CollisionData)
    {
        // Only the first contact point is passed on as the impact point.
        PlaneCollisionEnter(CollisionData.gameObject, CollisionData.contacts[0].point, CollisionData.impulse);
    }
    public void OnCollisionExit(Collision CollisionData)
    {
        PlaneCollisionExit(CollisionData.gameObject);
    }
    public void OnCollisionStay(Collision CollisionData)
    {
        PlaneCollisionStay(CollisionData.gameObject);
    }
    public void OnTriggerEnter(Collider CollisionData)
    {
        PlaneCollisionEnter(CollisionData.gameObject);
    }
    public void OnTriggerExit(Collider CollisionData)
    {
        PlaneCollisionExit(CollisionData.gameObject);
    }
    public void OnTriggerStay(Collider CollisionData)
    {
        PlaneCollisionStay(CollisionData.gameObject);
    }
    public void WheelCollisionStay(GameObject CollisionObj)
    {
        /*Project Note:
         * Stays called during every Update int he last frame that the WheelCollider has compressed and entered into the collider of another object.
         * This is only called by the main 2 (left and right) WheelCollider references.
         */
        if (!FM.IsControllable)
        {
            return;
        }
        switch (CollisionObj.tag)
        {
            case "Water":
                {
                    if (PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].IsSeaPlane)
                    {
                        // The water collected scales with the size of the wheel collision list and
                        // the frame time.
                        WaterSprayerManager.Instance.CollectWater(WheelCollisions.Count * Time.deltaTime);
                    }
                    break;
                }
        }
    }
    public void WheelCollisionEnter(GameObject CollisionObj)
    {
        /*Project Note:
         * This is only called by the main 2 (left and right) WheelCollider references.
         */
        switch (CollisionObj.tag)
        {
            case "Water":
                {
                    if (!PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].IsSeaPlane)
                    {
                        FM.OnCrashed(FlightManager.CrashTypes.Water);
                        FM.ActiveSplashEffects.Add((GameObject)Instantiate(FM.SplashEffect, CollisionObj.GetComponent<Collider>().ClosestPointOnBounds(transform.position), Quaternion.Euler(new Vector3(-90f, 0, 0))));
                    }
                    break;
                }
        }
    }
    public void WheelCollisionExit(GameObject CollisionObj)
    {
        if (!FM.IsControllable)
        {
            return;
        }
    }
    //Collisions are a great way to count if a bullet hits the player and a lot more, but this could get overused so this GetPartCollisionBool function
    //Instead is used to only send a CollisionEnter and CollisionExit on a per collider basis.
    bool GetPartActiveCollision(string CollisionObjTag, List<CollisionTagData> DataList)
    {
        for (int i = 0; i < DataList.Count; i++)
        {
            if (CollisionObjTag == DataList[i].TagName)
            {
                return true;
            }
        }
        return false;
    }
    int GetPartActiveCollisionCount(string CollisionObjTag, List<CollisionTagData> DataList)
    {
        for (int i = 0; i < DataList.Count; i++)
        {
            if (CollisionObjTag == DataList[i].TagName)
            {
                return DataList[i].TotalActive;
            }
        }
        return 0;
    }
    void PartActiveCollisionCountChange(string CollisionObjTag, int Amount, List<CollisionTagData> DataList)
    {
        for (int i = 0; i < DataList.Count; i++)
        {
            if (CollisionObjTag == DataList[i].TagName)
            {
                DataList[i].TotalActive += Amount;
                break;
            }
        }
    }
    /// <summary>
    /// Not pretty naming for this, but used internally to remove specific colliders, it's automatically called by <see cref="PlaneCollisionExit(GameObject, bool)"/>.
    /// </summary>
    /// <param name="CollisionObjTag"></param>
    /// <param name="DataList"></param>
    /// <returns></returns>
    public void PartActiveCollisionRemove(string CollisionObjTag, List<CollisionTagData> DataList)
    {
        for (int i = 0; i < DataList.Count; i++)
        {
            if (CollisionObjTag == DataList[i].TagName)
            {
                DataList.RemoveAt(i);
                break;
            }
        }
    }
    /// <summary>
    /// A <see cref="List{T}"/> of <see cref="CollisionTagData"/> to represent collisions which should cascade down to this plane.
    /// This is done so more than the main plane <see cref="Collider(s)"/> can interact with collisions to add planes effect depending on level objects etc.
    /// </summary>
    public List<CollisionTagData> PartCollisions = new List<CollisionTagData>();
    /// <summary>
    /// A collection of <see cref="CollisionTagData"/> objects which are currently active and though this plane, staying more than one frame.
    /// This is a direct counter part to <see cref="PartCollisions"/>.
    /// </summary>
    public List<CollisionTagData> PartCollisionsStay = new List<CollisionTagData>();
    /// <summary>
    /// Called when a <see cref="PlanePartHandler"/> registers a collision with a tracked area, this will prevent multiple object collisions from calling plane collisions multiple times, and subsequently only calls <see cref="PlaneCollisionExit(GameObject, bool)"/> once when no objects are colliding anymore.
    /// </summary>
    public void PlanePartCollisionEnter(GameObject CollisionObj, Vector3 ImpactPoint = default(Vector3), Vector3 Impulse = default(Vector3), bool WeakPart = false)
    {
        // Part collisions are counted per tag. Only the first part touching a tag triggers
        // PlaneCollisionEnter, and the exit is sent when the count returns to 0.
        if (!GetPartActiveCollision(CollisionObj.tag, PartCollisions))
        {
            PartCollisions.Add(new CollisionTagData(CollisionObj.tag, 1));
            PlaneCollisionEnter(CollisionObj, ImpactPoint, Impulse, WeakPart);
        }
        else
        {
            PartActiveCollisionCountChange(CollisionObj.tag, 1, PartCollisions);
        }
    }
    /// <summary>
    /// Called when a <see cref="PlanePartHandler"/> registers when a collision has ended with a tracked area, this will prevent multiple object collisions from calling plane collisions multiple times, and subsequently only calls <see cref="PlaneCollisionExit(GameObject, bool)"/> once when no objects are colliding anymore.
    /// </summary>
    public void PlanePartCollisionExit(GameObject CollisionObj, bool WeakPart = false)
    {
        if (GetPartActiveCollision(CollisionObj.tag, PartCollisions))
        {
            PartActiveCollisionCountChange(CollisionObj.tag, -1, PartCollisions);
            if (GetPartActiveCollisionCount(CollisionObj.tag, PartCollisions) <= 0)
            {
                PartActiveCollisionRemove(CollisionObj.tag, PartCollisions);
                PlaneCollisionExit(CollisionObj, WeakPart);
            }
        }
        else
        {
            Debug.LogWarning("PlanePartCollisionExit called without entering first!");
        }
    }
    /// <summary>
    /// Called by a <see cref="PlanePartHandler"/> for each collision event when it's considered active and has not been called before this frame (does not check if an event has been called more than once).
    /// </summary>
    public void PlanePartCollisionStay(GameObject CollisionObj, bool WeakPart = false)
    {
        if (!GetPartActiveCollision(CollisionObj.tag, PartCollisionsStay))
        {
            PartCollisionsStay.Add(new CollisionTagData(CollisionObj.tag, 1));
            // Stay events are forwarded once per tag until Update clears PartCollisionsStay.
            PlaneCollisionStay(CollisionObj, WeakPart);
        }
    }
    /// <summary>
    /// Called by <see cref="PlanePartCollisionStay(GameObject, bool)"/> to call for each event once for any collisions which are considered ongoing this frame.
    /// </summary>
    /// <param name="CollisionObj"></param>
    /// <param name="WeakPart"></param>
    public void PlaneCollisionStay(GameObject CollisionObj, bool WeakPart = false)
    {
        if (!FM || !FM.IsControllable)
        {
            return;
        }
        switch (CollisionObj.tag)
        {
            case "Water":
                {
                    if (PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].IsSeaPlane)
                    {
                        WaterSprayerManager.Instance.CollectWater(WheelCollisions.Count * Time.deltaTime);
                    }
                    break;
                }
        }
    }
    /// <summary>
    /// Handles any task and event that happens when this plane collides with any object and will typically fail the flight.
    /// </summary>
    /// <param name="CollisionObj"></param>
    /// <param name="WeakPart"></param>
    public void PlaneCollisionEnter(GameObject CollisionObj, Vector3 ImpactPoint = default(Vector3), Vector3 Impulse = default(Vector3), bool WeakPart = false)
    {
        /*Project Note:
         * There is a log when using an Asset Bundle (debug mode) and hitting an object where the tag is not found, but there is no error thrown so that's good.
         */
        if (!FM)
        {
            FM = FlightManager.Instance;
        }
        switch (CollisionObj.tag)
        {
            case "Waypoint":
                {
                    if (FM.IsControllable)
                    {
                        FM.LoadedLevelPrefab.WaypointHit(CollisionObj.GetComponent<WaypointHandler>());
                    }
                    break;
                }
            case "Collectable":
                {
                    CollectableHandler.CollectableType HitType = CollisionObj.GetComponent<CollectableHandler>().Type;
                    switch (HitType)
                    {
                        case CollectableHandler.CollectableType.Star:
                            {
                                // The bonus star can be collected only once per flight and only
                                // while controllable.
                                if (FlightManager.Instance.BonusStarCollected || !FM.IsControllable)
                                {
                                    return;
                                }
                                SoundManager.Instance.PlaySound(SoundManager.SoundList.StarCollected);
                                FlightManager.Instance.BonusStarCollected = true;
                                CollisionObj.SetActive(false);
                                MessagePopupHandler.Instance.SetValues("Bonus Stars", "[c][FF8800]all missions " +
                                    "have bonus stars.[-][/c]\nCollect them and you'll earn an extra star at the end of the " +
                                    "flight! (Allowing you to earn up to 3 stars!)", buttonTitle: "Tap to continue!", isPersistent: true);
                                MessageLogManager.Instance.AddMessage("Bonus star collected!", MessageLogManager.MessageType.Success);
                                MinimapManager.Instance.SetMarkerState(MinimapManager.MarkerType.Collectable, MinimapManager.MarkerStates.Disabled, Index: 0);
                            }
                            break;
                        case CollectableHandler.CollectableType.Ring:
                            {
                                if (!FM.IsControllable)
                                {
                                    return;
                                }
                                if (CollisionObj.GetComponent<CollectableHandler>().IsStartingRing)
                                {
                                    LevelManager.Instance.CleanupStartingRings();
                                }
                                else
                                {
                                    CollisionObj.SetActive(false);
                                }
                                // Leaving the ring manually decrements its part count, since the
                                // ring is disabled or cleaned up and may not report an exit.
                                PlanePartCollisionExit(CollisionObj, WeakPart);
                                SoundManager.Instance.PlaySound(SoundManager.SoundList.StarCollected);
                                SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected++;
                                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                                // Milestone popups fire only on exact totals of 1, 25, 50, 75 and
                                // 100.
                                if (SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected == 1)
                                {
                                    RingPopupHandler.Instance.ShowRingPopup(true);
                                    MessagePopupHandler.Instance.SetValues("Collectable Rings!", "There's " +
                                    "[c][FF8800]100 rings[-][/c] hidden around the world, can you collect them all?", buttonTitle: "Tap to view progress!", isPersistent: false);
                                    GoogleAnalytics.Instance.LogEvent("Ring Collection Milestones", "First ring collected", "CLIENT_ID");
                                }
                                else if (SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected == 25)
                                {
                                    RingPopupHandler.Instance.ShowRingPopup(true);
                                    MessagePopupHandler.Instance.SetValues("25 Rings Collected!", "You've collected [c][FF8800]25 rings[-][/c] keep exploring and collect them all!",
                                        buttonTitle: "Tap to view progress!", isPersistent: false);
                                    GoogleAnalytics.Instance.LogEvent("Ring Collection Milestones", "25 rings collected", "CLIENT_ID");
                                }
                                else if (SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected == 50)
                                {
                                    RingPopupHandler.Instance.ShowRingPopup(true);
                                    MessagePopupHandler.Instance.SetValues("50 Rings Collected!", "You've collected [c][FF8800]50 rings[-][/c] you're half way there to collecting them all!",
                                        buttonTitle: "Tap to continue!", isPersistent: false);
                                    GoogleAnalytics.Instance.LogEvent("Ring Collection Milestones", "50 rings collected", "CLIENT_ID");
                                }
                                else if (SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected == 75)
                                {
                                    RingPopupHandler.Instance.ShowRingPopup(true);
                                    MessagePopupHandler.Instance.SetValues("75 Rings Collected!", "You've collected [c][FF8800]75 rings[-][/c] and you've almost collected them all!",
                                        buttonTitle: "Tap to continue!", isPersistent: false);
                                    GoogleAnalytics.Instance.LogEvent("Ring Collection Milestones", "75 rings collected", "CLIENT_ID");
                                }
                                else if (SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected == 100)
                                {
                                    RingPopupHandler.Instance.ShowRingPopup(true);
                                    MessagePopupHandler.Instance.SetValues("100 Rings Collected!", "Congratulations! You've collected all collectable rings!",
                                        buttonTitle: "Tap to continue!", isPersistent: false);
                                    GoogleAnalytics.Instance.LogEvent("Ring Collection Milestones", "100 rings collected", "CLIENT_ID");
                                }
                                int RingID = CollisionObj.GetComponent<CollectableHandler>().RingID;
                                MinimapManager.Instance.SetMarkerState(MinimapManager.MarkerType.Collectable, MinimapManager.MarkerStates.Disabled, Index: RingID);
                                MessageLogManager.Instance.AddMessage("Ring collected! (" + SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected + " / 100)", MessageLogManager.MessageType.Success, true);
                            }
                            break;
                    }
                    break;
                }
            case "Landing Zone":
                {
                    if (FM.IsControllable)
                    {
                        FM.IsInLandingZone = true;
                    }
                    break;
                }
            case "Ground":
                {
                    break;
                }
            case "Water":
                {
                    if (!PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].IsSeaPlane)
                    {
                        FM.OnCrashed(FlightManager.CrashTypes.Water);
                        // The splash is only spawned if OnCrashed actually set the crashed state.
                        if (FM.IsCrashed)
                        {
                            // A default impact point means the call came from a trigger. The
                            // splash is then placed on the water bounds nearest the plane.
                            if (ImpactPoint != default(Vector3))
                            {
                                FM.ActiveSplashEffects.Add((GameObject)Instantiate(FM.SplashEffect, ImpactPoint, Quaternion.Euler(new Vector3(-90f, 0, 0))));
                            }
                            else
                            {
                                FM.ActiveSplashEffects.Add((GameObject)Instantiate(FM.SplashEffect, CollisionObj.GetComponent<Collider>().ClosestPointOnBounds(transform.position), Quaternion.Euler(new Vector3(-90f, 0, 0))));
                            }
                        }
                    }
                    break;
                }
        }
    }
    /// <summary>
    /// Called when a plane collider is no longer touching an object where it previously was when the collision was detected to be no longer active.
    /// </summary>
    /// <param name="CollisionObj"></param>
    /// <param name="WeakPart"></param>
    public void PlaneCollisionExit(GameObject CollisionObj, bool WeakPart = false)
    {
        if (!FM || !FM.IsControllable)
        {
            return;
        }
        switch (CollisionObj.tag)
        {
            case "Waypoint":
                {
                    break;
                }
            case "Landing Zone":
                {
                    FM.IsInLandingZone = false;
                    break;
                }
        }
    }
    /// <summary>
    /// Get the clamped Z-axis rotation in Degrees (-180, 180).
    /// </summary>
    /// <returns></returns>
    public float GetRollDegrees()
    {
        // The raw Euler angle is 0–360 and is mapped into a signed range, so comparisons against
        // ±90 and ±20 work.
        return FM.GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.z);
    }
    /// <summary>
    /// Get the clamped X-axis rotation in Degrees (-180, 180).
    /// </summary>
    /// <returns></returns>
    public float GetPitchDegrees()
    {
        return FM.GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.x);
    }
}
