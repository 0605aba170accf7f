using UnityEngine;

/// <summary>
/// Shows the HD map download button, or the remove button once the HD map is available.
/// </summary>
public class SetHDMapButtonState : MonoBehaviour
{
	public static SetHDMapButtonState Instance;

	public GameObject DownloadButton;
	public GameObject RemoveButton;

	void Awake()
	{
		Instance = this;
	}

	void OnEnable()
	{
		UpdateState();
	}

	public void UpdateState()
	{
		bool IsAvailable = MapChunkManager.Instance.IsHDMapAvailable;
		DownloadButton.SetActive(!IsAvailable);
		RemoveButton.SetActive(IsAvailable);
	}
}
