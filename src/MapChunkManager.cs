/*
 * Manages a grid of terrain chunks parented under MapContainer. Each cell of MapChunk keeps a
 * low-quality object that stays loaded and can be swapped for a higher-quality one, loaded from
 * Resources or from a downloaded, cached asset bundle. Init runs after MapChunk is filled, either
 * in the scene data or by AutoPopulatePreMapFromScene. It stamps each cell's indices and then lets
 * Update visit one cell's active handler per frame in a round-robin. LoadMapChunk and
 * AsyncLoadMapChunk raise a cell to HighQuality or HighDefinition, and UnLoadMapChunk returns it
 * to LowQuality. HD chunk loads wait for any running HD download and for each other, using shared
 * flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapChunkManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts reach the manager through it only after this object has
    /// awoken.
    /// </summary>
    public static MapChunkManager Instance;

    public GameObject MapContainer;
    public Texture2D GrassTexture;
    public int TotalXChunks = 8;
    public int TotalYChunks = 8;
    /// <summary>
    /// Width of one chunk before MapContainer's scale; the placement math multiplies by the
    /// container's local scale.
    /// </summary>
    public int ChunkSize = 1050;
    /// <summary>
    /// Overwritten in OnEnable with the container's x scale, so the Inspector value does not
    /// survive enabling.
    /// </summary>
    public float ChunkScale = 1f;
    /// <summary>
    /// Prefixes for asset names, built as prefix + " X" + x + " Y" + y, e.g. "LOD X3 Y5" for cell
    /// (3,5).
    /// </summary>
    public string LowQualityLoadPrepend = "PRELOAD";
    public string HighQualityLoadPrepend = "LOD";
    public string HighDefinitionLoadPrepend = "HD";
    /// <summary>
    /// Flips the direction in which the chunk index grows along world X; UseReversedZ does the same
    /// along Z for the Y index.
    /// </summary>
    public bool UseReversedX = false;
    public bool UseReversedZ = false;

    /// <summary>
    /// Gate for Update, which indexes MapChunk without range checks; set by SetChunkData or
    /// PrepareChunkData once the grid exists.
    /// </summary>
    private bool MapChunksReady = false;
    /// <summary>
    /// Cursor of the one-cell-per-frame round-robin in Update; it persists between frames.
    /// </summary>
    private int CurXUpdate = 0;
    private int CurYUpdate = 0;

    /// <summary>
    /// Cells are addressed as MapChunk.X[x].Y[y]; the loops here assume TotalXChunks by
    /// TotalYChunks cells.
    /// </summary>
    public MapChunkDataStorage MapChunk = new MapChunkDataStorage();

    /// <summary>
    /// Set once the low-quality layer is in place, by SetChunkData or LoadPreMap.
    /// </summary>
    public bool IsPreMapReady { get; set; }
    /// <summary>
    /// Chooses the HD bundle path in AsyncLoadMapChunk; read from save data in Init and updated by
    /// the download.
    /// </summary>
    public bool IsHDMapAvailable { get; set; }

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        // Recomputed each time the component is enabled; MapContainer must already be assigned.
        ChunkScale = MapContainer.transform.localScale.x;
    }
    
    void Update()
    {
        if (!MapChunksReady)
            return;

        //Only does one chunk per frame, keeping it optimized.
        MapChunk.X[CurXUpdate].Y[CurYUpdate].CachedActiveMapChunkHandler.UpdateChunk();

        // X advances first and wraps into the next Y row; with an 8 by 8 grid each cell is visited
        // once every 64 frames.
        CurXUpdate++;

        if (CurXUpdate >= TotalXChunks)
        {
            CurXUpdate = 0;
            CurYUpdate++;

            if (CurYUpdate >= TotalYChunks)
                CurYUpdate = 0;
        }
    }

    /// <summary>
    /// Takes the HD flag from saved analytics, then finishes grid setup; every cell must already
    /// hold a CachedInitialMapChunkHandler.
    /// </summary>
    public void Init()
    {
        IsHDMapAvailable = SaveDataManager.Instance.PlayerAnalytics.HasDownloadedHDMap;

        SetChunkData();
    }

    /// <summary>
    /// Writes each cell's grid coordinates into its initial handler, then opens Update and reports
    /// the low-quality map ready.
    /// </summary>
    void SetChunkData()
    {
        for (int x = 0; x < TotalXChunks; x++)
        {
            for (int y = 0; y < TotalYChunks; y++)
            {
                MapChunk.X[x].Y[y].CachedInitialMapChunkHandler.MapChunkX = x;
                MapChunk.X[x].Y[y].CachedInitialMapChunkHandler.MapChunkY = y;
            }
        }

        MapChunksReady = true;
        IsPreMapReady = true;
    }

    //Sets some start up parameters for the Map Chunk Data
    void PrepareChunkData()
    {
        // Starting from an empty list keeps the Add calls below from appending past the expected
        // grid size.
        if (MapChunk.X.Count > 0)
        {
            Debug.Log("MapChunk data already exists! Clearing MapChunk data.");
            MapChunk.X.Clear();
        }

        for (int x = 0; x < TotalXChunks; x++)
        {
            MapChunk.X.Add(new MapChunkDataStorageX());

            for (int y = 0; y < TotalYChunks; y++)
            {
                MapChunk.X[x].Y.Add(new MapChunkDataStorageY());
            }
        }

        MapChunksReady = true;
    }
    //This function can be useful to auto add the preloaded chunks to the reference
    //Set breakpoint in LoadPreMap, select all MapChunks, Set TotalXChunks and TotalYChunks to match MapReference, press move up arrow key once and activate the ContextMenu to auto populate.
    [ContextMenu("Auto populate PreMap from scene")]
    public void AutoPopulatePreMapFromScene()
    {
        // Rebuilds the grid from scratch, matching each cell to a scene object by name; the name
        // uses a literal prefix, not LowQualityLoadPrepend.
        MapChunk.X.Clear();

        for (int x = 0; x < TotalXChunks; x++)
        {
            MapChunk.X.Add(new MapChunkDataStorageX());

            for (int y = 0; y < TotalYChunks; y++)
            {
                MapChunk.X[x].Y.Add(new MapChunkDataStorageY());

                GameObject FindChunk = GameObject.Find("PRELOAD X" + x + " Y" + y + "(Clone)");
                if (FindChunk != null)
                {
                    // A found object becomes both handlers and both object references, the same
                    // state LoadPreMap leaves a cell in.
                    MapChunk.X[x].Y[y].CachedActiveMapChunkHandler = FindChunk.GetComponent<MapChunkHandler>();
                    MapChunk.X[x].Y[y].CachedInitialMapChunkHandler = FindChunk.GetComponent<MapChunkHandler>();
                    MapChunk.X[x].Y[y].CachedLowQualityChunkObject = FindChunk;
                    MapChunk.X[x].Y[y].ChunkObject = FindChunk;
                    MapChunk.X[x].Y[y].ChunkState = MapChunkDataStorageY.ChunkStates.LowQuality;
                }
                else
                {
                    // A missing object leaves that cell unfilled but still in the list, so later
                    // indices stay aligned.
                    Debug.Log("Could not find chunk! PRELOAD X" + x + " Y" + y + "(Clone)");
                }
            }
        }
    }

    /// <summary>
    /// Instantiates the low-quality chunk for every Empty cell and places it; cells in any other
    /// state are skipped, so a second call only fills gaps.
    /// </summary>
    void LoadPreMap()
    {
        for (int x = 0; x < TotalXChunks; x++)
        {
            for (int y = 0; y < TotalYChunks; y++)
            {
                if (MapChunk.X[x].Y[y].ChunkState != MapChunkDataStorageY.ChunkStates.Empty)
                {
                    Debug.Log("MapChunk X" + x + ", Y" + y + " does not have an empty chunk state, no need to preload/load this chunk again!");
                    continue;
                }

                Object ResourceChunk = Resources.Load(LowQualityLoadPrepend + " X" + x + " Y" + y);

                GameObject ChunkObj = Instantiate(ResourceChunk) as GameObject;
                MapChunkHandler CurMapChunkHandler = ChunkObj.AddComponent<MapChunkHandler>();
                CurMapChunkHandler.MapChunkX = x;
                CurMapChunkHandler.MapChunkY = y;
                CurMapChunkHandler.ChunkStateType = MapChunkDataStorageY.ChunkStates.LowQuality;
                // The same handler is both initial and active; UnLoadMapChunk later restores the
                // active one from the initial one.
                MapChunk.X[x].Y[y].CachedInitialMapChunkHandler = CurMapChunkHandler;
                MapChunk.X[x].Y[y].CachedActiveMapChunkHandler = CurMapChunkHandler;

                // Parent first, then reset local scale so the chunk takes the container's scale;
                // the position below is set in world space.
                ChunkObj.transform.parent = MapContainer.transform;
                ChunkObj.transform.localScale = Vector3.one;

                // The index term is ChunkSize*(TotalXChunks-x-1), or ChunkSize*(x+1) when
                // reversed, minus ChunkSize*TotalXChunks/2-ChunkSize/2, all times the container's
                // x scale. With 8 chunks of 1050 at scale 1, unreversed x=0 gives 7350-3675=3675
                // and x=7 gives -3675, so higher indices lie toward negative X.
                float MapChunkXPos = ((UseReversedX ? (TotalXChunks * ChunkSize - ChunkSize * (TotalXChunks - (x + 1))) : (ChunkSize * (TotalXChunks - (x + 1)))) - (ChunkSize * (TotalXChunks / 2.0f) - ChunkSize / 2.0f)) * MapContainer.transform.localScale.x;
                // Keeps the prefab's own height, scaled by the container's y scale.
                float MapChunkYPos = ChunkObj.transform.position.y * MapContainer.transform.localScale.y;
                // Same layout along world Z, from the Y index and the container's z scale.
                float MapChunkZPos = ((UseReversedZ ? (TotalYChunks * ChunkSize - ChunkSize * (TotalYChunks - (y + 1))) : ChunkSize * (TotalYChunks - (y + 1))) - (ChunkSize * (TotalYChunks / 2.0f) - ChunkSize / 2.0f)) * MapContainer.transform.localScale.z;
                ChunkObj.transform.position = new Vector3(MapChunkXPos, MapChunkYPos, MapChunkZPos);

                // Both references hold the same object here; later loads compare them to tell
                // whether the current object is still the low-quality one.
                MapChunk.X[x].Y[y].ChunkObject = ChunkObj;
                MapChunk.X[x].Y[y].CachedLowQualityChunkObject = ChunkObj;
                MapChunk.X[x].Y[y].ChunkState = MapChunkDataStorageY.ChunkStates.LowQuality;
            }
        }

        IsPreMapReady = true;
    }

    /// <summary>
    /// Returns a cell to its low-quality object: destroys the current object, moves the kept
    /// low-quality object back to "AllGround" and makes the initial handler active again. A cell
    /// already LowQuality is left as is.
    /// </summary>
    public void UnLoadMapChunk(int CurX, int CurY)
    {
        if(MapChunk.X[CurX].Y[CurY].ChunkState == MapChunkDataStorageY.ChunkStates.LowQuality)
        {
            Debug.Log("MapChunk X: " + CurX + ", Y:" + CurY + " is already in a LowQuality state!");
            return;
        }

        // Destroyed before repointing, because after the next line nothing here references the
        // higher-quality object.
        Destroy(MapChunk.X[CurX].Y[CurY].ChunkObject);
        MapChunk.X[CurX].Y[CurY].ChunkObject = MapChunk.X[CurX].Y[CurY].CachedLowQualityChunkObject;
        MapChunk.X[CurX].Y[CurY].ChunkObject.layer = LayerMask.NameToLayer("AllGround");

        //Resets some variables in the cached initial map chunk so it can be reloaded.
        MapChunk.X[CurX].Y[CurY].CachedInitialMapChunkHandler.UnTrigger();

        MapChunk.X[CurX].Y[CurY].CachedActiveMapChunkHandler = MapChunk.X[CurX].Y[CurY].CachedInitialMapChunkHandler;
        MapChunk.X[CurX].Y[CurY].ChunkState = MapChunkDataStorageY.ChunkStates.LowQuality;
    }

    /// <summary>
    /// True while ForceDownloadHDMap runs; blocks a second download and makes HD chunk loads wait.
    /// </summary>
    public bool IsHDMapDownloading { get; private set; }
    /// <summary>
    /// Lock between HD chunk loads, so only one coroutine opens the bundle at a time.
    /// </summary>
    public bool IsHDMapLoading { get; private set; }

    /// <summary>
    /// The coroutine runs on this MonoBehaviour, so deactivating or destroying its object stops the
    /// download.
    /// </summary>
    public void DownloadHDMap()
    {
        StartCoroutine(ForceDownloadHDMap());
    }

    IEnumerator ForceDownloadHDMap()
    {
        // Guard against overlapping downloads; both the error and success paths below clear the
        // flag.
        if (IsHDMapDownloading == true)
            yield break;

        IsHDMapDownloading = true;

        // LoadFromCacheOrDownload goes through Unity's cache, which must be ready first.
        while (!Caching.ready)
        {
            yield return null;
        }

        DownloadProgressManager.Instance.SetDownloadProgressState(true);
        DownloadProgressManager.Instance.SetPrependString("HD map downloading");

        // Version 0 is passed, so once cached, later requests with the same address and version
        // read the bundle from the cache.
        WWW www = WWW.LoadFromCacheOrDownload("http://data.example/assetbundles/com.example.AirplaneFirefighterSimulator/mountainmap.hd", 0);

        // Pushes progress to the progress UI once per frame until the request finishes.
        while (!www.isDone)
        {
            DownloadProgressManager.Instance.UpdateProgress(www.progress);
            yield return null;
        }

        // On failure the HD map is marked unavailable, so AsyncLoadMapChunk falls back to the
        // Resources chunks.
        if (www.error != null)
        {
            IsHDMapAvailable = false;
            IsHDMapDownloading = false;
            DownloadProgressManager.Instance.SetDownloadProgressState(false);
            Debug.Log("Failed to download map.. " + www.error);

            MessagePopupHandler.Instance.SetValues("Download Failed!", "Failed to download HD map! Make sure you have an active connection and enough free space available and try again later!", "Tap to continue!", true);
            www.Dispose();
            yield break;
        }

        // Disposing the request leaves the bundle in the cache; the flag and the saved analytics
        // record that it is there.
        www.Dispose();
        DownloadProgressManager.Instance.SetDownloadProgressState(false);
        IsHDMapAvailable = true;
        IsHDMapDownloading = false;
        // Persisted so that Init restores IsHDMapAvailable on the next run.
        SaveDataManager.Instance.PlayerAnalytics.HasDownloadedHDMap = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        SetHDMapButtonState.Instance.UpdateState();
	}

    /// <summary>
    /// Synchronous swap of one cell to its HighQuality Resources prefab. The guard returns only
    /// when the cell is HighQuality and the HD map is unavailable; otherwise a new object replaces
    /// the current one.
    /// </summary>
    public void LoadMapChunk(int CurX, int CurY)
    {
        if (MapChunk.X[CurX].Y[CurY].ChunkState == MapChunkDataStorageY.ChunkStates.HighQuality && IsHDMapAvailable == false)
        {
            Debug.Log("MapChunk X:" + CurX + ", Y:" + CurY + " is already loaded in a HighQuality state!");
            return;
        }

        Object ResourceChunk = Resources.Load(HighQualityLoadPrepend + " X" + CurX + " Y" + CurY) as GameObject;

        // The low-quality object is kept on the "MinimapGround" layer for UnLoadMapChunk to
        // restore; any other current object is destroyed.
        if (MapChunk.X[CurX].Y[CurY].ChunkObject == MapChunk.X[CurX].Y[CurY].CachedLowQualityChunkObject)
            MapChunk.X[CurX].Y[CurY].ChunkObject.layer = LayerMask.NameToLayer("MinimapGround");
        else
            Destroy(MapChunk.X[CurX].Y[CurY].ChunkObject);
        GameObject ChunkObj = Instantiate(ResourceChunk) as GameObject;
        MapChunkHandler CurMapChunkHandler = ChunkObj.AddComponent<MapChunkHandler>();
        CurMapChunkHandler.MapChunkX = CurX;
        CurMapChunkHandler.MapChunkY = CurY;
        CurMapChunkHandler.ChunkStateType = MapChunkDataStorageY.ChunkStates.HighQuality;
        // Only the active handler changes; the initial handler stays the low-quality one.
        MapChunk.X[CurX].Y[CurY].CachedActiveMapChunkHandler = CurMapChunkHandler;

        ChunkObj.transform.parent = MapContainer.transform;
        ChunkObj.transform.localScale = Vector3.one;

        float MapChunkXPos = ((UseReversedX ? (TotalXChunks * ChunkSize - ChunkSize * (TotalXChunks - (CurX + 1))) : (ChunkSize * (TotalXChunks - (CurX + 1)))) - (ChunkSize * (TotalXChunks / 2.0f) - ChunkSize / 2.0f)) * MapContainer.transform.localScale.x;
        // Height is copied from the low-quality object's world y, so the new chunk lines up with
        // it.
        float MapChunkYPos = MapChunk.X[CurX].Y[CurY].CachedLowQualityChunkObject.transform.position.y;
        float MapChunkZPos = ((UseReversedZ ? (TotalYChunks * ChunkSize - ChunkSize * (TotalYChunks - (CurY + 1))) : (ChunkSize * (TotalYChunks - (CurY + 1)))) - (ChunkSize * (TotalYChunks / 2.0f) - ChunkSize / 2.0f)) * MapContainer.transform.localScale.z;
        ChunkObj.transform.position = new Vector3(MapChunkXPos, MapChunkYPos, MapChunkZPos);

        MapChunk.X[CurX].Y[CurY].ChunkObject = ChunkObj;
        MapChunk.X[CurX].Y[CurY].ChunkState = CurMapChunkHandler.ChunkStateType;
    }
    /// <summary>
    /// Coroutine form of LoadMapChunk. It loads HD from the bundle when IsHDMapAvailable is true
    /// and HighQuality from Resources otherwise, and returns early if the cell already has that
    /// quality. The current object is replaced only after the new one is instantiated, so the old
    /// one stays shown during the load.
    /// </summary>
    public IEnumerator AsyncLoadMapChunk(int CurX, int CurY)
    {
        if (MapChunk.X[CurX].Y[CurY].ChunkState == MapChunkDataStorageY.ChunkStates.HighQuality && IsHDMapAvailable == false)
        {
            Debug.Log("MapChunk X:" + CurX + ", Y:" + CurY + " is already loaded in a HighQuality state!");
            yield break;
        }

        if (MapChunk.X[CurX].Y[CurY].ChunkState == MapChunkDataStorageY.ChunkStates.HighDefinition && IsHDMapAvailable == true)
        {
            Debug.Log("MapChunk X:" + CurX + ", Y:" + CurY + " is already loaded in a HighDefinition state!");
            yield break;
        }

        GameObject NewChunkObj;
        MapChunkHandler CurMapChunkHandler;

        if (IsHDMapAvailable == true)
        {
            while (!Caching.ready)
            {
                yield return null;
            }

            //Cant load multiple HD chunks at once, so wait until it is loaded
            while (IsHDMapDownloading)
            {
                yield return null;
            }

            // Coroutines run on the main thread, so nothing else runs between this wait ending and
            // the flag being set; together they act as a lock between HD loads.
            while (IsHDMapLoading)
            {
                yield return null;
            }

            IsHDMapLoading = true;

            // Same address and version as the download, so this normally reads the bundle from the
            // cache.
            WWW www = WWW.LoadFromCacheOrDownload("http://data.example/assetbundles/com.example.AirplaneFirefighterSimulator/mountainmap.hd", 0);
            while (!www.isDone)
            {
                yield return null;
            }

            // On failure the lock is released, and the cell keeps its current object and state.
            if (www.error != null)
            {
                Debug.Log("Failed to download HD map chunk!" + www.error);
                IsHDMapLoading = false;
                www.Dispose();
                yield break;
            }

            AssetBundle HDMapBundle = www.assetBundle;
            // Loads the chunk prefab by name, e.g. "HD X3 Y5.prefab" for cell (3,5) with the
            // default prefix.
            AssetBundleRequest ChunkLoad = HDMapBundle.LoadAssetWithSubAssetsAsync(HighDefinitionLoadPrepend + " X" + CurX + " Y" + CurY + ".prefab", typeof(GameObject));

            while (!ChunkLoad.isDone)
            {
                yield return null;
            }

            NewChunkObj = Instantiate(ChunkLoad.asset) as GameObject;
            // Reading .material gives this renderer its own material instance, so the overlay swap
            // leaves the shared material alone; the bundle's overlay texture is destroyed and
            // replaced with GrassTexture.
            MeshRenderer NewChunkMeshRenderer = NewChunkObj.GetComponentInChildren<MeshRenderer>();
            if(NewChunkMeshRenderer != null)
            {
                Destroy(NewChunkMeshRenderer.material.GetTexture("_OverlayTex"));
                NewChunkMeshRenderer.material.SetTexture("_OverlayTex", GrassTexture);
            }
            else
            {
                Debug.Log("Could not find MeshRenderer on NewChunkObj!");
            }

            // Unload(false) frees the bundle but keeps assets already loaded from it, so the
            // instance keeps its mesh and materials.
            IsHDMapLoading = false;
            HDMapBundle.Unload(false);
            www.Dispose();

            CurMapChunkHandler = NewChunkObj.AddComponent<MapChunkHandler>();
            CurMapChunkHandler.MapChunkX = CurX;
            CurMapChunkHandler.MapChunkY = CurY;
            CurMapChunkHandler.ChunkStateType = MapChunkDataStorageY.ChunkStates.HighDefinition;
        }
        else
        {
            // Non-HD path: loads the HighQuality prefab from Resources without blocking the frame.
            ResourceRequest ChunkLoad = Resources.LoadAsync(HighQualityLoadPrepend + " X" + CurX + " Y" + CurY);

            while(!ChunkLoad.isDone)
            {
                yield return null;
            }

            NewChunkObj = Instantiate(ChunkLoad.asset) as GameObject;
            CurMapChunkHandler = NewChunkObj.AddComponent<MapChunkHandler>();
            CurMapChunkHandler.MapChunkX = CurX;
            CurMapChunkHandler.MapChunkY = CurY;
            CurMapChunkHandler.ChunkStateType = MapChunkDataStorageY.ChunkStates.HighQuality;
        }
        
        MapChunk.X[CurX].Y[CurY].CachedActiveMapChunkHandler = CurMapChunkHandler;

        // Same keep-or-destroy swap as in LoadMapChunk.
        if (MapChunk.X[CurX].Y[CurY].ChunkObject == MapChunk.X[CurX].Y[CurY].CachedLowQualityChunkObject)
        {
            MapChunk.X[CurX].Y[CurY].ChunkObject.layer = LayerMask.NameToLayer("MinimapGround");
        }
        else
        {
            Destroy(MapChunk.X[CurX].Y[CurY].ChunkObject);
        }

        NewChunkObj.transform.parent = MapContainer.transform;
        NewChunkObj.transform.localScale = Vector3.one;

        // Placement matches LoadMapChunk: grid position from the indices, height from the
        // low-quality object.
        float MapChunkXPos = ((UseReversedX ? (TotalXChunks * ChunkSize - ChunkSize * (TotalXChunks - (CurX + 1))) : (ChunkSize * (TotalXChunks - (CurX + 1)))) - (ChunkSize * (TotalXChunks / 2.0f) - ChunkSize / 2.0f)) * MapContainer.transform.localScale.x;
        float MapChunkYPos = MapChunk.X[CurX].Y[CurY].CachedLowQualityChunkObject.transform.position.y;
        float MapChunkZPos = ((UseReversedZ ? (TotalYChunks * ChunkSize - ChunkSize * (TotalYChunks - (CurY + 1))) : (ChunkSize * (TotalYChunks - (CurY + 1)))) - (ChunkSize * (TotalYChunks / 2.0f) - ChunkSize / 2.0f)) * MapContainer.transform.localScale.z;
        NewChunkObj.transform.position = new Vector3(MapChunkXPos, MapChunkYPos, MapChunkZPos);

        MapChunk.X[CurX].Y[CurY].ChunkObject = NewChunkObj;
        MapChunk.X[CurX].Y[CurY].ChunkState = CurMapChunkHandler.ChunkStateType;
	}
}
