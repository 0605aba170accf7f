using UnityEngine;

/// <summary>
/// Shows the in-game respawn button after a crash and hides it on reset.
/// </summary>
public class RespawnButtonManager : MonoBehaviour
{
	public static RespawnButtonManager Instance;

	public GameObject RespawnButton;

	void Awake()
	{
		Instance = this;
	}

	public void SetRespawnButtonActive(bool State)
	{
		RespawnButton.SetActive(State);
	}
}
