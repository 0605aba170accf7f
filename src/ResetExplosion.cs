using UnityEngine;

/// <summary>
/// Fires the scene's explosion particle system about every two seconds, for testing.
/// </summary>
public class ResetExplosion : MonoBehaviour {
	
	private ParticleSystem Explosion = null;

	private float TimeElapsed = 0;

	// Use this for initialization
	void Start () {

		Explosion = GameObject.Find("Explosion").GetComponent<ParticleSystem>();
	
	}
	
	void PlayExplosion() {

		if (Explosion != null) Explosion.Play();

	}

	// Update is called once per frame
	void Update () {
	
		TimeElapsed += Time.deltaTime;

		// The timer restarts before each replay.
		if (TimeElapsed > 2) {

			TimeElapsed = 0;

			PlayExplosion();

		}

	}

}
