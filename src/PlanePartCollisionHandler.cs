/*
 * Sends Unity collision and trigger events from the plane's part colliders to the FlightHandler of
 * the current plane, and breaks parts that are hit hard enough. The handler and its
 * PlanePartHandler are looked up in Start or in ResetCollisionHandler, so that method must be
 * called again whenever PlaneManager's current plane changes. Until then, events keep going to the
 * old plane. A strong collision logs a detach message or, for a "WeakPart", reports a crash.
 * Stronger hits also play the next explosion from FlightManager's shared pool.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

public class PlanePartCollisionHandler : MonoBehaviour {

	#region Cache
	
	/// <summary>
	/// Stays null until ResetCollisionHandler finds a plane, and every callback does nothing while
	/// it is null.
	/// </summary>
	private FlightHandler CachedCurrentHandler = null;
	
	private PlanePartHandler CachedCurrentPartHandler = null;

	#endregion

	// Use this for initialization
	void Start () {

		ResetCollisionHandler();
	
	}

	public void ResetCollisionHandler() {

		// A negative CurrentPlane means no plane is selected, so both caches keep their earlier
		// values.
		if (PlaneManager.Instance.CurrentPlane < 0) return;

		// This assumes FlightHandlerList is indexed by the same plane number as PlaneManager.
		CachedCurrentHandler = FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane];

		CachedCurrentPartHandler = CachedCurrentHandler.GetComponent<PlanePartHandler>();
		
	}

	public void OnCollisionEnter(Collision CollisionData) {

		if (CachedCurrentHandler == null) return;

		if (CollisionData.contacts.Length > 0) {

			// thisCollider is the child collider on this plane that was struck, so each part is
			// told apart by its own collider.
			GameObject HitPart = CollisionData.contacts[0].thisCollider.gameObject;

			// Parts that are already broken are ignored, so a detached piece no longer reports
			// hits or breaks again.
			if (CachedCurrentPartHandler.IsPartBroken(HitPart, PlaneManager.Instance.CurrentPlane, true)) return;

			CachedCurrentHandler.PlanePartCollisionEnter(CollisionData.gameObject,

					CollisionData.contacts.Length > 0 ? CollisionData.contacts[0].point : Vector3.zero, 
			    	
			    	CollisionData.impulse,

						HitPart.tag == "WeakPart");

			float ApplyForce = CollisionData.impulse.magnitude;

			bool Unbreakable = HitPart.tag == "UnbreakablePart";

			bool WeakPart = HitPart.tag == "WeakPart";

			// While not crashed with BreakForceMultiplier 2, a part breaks at impulse 8000 or
			// more, or at 4000 if tagged "WeakPart". After a crash the limit drops to 7000.
			if ((! Unbreakable && ApplyForce >= 7000 + (FlightManager.Instance.IsCrashed ? 0 : FlightManager.Instance.BreakForceMultiplier * 500)) || 

					(WeakPart && ApplyForce >= 4000)) {

				// A weak part breaking ends the flight as a crash, while any other part only posts
				// a message.
				if (WeakPart) {

					FlightManager.Instance.OnCrashed(FlightManager.CrashTypes.Other);

				}

		    	else MessageLogManager.Instance.AddMessage(HitPart.name.Replace("_", " ") + " detached!",
		    		
		    			MessageLogManager.MessageType.Critical,
		    		
		    			false);
				
				CachedCurrentPartHandler.OnPartBreak(HitPart, PlaneManager.Instance.CurrentPlane,

								true);

				Vector3 Dir = CachedCurrentHandler.ForceDirection - CollisionData.impulse;

					// The plane is pushed only once it is crashed or out of control.
					if (FlightManager.Instance.IsCrashed || ! FlightManager.Instance.IsControllable) {

						var ExplosionForce = ApplyForce * 0.5f;
						
						CachedCurrentHandler.SelfRigidbody.AddExplosionForce(ExplosionForce,

								CollisionData.contacts[0].point, 30);

						CachedCurrentHandler.SelfRigidbody.AddForce(Dir * (1), 
						                                           
						                                           ForceMode.VelocityChange);

					}

					// The explosion limit rises the same way, so multiplier 2 gives 11000, or
					// 10000 after a crash.
					if (ApplyForce >= (10000 + (FlightManager.Instance.IsCrashed ? 

											0 : FlightManager.Instance.BreakForceMultiplier * 500))) {

						// The pooled explosion is moved to the contact point and parented to this
						// object, so it follows the plane.
						FlightManager.Instance.ExplosionPool[FlightManager.Instance.CurExplosionPoolID].transform.position = 
								
								CollisionData.contacts[0].point;

						FlightManager.Instance.ExplosionPool[FlightManager.Instance.CurExplosionPoolID].transform.parent = 
								
								transform;

						FlightManager.Instance.ExplosionPool[FlightManager.Instance.CurExplosionPoolID].GetComponent<ParticleSystem>().Play(true);

						// Range(0, 3) returns 0, 1 or 2, and 0 falls to default, so the three
						// sounds are equally likely.
						switch(UnityEngine.Random.Range(0, 3)) {
							
							default:
							
								SoundManager.Instance.PlaySound(SoundManager.SoundList.Explosion1, 1f, 1f, false);
							
								break;
							
							case 1:
							
								SoundManager.Instance.PlaySound(SoundManager.SoundList.Explosion2, 1f, 1f, false);
							
								break;

							case 2:

								SoundManager.Instance.PlaySound(SoundManager.SoundList.Explosion3, 1f, 1f, false);

								break;
							
						}

						// The index goes round the pool, so the oldest explosion is reused even if
						// it is still playing.
						FlightManager.Instance.CurExplosionPoolID++;

						if (FlightManager.Instance.CurExplosionPoolID >= FlightManager.Instance.ExplosionPool.Count) {

							FlightManager.Instance.CurExplosionPoolID = 0;

						}

			    	}

			}

		}

	}

	public void OnCollisionExit(Collision CollisionData) {
		
		if (CachedCurrentHandler == null) return;
		
		// An exit with no contacts is not reported.
		if (CollisionData.contacts.Length > 0) {
			
			GameObject PartHit = CollisionData.contacts[0].thisCollider.gameObject;
			
			if (CachedCurrentPartHandler.IsPartBroken(PartHit, PlaneManager.Instance.CurrentPlane, true)) return;

			CachedCurrentHandler.PlanePartCollisionExit(CollisionData.gameObject, 

			                                            PartHit.tag == "WeakPart");
			
		}
		
	}

	public void OnCollisionStay(Collision CollisionData) {

		if (CachedCurrentHandler == null) return;

		if (CollisionData == null) return;

		// Stay events are passed on only for objects tagged "Water".
		if (CollisionData.gameObject.tag != "Water") return;

		if (CollisionData.contacts.Length > 0) {

			if (CachedCurrentHandler == null) return;

			if (CachedCurrentPartHandler == null) return;

			GameObject PartHit = CollisionData.contacts[0].thisCollider.gameObject;

			if (CachedCurrentPartHandler.IsPartBroken(PartHit, PlaneManager.Instance.CurrentPlane, true)) return;

			CachedCurrentHandler.PlanePartCollisionStay(CollisionData.gameObject, 

					PartHit.tag == "WeakPart");
			
		}
		
	}

	public void OnTriggerEnter(Collider CollisionData) {
		
		if (CachedCurrentHandler == null) return;
		
		// Triggers have no contact data, so a zero point and impulse are passed and the part is
		// never weak.
		CachedCurrentHandler.PlanePartCollisionEnter(CollisionData.gameObject, 
		                                            
		                                            Vector3.zero, Vector3.zero, false);
		
	}
	
	public void OnTriggerExit(Collider CollisionData) {
		
		if (CachedCurrentHandler == null) return;

		CachedCurrentHandler.PlanePartCollisionExit(CollisionData.gameObject, false);
		
	}
	
	public void OnTriggerStay(Collider CollisionData) {
		
		if (CachedCurrentHandler == null) return;

		CachedCurrentHandler.PlanePartCollisionStay(CollisionData.gameObject, false);
		
	}

}
