/*
 * Forwards one AI plane's collision and trigger callbacks to its AIFlightHandler, looked up by
 * PlaneID in AIFlightManager. Each contact is judged by the first contact's own collider, and
 * parts that PlanePartHandler reports as broken are skipped. Hard hits break the part and push a
 * destroyed plane, and at higher impulse they play a pooled explosion with a random sound.
 */
using UnityEngine;

/// <summary>The AI twin of PlanePartCollisionHandler, on an AI plane's root part.</summary>
public class AIPlanePartCollisionHandler : MonoBehaviour {

	/// <summary>
	/// Index into AIFlightManager.FlightHandlerList; after changing it, call ResetCollisionHandler,
	/// since the caches do not follow it.
	/// </summary>
	public int PlaneID;

	#region Cache
	
	private AIFlightHandler CachedCurrentHandler = null;
	
	private PlanePartHandler CachedCurrentPartHandler = null;

	#endregion

	// Use this for initialization
	void Start () {

		ResetCollisionHandler();
	
	}

	/// <summary>
	/// Does nothing while PlaneID is not an AI plane of AIFlightManager, leaving every handler
	/// below inert.
	/// </summary>
	public void ResetCollisionHandler() {

		// Leaves the caches untouched when the manager is missing or the index is outside the
		// list, e.g. PlaneID 3 with three handlers.
		if (AIFlightManager.Instance == null || PlaneID < 0 || PlaneID >= AIFlightManager.Instance.FlightHandlerList.Count) return;

		CachedCurrentHandler = AIFlightManager.Instance.FlightHandlerList[PlaneID];

		CachedCurrentPartHandler = CachedCurrentHandler.GetComponent<PlanePartHandler>();
		
	}

	public void OnCollisionEnter(Collision CollisionData) {

		if (CachedCurrentHandler == null) return;

		if (CollisionData.contacts.Length > 0) {

			// thisCollider is this plane's own collider, so the tags below read the struck part
			// rather than the other object.
			GameObject HitPart = CollisionData.contacts[0].thisCollider.gameObject;

			if (CachedCurrentPartHandler.IsPartBroken(HitPart, PlaneID, false)) return;

			CachedCurrentHandler.PlanePartCollisionEnter(CollisionData.gameObject,

					CollisionData.contacts[0].point,

					CollisionData.impulse,

						HitPart.tag == "WeakPart");

			// With BreakForceMultiplier 2, a normal part breaks at 8000 on an intact plane and at
			// 7000 once it is destroyed; a WeakPart breaks from 4000 either way, and an
			// UnbreakablePart never breaks here.
			float ApplyForce = CollisionData.impulse.magnitude;

			bool Unbreakable = HitPart.tag == "UnbreakablePart";

			bool WeakPart = HitPart.tag == "WeakPart";

			// Same thresholds as the player's, with "crashed" meaning the AI plane is destroyed.
			if ((! Unbreakable && ApplyForce >= 7000 + (CachedCurrentHandler.PlaneIsDestroyed ? 0 : AIFlightManager.Instance.BreakForceMultiplier * 500)) || 

					(WeakPart && ApplyForce >= 4000)) {

				if (WeakPart) {

					// Only a breaking WeakPart crashes the plane; other parts just break off.
					CachedCurrentHandler.OnCrashed();

				}
				
				CachedCurrentPartHandler.OnPartBreak(HitPart, PlaneID, false);

				Vector3 Dir = CachedCurrentHandler.ForceDirection - CollisionData.impulse;

					// While destroyed, the plane is pushed from the contact point with half the
					// impulse over a 30 unit radius, plus Dir as a velocity change.
					if (CachedCurrentHandler.PlaneIsDestroyed) {

						var ExplosionForce = ApplyForce * 0.5f;
						
						CachedCurrentHandler.SelfRigidbody.AddExplosionForce(ExplosionForce,

								CollisionData.contacts[0].point, 30);

						CachedCurrentHandler.SelfRigidbody.AddForce(Dir * (1), 
						                                           
						                                           ForceMode.VelocityChange);

					}

					// Explosions need 3000 more: with multiplier 2, that is 11000 on an intact
					// plane and 10000 on a destroyed one.
					if (ApplyForce >= (10000 + (CachedCurrentHandler.PlaneIsDestroyed ? 

											0 : AIFlightManager.Instance.BreakForceMultiplier * 500))) {

						AIFlightManager.Instance.ExplosionPool[AIFlightManager.Instance.CurExplosionPoolID].transform.position = 
								
								CollisionData.contacts[0].point;

						// Parenting the effect to this object keeps it with the plane while it
						// plays.
						AIFlightManager.Instance.ExplosionPool[AIFlightManager.Instance.CurExplosionPoolID].transform.parent = 
								
								transform;

						AIFlightManager.Instance.ExplosionPool[AIFlightManager.Instance.CurExplosionPoolID].GetComponent<ParticleSystem>().Play(true);

						// The integer Range excludes 3, so 0 reaches default (Explosion1).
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

						AIFlightManager.Instance.CurExplosionPoolID++;

						// Round-robin: past the last entry the index wraps to 0, reusing the
						// oldest effect.
						if (AIFlightManager.Instance.CurExplosionPoolID >= AIFlightManager.Instance.ExplosionPool.Count) {

							AIFlightManager.Instance.CurExplosionPoolID = 0;

						}

			    	}

			}

		}

	}

	public void OnCollisionExit(Collision CollisionData) {
		
		if (CachedCurrentHandler == null) return;
		
		if (CollisionData.contacts.Length > 0) {
			
			GameObject PartHit = CollisionData.contacts[0].thisCollider.gameObject;
			
			if (CachedCurrentPartHandler.IsPartBroken(PartHit, PlaneID, false)) return;

			CachedCurrentHandler.PlanePartCollisionExit(CollisionData.gameObject, 

			                                            PartHit.tag == "WeakPart");
			
		}
		
	}

	public void OnCollisionStay(Collision CollisionData) {

		if (CachedCurrentHandler == null) return;

		if (CollisionData == null) return;

		// Stay contacts count for water only.
		if (CollisionData.gameObject.tag != "Water") return;

		if (CollisionData.contacts.Length > 0) {

			GameObject PartHit = CollisionData.contacts[0].thisCollider.gameObject;

			if (CachedCurrentPartHandler.IsPartBroken(PartHit, PlaneID, false)) return;

			CachedCurrentHandler.PlanePartCollisionStay(CollisionData.gameObject, 

					PartHit.tag == "WeakPart");
			
		}
		
	}

	public void OnTriggerEnter(Collider CollisionData) {
		
		if (CachedCurrentHandler == null) return;
		
		// Triggers have no contact, so a zero point and impulse go through, the part counts as not
		// weak, and nothing breaks.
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
