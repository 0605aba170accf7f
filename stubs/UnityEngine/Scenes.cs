// Stand-in for the engine's scenes, content loading and application settings: SceneManager, AsyncOperation, Resources, WWW, AssetBundle, Caching, Application, QualitySettings.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Each load is an AsyncOperation that registers itself in Engine.operations. Its last Tick
	/// runs the completion callback and only then sets done. Unlike Unity, AssetBundle.Unload does
	/// nothing, WWW ignores the cache version, and OpenURL only prints the url.
	/// </summary>
	public static class SceneManager
	{
		/// <summary>Progress rises to 0.9 over three frames, then the scene is built and the operation is done.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName) => new AsyncOperation(4, 0.9f, () => Engine.LoadSceneNow(sceneName));
	}
}

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, Normal = 2 }

	/// <summary>Completes after a number of frames, its progress rising until then.</summary>
	public class AsyncOperation : YieldInstruction
	{
		readonly int frames;
		readonly float cap;
		readonly Action complete;
		int ticks;
		public bool isDone { get; private set; }
		public float progress { get; private set; }

		internal AsyncOperation(int frames, float cap, Action complete)
		{
			this.frames = frames;
			this.cap = cap;
			this.complete = complete;
			Engine.operations.Add(this);
		}

		internal void Tick()
		{
			// With LoadSceneAsync's 4 frames and cap 0.9, progress reads 0.3, 0.6, then 0.9; the
			// fourth tick builds the scene, then sets progress to 1 and done.
			if (++ticks < frames) { progress = cap * ticks / (frames - 1); return; }
			Engine.operations.Remove(this);
			complete?.Invoke();
			progress = 1f;
			isDone = true;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; }
		internal ResourceRequest(Object asset) : base(1, 0, null) { this.asset = asset; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; }
		internal AssetBundleRequest(Object asset) : base(1, 0, null) { this.asset = asset; }
	}

	/// <summary>Returns what the host registered under a path.</summary>
	public static class Resources
	{
		public static Object Load(string path) => Engine.resources.TryGetValue(path, out Object o) ? o : null;
		public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Load(path));
	}

	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> assets;
		public AssetBundle(Dictionary<string, Object> assets)
		{
			this.assets = assets;
			foreach (Object o in assets.Values) Engine.MakeAsset(o);
		}

		public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name, Type type) =>
			new AssetBundleRequest(assets.TryGetValue(name, out Object o) && type.IsInstanceOfType(o) ? o : null);

		public void Unload(bool unloadAllLoadedObjects) { }
	}

	/// <summary>Answers from the content the host registered for a url, over a few frames; any other url fails.</summary>
	public class WWW : IDisposable
	{
		readonly AsyncOperation op;
		public AssetBundle assetBundle { get; private set; }
		public string error { get; private set; }
		public bool isDone => op.isDone;
		public float progress => op.progress;

		WWW(string url)
		{
			op = new AsyncOperation(5, 0.8f, () =>
			{
				if (Engine.downloads.TryGetValue(url, out AssetBundle b)) assetBundle = b;
				else error = "Cannot resolve destination host";
			});
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
		public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
		public void Dispose() { }
	}

	public static class Caching
	{
		public static bool ready => true;
		public static bool CleanCache() => true;
	}

	public static class Application
	{
		public static void Quit()
		{
			PlayerPrefs.Save();
			EngineHost.QuitRequested = true;
		}

		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static string bundleIdentifier => "com.example.flightgame";
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static int targetFrameRate { get; set; } = -1;
	}

	public static class QualitySettings
	{
		internal static int level;
		public static void SetQualityLevel(int index) { level = index; }
	}
}
