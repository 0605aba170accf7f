/*
 * Serializable holder of one ProFlare reference, stored by Unity.
 */
using UnityEngine;

[System.Serializable]

public class FlareData {

	public ProFlare flare;
		
}
