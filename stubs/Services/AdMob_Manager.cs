// Stand-in for the AdMob ads plug-in: prints each request; an interstitial never becomes ready.
using System;
using UnityEngine;

public class AdMob_Manager : MonoBehaviour
{
	public static AdMob_Manager Instance;

	/// <summary>True once an interstitial has loaded; never here.</summary>
	public bool IntIsReady;
	/// <summary>True while an interstitial is asked to show once it has loaded.</summary>
	public bool IntWantedVisible;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void Init()
	{
		Console.WriteLine("[Ads] init");
	}

	public void ShowBanner()
	{
		Console.WriteLine("[Ads] show banner");
	}

	/// <summary>Asks for an interstitial; WantVisible keeps it wanted on screen until it shows or is cancelled.</summary>
	public void LoadInterstitial(bool WantVisible, bool ShowNow)
	{
		Console.WriteLine("[Ads] load interstitial (visible: " + WantVisible + ", show now: " + ShowNow + "), not ready");
		IntWantedVisible = WantVisible;
	}

	public void CancelInterstitial()
	{
		Console.WriteLine("[Ads] cancel interstitial");
		IntWantedVisible = false;
	}
}
