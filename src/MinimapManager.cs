/*
 * Places minimap marker sprites relative to the player. MarkerData holds one marker's world
 * location, look and visibility rules, plus its UI object and sprite. MinimapManager keeps these
 * in one list per MarkerType. Each frame while UpdatingEnabled is set, it projects every marker's
 * offset from the player onto the minimap and clamps far ones to the rim. It then sets each
 * marker's position, rotation, scale, sprite and colour. Markers are made by CreateMarker or
 * CreateMarkerPool, changed by type and index, and destroyed with ClearMarkers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// All markers of one MarkerType in creation order; a marker's position in Data is the index the
/// setters take.
/// </summary>
[System.Serializable]
public class MarkerStorage
{
    public List<MarkerData> Data = new List<MarkerData>();
}

[System.Serializable]
public class MarkerData
{
    public GameObject Obj;
    public Vector3 Location;
    public float Rotation;
    public bool CustomRotation;
    public Vector3 Scale;
    public Color Color;
    /// <summary>
    /// RotateAway always points the sprite away from the map centre; RotateAwayOffScreen does so
    /// only while the marker is clamped to the rim.
    /// </summary>
    public bool RotateAway = false;
    public bool RotateAwayOffScreen = false;
    public bool AlwaysVisible = false;
    public MinimapManager.MarkerStates State = MinimapManager.MarkerStates.Default;
    public MinimapManager.MarkerSprites OffScreenSprite;
    public MinimapManager.MarkerSprites Sprite;
    public UISprite CachedSprite;

    public MarkerData(GameObject InObj, Vector3 InLocation, float InRotation, Vector3 InScale, Color InColor, bool InAlwaysVisible, bool InRotateAway, bool InRotateAwayOffScreen, MinimapManager.MarkerStates InState, MinimapManager.MarkerSprites InSprite, MinimapManager.MarkerSprites InOffScreenSprite, UISprite InCachedSprite)
    {
        Obj = InObj;
        Location = InLocation;
        Rotation = InRotation;
        // A non-zero rotation turns custom rotation on, so 0 here means none; SetMarkerRotation
        // can still set 0 explicitly.
        CustomRotation = InRotation != 0.0f ? true : false;
        Scale = InScale;
        Color = InColor;
        AlwaysVisible = InAlwaysVisible;
        RotateAway = InRotateAway;
        RotateAwayOffScreen = InRotateAwayOffScreen;
        State = InState;
        Sprite = InSprite;
        OffScreenSprite = InOffScreenSprite;
        CachedSprite = InCachedSprite;
    }
}

/// <summary>
/// Keeps the minimap markers (one MarkerStorage per MarkerType) and places their sprites around the player.
/// A Default marker shows while inside the minimap; an AlwaysVisible one also shows when Hidden, and sits at
/// the edge with its off-screen sprite when outside; a Disabled one never shows.
/// </summary>
public class MinimapManager : MonoBehaviour
{
    public static MinimapManager Instance;

    public enum MarkerType
    {
        SelfMarker,
        AIPlane,
        Collectable,
        LandingZone
    }

    public enum MarkerStates
    {
        Default,
        Hidden,
        Disabled
    }

    public enum MarkerSprites
    {
        SelfMarker,
        Fire,
        GoldRing,
        LandingZone,
        DefaultOffScreen
    }

    /// <summary>The UI object at the minimap's centre that the marker sprites are created under.</summary>
    public GameObject MinimapRoot;
    /// <summary>The minimap's radius in UI units; it shows the minimap camera's view (orthographic size 100 x ZoomLevel).</summary>
    public float MinimapRadius = 100f;
    /// <summary>
    /// Scales the area shown; ZoomIn and ZoomOut keep it within MinZoomLevel and MaxZoomLevel.
    /// </summary>
    public float ZoomLevel = 4f;
    public float MinZoomLevel = 1f;
    public float MaxZoomLevel = 32f;
    public Transform PlayerTransform;
    /// <summary>
    /// Update does nothing until this is set and PlayerTransform is assigned.
    /// </summary>
    public bool UpdatingEnabled;

    private List<MarkerStorage> Markers = new List<MarkerStorage>();

    void Awake()
    {
        Instance = this;

        // One storage per enum value, so (int)MarkerType indexes Markers directly while the enum
        // keeps its default 0, 1, 2, ... values.
        for (int i = 0; i < System.Enum.GetValues(typeof(MarkerType)).Length; i++)
        {
            Markers.Add(new MarkerStorage());
        }
    }

    void Update()
    {
        if (!UpdatingEnabled || PlayerTransform == null)
            return;

        // The minimap camera turns with the plane's heading, so the markers turn with it.
        float MapAngle = (MinimapCamera.Instance != null && MinimapCamera.Instance.DoRotate) ? PlayerTransform.eulerAngles.y * Mathf.Deg2Rad : 0f;
        // With radius 100 and zoom 4 this is 0.25, so a marker 400 world units away lands exactly
        // on the rim.
        float UnitsPerWorld = MinimapRadius / (100f * ZoomLevel);

        foreach (MarkerStorage CurStorage in Markers)
        {
            foreach (MarkerData Marker in CurStorage.Data)
            {
                Vector3 Offset = Marker.Location - PlayerTransform.position;
                // Rotates the world XZ offset by the heading and scales it to map units, matching
                // the rotating camera's view.
                Vector2 MapPos = new Vector2(Offset.x * Mathf.Cos(MapAngle) - Offset.z * Mathf.Sin(MapAngle), Offset.x * Mathf.Sin(MapAngle) + Offset.z * Mathf.Cos(MapAngle)) * UnitsPerWorld;
                bool OffScreen = MapPos.magnitude > MinimapRadius;
                bool Visible = Marker.State != MarkerStates.Disabled && (Marker.AlwaysVisible || (Marker.State == MarkerStates.Default && !OffScreen));

                // Toggles the object only when visibility changes.
                if (Marker.Obj.activeSelf != Visible)
                    Marker.Obj.SetActive(Visible);

                if (!Visible)
                    continue;

                // Off-screen markers sit on the rim in their true direction.
                if (OffScreen)
                    MapPos = MapPos.normalized * MinimapRadius;

                float SpriteAngle = 0f;
                // Atan2 gives the angle from the map's +X axis, and -90 turns the sprite's up
                // along it; a marker straight to the right gets -90 degrees.
                if (Marker.RotateAway || (OffScreen && Marker.RotateAwayOffScreen))
                    SpriteAngle = Mathf.Atan2(MapPos.y, MapPos.x) * Mathf.Rad2Deg - 90f;
                else if (Marker.CustomRotation)
                    SpriteAngle = Marker.Rotation + MapAngle * Mathf.Rad2Deg;

                Marker.Obj.transform.localPosition = new Vector3(MapPos.x, MapPos.y, 0f);
                Marker.Obj.transform.localRotation = Quaternion.Euler(0f, 0f, SpriteAngle);
                Marker.Obj.transform.localScale = Marker.Scale;
                // Sprite names are the enum names, so the atlas needs sprites named e.g.
                // "SelfMarker" or "DefaultOffScreen".
                Marker.CachedSprite.spriteName = (OffScreen ? Marker.OffScreenSprite : Marker.Sprite).ToString();
                Marker.CachedSprite.color = Marker.Color;
            }
        }
    }

    /// <summary>
    /// Creates a UISprite child of MinimapRoot on the root's layer; its name carries the index it
    /// will get, e.g. "Marker Collectable 0".
    /// </summary>
    public void CreateMarker(MarkerType Type, Vector3 Location, float Rotation, Vector3 Scale, Color MarkerColor, bool AlwaysVisible, bool RotateAway, bool RotateAwayOffScreen, MarkerStates State, MarkerSprites Sprite, MarkerSprites OffScreenSprite)
    {
        GameObject MarkerObj = new GameObject("Marker " + Type + " " + Markers[(int)Type].Data.Count);
        MarkerObj.transform.parent = MinimapRoot.transform;
        MarkerObj.transform.localPosition = Vector3.zero;
        MarkerObj.transform.localScale = Scale;
        MarkerObj.layer = MinimapRoot.layer;
        UISprite MarkerSprite = MarkerObj.AddComponent<UISprite>();
        MarkerSprite.spriteName = Sprite.ToString();
        MarkerSprite.color = MarkerColor;
        // Shown by the next Update once placed.
        MarkerObj.SetActive(false);

        Markers[(int)Type].Data.Add(new MarkerData(MarkerObj, Location, Rotation, Scale, MarkerColor, AlwaysVisible, RotateAway, RotateAwayOffScreen, State, Sprite, OffScreenSprite, MarkerSprite));
    }

    /// <summary>
    /// Adds Count plain markers of one type, at Locations[i] (or the origin until set when Locations is null).
    /// </summary>
    public void CreateMarkerPool(MarkerType Type, int Count, List<Vector3> Locations, MarkerSprites Sprite)
    {
        // When Locations is given, it must hold at least Count entries.
        for (int i = 0; i < Count; i++)
        {
            CreateMarker(Type, (Locations != null) ? Locations[i] : Vector3.zero, 0f, Vector3.one, Color.white, false, false, false, MarkerStates.Default, Sprite, MarkerSprites.DefaultOffScreen);
        }
    }

    /// <summary>
    /// After clearing, new markers of this type start again at index 0.
    /// </summary>
    public void ClearMarkers(MarkerType Type)
    {
        foreach (MarkerData Marker in Markers[(int)Type].Data)
        {
            Destroy(Marker.Obj);
        }

        Markers[(int)Type].Data.Clear();
    }

    public void ClearAllMarkers()
    {
        foreach (MarkerType CurType in System.Enum.GetValues(typeof(MarkerType)))
        {
            ClearMarkers(CurType);
        }
    }

    // The setters below ignore an index with no marker (e.g. before the level's pool is made).
    MarkerData GetMarker(MarkerType Type, int Index)
    {
        return (Index >= 0 && Index < Markers[(int)Type].Data.Count) ? Markers[(int)Type].Data[Index] : null;
    }

    public void SetMarkerLocation(MarkerType Type, int Index, Vector3 Location)
    {
        MarkerData Marker = GetMarker(Type, Index);
        if (Marker != null)
            Marker.Location = Location;
    }

    public void SetMarkerSprite(MarkerType Type, int Index, MarkerSprites Sprite)
    {
        MarkerData Marker = GetMarker(Type, Index);
        if (Marker != null)
            Marker.Sprite = Sprite;
    }

    public void SetMarkerColor(MarkerType Type, int Index, Color MarkerColor)
    {
        MarkerData Marker = GetMarker(Type, Index);
        if (Marker != null)
            Marker.Color = MarkerColor;
    }

    /// <summary>
    /// Rotation is the sprite's angle on a north-up map (minus the world heading).
    /// </summary>
    public void SetMarkerRotation(MarkerType Type, int Index, float Rotation)
    {
        MarkerData Marker = GetMarker(Type, Index);
        if (Marker != null)
        {
            Marker.Rotation = Rotation;
            Marker.CustomRotation = true;
        }
    }

    public void DisableMarkerRotation(MarkerType Type, int Index)
    {
        MarkerData Marker = GetMarker(Type, Index);
        if (Marker != null)
        {
            Marker.Rotation = 0f;
            Marker.CustomRotation = false;
        }
    }

    /// <summary>
    /// The state comes before the index in this signature, unlike the other setters.
    /// </summary>
    public void SetMarkerState(MarkerType Type, MarkerStates State, int Index)
    {
        MarkerData Marker = GetMarker(Type, Index);
        if (Marker != null)
            Marker.State = State;
    }

    /// <summary>
    /// Divides, so Amount above 1 shows less area; 4 with Amount 2 gives 2, never below
    /// MinZoomLevel.
    /// </summary>
    public void ZoomIn(float Amount)
    {
        ZoomLevel = Mathf.Clamp(ZoomLevel / Amount, MinZoomLevel, MaxZoomLevel);
    }

    /// <summary>
    /// Multiplies; 16 with Amount 4 gives 64, which is clamped to 32.
    /// </summary>
    public void ZoomOut(float Amount)
    {
        ZoomLevel = Mathf.Clamp(ZoomLevel * Amount, MinZoomLevel, MaxZoomLevel);
    }
}
