// Stand-in for the in-app cross-promotion (IAS) ads plug-in: plain.
using UnityEngine;

public class IAS_Manager : MonoBehaviour
{
	public static IAS_Manager Instance;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>Picks new banners for the back screen; there are none here.</summary>
	public void ResetBackscreenBanners()
	{
	}
}
