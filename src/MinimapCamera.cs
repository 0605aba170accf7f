/*
 * Keeps the minimap camera above the current plane at a fixed height of 25000. It copies the
 * plane's heading when DoRotate is set and sizes its view from MinimapManager's zoom.
 */
using UnityEngine;

public class MinimapCamera : MonoBehaviour
{
    public static MinimapCamera Instance;

    public Camera SelfCamera;
    public bool DoRotate = true;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (LevelManager.Instance.ActiveLevelState != LevelManager.PlayerLevelStates.Ingame)
            return;

        Vector3 PlaneLocation = FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane].CachedPlanePosition;
        transform.position = new Vector3(PlaneLocation.x, 25000.0f, PlaneLocation.z);

        if(DoRotate)
        {
            transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane].SelfRigidbody.transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));
        }

        // 100 x ZoomLevel, e.g. 400 at zoom 4; MinimapManager scales marker offsets by the same
        // factor, so both must change together.
        SelfCamera.orthographicSize = 100f * MinimapManager.Instance.ZoomLevel;
    }
}
