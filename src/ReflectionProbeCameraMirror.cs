/*
 * Each frame moves the reflection probe to the camera's local position with Z negated, mirroring
 * it across the local plane where Z is zero.
 */
using UnityEngine;

public class ReflectionProbeCameraMirror : MonoBehaviour 
{
	public ReflectionProbe Probe;
	public Camera MainCamera;

	private int LastRenderID = -1;
	
	// Update is called once per frame
	void Update () 
	{
		Probe.transform.localPosition = new Vector3(MainCamera.transform.localPosition.x, MainCamera.transform.localPosition.y, MainCamera.transform.localPosition.z * -1);
	}
}
