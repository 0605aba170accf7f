using System.Collections.Generic;

/// <summary>
/// The map chunk grid, indexed X[x].Y[y].
/// </summary>
[System.Serializable]
public class MapChunkDataStorage
{
	public List<MapChunkDataStorageX> X = new List<MapChunkDataStorageX>();
}
