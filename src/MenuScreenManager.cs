using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that opens and closes the interface screens. Open requests are queued and carried
/// out in Update; closing is immediate.
/// </summary>
public class MenuScreenManager : MonoBehaviour
{
	public static MenuScreenManager Instance;

	/// <summary>
	/// Screens holds one object per name, in this order.
	/// </summary>
	public enum ScreenNames
	{
		Intro,
		Loading,
		Ingame,
		Pass,
		Fail,
		Options,
		PauseScreen,
		Backscreen,
		ControlSelection
	}

	public List<GameObject> Screens = new List<GameObject>();

	public GameObject MainMap;
	public List<GameObject> IngameOnlyObjects = new List<GameObject>();

	/// <summary>
	/// Whether the game was paused when the back screen opened.
	/// </summary>
	public bool StoredPauseState;

	List<QueuedScreenRequests> ScreenQueue = new List<QueuedScreenRequests>();

	// Open screens, oldest first, for the Back button.
	List<ScreenNames> OpenScreens = new List<ScreenNames>();

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		while (ScreenQueue.Count > 0)
		{
			QueuedScreenRequests Request = ScreenQueue[0];
			ScreenQueue.RemoveAt(0);

			if (Request.CloseAllScreens)
			{
				CloseAllScreens(false);
			}

			SetScreenActive(Request.ScreenName, true);
		}
	}

	public void OpenScreen(ScreenNames ScreenName, bool CloseAllScreens)
	{
		ScreenQueue.Add(new QueuedScreenRequests(ScreenName, CloseAllScreens));
	}

	public void CloseScreen(ScreenNames ScreenName)
	{
		SetScreenActive(ScreenName, false);
	}

	/// <summary>
	/// ClearQueue also drops the open requests not yet carried out.
	/// </summary>
	public void CloseAllScreens(bool ClearQueue)
	{
		if (ClearQueue)
		{
			ScreenQueue.Clear();
		}

		for (int i = 0; i < Screens.Count; i++)
		{
			SetScreenActive((ScreenNames)i, false);
		}
	}

	/// <summary>
	/// The Back button: closes the newest open screen, showing the one opened before it.
	/// </summary>
	public void PreviousScreen()
	{
		if (OpenScreens.Count > 1)
		{
			CloseScreen(OpenScreens[OpenScreens.Count - 1]);
		}
	}

	public bool IsScreenOpen(ScreenNames ScreenName)
	{
		return OpenScreens.Contains(ScreenName);
	}

	void SetScreenActive(ScreenNames ScreenName, bool Active)
	{
		OpenScreens.Remove(ScreenName);

		if (Active)
		{
			OpenScreens.Add(ScreenName);
		}

		if ((int)ScreenName < Screens.Count && Screens[(int)ScreenName] != null)
		{
			Screens[(int)ScreenName].SetActive(Active);
		}
	}

	/// <summary>
	/// Refreshes the visuals of the active button state handlers on the Ingame screen; inactive
	/// ones refresh themselves when enabled.
	/// </summary>
	public void UpdateButtonStateHandlers()
	{
		GameObject IngameScreen = Screens[(int)ScreenNames.Ingame];

		foreach (ButtonStateHandler Handler in IngameScreen.GetComponentsInChildren<ButtonStateHandler>())
		{
			Handler.UpdateButton();
		}
	}
}
