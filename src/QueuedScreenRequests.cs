/*
 * Holds one pending screen request: the screen name and a close-all-screens flag.
 */
using UnityEngine;

public class QueuedScreenRequests 
{
	public MenuScreenManager.ScreenNames ScreenName;
	public bool CloseAllScreens;

	public QueuedScreenRequests(MenuScreenManager.ScreenNames InScreenName, bool InCloseAllScreens)
	{
		ScreenName = InScreenName;
		CloseAllScreens = InCloseAllScreens;
	}
}
