/*
 * Spins a propeller about its local Z axis. Its speed ramps with the engine state and is scaled by
 * a throttle chosen from the propeller's position among the plane's engines. ResetPropeller
 * restores the rest pose and reads the engine count of the current plane, or of the selected plane
 * when CurrentPlane is negative. PartBroken leaves the propeller stopped at its current angle.
 */
using UnityEngine;

public class PropellerController : MonoBehaviour 
{
    float CurSpeed;
    bool IsBroken = false;
    public float MaxSpeed = 50;
	public float TimeToMax = 5;
    public bool AlwaysOn;

    Quaternion OriginalLocalRot;

    float Angle;

    public int PropellerID;
    int TotalEngines;

	// Use this for initialization
	void Awake () 
    {
		OriginalLocalRot = transform.localRotation;
        ResetPropeller();
    }

    public void ResetPropeller()
    {
        CurSpeed = 0;
        IsBroken = false;
        transform.localRotation = OriginalLocalRot;

        if (PlaneManager.Instance != null)
        {
            if (PlaneManager.Instance.CurrentPlane >= 0)
            {
                TotalEngines = PlaneManager.Instance.Planes[PlaneManager.Instance.CurrentPlane].TotalEngines;
            }
            else
            {
                TotalEngines = PlaneManager.Instance.Planes[PlaneManager.Instance.SelectedPlaneID].TotalEngines;
            }
        }
    }

    public void PartBroken()
    {
        IsBroken = true;
    }
	
	// Update is called once per frame
	void Update ()
	{
        if (IsBroken == true)
        {
            return;
        }

        float SpeedAmt = 0;
        float Multiplier = 1;

        if (AlwaysOn == false)
        {
            // With MaxSpeed 50 and TimeToMax 5, speed changes by 10 per second. It rises while the
            // engine runs and the plane has not crashed, and falls otherwise.
            SpeedAmt = ((FlightManager.Instance.IsEngineStarted == true && FlightManager.Instance.IsCrashed == false) ? 1 : -1) * Time.deltaTime * (MaxSpeed / TimeToMax);

            if (ThrottleStateHandler.Instance != null)
            {
                if (TotalEngines > 1)
                {
                    // Integer division splits the engines into halves. With 4 engines, IDs 0 and 1
                    // follow the left throttle and IDs 2 and 3 the right; with 3 engines, only ID
                    // 0 is on the left. The 0.05 floor keeps the target above zero.
                    if (PropellerID < TotalEngines / 2)
                    {
                        Multiplier = Mathf.Clamp(ThrottleStateHandler.Instance.GetThrottle(ThrottleStateHandler.ThrottleType.Left), 0.05f, 1);
                    }
                    else
                    {
                        Multiplier = Mathf.Clamp(ThrottleStateHandler.Instance.GetThrottle(ThrottleStateHandler.ThrottleType.Right), 0.05f, 1);
                    }
                }
                else
                {
                    Multiplier = Mathf.Clamp(ThrottleStateHandler.Instance.GetThrottle(ThrottleStateHandler.ThrottleType.Middle), 0.05f, 1);
                }
            }

            CurSpeed = Mathf.Clamp(CurSpeed + SpeedAmt, 0, MaxSpeed);
        }
        else
        {
            CurSpeed = MaxSpeed;
        }

        // While speed is not falling, the normalized speed eases toward the throttle target with a
        // blend of 3 times deltaTime. When AlwaysOn is set the target is 1, so speed stays at
        // MaxSpeed.
        if (SpeedAmt >= 0)
        {
            CurSpeed = Mathf.Lerp(CurSpeed / MaxSpeed, Multiplier, 3 * Time.deltaTime) * MaxSpeed;
        }

        Angle += CurSpeed * Time.deltaTime;
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Angle));
    }
}
