// The player's side for the tests: boots the game fresh, plays input lines, keeps what the stand-ins print.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
	static StringWriter printed = new StringWriter();

	/// <summary>What the stand-ins printed since the boot (analytics, ads, URLs, haptics, logs).</summary>
	public static string Printed => printed.ToString();

	/// <summary>Boots the game fresh and runs it to the Intro screen; returns the loading and menu screens.</summary>
	public static string Start(string prefsFile = null, bool mapServerOnline = true)
	{
		printed = new StringWriter();
		Console.SetOut(printed);
		Game.Boot(prefsFile, mapServerOnline);
		return Game.StartUp();
	}

	/// <summary>Plays input lines; returns the screen after the last.</summary>
	public static string Do(params string[] lines)
	{
		string screen = Game.Screen();
		foreach (string line in lines)
			screen = Game.Do(line);
		return screen;
	}

	/// <summary>Picks plane N on the plane list, starts its flight and chooses button controls.</summary>
	public static string Fly(int plane) => Do("tap PlaneSelectIcon(Clone)#" + plane, "tap RightPlaneSelectButton", "wait 1", "tap SetButtonControls");

	/// <summary>Engine on, full throttle, pulls the stick back until airborne, lets go.</summary>
	public static string TakeOff() => Do("tap EngineToggle", "drag ThrottleLever 0 100", "wait 3", "press Joystick", "drag Joystick 0 -60", "wait 2", "release Joystick");

	public static FlightHandler Plane => FlightManager.Instance.FlightHandlerList[PlaneManager.Instance.CurrentPlane];

	/// <summary>Moves the plane to a point: the set-up for places out of reach in test time.</summary>
	public static void Place(float x, float y, float z) => Plane.SelfRigidbody.transform.position = new Vector3(x, y, z);

	public static float Height => Plane.SelfRigidbody.transform.position.y;

	public static AudioSource Sound(SoundManager.SoundList sound) =>
		SoundManager.Instance.GetComponentsInChildren<AudioSource>(true).First(a => a.name == sound.ToString());

	/// <summary>The message log's lines, newest last.</summary>
	public static string Log => string.Join(" | ", MessageLogManager.Instance.Messages.Select(m => m.Message));
}
