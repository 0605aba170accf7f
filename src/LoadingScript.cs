/*
 * Boot loading screen: initialises analytics and ads, then loads the menu scene asynchronously
 * while animating a background strip and showing progress.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingScript : MonoBehaviour
{
	public UILabel ProgressPercent;
	public UISprite ProgressBar;
	public UISprite BackgroundMovement;

	private float CurWidth;
	private float InitialWidth;

	void Start()
    {
		CurWidth = InitialWidth = BackgroundMovement.width;

		StartCoroutine(LoadGameScene());
	}

	void Update()
    {
		CurWidth += Time.deltaTime * 50.0f;
		BackgroundMovement.width = Mathf.RoundToInt(CurWidth);

        // The strip grows by 50 units per second and snaps back after growing 100, a two-second
        // loop.
        if (CurWidth >= InitialWidth + 100.0f)
        {
			CurWidth = InitialWidth;
		}
	}

	private IEnumerator LoadGameScene() {
		GoogleAnalytics.Instance.Init();
		yield return new WaitForEndOfFrame();

		AdMob_Manager.Instance.Init();
		yield return new WaitForEndOfFrame();

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

        AsyncOperation LoadLevelAsync = SceneManager.LoadSceneAsync("scene_menu");

		while (!LoadLevelAsync.isDone) {
			// Progress is scaled by 1.1 and clamped, so an AsyncOperation progress of 0.9 is
			// displayed as 99 percent.
			float PercentLoaded = Mathf.Clamp(LoadLevelAsync.progress + (LoadLevelAsync.progress / 10.0f), 0.0f ,1.0f);

			ProgressPercent.text = "Loading [FFFF00]please wait![-] (" + Mathf.RoundToInt(PercentLoaded * 100) + "%)";
			// The bar's right anchor follows the same fraction as the label.
			ProgressBar.rightAnchor.relative = PercentLoaded;
			ProgressBar.ResetAndUpdateAnchors();

			yield return null;
		}
	}
}
