using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs a flashing light along the runway's lights, toward the landing direction (reversed for Reverse).
/// </summary>
public class RunwayLightFlash : MonoBehaviour
{
	public enum RunwayModes
	{
		Forward,
		Reverse
	}

	/// <summary>The runway lights in order along the forward direction.</summary>
	public List<LightHandler> Lights = new List<LightHandler>();
	public float StepTime = 0.1f;
	public float FlashInterval = 0.03f;

	private RunwayModes RunwayMode;
	private int CurLight;
	private float StepCounter;

	void Update()
	{
		if (Lights.Count == 0)
			return;

		StepCounter += Time.deltaTime;

		if (StepCounter < StepTime)
			return;

		StepCounter = 0f;

		Lights[CurLight].SetLight(false);
		CurLight = (CurLight + ((RunwayMode == RunwayModes.Reverse) ? Lights.Count - 1 : 1)) % Lights.Count;
		Lights[CurLight].SetFlashing(FlashInterval);
	}

	public void SetColor(Color LightColor)
	{
		foreach (LightHandler CurLightHandler in Lights)
		{
			CurLightHandler.GetComponent<Renderer>().material.SetColor("_Color", LightColor);
		}
	}

	/// <summary>
	/// Turns every light off and restarts the sequence; its first step reaches the end the mode runs from.
	/// </summary>
	public void SetRunwayMode(RunwayModes Mode)
	{
		RunwayMode = Mode;

		foreach (LightHandler CurLightHandler in Lights)
		{
			CurLightHandler.SetLight(false);
		}

		CurLight = (Mode == RunwayModes.Reverse) ? 0 : Mathf.Max(Lights.Count - 1, 0);
		StepCounter = 0f;
	}
}
