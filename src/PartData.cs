/*
 * JointData only holds joint settings: type, bodies, anchors, axes, motion limits and break force.
 * PartData wraps one plane part. InitializePart records the part's default local pose and finds
 * its propeller, flap, gear and collider components; for the root part it also takes the
 * Rigidbody, adds water drag and installs a collision handler in a static slot on
 * PlanePartHandler. ResetDefaults restores that pose and state, BreakPart detaches a non-root part
 * onto a new Rigidbody, and UpdatePart drives engine exhaust particles from throttle and engine
 * state. InitializePart must run first, because the other methods rely on the defaults and flags
 * it sets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class JointData
{
	public System.Type JointType;
	public Rigidbody ConnectedBody;
	public Vector3 Anchor;
	public Vector3 Axis;
	public Vector3 ConnectedAnchor;
	public Vector3 SecondaryAxis;

	public ConfigurableJointMotion XMotion;
	public ConfigurableJointMotion YMotion;
	public ConfigurableJointMotion ZMotion;
	public ConfigurableJointMotion AngularXMotion;
	public ConfigurableJointMotion AngularYMotion;
	public ConfigurableJointMotion AngularZMotion;

	// FixedJoint
	// HingeJoint
	// SpringJoint
	// CharacterJoint
	// ConfigurableJoint

	// Default Values
	public float BreakForce;
}

/// <summary>
/// Unity serializes only the public fields, such as Part and the two axes; private state and
/// auto-properties are rebuilt by InitializePart.
/// </summary>
[System.Serializable]
public class PartData
{
	#region Properties 
	public Transform Part;
	/// <summary>
	/// True when Part is the root transform passed to InitializePart; root parts keep their parent
	/// on reset and never break.
	/// </summary>
	private bool IsRootPart;
	public bool IsPartBroken { get; set; }
	/// <summary>
	/// Captured at init so ResetDefaults can reattach a part that BreakPart detached from its
	/// parent.
	/// </summary>
	private Transform AttachedParent;

	private Rigidbody SelfRigidbody;
	public PropellerController SelfPropeller { get; set; }
	public FlapController SelfFlap { get; set; }
	public PartWaterDrag SelfWaterDrag { get; set; }
	public LandingGearHandler SelfGearHandler { get; set; }
	public ParticleSystem SelfParticleSystem { get; set; }
	public Collider SelfCollider { get; set; }

	private Vector3 DefaultLocalPos;
	private Quaternion DefaultLocalRot;

	public PlanePartHandler.Axis RotationAxis;
	public PlanePartHandler.Dir PartMovementAxis;
	private float CurrentScriptedExplosionAmount;


	private bool HasPartInitialized;
	#region Engines
	public int EngineTurbineID { get; set; }
	#endregion

	private int JointBreakForceTime;
	private bool PendingJointForce;

	private bool IsPlayer;

	/// <summary>
	/// Maps method names to the MethodInfo found by InvokePart's reflective path, so each name is
	/// looked up only once per instance.
	/// </summary>
	private Dictionary<string, MethodInfo> CachedMethodInfo = new Dictionary<string, MethodInfo>();
	#endregion

	#region Preparation
	/// <summary>
	/// The HasPartInitialized guard stops repeat calls from adding a second water-drag or
	/// collision-handler component. A negative inEngineTurbineID skips the particle lookup and
	/// leaves EngineTurbineID at 0.
	/// </summary>
	public void InitializePart (Transform RootPart, int PlaneID, bool IsPlayerControlled, int inEngineTurbineID)
	{
		if (HasPartInitialized)
			return;

		HasPartInitialized = true;

		DefaultLocalPos = Part.localPosition;
		DefaultLocalRot = Part.localRotation;

		IsRootPart = ( Part == RootPart );
		IsPlayer = IsPlayerControlled;

		// Get Parts
		SelfPropeller = Part.GetComponent<PropellerController> ();
		SelfFlap = Part.GetComponent<FlapController> ();
		SelfGearHandler = Part.GetComponent<LandingGearHandler> ();
		SelfCollider = Part.GetComponent<Collider>();
			
		// Check for Rigidbody
		if (IsRootPart) {
			// Only the root keeps its own Rigidbody; child parts get temporary bodies from
			// BreakPart.
			Rigidbody RootRigidBody = Part.gameObject.GetComponent<Rigidbody> ();

			if (RootRigidBody != null) {
				SelfRigidbody = RootRigidBody;

				// Add Water Drag for Root Part
				SelfWaterDrag = Part.gameObject.AddComponent<PartWaterDrag> ();
			}
			else
				Debug.Log ("The root part of this plane does not have a rigidbody!", Part.gameObject);
		}
		else {
			// Check for parent
			AttachedParent = Part.parent;
		}

		// Get Child Particle Systems (assuming there will be only 1 per component)
		if (inEngineTurbineID >= 0) {
			// Takes the first ParticleSystem on the part or its children; any others are ignored.
			ParticleSystem ChildPSystems = Part.gameObject.GetComponentInChildren<ParticleSystem> ();
			if (ChildPSystems != null) {
				SelfParticleSystem = ChildPSystems;
			}

			EngineTurbineID = inEngineTurbineID;
		}

		//Determine plane handlers
		if (IsRootPart) {
			if (IsPlayer) {
				// The handler goes into a static slot, so the most recently initialized player
				// root, or AI root, replaces the previous one.
				PlanePartHandler.ActiveCollisionHandler = Part.gameObject.AddComponent<PlanePartCollisionHandler> ();
			} else {
				PlanePartHandler.ActiveAICollisionHandler = Part.gameObject.AddComponent<AIPlanePartCollisionHandler> ();
				PlanePartHandler.ActiveAICollisionHandler.PlaneID = PlaneID;
			}
		}
			
		// Reset to initial defaults
		ResetDefaults ();
	}
	#endregion

	#region Position functions
	/// <summary>
	/// Converts a Dir into the part's current world-space axis; a value without a case yields
	/// Vector3.zero.
	/// </summary>
	private Vector3 DirToTransformDirection (PlanePartHandler.Dir InputDir)
	{
		Vector3 OutDirection = Vector3.zero;
		switch (InputDir) {
		case PlanePartHandler.Dir.Forward:
			OutDirection = Part.forward;
			break;
		case PlanePartHandler.Dir.Right:
			OutDirection = Part.right;
			break;
		case PlanePartHandler.Dir.Backward:
			OutDirection = -Part.forward;
			break;
		case PlanePartHandler.Dir.Left:
			OutDirection = -Part.right;
			break;
		case PlanePartHandler.Dir.Up:
			OutDirection = Part.up;
			break;
		case PlanePartHandler.Dir.Down:
			OutDirection = -Part.up;
			break;
		}

		return OutDirection;
	}

	/// <summary>
	/// The offset is measured from DefaultLocalPos on each call, so calls replace the offset rather
	/// than add to it. Example: Forward with Value 2 places the part 2 units along its own forward
	/// axis, expressed in parent space, and Value 0 puts it back at its default.
	/// </summary>
	public void SetExplodeAmount (float Value)
	{
		CurrentScriptedExplosionAmount = Value;

		// The world axis is turned into the parent's space, where the local position lives.
		Part.localPosition = DefaultLocalPos + (Part.localRotation * Part.InverseTransformDirection (DirToTransformDirection (PartMovementAxis)) * Value);
	}
	#endregion

	#region Plane Manager Functions
	/// <summary>
	/// With AutoUnfreeze false (the default) the root body is left kinematic without gravity until
	/// UnfreezePlane; with true it stays dynamic.
	/// </summary>
	public void ResetDefaults (bool AutoUnfreeze = false)
	{
		IsPartBroken = false;
		CurrentScriptedExplosionAmount = 0f;

		// Check for kinematic rigidbodies that were added (destroys any joints on it aswell)
		if (!IsRootPart) {
			// On a non-root part, any Rigidbody present comes from BreakPart. It is frozen first
			// because Destroy removes the component only at the end of the frame, so the body
			// would keep simulating until then.
			Rigidbody BodyToCheck = Part.gameObject.GetComponent<Rigidbody> ();
			if (BodyToCheck != null) {
				BodyToCheck.constraints = RigidbodyConstraints.FreezeAll;
				BodyToCheck.useGravity = false;
				BodyToCheck.isKinematic = true;
				BodyToCheck.freezeRotation = true;

				GameObject.Destroy (BodyToCheck);
			}
		}

		// Check for parent
		if (!IsRootPart) {
			// The parent is restored before the pose, because DefaultLocalPos and DefaultLocalRot
			// were recorded relative to this parent.
			Part.parent = AttachedParent;
		}

		// Check for rigidbody
		if (SelfRigidbody != null) {
			SelfRigidbody.angularVelocity = Vector3.zero;
			SelfRigidbody.velocity = Vector3.zero;

			SelfRigidbody.isKinematic = AutoUnfreeze ? false : true;
			SelfRigidbody.useGravity = AutoUnfreeze ? true : false;
			SelfRigidbody.freezeRotation = AutoUnfreeze ? false : true;

			// Check if water drag component was added
			if (SelfWaterDrag != null) {
				SelfWaterDrag.Reset ();
			}
		}

		// Set local position
		Part.localPosition = DefaultLocalPos;
		Part.localRotation = DefaultLocalRot;

		// Propeller
		if (SelfPropeller != null) {
			SelfPropeller.ResetPropeller ();
		}

		// Flaps
		if (SelfFlap != null) {
			SelfFlap.ResetFlap ();
		}

		// Landing Gear Folds
		if (SelfGearHandler != null) {
			SelfGearHandler.ResetLandingGear ();
		}

		// Only the root resets a collision handler, and it picks the player or AI slot to match
		// how the part was initialized.
		if (IsRootPart) {
			// Check for collision cooldown
			if (IsPlayer && PlanePartHandler.ActiveCollisionHandler != null) {
				PlanePartHandler.ActiveCollisionHandler.ResetCollisionHandler ();
			} else if (!IsPlayer && PlanePartHandler.ActiveAICollisionHandler != null) {
				PlanePartHandler.ActiveAICollisionHandler.ResetCollisionHandler ();
			}
		}
	}

	public void UnfreezePlane ()
	{
		if (SelfRigidbody != null) {
			SelfRigidbody.isKinematic = false;
			SelfRigidbody.useGravity = true;
			SelfRigidbody.freezeRotation = false;
		}
	}

	/// <summary>
	/// Emission is switched off when the throttle is at zero or below, when the engine is not
	/// started, or when this turbine is the malfunctioning one. Otherwise startLifetime is throttle
	/// × 1.75 × EnginePercent. Example: throttle 0.5 and EnginePercent 0.8 give 0.5 × 1.75 × 0.8 =
	/// 0.7.
	/// </summary>
	public void UpdatePart ()
	{
		if (SelfParticleSystem != null) {
			// Make sure throttle is loaded
			if (ThrottleStateHandler.Instance != null) {
				// Get current engine power limit (no limit if engine is on)
				float EnginePowerLimit = (FlightManager.Instance.IsEngineStarted ? FlightManager.Instance.FlightHandlerList [PlaneManager.Instance.CurrentPlane].EnginePercent : 0f);

				// Is it damaged?
				if (FlightManager.Instance.IsMalfunctionActive && FlightManager.Instance.MalfunctionEngineID == EngineTurbineID) {
					EnginePowerLimit = 0f;
				}
				
				// EmissionModule is a struct whose setters write through to the particle system,
				// so setting enabled on this local copy takes effect.
				ParticleSystem.EmissionModule ParticleEmitter = SelfParticleSystem.emission;

				// Single engine plane
				if (PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].TotalEngines == 1) {
					if ((ThrottleStateHandler.Instance.GetThrottle (ThrottleStateHandler.ThrottleType.Left) <= 0f) || EnginePowerLimit <= 0f) {
						ParticleEmitter.enabled = false;
					} else {
						ParticleEmitter.enabled = true;
						SelfParticleSystem.startLifetime = ThrottleStateHandler.Instance.GetThrottle (ThrottleStateHandler.ThrottleType.Left) * 1.75f * EnginePowerLimit;
					}
				}
				// Plane has multiple engines		
				else {
					// On multi-engine planes, IDs 0 to TotalEngines/2−1 follow the left throttle
					// and the rest follow the right. With 4 engines, IDs 0–1 are left and 2–3 are
					// right. Integer division applies to odd counts: with 3 engines only ID 0 is
					// left.
					if (EngineTurbineID <= (PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].TotalEngines / 2)-1) {
						if ((ThrottleStateHandler.Instance.GetThrottle (ThrottleStateHandler.ThrottleType.Left) <= 0f) || EnginePowerLimit <= 0f) {
							ParticleEmitter.enabled = false;
						} else {
							ParticleEmitter.enabled = true;
							SelfParticleSystem.startLifetime = ThrottleStateHandler.Instance.GetThrottle (ThrottleStateHandler.ThrottleType.Left) * 1.75f * EnginePowerLimit;
						}
					} else {
						if ((ThrottleStateHandler.Instance.GetThrottle (ThrottleStateHandler.ThrottleType.Right) <= 0f) || EnginePowerLimit <= 0f) {
							ParticleEmitter.enabled = false;
						} else {
							ParticleEmitter.enabled = true;
							SelfParticleSystem.startLifetime = ThrottleStateHandler.Instance.GetThrottle (ThrottleStateHandler.ThrottleType.Right) * 1.75f * EnginePowerLimit;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns null for the root part. Otherwise returns the new body, which is still kinematic, so
	/// the part does not fall until something clears isKinematic. Player parts get interpolation
	/// and continuous detection, while other planes use the cheaper settings.
	/// </summary>
	public Rigidbody BreakPart ()
	{
		// Check if this is the root part
		if (IsRootPart)
			return null;

		IsPartBroken = true;

		// Different parts require different handling
		if (SelfPropeller != null) {
			SelfPropeller.PartBroken ();
		}

		if (SelfFlap != null) {
			SelfFlap.PartBroken ();
		}

		if (SelfGearHandler != null) {
			SelfGearHandler.PartBroken ();
		}

		// Add a new kinematic rigidbody
		Rigidbody TempRigidBody = Part.gameObject.AddComponent<Rigidbody> ();
		TempRigidBody.mass = 10f;
		TempRigidBody.isKinematic = true;
		TempRigidBody.useGravity = true;
		TempRigidBody.interpolation = (IsPlayer) ? RigidbodyInterpolation.Interpolate : RigidbodyInterpolation.None;
		TempRigidBody.constraints = RigidbodyConstraints.None;
		TempRigidBody.collisionDetectionMode = (IsPlayer) ? CollisionDetectionMode.ContinuousDynamic : CollisionDetectionMode.Discrete;
		TempRigidBody.drag = 0f;
		TempRigidBody.angularDrag = 0f;

		TempRigidBody.ResetCenterOfMass ();

		// Reset part transform
		Part.parent = null;

		return TempRigidBody;
	}

	public void SetLandingGear (bool IsDown)
	{
		// If this part has a gear handler change its target
		if (SelfGearHandler) {
			if (IsDown) {
				SelfGearHandler.UnFoldLandingGear ();
			} else {
				SelfGearHandler.FoldLandingGear ();
			}
		}
	}

	/// <summary>
	/// The three named cases are dispatched directly. SetLandingGear expects a bool in
	/// Parameters[0]. Any other name must match a public method of PartData, because
	/// GetType().GetMethod finds only public methods; the result is cached per name.
	/// </summary>
	public void InvokePart (string FunctionName, object[] Parameters)
	{
		// Unity's overloaded equality also treats a destroyed transform as null here, so calls on
		// a destroyed part are silently ignored.
		if (Part == null) {
			return;
		}

		switch (FunctionName) {
			case "UpdatePart":
				UpdatePart ();
				break;
			case "SetLandingGear":
				SetLandingGear ((bool)Parameters [0]);
				break;
			case "BreakPart":
				BreakPart ();
				break;

			default:
				MethodInfo MethodToInvoke;
				if (!CachedMethodInfo.TryGetValue (FunctionName, out MethodToInvoke)) {
					MethodToInvoke = GetType ().GetMethod (FunctionName);
					CachedMethodInfo.Add (FunctionName, MethodToInvoke);
				}

				MethodToInvoke.Invoke (this, Parameters);
				break;
		}
	}
	#endregion
}
