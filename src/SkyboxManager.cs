using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Weather and time of day. The next flight's hour is chosen with SetWantedTime and applied
/// with SetTimeAsWanted; ReSetTime works out the time of day from the current hour and sets
/// its sky.
/// </summary>
public class SkyboxManager : MonoBehaviour
{
	public static SkyboxManager Instance;

	public LevelManager.WeatherStates CurrentWeatherState = LevelManager.WeatherStates.Sunny;
	public LevelManager.TimeOfDay CurrentTimeOfDay = LevelManager.TimeOfDay.Midday;

	/// <summary>
	/// Sky materials in LevelManager.TimeOfDay order, one per value.
	/// </summary>
	public List<Material> SkyboxMaterials = new List<Material>();

	private float WantedTime = 12f;
	private float CurrentTime = 12f;

	void Awake()
	{
		Instance = this;
	}

	public void SetWeather(LevelManager.WeatherStates State)
	{
		CurrentWeatherState = State;
	}

	public void SetWantedTime(float Hours)
	{
		WantedTime = Hours;
	}

	public void SetTimeAsWanted()
	{
		CurrentTime = WantedTime;
		ReSetTime();
	}

	public void ReSetTime()
	{
		float Hour = CurrentTime % 24f;

		if (Hour >= 6f && Hour < 11f)
		{
			CurrentTimeOfDay = LevelManager.TimeOfDay.Morning;
		}
		else if (Hour >= 11f && Hour < 14f)
		{
			CurrentTimeOfDay = LevelManager.TimeOfDay.Midday;
		}
		else if (Hour >= 14f && Hour < 18f)
		{
			CurrentTimeOfDay = LevelManager.TimeOfDay.Afternoon;
		}
		else if (Hour >= 18f && Hour < 21f)
		{
			CurrentTimeOfDay = LevelManager.TimeOfDay.Dusk;
		}
		else
		{
			CurrentTimeOfDay = LevelManager.TimeOfDay.Night;
		}

		RenderSettings.skybox = SkyboxMaterials[(int)CurrentTimeOfDay];
	}
}
