/*
 * Serializable set of position, angle, scale, color and offset values. Its random and seed fields
 * start at 0.5 and both colors at white.
 */
using UnityEngine;

[System.Serializable]
public class SubElement {

	public float position;
	
	public float angle;

	public float scale;

	public Color color = Color.white;

	public Color colorFinal = Color.white;

	public Vector3 offset = Vector3.zero;

	public float random = 0.5f;

	public float random2 = 0.5f;

	public float RandomScaleSeed = 0.5f;

	public float RandomColorSeedR = 0.5f;

	public float RandomColorSeedG = 0.5f;

	public float RandomColorSeedB = 0.5f;

	public float RandomColorSeedA = 0.5f;

}
