using System.Collections.Generic;

/// <summary>
/// One column of the map chunk grid.
/// </summary>
[System.Serializable]
public class MapChunkDataStorageX
{
	public List<MapChunkDataStorageY> Y = new List<MapChunkDataStorageY>();
}
