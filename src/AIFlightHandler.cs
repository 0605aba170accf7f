/*
 * Flies one AI plane. It steers toward a destination picked near the player's plane and pushes its
 * Rigidbody with lift, damping and engine thrust. Update and FixedUpdate do nothing unless the
 * level state is Ingame. BrainAIQuery runs only on frames where the frame count modulo the handler
 * count equals this plane's ID. It writes WantedHorizontal and WantedVertical, which DoRotations
 * then smooths into torque on every non-destroyed physics step. StartLevel must run first to set
 * ActiveFlightHandler. Collision callbacks reference-count contacts per tag, and touching water
 * crashes the plane.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIFlightHandler : MonoBehaviour

{
    /// <summary>
    /// Set in OnEnable and Start, and fetched again by PlaneCollisionEnter if still unset.
    /// </summary>
    private AIFlightManager FM;
    public PlanePartHandler SelfPlanePartHandler;
    public Rigidbody SelfRigidbody;
    public Transform CenterOfMassTransform;
    public AudioSource WindSource;
    public AudioSource EngineSource;

    /// <summary>
    /// Current throttle, eased toward EngineTarget by CalculateEnginePercent. It scales forward
    /// thrust in FixedUpdate and, raised to the fourth power and clamped, the turn torques in
    /// DoRotations.
    /// </summary>
    public float EnginePercent { get; set; }
    public float AntiGravityValue { get; set; }
    /// <summary>
    /// Snapshot taken at the end of each in-game Update so RestorePreviousForces can roll back one
    /// frame.
    /// </summary>
    private Vector3 PrevForceDirection;
    /// <summary>
    /// Vector3.zero means "no previous position" to RaycastCollisionTest, which is why ResetPlane
    /// puts it back to zero.
    /// </summary>
    private Vector3 PrevPlanePosition = Vector3.zero;
    private Vector3 PrevVelocity;
    private Vector3 PrevAngVelocity;
    /// <summary>
    /// Set by UpdateEngineTarget to 1 plus a pitch term, clamped to -2.5..2.
    /// </summary>
    public float EngineTarget { get; set; }
    /// <summary>
    /// Local forward (z) velocity divided by AISpeedAdjustmentFactor, so it is negative when moving
    /// backwards; compared against the config MaxSpeed throughout.
    /// </summary>
    public float PlaneSpeed { get; set; }
    /// <summary>
    /// Altitude lost since the previous Update, never negative; a climbing plane reads 0.
    /// </summary>
    public float FallingSpeed { get; set; }
    /// <summary>
    /// Smoothed roll angular velocity that DoRotations adds on top of pitch and yaw.
    /// </summary>
    public Vector3 PlaneRollValue { get; set; }
    private float PrevPlaneSpeed;
    /// <summary>
    /// Refreshed at the start of each in-game Update so BrainAIQuery works from one consistent
    /// pose.
    /// </summary>
    public Vector3 CachedPlanePosition { get; set; }
    public Quaternion CachedPlaneRotation { get; set; }
    /// <summary>
    /// Seconds before this plane may teleport again. StartLevel sets it to 10, and DoRotations
    /// counts it down only while the local player is airborne.
    /// </summary>
    private float TeleportCooldown;

    /// <summary>
    /// Copies of the last BrainAIQuery decisions, written at its end and not read anywhere else in
    /// this class.
    /// </summary>
    public Vector3 DebugOutWantedPos;
    public float DebugOutVerticalInput;
    public float DebugOutHorizontalInput;

    public bool DebugOutFrontTriggered;
    public bool DebugOutDownTriggered;
    public bool DebugOutRightTriggered;
    public bool DebugOutLeftTriggered;

    /// <summary>
    /// x is the horizontal (roll/yaw) input and y the pitch input, each eased toward
    /// WantedHorizontal and WantedVertical every physics step.
    /// </summary>
    private Vector2 AIInput = Vector2.zero;
    public float AIRollInput { get; private set; }

    public float AIPitchInput { get; private set; }
    /// <summary>
    /// Both lie in [-1, 1]. They are recomputed only on this plane's brain frames and held in
    /// between.
    /// </summary>
    public float WantedHorizontal { get; set; }
    public float WantedVertical { get; set; }
    /// <summary>
    /// The default (zero) vector means no destination yet. BrainAIQuery always overwrites its y
    /// with the player's altitude.
    /// </summary>
    public Vector3 WantedDestination { get; set; }

    /// <summary>
    /// One counter per entry in FM.FlightHandlerList, indexed by UniquePlaneID, so that ID must be
    /// below the list count. The counter modulo 3 picks which side ray is cast.
    /// </summary>
    private List<int> TotalBrainQueries = new();

    // Forces

    public Vector3 ForceDirection { get; set; }

    /// <summary>
    /// FixedAltitude is the world y position and PrevFixedAltitude the value from the previous
    /// Update; their difference gives FallingSpeed.
    /// </summary>
    public float PrevFixedAltitude { get; set; }
    public float FixedAltitude { get; set; }

    /// <summary>
    /// Set only by OnCrashed and cleared only by ResetPlane. While true there is no steering,
    /// thrust or lift, only angular damping.
    /// </summary>
    public bool PlaneIsDestroyed { get; set; }

    /// <summary>
    /// One entry per collider tag, holding how many plane parts currently touch something with that
    /// tag.
    /// </summary>
    [HideInInspector] public List<CollisionTagData> PartCollisions = new();

    /// <summary>
    /// Stay reports are recorded once per tag. Later reports for the same tag are not forwarded.
    /// </summary>
    [HideInInspector] public List<CollisionTagData> PartCollisionsStay = new();

    /// <summary>
    /// The player's flight handler, chosen in StartLevel. BrainAIQuery returns immediately while it
    /// is null.
    /// </summary>
    public FlightHandler ActiveFlightHandler { get; set; }

    private void Start()
    {
        // Gives every flight handler a zero query counter.
        FM = AIFlightManager.Instance;
        // Add tracking of various things
        for (var I = 0; I < FM.FlightHandlerList.Count; I++) TotalBrainQueries.Add(0);
    }

    private void OnEnable()
    {
        // Unity calls OnEnable before Start, so this is what first assigns FM on the initial
        // enable.
        if (!FM)
        {
            FM = AIFlightManager.Instance;
        }
    }

    /// <summary>
    /// Stops all motion and clears flight state and audio, then ResetPlaneUnfreeze makes the body
    /// kinematic and repairs the parts. The constraints stay FreezeAll until StartLevel sets them
    /// to None.
    /// </summary>
    public void ResetPlane()
    {
        SelfRigidbody.constraints = RigidbodyConstraints.FreezeAll;
        SelfRigidbody.velocity = Vector3.zero;
        SelfRigidbody.angularVelocity = Vector3.zero;
        PlaneIsDestroyed = false;
        PrevPlanePosition = Vector3.zero;
        // Chained assignment zeroes all five throttle and speed values.
        EngineTarget = AntiGravityValue = EnginePercent = PlaneSpeed = FallingSpeed = 0f;
        WindSource.Stop();
        EngineSource.Stop();
        ResetPlaneUnfreeze();
    }

    /// <summary>
    /// Places the plane at a random unoccupied spawn with identity rotation and releases its
    /// constraints. The 10 second cooldown delays its first possible teleport.
    /// </summary>
    public void StartLevel()
    {
        TeleportCooldown = 10f;
        SetPlanePosition(FM.GetRandomUnoccupiedSpawn(), Quaternion.identity);
        SelfRigidbody.constraints = RigidbodyConstraints.None;
        WindSource.Play();
        EngineSource.Play();
        // Volumes start silent, and Update raises the wind volume from speed.
        WindSource.volume = 0f;
        EngineSource.volume = 0f;
        // Seeds the thrust direction so the first FixedUpdate pushes along the spawn heading.
        ForceDirection = SelfRigidbody.transform.forward;
        SelfPlanePartHandler.UnfreezePlane();
        SelfRigidbody.isKinematic = false;
        // The player's handler is picked by indexing FlightManager's list with the current plane
        // index.
        ActiveFlightHandler = FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane];
    }

    public void ResetPlaneUnfreeze()
    {
        SelfRigidbody.angularVelocity = Vector3.zero;
        SelfRigidbody.velocity = Vector3.zero;
        SelfRigidbody.isKinematic = true;
        SelfPlanePartHandler.InstantRepair();
    }

    /// <summary>
    /// StartLevel already clears isKinematic and unfreezes the parts; this repeats both after it.
    /// </summary>
    public void DebugUnfreezePlane()
    {
        StartLevel();
        SelfRigidbody.isKinematic = false;
        SelfPlanePartHandler.UnfreezePlane();
    }


    /// <summary>
    /// Per-frame work: minimap marker, engine and audio while flying, then speed, altitude and the
    /// rollback snapshot.
    /// </summary>
    private void Update()
    {
        if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
            return;

        // Cached once here so BrainAIQuery and the marker read the same pose this frame.
        CachedPlanePosition = SelfRigidbody.transform.position;
        CachedPlaneRotation = SelfRigidbody.transform.rotation;

        // A destroyed plane shows a white fire marker with rotation disabled. A flying one shows a
        // green marker turned by the negated yaw.
        if(PlaneIsDestroyed)
        {
            MinimapManager.Instance.SetMarkerSprite(MinimapManager.MarkerType.AIPlane, SelfPlanePartHandler.UniquePlaneID, MinimapManager.MarkerSprites.Fire);
            MinimapManager.Instance.SetMarkerColor(MinimapManager.MarkerType.AIPlane, SelfPlanePartHandler.UniquePlaneID, Color.white);
            MinimapManager.Instance.DisableMarkerRotation(MinimapManager.MarkerType.AIPlane, SelfPlanePartHandler.UniquePlaneID);

        }
        else
        {
            MinimapManager.Instance.SetMarkerSprite(MinimapManager.MarkerType.AIPlane, SelfPlanePartHandler.UniquePlaneID, MinimapManager.MarkerSprites.SelfMarker);
            MinimapManager.Instance.SetMarkerColor(MinimapManager.MarkerType.AIPlane, SelfPlanePartHandler.UniquePlaneID, Color.green);
            MinimapManager.Instance.SetMarkerRotation(MinimapManager.MarkerType.AIPlane, SelfPlanePartHandler.UniquePlaneID, -SelfRigidbody.transform.rotation.eulerAngles.y);
        }
        MinimapManager.Instance.SetMarkerLocation(MinimapManager.MarkerType.AIPlane, SelfPlanePartHandler.UniquePlaneID, CachedPlanePosition);

        if(!PlaneIsDestroyed)
        {
            // Written only when it differs, so the centre of mass keeps following
            // CenterOfMassTransform if that moves.
            if (SelfRigidbody.centerOfMass != CenterOfMassTransform.localPosition) SelfRigidbody.centerOfMass = CenterOfMassTransform.localPosition;
            // The target is computed first so the percentage eases toward this frame's target.
            UpdateEngineTarget();
            UpdateEnginePercentage();

            // Wind audio volume
            WindSource.volume = Mathf.Clamp01(PlaneSpeed / FM.GetAIPlaneConfig(0).MaxSpeed + Mathf.Clamp(FallingSpeed / 200f, 0f, 0.2f));
            WindSource.pitch = UnityEngine.Random.Range(0.9f, 1.2f);
        }
        else
        { 
            // A wreck falls with the default centre of mass instead of the tuned one.
            SelfRigidbody.ResetCenterOfMass(); 
        }

        // Runs after the engine and audio updates, so those read the PlaneSpeed from the previous
        // frame.
        CalculateSpeed();
        CalculateAltitude();

        // Saved last so RestorePreviousForces returns to the state at the end of this frame.
        PrevForceDirection = ForceDirection;
        PrevPlaneSpeed = PlaneSpeed;
        PrevVelocity = SelfRigidbody.velocity;
        PrevAngVelocity = SelfRigidbody.angularVelocity;
    }


    /// <summary>
    /// Order matters. DoRotations may run the brain and refreshes ForceDirection, then lift and
    /// damping act, and finally thrust is applied along that refreshed direction.
    /// </summary>
    private void FixedUpdate()
    {
        if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
            return;

        if (!PlaneIsDestroyed)
        {
            DoRotations();
        }

        CalculateUpLift();
        DampenPlane();

        if (!PlaneIsDestroyed)
        {
            // Acceleration mode ignores mass. Time.deltaTime here equals the fixed step.
            // Multiplying by AISpeedAdjustmentFactor mirrors the division in CalculateSpeed.
            SelfRigidbody.AddForce(ForceDirection * FM.GetAIPlaneConfig(0).ForwardForce * EnginePercent *
                                   Time.deltaTime * FM.AISpeedAdjustmentFactor, ForceMode.Acceleration);
        }
    }

    /// <summary>
    /// Only the first crash sets the flag and posts the warning. Repeated calls do nothing until
    /// ResetPlane clears it.
    /// </summary>
    public void OnCrashed()
    {
        if (!PlaneIsDestroyed)
        {
            PlaneIsDestroyed = true;
            MessageLogManager.Instance.AddMessage("Reports of a nearby plane crash!",
                MessageLogManager.MessageType.Warning, true);
        }
    }


    /// <summary>
    /// Restores the values saved at the end of the last in-game Update.
    /// </summary>
    public void RestorePreviousForces()
    {
        ForceDirection = PrevForceDirection;
        SelfRigidbody.velocity = PrevVelocity;
        SelfRigidbody.angularVelocity = PrevAngVelocity;
        PlaneSpeed = PrevPlaneSpeed;
    }

    /// <summary>
    /// Linecasts from the last recorded position to the current one against the ground mask. If the
    /// segment crosses ground, the plane moves back and any speed above 10 is cut to 10 in the same
    /// direction; sqrMagnitude 100 is speed 10, so velocity 50 becomes 10. The check is skipped
    /// when no previous position is recorded.
    /// </summary>
    private void RaycastCollisionTest()
    {
        var hit = new RaycastHit();

        if (PrevPlanePosition != SelfRigidbody.transform.position && PrevPlanePosition != Vector3.zero &&
            Physics.Linecast(PrevPlanePosition, SelfRigidbody.transform.position, out hit, FM.GroundLayerMask,
                QueryTriggerInteraction.Ignore))
        {
            if (SelfRigidbody.velocity.sqrMagnitude > 100f)
                SelfRigidbody.velocity = SelfRigidbody.velocity.normalized * 10f;
            SelfRigidbody.transform.position = PrevPlanePosition;
        }

        PrevPlanePosition = SelfRigidbody.transform.position;
    }

    /// <summary>
    /// Chooses a destination and turns it into wanted inputs, optionally teleporting a far-off
    /// plane ahead of the player. Terrain rays then override the inputs.
    /// </summary>
    private void BrainAIQuery()
    {
        if (ActiveFlightHandler == null) return;

        var UniqueIntID = SelfPlanePartHandler.UniquePlaneID;
        // Counted before the rays so the modulo below rotates through right, down and left on
        // successive queries.
        TotalBrainQueries[UniqueIntID]++;

        // Cache target pos
        var OtherPlanePos = ActiveFlightHandler.CachedPlanePosition;

        // A teleport needs both this plane's cooldown and the shared global cooldown to have
        // expired.
        if (TeleportCooldown <= 0f && FM.GlobalTeleportCooldown <= 0f)
        {
            // The distance is horizontal only, ignoring altitude. Beyond 10000 units the plane is
            // moved 3000–6000 ahead of the player and up to 4000 to either side.
            if (Vector3.Distance(new Vector3(CachedPlanePosition.x, 0f, CachedPlanePosition.z),
                    new Vector3(OtherPlanePos.x, 0f, OtherPlanePos.z)) > 10000f)
            {
                var Hit = new RaycastHit();
                var OtherPlaneTransform = ActiveFlightHandler.SelfRigidbody.transform;
                var TestPos = OtherPlanePos + OtherPlaneTransform.forward * UnityEngine.Random.Range(3000f, 6000f);
                TestPos += OtherPlaneTransform.right * UnityEngine.Random.Range(-4000f, 4000f);
                // The ray starts at y 100000 and reaches 100000 down, so it only finds ground at
                // or above y 0. On a miss there is no teleport and the cooldowns stay expired.
                TestPos.y = 100000f;
                if (Physics.Raycast(TestPos, Vector3.down, out Hit, 100000f, FM.GroundLayerMask,
                        QueryTriggerInteraction.Ignore))
                {
                    // Ground height plus 750 clearance. A hit at distance 99000 means ground at
                    // 1000, so GroundAlt is 1750.
                    var GroundAlt = TestPos.y - Hit.distance + 750f;
                    var DesiredAlt = 0f;
                    // If the clearance height is at least 20 below the player, spawn within ±20 of
                    // the player's altitude. If it is within 20 below, spawn 0–50 above the
                    // player. If it is above the player, spawn 0–100 above the clearance height.
                    if (GroundAlt <= OtherPlanePos.y)
                    {
                        if (GroundAlt <= OtherPlanePos.y - 20f)
                            DesiredAlt = UnityEngine.Random.Range(OtherPlanePos.y - 20f, OtherPlanePos.y + 20f);
                        else
                            DesiredAlt = UnityEngine.Random.Range(OtherPlanePos.y, OtherPlanePos.y + 50f);
                    }
                    else
                    {
                        DesiredAlt = UnityEngine.Random.Range(GroundAlt, GroundAlt + 100f);
                    }

                    SetPlanePosition(new Vector3(TestPos.x, DesiredAlt, TestPos.z), CachedPlaneRotation);
                    // Random cooldowns spread teleports out, both for this plane and across all AI
                    // planes.
                    TeleportCooldown = UnityEngine.Random.Range(20f, 40f);
                    FM.GlobalTeleportCooldown = UnityEngine.Random.Range(2f, 10f);
                }

                // A new destination is taken whether or not the teleport happened.
                WantedDestination = FM.GetTargetDestination(CachedPlanePosition, CachedPlaneRotation);
            }
            else if (WantedDestination == default ||
                     Vector3.Distance(new Vector3(CachedPlanePosition.x, 0f, CachedPlanePosition.z),
                         new Vector3(WantedDestination.x, 0f, WantedDestination.z)) <= 1000f)
            {
                WantedDestination = FM.GetTargetDestination(CachedPlanePosition, CachedPlaneRotation);
            }
        }
        else
        {
            if (WantedDestination == default ||
                Vector3.Distance(new Vector3(CachedPlanePosition.x, 0f, CachedPlanePosition.z),
                    new Vector3(WantedDestination.x, 0f, WantedDestination.z)) <= 1000f)
            {
                WantedDestination = FM.GetTargetDestination(CachedPlanePosition, CachedPlaneRotation);
            }
        }

        // Only the horizontal destination comes from the manager; the altitude always tracks the
        // player.
        WantedDestination = new Vector3(WantedDestination.x, ActiveFlightHandler.CachedPlanePosition.y,
            WantedDestination.z);

        // Projection calculation start
        var RelativeHeading = CachedPlanePosition - WantedDestination;
        WantedHorizontal = 0f;
        WantedVertical = 0f;
        var FrontHit = new RaycastHit();
        var RightHit = new RaycastHit();
        var LeftHit = new RaycastHit();
        var DownHit = new RaycastHit();
        bool FrontTriggered = false, DownTriggered = false, LeftTriggered = false, RightTriggered = false;
        // The forward ray is cast on every query. Exactly one of the three 2000–3000 range side
        // and down rays is cast, depending on counter mod 3: 0 is right, 2 is left, 1 is down. The
        // offsets are world axes, not plane-relative.
        if (Physics.Raycast(CachedPlanePosition, ForceDirection, out FrontHit, 5000f, FM.GroundLayerMask,
                QueryTriggerInteraction.Ignore))
            FrontTriggered = true;

        if (TotalBrainQueries[UniqueIntID] % 3 == 0 &&
            Physics.Raycast(CachedPlanePosition, ForceDirection + Vector3.right / 2, out RightHit, 3000f,
                FM.GroundLayerMask, QueryTriggerInteraction.Ignore))
            RightTriggered = true;

        if ((TotalBrainQueries[UniqueIntID] + 1) % 3 == 0 &&
            Physics.Raycast(CachedPlanePosition, ForceDirection + Vector3.left / 2, out LeftHit, 3000f,
                FM.GroundLayerMask, QueryTriggerInteraction.Ignore))
            LeftTriggered = true;

        if ((TotalBrainQueries[UniqueIntID] + 2) % 3 == 0 &&
            Physics.Raycast(CachedPlanePosition, ForceDirection + Vector3.down, out DownHit, 2000f, FM.GroundLayerMask,
                QueryTriggerInteraction.Ignore))
            DownTriggered = true;

        // Finally do some magic
        var AngleToDest =
            Quaternion.LookRotation(WantedDestination - CachedPlanePosition).eulerAngles;

        //The target X rotation angle
        var AngleVertical = FM.GetFixedDegrees(FM.GetFixedDegrees(AngleToDest.x) -
                                               FM.GetFixedDegrees(CachedPlaneRotation.eulerAngles.x));
        // Each angle is the desired minus the current one, each passed through GetFixedDegrees.
        var AngleRoll = FM.GetFixedDegrees(FM.GetFixedDegrees(AngleToDest.z) -
                                                      FM.GetFixedDegrees(CachedPlaneRotation.eulerAngles.z));
        var AngleHorizontal = FM.GetFixedDegrees(FM.GetFixedDegrees(AngleToDest.y) -
                                                 FM.GetFixedDegrees(CachedPlaneRotation.eulerAngles.y));

        // Horizontal stuff
        if (AngleHorizontal > 0f)
            WantedHorizontal = Mathf.Clamp(AngleHorizontal / 180f * 3f, -1f, 1f);
        else if (AngleHorizontal < 0f) WantedHorizontal = Mathf.Clamp(AngleHorizontal / 180f * 3f, -1f, 1f);
        // Pitch
        if (AngleVertical > 0f)
            WantedVertical = Mathf.Clamp(AngleVertical / 180f * 3f, -1f, 1f);
        else if (AngleVertical < 0f) WantedVertical = Mathf.Clamp(AngleVertical / 180f * 3f, -1f, 1f);

        // Turning toward a ground hit on the right reverses the turn and adds negative pitch, both
        // scaled by hit distance over 2000 and clamped to [0, 1]. A hit at 1000 gives -0.5, and
        // 2000 or more gives -1.
        if (WantedHorizontal > 0f && RightTriggered)
        {
            if (!LeftTriggered)
                WantedHorizontal = Mathf.Lerp(0f, -1f, RightHit.distance / 2000f);
            else
                WantedHorizontal = 0f;
            WantedVertical = Mathf.Lerp(0f, -1f, RightHit.distance / 2000f);
        }
        else if (WantedHorizontal < 0f && LeftTriggered)
        {
            if (!RightTriggered)
                WantedHorizontal = Mathf.Lerp(0f, 1f, LeftHit.distance / 2000f);
            else
                WantedHorizontal = 0f;
            WantedVertical = Mathf.Lerp(0f, -1f, LeftHit.distance / 2000f);
        }

        // A hit ahead caps pitch at Lerp(0, -1, distance/4000), so a hit at 2000 forces the value
        // to -0.5 or lower. The turn then depends on which side rays fired.
        if (FrontTriggered)
        {
            var Inverted = Mathf.Lerp(0f, -1f, FrontHit.distance / 4000f);
            if (WantedVertical > Inverted) WantedVertical = Inverted;

            if (!LeftTriggered)
                WantedHorizontal = Mathf.Lerp(0, -1f, FrontHit.distance / 2000f);
            else if (!RightTriggered)
                WantedHorizontal = Mathf.Lerp(0, 1f, FrontHit.distance / 2000f);
            else
                WantedHorizontal = 0f;
        }

        // Ground below caps pitch the same way with a 1500 scale, so a hit at 750 caps it at -0.5.
        if (DownTriggered)
        {
            var Inverted = Mathf.Lerp(0f, -1f, DownHit.distance / 1500f);
            if (WantedVertical > Inverted) WantedVertical = Inverted;
        }

        // Debug out
        DebugOutWantedPos = WantedDestination;
        DebugOutHorizontalInput = WantedHorizontal;
        DebugOutVerticalInput = WantedVertical;
        DebugOutFrontTriggered = FrontTriggered;
        DebugOutDownTriggered = DownTriggered;
        DebugOutLeftTriggered = LeftTriggered;
        DebugOutRightTriggered = RightTriggered;
    }

    // Gets all rotations
    private void DoRotations()
    {
        var NextAngularVelocity = Vector3.zero;
        float YawTorque;
        float RollTorque;
        float PitchTorque;
        var RollForce = Vector3.zero;
        var Right = false;
        var Left = false;
        var Up = false;
        var Down = false;

        var PitchAngularVelocity = Vector3.zero;
        var PitchDegrees = GetPitchDegrees();
        var MaxPitch = FM.GetAIPlaneConfig(0).MaxPitchAngle;
        var RollDegrees = GetRollDegrees();
        var RollMaxRotation = FM.GetAIPlaneConfig(0).MaxRoll;
        var IsUpsideDown = RollDegrees < -90f || RollDegrees > 90f ? true : false;
        var SpeedPercent = PlaneSpeed / FM.GetAIPlaneConfig(0).MaxSpeed;
        var Aerobatics = 0f;

        // Check if local player is on the ground or not

        if (!FlightManager.Instance.IsOnGround) TeleportCooldown -= Time.deltaTime;

        // Staggers brain work across planes. With 4 handlers, ID 2 runs on frames 2, 6, 10 and so
        // on. Because frameCount counts rendered frames, a frame with several fixed steps can
        // query several times.
        if (Time.frameCount % FM.FlightHandlerList.Count == SelfPlanePartHandler.UniquePlaneID)
        {
            BrainAIQuery();
        }
        // Brain 

        AIInput.x = Mathf.Lerp(AIInput.x, Mathf.Clamp(WantedHorizontal, -1f, 1f), Time.deltaTime / 0.5f);
        AIInput.y = Mathf.Lerp(AIInput.y, Mathf.Clamp(WantedVertical, -1f, 1f), Time.deltaTime / 0.5f);

        // Turn values into usable numbers
        YawTorque = FM.GetAIPlaneConfig(0).ButtonYawSpeed * Mathf.Clamp(Mathf.Pow(EnginePercent, 4f), 0.2f, 0.45f) *
                    Time.deltaTime / 0.033f;
        RollTorque = FM.GetAIPlaneConfig(0).ButtonRollSpeed * Mathf.Clamp(Mathf.Pow(EnginePercent, 4f), 0.2f, 0.45f) *
                     Time.deltaTime / 0.033f;
        PitchTorque = FM.GetAIPlaneConfig(0).ButtonPitchSpeed * Mathf.Clamp(Mathf.Pow(EnginePercent, 4f), 0.2f, 0.45f) *
                      Time.deltaTime / 0.033f;

        AIRollInput = AIInput.x;
        AIPitchInput = AIInput.y;

        // Pitch has a 0.05 dead zone; roll direction reacts to any nonzero input.
        Right = AIInput.x > 0f;
        Left = AIInput.x < -0f;
        Up = AIInput.y > 0.05f;
        Down = AIInput.y < -0.05f;

        var RollPercent = FM.GetRollPercent(SelfRigidbody.transform.localRotation.eulerAngles.z, Right ? 2 : Left ? 1 : 1);
        // Roll force acts along ForceDirection, the roll axis, with opposite signs for right and
        // left. Upright, it is scaled by the gap between input and RollPercent, so it fades as the
        // bank reaches the input. Upside down, it uses the raw input, and inputs under 0.4 give no
        // roll.
        if (Right)
        {
            if (!IsUpsideDown || Math.Abs(AIInput.x) >= 0.4f)
            {
                RollForce = Quaternion.identity * ForceDirection * -RollMaxRotation * RollTorque;
                if (IsUpsideDown)
                    RollForce *= AIInput.x;
                else
                    RollForce *= RollPercent >= AIInput.x ? -(RollPercent - AIInput.x) : AIInput.x - RollPercent;
            }
        }
        else if (Left)
        {
            if (!IsUpsideDown || Math.Abs(AIInput.x) >= 0.4f)
            {
                RollForce = Quaternion.identity * ForceDirection * RollMaxRotation * RollTorque;
                if (IsUpsideDown)
                    RollForce *= AIInput.x;
                else
                    RollForce *= RollPercent >= AIInput.x ? -(RollPercent - Mathf.Abs(AIInput.x)) : Mathf.Abs(AIInput.x) - RollPercent;
            }
        }

        // Both pitch-sign branches match, so this reduces to Down when upside down and Up
        // otherwise.
        var ReverseTurning = IsUpsideDown ? (PitchDegrees >= 0f && Down ? true : PitchDegrees < 0f && Down ? true : false) : (PitchDegrees >= 0f && Up ? true : PitchDegrees < 0f && Up ? true : false);
        
        PitchAngularVelocity = Vector3.zero;
        // Aerobatics stays 0 in this method, so the extra term vanishes and the torque is
        // PitchTorque times AIInput.y about transform.right.
        PitchAngularVelocity += Quaternion.identity * SelfRigidbody.transform.right * PitchTorque *
                            (AIInput.y + (IsUpsideDown ? -1 : 1) * Mathf.Abs(Aerobatics) / 3f);
        // Reverse turns get 20% more authority. Scaling by SpeedPercent removes pitch authority at
        // zero speed.
        PitchAngularVelocity *= ReverseTurning ? 1.2f : 1f;
        PitchAngularVelocity *= SpeedPercent;

        // Pitch authority fades as |pitch| approaches MaxPitch. With pitch -30 and MaxPitch 60 the
        // factor is 0.5.
        PitchAngularVelocity *= !ReverseTurning && PitchDegrees < 0 ? (1f - Mathf.Clamp01(Mathf.Abs(PitchDegrees) / MaxPitch)) : 1f;
        PitchAngularVelocity *= ReverseTurning && PitchDegrees > 0 ? (1f - Mathf.Clamp01(Mathf.Abs(PitchDegrees) / MaxPitch)) : 1f;

        // At or below a third of max speed, with pitch under 60°, an extra term of
        // PitchTorque·1.25·(1−3·speed)/2 is applied. It is added upright and subtracted upside
        // down. At speed 0.2 it is 0.25·PitchTorque.
        if (SpeedPercent <= 0.333f)
        {
            if (IsUpsideDown)
            {
                if (PitchDegrees < 60f)
                {
                    PitchAngularVelocity -= Quaternion.identity * SelfRigidbody.transform.right *
                                                (PitchTorque * 1.25f) * (1f - (SpeedPercent * 3f)) / 2f;
                }
            }
            else
            {
                if (PitchDegrees < 60f)
                {
                    PitchAngularVelocity += Quaternion.identity * SelfRigidbody.transform.right *
                                                (PitchTorque * 1.25f) * (1f - (SpeedPercent * 3f)) / 2f;
                }
                
            }
            
        }
           


     
        NextAngularVelocity += PitchAngularVelocity;

        // Turbulence grows with the weather state enum value and with speed. State 2 at half speed
        // gives a jitter of ±0.2.
        var RandomMaxRollValue = (float)SkyboxManager.Instance.CurrentWeatherState * 0.2f * SpeedPercent;

        // Random roll jitter along ForceDirection is blended in at 5·dt per step, and
        // PlaneRollValue trails it at the same rate.
        RollForce = Vector3.Lerp(RollForce,
            RollForce + ForceDirection * (UnityEngine.Random.Range(-RandomMaxRollValue, RandomMaxRollValue) - Aerobatics),
            5f * Time.deltaTime);
        PlaneRollValue = Vector3.Lerp(PlaneRollValue, RollForce, 5f * Time.deltaTime);
        // Upright, yaw about world up follows the bank: roll 30 with MaxRoll 60 gives
        // −0.5·YawTorque. Upside down, only the zero Aerobatics term remains, so there is no yaw.
        if (!IsUpsideDown)
            NextAngularVelocity += Quaternion.identity * (Vector3.up * YawTorque *
                                                (-(RollDegrees / RollMaxRotation) + Aerobatics));
        else
            NextAngularVelocity += Quaternion.identity * (Vector3.up * YawTorque * Aerobatics);
        // Roll is added only while IsValidRoll accepts the current bank.
        NextAngularVelocity = FM.IsValidRoll(transform.localRotation.eulerAngles.z, Right ? 2 : Left ? 1 : 1) ? NextAngularVelocity + PlaneRollValue : NextAngularVelocity;
        // Blending at 20·dt means a 0.02 s step moves 40% toward the target angular velocity.
        SelfRigidbody.angularVelocity = Vector3.Lerp(SelfRigidbody.angularVelocity, NextAngularVelocity, 20f * Time.deltaTime);
        // Thrust direction follows the nose for the FixedUpdate force that comes next.
        if (!PlaneIsDestroyed) ForceDirection = SelfRigidbody.transform.forward;
    }

    /// <summary>
    /// Picks a rate pair by EngineTarget band (≥0.8, ≥0.5, ≥0.1, &lt;0.1). It uses the speed-up
    /// rate when the target is at or above the current percent and the slow-down rate otherwise.
    /// </summary>
    private void UpdateEnginePercentage()
    {
        if (EngineTarget >= 0.8f)
        {
            if (EngineTarget >= EnginePercent)
                EnginePercent = CalculateEnginePercent(FM.GetAIPlaneConfig(0).AccelSpeedUpMax);
            else
                EnginePercent = CalculateEnginePercent(FM.GetAIPlaneConfig(0).AccelSlowDownMax, true);
        }
        else if (EngineTarget >= 0.5f)
        {
            if (EngineTarget >= EnginePercent)
                EnginePercent = CalculateEnginePercent(FM.GetAIPlaneConfig(0).AccelSpeedUpMidHigh);
            else
                EnginePercent = CalculateEnginePercent(FM.GetAIPlaneConfig(0).AccelSlowDownMidHigh, true);
        }
        else if (EngineTarget >= 0.1f)
        {
            if (EngineTarget >= EnginePercent)
                EnginePercent = CalculateEnginePercent(FM.GetAIPlaneConfig(0).AccelSpeedUpMidLow);
            else
                EnginePercent = CalculateEnginePercent(FM.GetAIPlaneConfig(0).AccelSlowDownMidLow, true);
        }
        else if (EngineTarget < 0.1f)
        {
            if (EngineTarget >= EnginePercent)
                EnginePercent = CalculateEnginePercent(FM.GetAIPlaneConfig(0).AccelSpeedUpMin);
            else
                EnginePercent = CalculateEnginePercent(FM.GetAIPlaneConfig(0).AccelSlowDownMin, true);
        }
        else
        {
            EnginePercent = CalculateEnginePercent(1f);
        }
    }

    /// <summary>
    /// Base throttle 1, raised when nose-up past 20° and lowered when below -20°. Pitch 30 gives
    /// 0.2, for a target of 1.2. Pitch -40 with MaxPitch 60 gives -0.75, for a target of 0.25. At
    /// 60° or more the sum is 2.5, which the clamp cuts to 2.
    /// </summary>
    private void UpdateEngineTarget()
    {
        EngineTarget = 1f;
        float Value;

        var RollDegrees = GetRollDegrees();
        var DegreePitchAmount = GetPitchDegrees();
        var MaxPitch = FM.GetAIPlaneConfig(0).MaxPitchAngle;
        var IsUpsideDown = RollDegrees < -90f || RollDegrees > 90f ? true : false;
        if (DegreePitchAmount < -20f)
        {
            Value = Mathf.Lerp(0f, -1.5f, Mathf.InverseLerp(20f, MaxPitch, Mathf.Abs(DegreePitchAmount)));
        }
        else if (DegreePitchAmount > 20f)
        {
            if (DegreePitchAmount <= 45f)
                Value = Mathf.Lerp(0f, 0.5f, Mathf.InverseLerp(20f, 45f, DegreePitchAmount));
            else
                Value = Mathf.Lerp(0.5f, 1.5f, Mathf.InverseLerp(45f, 60f, DegreePitchAmount));
        }
        else
        {
            Value = 0f;
        }

        EngineTarget += Value;
        EngineTarget = Mathf.Clamp(EngineTarget, -2.5f, 2f);
    }

    /// <summary>
    /// Lerps EnginePercent toward EngineTarget, and Mathf.Lerp clamps t to [0, 1]. When slowing, t
    /// is further scaled by EnginePercent·(1−EngineTarget); for percent 1.5 and target 0.25 that
    /// factor is 1.125.
    /// </summary>
    private float CalculateEnginePercent(float ThrottleAcceleration, bool IsSlower = false)
    {
        if (IsSlower)
            return Mathf.Lerp(EnginePercent, EngineTarget,
                FM.GetAIPlaneConfig(0).AccelerationSpeed * (ThrottleAcceleration * (EnginePercent - EnginePercent * EngineTarget)) * Time.deltaTime);
        return Mathf.Lerp(EnginePercent, EngineTarget,
            FM.GetAIPlaneConfig(0).AccelerationSpeed * ThrottleAcceleration * Time.deltaTime);
    }

    /// <summary>
    /// Runs every fixed step, so velocity keeps 0.96 per step, about 13% after a second at 50 Hz. A
    /// wreck is damped only in rotation. Zeroing the built-in drag leaves all damping to these
    /// factors.
    /// </summary>
    private void DampenPlane()
    {
        if (!PlaneIsDestroyed)
        {
            SelfRigidbody.angularVelocity *= 0.99f;
            SelfRigidbody.velocity *= 0.96f;
        }
        else
        {
            SelfRigidbody.angularVelocity *= 0.98f;
        }

        if (SelfRigidbody.drag != 0f) SelfRigidbody.drag = 0f;
        if (SelfRigidbody.angularDrag != 0f) SelfRigidbody.angularDrag = 0f;
    }

    /// <summary>
    /// Uses the component along the plane's nose, so sideslip and vertical motion do not count as
    /// speed.
    /// </summary>
    private void CalculateSpeed()
    {
        // Convert the planes world-space velocity to a local space velocity vector.
        var LocalVelocity = SelfRigidbody.transform.InverseTransformDirection(SelfRigidbody.velocity);
        PlaneSpeed = LocalVelocity.z / FM.AISpeedAdjustmentFactor;
    }

    private void CalculateAltitude()
    {
        PrevFixedAltitude = FixedAltitude;
        FixedAltitude = SelfRigidbody.transform.position.y;
        // Per-Update difference, so the value depends on frame rate; climbs are clamped to 0.
        FallingSpeed = PrevFixedAltitude - FixedAltitude;
        if (FallingSpeed < 0f) FallingSpeed = 0f;
    }

    /// <summary>
    /// Lift is InverseLerp(0, UpliftFactor, speed ratio) times the plane's weight, capped at the
    /// full weight. With UpliftFactor 0.5 and ratio 0.25, lift is half the weight.
    /// </summary>
    private void CalculateUpLift()
    {
        if (!PlaneIsDestroyed)
        {
            var UpLift = Mathf.InverseLerp(0f, FM.GetAIPlaneConfig(0).UpliftFactor,
                             PlaneSpeed / FM.GetAIPlaneConfig(0).MaxSpeed) *
                         Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass);
            if (UpLift > Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass))
                UpLift = Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass);

            // Above 6000 altitude and under 30% speed, lift is replaced by a downward push equal
            // to the weight.
            if (PlaneSpeed / FM.GetAIPlaneConfig(0).MaxSpeed < 0.3f && FixedAltitude > 6000f)
                UpLift = -1f * Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass);
            // Extra downward force grows with FallingSpeed and fades to zero at a third of max
            // speed. With weight 9810, FallingSpeed 0.5 and ratio 0.1, it is 0.5·9810·0.7·10 =
            // 34335, and it is capped at 150000.
            var AdjustedGravity = Mathf.Clamp(
                FallingSpeed * Mathf.Abs(Physics.gravity.y * SelfPlanePartHandler.TotalRigidbodyMass) *
                Mathf.InverseLerp(1f, 0f, Mathf.Clamp(PlaneSpeed / FM.GetAIPlaneConfig(0).MaxSpeed * 3f, 0f, 1f)) * 10f,
                0f, 150000f);

            var FinalForce = Vector3.down * AdjustedGravity + Vector3.up * UpLift;
            SelfRigidbody.AddForce(FinalForce, ForceMode.Force);
        }
    }

    /// <summary>
    /// Moves the transform directly and leaves velocity as it was.
    /// </summary>
    public void SetPlanePosition(Vector3 Position, Quaternion Rotation)
    {
        SelfRigidbody.transform.position = Position;
        SelfRigidbody.transform.rotation = Rotation;
    }

    public void OnCollisionEnter(Collision CollisionData)
    {
        // Forwards the first contact point and the impulse, so water splashes appear where the
        // hull touched.
        PlaneCollisionEnter(CollisionData.gameObject, CollisionData.contacts[0].point, CollisionData.impulse);
    }

    public void OnCollisionExit(Collision CollisionData)
    {
        PlaneCollisionExit(CollisionData.gameObject);
    }

    public void OnTriggerEnter(Collider CollisionData)
    {
        // Triggers give no contact point, so the splash falls back to the closest point on the
        // water collider.
        PlaneCollisionEnter(CollisionData.gameObject);
    }

    public void OnTriggerExit(Collider CollisionData)
    {
        PlaneCollisionExit(CollisionData.gameObject);
    }
    /// <summary>
    /// Linear search by tag name over the per-tag entries.
    /// </summary>
    private bool GetPartActiveCollision(string CollisionObjTag, List<CollisionTagData> DataList)
    {
        for (var I = 0; I < DataList.Count; I++)
            if (CollisionObjTag == DataList[I].TagName)
                return true;
        return false;
    }

    /// <summary>
    /// Returns 0 when the tag has no entry.
    /// </summary>
    private int GetPartActiveCollisionCount(string CollisionObjTag, List<CollisionTagData> DataList)
    {
        for (var I = 0; I < DataList.Count; I++)
            if (CollisionObjTag == DataList[I].TagName)
                return DataList[I].TotalActive;
        return 0;
    }

    /// <summary>
    /// Changes only the first matching entry; an unknown tag is ignored.
    /// </summary>
    private void PartActiveCollisionCountChange(string CollisionObjTag, int Amount,
        List<CollisionTagData> DataList)
    {
        for (var I = 0; I < DataList.Count; I++)
            if (CollisionObjTag == DataList[I].TagName)
            {
                DataList[I].TotalActive += Amount;
                break;
            }
    }

    public void PartActiveCollisionRemove(string CollisionObjTag, List<CollisionTagData> DataList)
    {
        for (var I = 0; I < DataList.Count; I++)
            if (CollisionObjTag == DataList[I].TagName)
            {
                DataList.RemoveAt(I);
                break;
            }
    }

    /// <summary>
    /// Reference-counts contacts per tag. Only the first part to touch a tag reaches
    /// PlaneCollisionEnter, so two parts hitting water give one crash and one splash.
    /// </summary>
    public void PlanePartCollisionEnter(GameObject CollisionObj, Vector3 ImpactPoint = new(), Vector3 Impulse = new(),
        bool WeakPart = false)
    {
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
    /// The plane-level exit fires only when the last part leaves that tag. An exit for an unseen
    /// tag just logs a warning.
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
            Debug.LogWarning("PlanePartCollisionExit called without entering first (AI)!");
        }
    }

    /// <summary>
    /// Records one entry per tag and forwards only the first stay report.
    /// </summary>
    public void PlanePartCollisionStay(GameObject CollisionObj, bool WeakPart = false)
    {
        if (!GetPartActiveCollision(CollisionObj.tag, PartCollisionsStay))
        {
            PartCollisionsStay.Add(new CollisionTagData(CollisionObj.tag, 1));
            PlaneCollisionStay(CollisionObj, WeakPart);
        }
    }

    public void PlaneCollisionStay(GameObject CollisionObj, bool WeakPart = false)
    {
        if (PlaneIsDestroyed) return;
    }

    /// <summary>
    /// Only the "Water" tag is handled: it crashes the plane and adds a splash to the manager's
    /// list. An impact point of Vector3.zero is treated as missing.
    /// </summary>
    public void PlaneCollisionEnter(GameObject CollisionObj, Vector3 ImpactPoint = new(), Vector3 Impulse = new(),
        bool WeakPart = false)
    {
        if (!FM) FM = AIFlightManager.Instance;

        switch (CollisionObj.tag)
        {
            case "Water":
                OnCrashed();
                if (ImpactPoint != default)
                    FM.ActiveSplashEffects.Add((GameObject)Instantiate(FlightManager.Instance.SplashEffect,
                        ImpactPoint, Quaternion.Euler(new Vector3(-90f, 0f, 0f))));
                else
                    FM.ActiveSplashEffects.Add((GameObject)Instantiate(FlightManager.Instance.SplashEffect,
                        CollisionObj.GetComponent<Collider>().ClosestPointOnBounds(transform.position),
                        Quaternion.Euler(new Vector3(-90f, 0f, 0f))));
                break;
        }
    }

    public void PlaneCollisionExit(GameObject CollisionObj, bool WeakPart = false)
    {
        if (PlaneIsDestroyed) return;
    }


    /// <summary>
    /// Roll is read from the local z euler angle through GetFixedDegrees. DoRotations and
    /// UpdateEngineTarget treat values beyond ±90 as upside down.
    /// </summary>
    public float GetRollDegrees()
    {
        return FM.GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.z);
    }

    /// <summary>
    /// Pitch is read from the local x euler angle through GetFixedDegrees, for the engine target
    /// and pitch limits.
    /// </summary>
    public float GetPitchDegrees()
    {
        return FM.GetFixedDegrees(SelfRigidbody.transform.localEulerAngles.x);
    }

}
