using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A level's runways: those the player may start on and those that may be the destination.
/// </summary>
[System.Serializable]
public class LevelData
{
	public List<AirportData> SpawnAirports = new List<AirportData>();
	public List<AirportData> DestinationAirport = new List<AirportData>();
}
