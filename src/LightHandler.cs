/*
 * Turns a renderer on and off at a set interval to make a flashing light, or holds it steadily on
 * or off. SetFlashing starts the blinking, and SetLight stops it and resets the timer.
 */
using UnityEngine;

public class LightHandler : MonoBehaviour {
    private Material LightMaterial;
    private bool FlashIsActive;
    private float FlashCounter;
    private float FlashSpeed = 1.0f;
    private Renderer SelfRenderer;

    void Awake() {
        SelfRenderer = GetComponent<Renderer>();

        if (!SelfRenderer) {
            Debug.LogWarning("Failed to find renderer for LightHandler!", gameObject);
        }
    }

    void Update() {
        if (!FlashIsActive) {
            return;
        }

        FlashCounter += Time.deltaTime;
    
        // With a FlashInterval of 0.5, the renderer flips every half second, which gives one full
        // blink per second.
        if (FlashCounter >= FlashSpeed) {
            SelfRenderer.enabled = !SelfRenderer.enabled;

            FlashCounter = 0.0f;
        }
    }

    public void SetFlashing(float FlashInterval) {
        FlashIsActive = true;
        FlashSpeed = FlashInterval;
    }

    public void SetLight(bool State) {
        FlashIsActive = false;
        FlashCounter = 0.0f;

        if (SelfRenderer != null) {
            SelfRenderer.enabled = State;
        }
    }
}
