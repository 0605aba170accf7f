using UnityEngine;

/// <summary>
/// The plane select screen's right info button: starts the mission with the selected plane.
/// </summary>
public class RightPlaneInfoHandler : MonoBehaviour
{
	public void ButtonClicked()
	{
		int PlaneID = PlaneManager.Instance.SelectedPlaneID;

		// As the intro Play button: a random time of day.
		SkyboxManager.Instance.SetWantedTime(Random.Range(0f, 24f));
		LevelManager.Instance.PrepareMission(PlaneID);

		// Plane selection opens on the last used plane.
		SaveDataManager.Instance.PlayerAnalytics.LastUsedPlaneID = PlaneID;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
	}
}
