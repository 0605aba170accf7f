using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton playing the game's sounds, one child AudioSource per SoundList entry plus one for
/// radio chatter. The music and the effects follow the sound settings.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;

	public enum SoundList
	{
		Click,
		MenuButtonClick,
		MenuButtonDeny,
		MenuMusic,
		Alarm1,
		Alarm2,
		ClockAlarm,
		Explosion1,
		Explosion2,
		Explosion3,
		FireAlarm,
		LowerGear,
		RaiseGear,
		StarCollected,
		StopPlaneScrapingAir,
		TerrainWarn,
		TooFast,
		WaterCrash,
		WheelBrushing,
		PullUpWarn
	}

	/// <summary>
	/// Clips in SoundList order, one per entry.
	/// </summary>
	public List<AudioClip> SoundClips = new List<AudioClip>();
	public List<AudioClip> ChatterClips = new List<AudioClip>();

	AudioSource[] Sources;
	bool[] IsFading;
	AudioSource ChatterSource;

	void Awake()
	{
		Instance = this;

		string[] SoundNames = Enum.GetNames(typeof(SoundList));
		Sources = new AudioSource[SoundNames.Length];
		IsFading = new bool[SoundNames.Length];

		for (int i = 0; i < SoundNames.Length; i++)
		{
			Sources[i] = CreateSource(SoundNames[i]);
		}

		ChatterSource = CreateSource("Chatter");
	}

	AudioSource CreateSource(string SourceName)
	{
		GameObject SourceObj = new GameObject(SourceName);
		SourceObj.transform.parent = transform;

		return SourceObj.AddComponent<AudioSource>();
	}

	void Update()
	{
		SaveDataManager.PlayerSettingsData Settings = SaveDataManager.Instance.PlayerSettings;

		for (int i = 0; i < Sources.Length; i++)
		{
			Sources[i].mute = !Settings.Sound || !((SoundList)i == SoundList.MenuMusic ? Settings.SoundMusic : Settings.SoundEffects);

			// A fade takes one second of real time, so it also ends while paused.
			if (IsFading[i])
			{
				Sources[i].volume -= Time.unscaledDeltaTime;

				if (Sources[i].volume <= 0f)
				{
					StopSound((SoundList)i);
				}
			}
		}

		ChatterSource.mute = !Settings.Sound || !Settings.SoundEffects;
	}

	/// <summary>
	/// Restarts the sound from the beginning, ending any fade on it.
	/// </summary>
	public void PlaySound(SoundList Sound, float Volume = 1f, float Pitch = 1f, bool Loop = false)
	{
		AudioSource Source = Sources[(int)Sound];

		IsFading[(int)Sound] = false;
		Source.Stop();
		Source.clip = SoundClips[(int)Sound];
		Source.volume = Volume;
		Source.pitch = Pitch;
		Source.loop = Loop;
		Source.Play();
	}

	public void StopSound(SoundList Sound)
	{
		IsFading[(int)Sound] = false;
		Sources[(int)Sound].Stop();
	}

	/// <summary>
	/// Fades the sound out over a second and stops it; StopInstantly stops it at once.
	/// </summary>
	public void FadeOutAudio(SoundList Sound, bool StopInstantly)
	{
		if (StopInstantly || !Sources[(int)Sound].isPlaying)
		{
			StopSound(Sound);
		}
		else
		{
			IsFading[(int)Sound] = true;
		}
	}

	/// <summary>
	/// Plays one random radio chatter clip.
	/// </summary>
	public void PlayChatter()
	{
		ChatterSource.clip = ChatterClips[UnityEngine.Random.Range(0, ChatterClips.Count)];
		ChatterSource.Play();
	}

	public void StopChatter()
	{
		ChatterSource.Stop();
	}
}
