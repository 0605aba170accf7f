using UnityEngine;

/// <summary>
/// Marks a "Waypoint" tagged object; LevelDataHandler.WaypointHit shows its state through this renderer's material.
/// </summary>
public class WaypointHandler : MonoBehaviour
{
	public Renderer WaypointRenderer;
}
