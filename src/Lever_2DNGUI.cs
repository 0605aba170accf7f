using UnityEngine;

public class Lever_2DNGUI : MonoBehaviour {
    public static Lever_2DNGUI Instance;

    public GameObject LeverObject;
    private Vector2 CurPos = Vector2.zero;
    private bool IsControlLocked;

    public Vector2 PercentMovement = Vector2.zero;

    /// <summary>
    /// The first enabled lever claims Instance; disabling that lever clears it.
    /// </summary>
    void OnEnable() {
        if (!Instance) {
            Instance = this;
        }

        ResetPosition();
        SetControlLock(false);
    }

    void OnDisable() {
        if (Instance == this) Instance = null;
    }

    public void SetControlLock(bool State) {
        IsControlLocked = State;
    }

    private bool CanUseThrottle() {
        return true;
    }

    void OnPress(bool State) {
        // CanUseThrottle always returns true, so OnPress returns before the engine message.
        if (CanUseThrottle()) {
            return;
        }

        if (!FlightManager.Instance.IsEngineStarted) {
            MessageLogManager.Instance.AddMessage("Engine must be started to increase throttle!", MessageLogManager.MessageType.Normal, false);
        }
    }

    void OnDrag(Vector2 Movement) {
        if (!CanUseThrottle()) {
            return;
        }

        // Only vertical drag moves the lever. The drag offset accumulates in CurPos without a
        // limit.
        CurPos += new Vector2(0, Movement.y);
        SetPosition(CurPos);
    }

    public void ResetPosition() {
        SetPosition(new Vector2(0, 0));
        CurPos = new Vector2(0, 0);
    }

    public void SetPosition(Vector2 Position, bool IsPercentage = false) {
        if (IsPercentage) { //Keeps the X channel as 0 until we add Rudder Support
            Position = new Vector2(0, Position.y);
        }
        
        Position = new Vector2(0, Position.y); //Keeps the X channel as 0 until we add Rudder Support
        CurPos = Position;

        PercentMovement = new Vector2(Position.x, Position.y);

        // The lever's Y input is placed on the local Z axis. PercentMovement stores the raw
        // position, not a 0 to 1 value.
        LeverObject.transform.localPosition = new Vector3(0, 0, Position.y); //Rudder version
    }
}
