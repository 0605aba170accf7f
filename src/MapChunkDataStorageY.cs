using UnityEngine;

/// <summary>
/// One map chunk: its loaded object and quality, the always-kept low quality object and the handlers.
/// </summary>
[System.Serializable]
public class MapChunkDataStorageY
{
	public enum ChunkStates
	{
		Empty,
		LowQuality,
		HighQuality,
		HighDefinition
	}

	public ChunkStates ChunkState = ChunkStates.Empty;
	public GameObject ChunkObject;
	public GameObject CachedLowQualityChunkObject;
	public MapChunkHandler CachedActiveMapChunkHandler;
	public MapChunkHandler CachedInitialMapChunkHandler;
}
