using UnityEngine;

/// <summary>
/// On-screen stick moved by NGUI's drag events, within Radius on each axis; releasing it
/// centres it. Axis is the stick position from -1 to 1.
/// </summary>
public class Joystick_NGUI : MonoBehaviour
{
	public static Joystick_NGUI Instance;

	public GameObject StickObject;
	public float Radius = 100f;

	public Vector2 Axis { get; private set; }

	private Vector2 CurPos = Vector2.zero;

	void Awake()
	{
		Instance = this;
	}

	void OnPress(bool State)
	{
		if (State)
		{
			FlightManager.Instance.HasTouchedJoystick = true;
		}
		else
		{
			ResetPosition();
		}
	}

	void OnDrag(Vector2 Movement)
	{
		CurPos = new Vector2(Mathf.Clamp(CurPos.x + Movement.x, -Radius, Radius), Mathf.Clamp(CurPos.y + Movement.y, -Radius, Radius));
		SetPosition(CurPos);
	}

	public void ResetPosition()
	{
		CurPos = Vector2.zero;
		SetPosition(CurPos);
	}

	private void SetPosition(Vector2 Position)
	{
		Axis = new Vector2(Position.x / Radius, Position.y / Radius);
		StickObject.transform.localPosition = new Vector3(Position.x, Position.y, 0);
	}
}
