using UnityEngine;

/// <summary>
/// A runway's landing zone and its two spawn points (children of the runway object), one per direction.
/// </summary>
public class RunwayData : MonoBehaviour
{
	public Transform RunwayPos;
	public Transform SpawnPosFwd;
	public Transform SpawnPosBkwd;
}
