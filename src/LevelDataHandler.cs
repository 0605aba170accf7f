using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The loaded level: its spawn points and goals (filled by LevelManager.LoadMission), time limit and waypoints.
/// </summary>
public class LevelDataHandler : MonoBehaviour
{
	public List<Transform> SpawnPoints = new List<Transform>();
	public List<Transform> GoalPositions = new List<Transform>();
	public float TotalLevelTime = 300f;
	public bool IsLevelTimed;
	/// <summary>Waypoints in the order they must be flown through.</summary>
	public List<WaypointHandler> Waypoints = new List<WaypointHandler>();

	private int NextWaypointID;

	/// <summary>
	/// Picks a random spawn point for this flight and resets the waypoints.
	/// </summary>
	public void SelectSpawnPoint()
	{
		LevelManager.Instance.SelectedSpawnAirportID = Random.Range(0, SpawnPoints.Count);

		NextWaypointID = 0;
		for (int i = 0; i < Waypoints.Count; i++)
		{
			Waypoints[i].WaypointRenderer.material = (i == 0) ? FlightManager.Instance.ActiveWaypointMaterial : FlightManager.Instance.InactiveWaypointMaterial;
		}
	}

	public Vector3 GetStartingPosition()
	{
		return SpawnPoints[LevelManager.Instance.SelectedSpawnAirportID].position;
	}

	public Quaternion GetStartingRotation()
	{
		return SpawnPoints[LevelManager.Instance.SelectedSpawnAirportID].rotation;
	}

	/// <summary>
	/// Collects the waypoint if it is the next one and makes the one after it active; others are ignored.
	/// </summary>
	public void WaypointHit(WaypointHandler Waypoint)
	{
		if (NextWaypointID >= Waypoints.Count || Waypoints[NextWaypointID] != Waypoint)
		{
			return;
		}

		Waypoint.WaypointRenderer.material = FlightManager.Instance.CollectedWaypointMaterial;
		NextWaypointID++;

		if (NextWaypointID < Waypoints.Count)
		{
			Waypoints[NextWaypointID].WaypointRenderer.material = FlightManager.Instance.ActiveWaypointMaterial;
		}
	}
}
