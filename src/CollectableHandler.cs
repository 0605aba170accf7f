using UnityEngine;

/// <summary>
/// Marks a "Collectable" tagged object; FlightHandler.PlaneCollisionEnter collects it.
/// </summary>
public class CollectableHandler : MonoBehaviour
{
	public enum CollectableType
	{
		Star,
		Ring
	}

	public CollectableType Type;
	/// <summary>Index of the ring in LevelManager.CollectableRings and of its minimap marker; -1 (no marker) for any other ring.</summary>
	public int RingID = -1;
	public bool IsStartingRing;
}
