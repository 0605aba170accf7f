// The host's side of the engine: boot, input lines and what the screen shows (used by Program and the tests).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Game
{
	/// <summary>Objects held down by "press", kept pressed through a "drag".</summary>
	static readonly HashSet<GameObject> Held = new HashSet<GameObject>();

	/// <summary>Resets the engine, registers the scenes and content (the HD map only while the map server is online), and loads the loading scene.</summary>
	public static void Boot(string prefsFile = null, bool mapServerOnline = true)
	{
		EngineHost.Reset();
		Held.Clear();
		if (prefsFile != null)
		{
			EngineHost.PrefsFile = prefsFile;
			EngineHost.LoadPrefs();
		}
		EngineHost.RegisterScene("scene_loading", Scenes.BuildLoading);
		EngineHost.RegisterScene("scene_menu", Scenes.BuildMenu);
		Scenes.RegisterContent(mapServerOnline);
		EngineHost.LoadScene("scene_loading");
	}

	/// <summary>Runs the loading scene until the menu is open; returns the last loading screen and the menu screen.</summary>
	public static string StartUp()
	{
		string loading = "";
		for (int i = 0; i < 500 && !IntroOpen(); i++)
		{
			if (EngineHost.AllObjects.Any(g => g.GetComponent<LoadingScript>() != null))
				loading = Screen();
			EngineHost.Step();
		}
		EngineHost.Run(1.02f); // as after an input line: a button ignores taps in its first second
		return (loading.Length > 0 ? loading + "\n" : "") + Screen();
	}

	static bool IntroOpen() => MenuScreenManager.Instance != null && MenuScreenManager.Instance.IsScreenOpen(MenuScreenManager.ScreenNames.Intro);

	/// <summary>Applies one input line, runs a second of game time (or the wait) and returns the screen.</summary>
	public static string Do(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
			return Screen();
		string word = w[0].ToLowerInvariant();
		string arg = w.Length > 1 ? string.Join(" ", w.Skip(1)) : "";
		float run = 1.02f; // a tick over a second, so a button's one-second cooldown has passed
		try
		{
			switch (word)
			{
				case "tap":
				case "press":
				case "release":
					GameObject g = Find(arg);
					if (g == null)
						return "No active object named '" + arg + "'\n" + Screen();
					if (word != "release") { Send(g, "OnPress", true); if (word == "press") Held.Add(g); }
					if (word != "press") { Send(g, "OnPress", false); Held.Remove(g); }
					if (word == "tap") Send(g, "OnClick", null);
					break;
				case "drag":
					GameObject d = w.Length >= 4 ? Find(string.Join(" ", w.Skip(1).Take(w.Length - 3))) : null;
					if (d == null)
						return "Usage: drag NAME DX DY (an active object)\n" + Screen();
					bool held = Held.Contains(d);
					if (!held) Send(d, "OnPress", true);
					Send(d, "OnDrag", new Vector2(Num(w[w.Length - 2]), Num(w[w.Length - 1])));
					if (!held) Send(d, "OnPress", false);
					break;
				case "key":
					EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
					break;
				case "tilt":
					EngineHost.SetAcceleration(new Vector3(Num(w[1]), Num(w[2]), Num(w[3])));
					break;
				case "wait":
					run = Num(arg);
					break;
				default:
					return "Input words: tap NAME, press NAME, release NAME, drag NAME DX DY, key KEY, tilt X Y Z, wait SECONDS, quit\n" + Screen();
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
		{
			return "Bad input: " + line + "\n" + Screen();
		}
		EngineHost.Run(run);
		return Screen();
	}

	static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static void Send(GameObject g, string message, object value) => g.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);

	static IEnumerable<GameObject> Active => EngineHost.AllObjects.Where(g => g.activeInHierarchy);

	/// <summary>The active object named NAME; "NAME#2" is the third active one of that name.</summary>
	public static GameObject Find(string name)
	{
		int index = 0;
		int hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out index))
			name = name.Substring(0, hash);
		return Active.Where(g => g.name == name).Skip(index).FirstOrDefault();
	}

	static bool IsButton(GameObject g) => g.GetComponent<MenuButtonHandler>() != null || g.GetComponent<OptionsButtonHandler>() != null
		|| g.GetComponent<PlaneSelectIconDataHandler>() != null || g.GetComponent<Lever_2DNGUI>() != null
		|| g.GetComponent<Joystick_NGUI>() != null || g.GetComponent<DragCameraRotation>() != null;

	/// <summary>An option button shows whether it is on.</summary>
	static string State(GameObject g)
	{
		OptionsButtonHandler o = g.GetComponent<OptionsButtonHandler>();
		return o == null ? "" : o.ButtonSprite.spriteName == OptionsButtonManager.Instance.EnabledSpriteName ? "(on)" : "(off)";
	}

	static readonly Regex Markup = new Regex(@"\[(?:[0-9A-Fa-f]{6}(?:[0-9A-Fa-f]{2})?|-|/?[cbiusCBIUS]|/?sub|/?sup)\]");

	/// <summary>What the screen shows: open screens, buttons, visible label texts and, in flight, the view.</summary>
	public static string Screen()
	{
		StringBuilder s = new StringBuilder();
		MenuScreenManager msm = MenuScreenManager.Instance;
		if (msm != null)
		{
			List<string> open = new List<string>();
			for (int i = 0; i < msm.Screens.Count; i++)
				if (msm.Screens[i] != null && msm.Screens[i].activeInHierarchy)
					open.Add(((MenuScreenManager.ScreenNames)i).ToString());
			s.Append("Screens: ").Append(open.Count > 0 ? string.Join(", ", open) : "-");
			if (Time.timeScale == 0f)
				s.Append(" (paused)");
			s.Append('\n');
		}
		else
			s.Append("Screens: (loading scene)\n");
		List<GameObject> active = Active.ToList();
		List<string> buttons = new List<string>();
		foreach (IGrouping<string, GameObject> same in active.Where(IsButton).GroupBy(g => g.name))
			buttons.AddRange(same.Count() == 1 ? new[] { same.Key + State(same.First()) } : same.Select((g, i) => same.Key + "#" + i + State(g)));
		if (buttons.Count > 0)
			s.Append("Buttons: ").Append(string.Join(" ", buttons)).Append('\n');
		foreach (GameObject g in active)
		{
			UILabel label = g.GetComponent<UILabel>();
			if (label != null && !string.IsNullOrEmpty(label.text))
				s.Append("  [").Append(g.name).Append("] ").Append(Markup.Replace(label.text, "").Replace("\n", " | ")).Append('\n');
		}
		if (LevelManager.Instance != null && LevelManager.Instance.ActiveLevelState == LevelManager.PlayerLevelStates.Ingame)
			s.Append(View()).Append('\n');
		return s.ToString().TrimEnd('\n');
	}

	/// <summary>The 3D view in one line: the plane's state.</summary>
	static string View()
	{
		FlightManager fm = FlightManager.Instance;
		PlaneManager pm = PlaneManager.Instance;
		FlightHandler h = fm.FlightHandlerList[pm.CurrentPlane];
		Vector3 p = h.CachedPlanePosition;
		return string.Format(CultureInfo.InvariantCulture,
			"View: {0} at ({1:0}, {2:0}, {3:0}) heading {4:0}, speed {5:0}, {6}, engine {7} ({8:0}%), throttle {9:0}%, gear {10}, {11:0} to the landing zone",
			pm.Planes[pm.CurrentPlane].PlaneShortName, p.x, p.y, p.z, h.SelfRigidbody.transform.eulerAngles.y, h.PlaneSpeed,
			fm.IsCrashed ? "crashed" : fm.IsOnGround ? "on the ground" : "flying", fm.IsEngineStarted ? "on" : "off", h.EnginePercent * 100,
			ThrottleStateHandler.Instance.GetThrottle(ThrottleStateHandler.ThrottleType.Middle) * 100, fm.IsLandingGearDown ? "down" : "up", fm.DistanceFromDest);
	}
}
