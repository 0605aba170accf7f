using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Neither the clip list nor the source is used yet.
/// </summary>
public class PlayRandomSoundLoop : MonoBehaviour 
{
	public AudioSource SelfAudioSource;
	public List<AudioClip> AudioLoops = new List<AudioClip>();
	
	// Update is called once per frame
	void Update () 
	{
	}
}
