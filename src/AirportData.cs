using UnityEngine;

/// <summary>
/// One runway of a level (the object holding RunwayData and RunwayLightFlash) and how its lights run.
/// </summary>
[System.Serializable]
public class AirportData
{
	public GameObject Obj;
	public RunwayLightFlash.RunwayModes RunwayMode;
	public Color RunwayLightColor = Color.white;
}
