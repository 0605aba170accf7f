using UnityEngine;
using System.Collections.Generic;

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
