// Stand-in for the Google Analytics plug-in: prints one line for each event or screen.
using System;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics Instance;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void Init()
	{
		Console.WriteLine("[Analytics] init");
	}

	public void LogEvent(string category, string action, string label, long value = 0)
	{
		Console.WriteLine("[Analytics] event: " + category + " / " + action + " / " + label + " / " + value);
	}

	public void LogScreen(string name)
	{
		Console.WriteLine("[Analytics] screen: " + name);
	}
}
