/*
 * Copies the renderer's visibility into a public flag every frame.
 */
using UnityEngine;

public class AmIVisible : MonoBehaviour {
	public bool IsVisible;
	public Renderer SelfRenderer;

	void Update() {
		IsVisible = SelfRenderer.isVisible;
	}
}
