using UnityEngine;

/// <summary>
/// Button-mode flight input: "Horizontal" and "Vertical" come from the on-screen joystick.
/// </summary>
public class InputManager : MonoBehaviour
{
	public static InputManager Instance;

	void Awake()
	{
		Instance = this;
	}

	public float GetAxis(string AxisName)
	{
		if (Joystick_NGUI.Instance == null)
		{
			return 0;
		}

		switch (AxisName)
		{
			case "Horizontal":
				return Joystick_NGUI.Instance.Axis.x;
			case "Vertical":
				return Joystick_NGUI.Instance.Axis.y;
		}

		return 0;
	}
}
