using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The map's water colliders, made triggers or solid by LevelManager.SetWaterTriggerMode.
/// </summary>
public class WaterReferences : MonoBehaviour
{
	public List<BoxCollider> WaterColliders = new List<BoxCollider>();
}
