using UnityEngine;

/// <summary>
/// Sits on a loaded map chunk. A chunk below the wanted quality loads a better one once the plane is within
/// 1.5 chunk sizes of its centre; a better chunk goes back to low quality once the plane is beyond 2.5.
/// </summary>
public class MapChunkHandler : MonoBehaviour
{
	public int MapChunkX;
	public int MapChunkY;
	public MapChunkDataStorageY.ChunkStates ChunkStateType;

	private const float LoadDistance = 1.5f;
	private const float UnloadDistance = 2.5f;

	private bool HasTriggered = false;

	/// <summary>
	/// Called by MapChunkManager for one chunk a frame.
	/// </summary>
	public void UpdateChunk()
	{
		if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
			return;

		MapChunkManager CurMapChunkManager = MapChunkManager.Instance;
		Vector3 PlanePosition = FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane].CachedPlanePosition;
		float Distance = Vector3.Distance(new Vector3(PlanePosition.x, 0f, PlanePosition.z), new Vector3(transform.position.x, 0f, transform.position.z));
		float WorldChunkSize = CurMapChunkManager.ChunkSize * CurMapChunkManager.ChunkScale;

		bool CanImprove = ChunkStateType == MapChunkDataStorageY.ChunkStates.LowQuality || (ChunkStateType == MapChunkDataStorageY.ChunkStates.HighQuality && CurMapChunkManager.IsHDMapAvailable);

		if (CanImprove && !HasTriggered && Distance <= WorldChunkSize * LoadDistance)
		{
			HasTriggered = true;
			CurMapChunkManager.StartCoroutine(CurMapChunkManager.AsyncLoadMapChunk(MapChunkX, MapChunkY));
		}
		else if (ChunkStateType != MapChunkDataStorageY.ChunkStates.LowQuality && Distance > WorldChunkSize * UnloadDistance)
		{
			CurMapChunkManager.UnLoadMapChunk(MapChunkX, MapChunkY);
		}
	}

	/// <summary>
	/// Lets this chunk load a better one again (after MapChunkManager.UnLoadMapChunk).
	/// </summary>
	public void UnTrigger()
	{
		HasTriggered = false;
	}
}
