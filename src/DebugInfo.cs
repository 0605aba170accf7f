/*
 * Rewrites the attached label every frame with four memory values read from JarLoader.
 */
using UnityEngine;

public class DebugInfo : MonoBehaviour {
	UILabel SelfLabel;

	void Awake () {
		SelfLabel = GetComponent<UILabel>();
	}

	void Update () {
		//Total heap - allocated mem
		SelfLabel.text = "TOTAL FREE: " + JarLoader.GetAvailableMemory().ToString() + "\n" +
						"ALLOC FREE: " + JarLoader.GetFreeMemory().ToString() + "\n" +
						"TOTAL: " + JarLoader.GetTotalMemory().ToString() + "\n" + 
						"USED: " + JarLoader.GetUsedMemory().ToString();
	}
}
