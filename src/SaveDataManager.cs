using System;
using UnityEngine;

/// <summary>
/// Singleton holding the player's analytics and settings, each kept as JSON in its own
/// PlayerPrefs slot named after its SaveDataTypes value.
/// </summary>
public class SaveDataManager : MonoBehaviour
{
	public static SaveDataManager Instance;

	public enum SaveDataTypes
	{
		SavedData_Analytics,
		SavedData_Settings
	}

	[Serializable]
	public class PlayerAnalyticsData
	{
		public bool HasDownloadedHDMap;
		public int LastUsedPlaneID;
		public int TotalCompleted;
		public int TotalCrashes;
		public float TotalPlayTime;
		public int TotalPlays;
		public int TotalRingsCollected;
	}

	[Serializable]
	public class PlayerSettingsData
	{
		public GameManager.QualityLevels QualityLevel = GameManager.QualityLevels.High;
		public GameManager.ControlModes ControlMode = GameManager.ControlModes.None;
		public bool Sound = true;
		public bool SoundMusic = true;
		public bool SoundEffects = true;
		public bool Notifications = true;
		public bool NotificationsVibration = true;
		public bool NotificationsSound = true;
		public bool BatterySave;
	}

	public PlayerAnalyticsData PlayerAnalytics = new PlayerAnalyticsData();
	public PlayerSettingsData PlayerSettings = new PlayerSettingsData();

	/// <summary>
	/// A slot couldn't be read and kept its defaults; GameManager opens the invalid save screen.
	/// </summary>
	public bool IsSaveInvalid { get; private set; }

	void Awake()
	{
		Instance = this;

		Load(SaveDataTypes.SavedData_Analytics, PlayerAnalytics);
		Load(SaveDataTypes.SavedData_Settings, PlayerSettings);
	}

	void Load(SaveDataTypes Type, object Data)
	{
		string Json = PlayerPrefs.GetString(Type.ToString(), string.Empty);

		if (Json.Length > 0)
		{
			try
			{
				JsonUtility.FromJsonOverwrite(Json, Data);
			}
			catch (Exception)
			{
				IsSaveInvalid = true;
			}
		}
	}

	public void SaveSingle(SaveDataTypes Type)
	{
		object Data = (Type == SaveDataTypes.SavedData_Analytics) ? PlayerAnalytics : PlayerSettings;

		PlayerPrefs.SetString(Type.ToString(), JsonUtility.ToJson(Data));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Removes both slots and returns the data in memory to its defaults.
	/// </summary>
	public void DeleteSaveData()
	{
		PlayerPrefs.DeleteKey(SaveDataTypes.SavedData_Analytics.ToString());
		PlayerPrefs.DeleteKey(SaveDataTypes.SavedData_Settings.ToString());
		PlayerPrefs.Save();

		PlayerAnalytics = new PlayerAnalyticsData();
		PlayerSettings = new PlayerSettingsData();
	}
}
