// The level: starting a flight, collectables, AI traffic, scene pieces and the editor set-up tools.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// Read through Instance on every use, so after each boot it never holds a manager from an
	/// earlier boot.
	/// </summary>
	static LevelManager LM => LevelManager.Instance;

	/// <summary>Puts the level's first ring ahead of the plane on the runway's line and the plane just short of it, heading through.</summary>
	static GameObject FlyThroughARing()
	{
		GameObject ring = LM.CollectableRings[0];
		ring.transform.position = new Vector3(0, 40, 600);
		// Twenty units short of the ring at z 600; at 60 units per second along z, a one-second
		// wait carries the plane about 60 units, past the ring's z.
		Play.Place(0, 40, 580);
		Play.Plane.SelfRigidbody.velocity = new Vector3(0, 0, 60);
		return ring;
	}

	// ---- what the player does ----

	[Fact]
	public void PlayLoadsALevelAndAsksForControls()
	{
		Play.Start();
		Assert.StartsWith("Screens: Loading", Play.Do("tap IntroPlay"));

		string screen = Play.Do("wait 1");
		Assert.StartsWith("Screens: Ingame, ControlSelection", screen);
		Assert.Equal(LevelManager.PlayerLevelStates.Ingame, LM.ActiveLevelState);
		// Accepts 25:00 or 24:50 to 24:59, which leaves up to ten seconds for the timer to run
		// during the wait.
		Assert.Matches(@"\[TimeLeft\] Time left: (25:00|24:5\d)", screen);
		Assert.Contains("on the ground, engine off", screen);
		Assert.Contains("4200 to the landing zone", screen);
		Assert.True(Game.Find("Runway B").activeInHierarchy);
		Assert.NotNull(Game.Find("Marker LandingZone 0"));
		// With no rings collected yet there are 100 live rings, while CollectableRingPositions
		// holds 250 stored positions, as the editor tools test shows.
		Assert.Equal(100, LM.CollectableRings.Count);
		Assert.NotNull(Game.Find("AI Plane 0"));
		Assert.False(Play.Sound(SoundManager.SoundList.MenuMusic).isPlaying);
		Assert.Equal("Sky" + SkyboxManager.Instance.CurrentTimeOfDay, RenderSettings.skybox.name);

		screen = Play.Do("tap SetButtonControls");
		// The newline right after Ingame checks that ControlSelection has closed and that no other
		// screen is listed.
		Assert.StartsWith("Screens: Ingame\n", screen);
		Assert.Contains("Joystick", screen);
		Assert.Equal(GameManager.ControlModes.Buttons, SaveDataManager.Instance.PlayerSettings.ControlMode);
	}

	[Fact]
	public void FlyingThroughARingCollectsAndSavesIt()
	{
		Play.Start();
		Play.Fly(0);
		GameObject ring = FlyThroughARing();

		string screen = Play.Do("wait 1");
		// The ring is counted in the analytics at once and written to PlayerPrefs as JSON under
		// SavedData_Analytics within the same second.
		Assert.Equal(1, SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected);
		Assert.Contains("\"TotalRingsCollected\":1", PlayerPrefs.GetString("SavedData_Analytics"));
		Assert.Contains("Ring collected! (1 / 100)", Play.Log);
		// The first ring is one of the milestones, so its popup shows here; the theory below
		// covers rings that are not.
		Assert.Contains("[MessageTitle] Collectable Rings!", screen);
		Assert.Contains("[RingCount] 1 / 100", screen);
		// The ring is deactivated, not destroyed, so the same GameObject can still be reached.
		Assert.False(ring.activeSelf);
	}

	[Fact]
	public void AIPlaneSpawnsAtAWaypointFliesAndCrashesInWater()
	{
		Play.Start();
		Play.Fly(0);
		AIFlightHandler ai = AIFlightManager.Instance.FlightHandlerList[0];
		Vector3 spawn = ai.CachedPlanePosition, player = Play.Plane.CachedPlanePosition;
		// The spawn must be within 15000 of the player, measured on the ground plane only, because
		// both heights are set to zero.
		Assert.InRange(Vector3.Distance(new Vector3(spawn.x, 0, spawn.z), new Vector3(player.x, 0, player.z)), 0f, 15000f);
		Assert.InRange(spawn.y, 1000f, 25000f);
		// The spawn taken is no longer offered in this level; the waypoints themselves stay.
		Assert.Equal(999, AIFlightManager.Instance.RemainingAIPlaneSpawnLocations.Count);
		Assert.Equal(1000, AIFlightManager.Instance.AIWaypointPositions.Count);

		// The stick input belongs to the player; the second of waiting lets the AI plane move and
		// choose a destination.
		Play.Do("press Joystick", "drag Joystick 0 -60", "wait 1");
		Assert.NotEqual(spawn, ai.CachedPlanePosition);
		Assert.NotEqual(default(Vector3), ai.WantedDestination);
		// Its elevators follow its own stick, not the player's.
		Assert.NotEqual(ai.AIPitchInput, Play.Plane.PlayerPitchInput);
		// Unity's Quaternion == compares with a small tolerance, so the AI plane's tail flap must
		// sit at 20 degrees of x rotation per unit of its own pitch input.
		Assert.True(Quaternion.Euler(ai.AIPitchInput * 20f, 0, 0) == ai.SelfPlanePartHandler.PlaneParts.TailWingFlapLeft.Part.localRotation);

		// Puts the AI plane one unit up at (2500, 1500), where the test expects it to hit water;
		// one second is enough for it to be destroyed.
		ai.SelfRigidbody.transform.position = new Vector3(2500, 1, 1500);
		Play.Do("wait 1");
		Assert.True(ai.PlaneIsDestroyed);
		Assert.Contains("Reports of a nearby plane crash!", Play.Log);
		// An AI crash shows in the message log but does not mark the player's flight as crashed.
		Assert.False(FlightManager.Instance.IsCrashed);
	}

	[Fact]
	public void ScenePiecesFollowTheView()
	{
		// Boot is called here without Play.Start, so console output is thrown away instead of
		// being kept in Play.Printed.
		System.Console.SetOut(System.IO.TextWriter.Null);
		Game.Boot(null);
		Transform wobble = Game.Find("Plane Model").transform;
		Vector3 rest = wobble.localPosition;
		wobble.GetComponent<LoadingPlaneWobble>().Speed = 0.5f;
		for (int i = 0; i < 10; i++)
		{
			// A quaternion dot above 0.999 means a turn of less than about 5.1 degrees from
			// identity, because the dot is the cosine of half the angle.
			EngineHost.Step();
			// A small wobble around the start, also where an angle dips below zero.
			Assert.True(Quaternion.Dot(Quaternion.identity, wobble.localRotation) > 0.999f);
		}
		// The model has moved from its resting position, so the loop did animate it.
		Assert.NotEqual(rest, wobble.localPosition);

		Game.StartUp();
		Play.Fly(0);
		Transform camera = CameraFollow.Instance.transform;
		Assert.Equal(camera.position, Game.Find("ReflectionCamera").transform.position);
		// The probe's local z mirrors the camera's local z, compared to three decimals.
		Assert.Equal(-camera.localPosition.z, Game.Find("Probe").transform.localPosition.z, 3);
		Transform marshal = Game.Find("Marshal 0").transform;
		Assert.NotEqual(0f, marshal.eulerAngles.x);
		// The plane 100 up and 100 behind: the marshal leans 45 degrees.
		Play.Place(marshal.position.x, marshal.position.y + 100, marshal.position.z - 100);
		EngineHost.Step();
		EngineHost.Step();
		// A rise of 100 over a run of 100 gives atan(1) = 45 degrees, checked to within half a
		// degree.
		Assert.Equal(45f, marshal.eulerAngles.x, 0.5f);

		// The destination's lights run one after another.
		List<Renderer> lights = Game.Find("Runway B").GetComponentsInChildren<LightHandler>().Select(l => l.GetComponent<Renderer>()).ToList();
		HashSet<int> lit = new HashSet<int>();
		for (int i = 0; i < 50; i++)
		{
			EngineHost.Step();
			for (int l = 0; l < lights.Count; l++)
				if (lights[l].enabled)
					lit.Add(l);
		}
		// Seeing at least four different lights on across the 50 steps shows that the lights take
		// turns, not that one light stays on.
		Assert.True(lit.Count >= 4);
		lights[0].GetComponent<LightHandler>().SetLight(true);
		Assert.True(lights[0].enabled);
	}

	[Fact]
	public void EditorToolsAddCopyAndRemoveRingsAndWaypoints()
	{
		Play.Start();
		Assert.Equal(250, LM.CollectableRingPositions.Count);
		// ContextMenu runs the manager's menu command by name, as the editor's context menu would.
		EngineHost.ContextMenu(LM, "Add Ring Positions to scene");
		Assert.Equal(250, LM.DebugRingsInScene.Count);
		LM.DebugRingsInScene[3].transform.position = new Vector3(1, 2, 3);
		EngineHost.ContextMenu(LM, "Copy Ring Positions from scene");
		// Debug ring 3 and stored position 3 match by index, so moving the ring copies back into
		// the same slot.
		Assert.Equal(new Vector3(1, 2, 3), LM.CollectableRingPositions[3]);
		EngineHost.ContextMenu(LM, "Remove Rings from scene");
		Assert.Empty(LM.DebugRingsInScene);
		Assert.Null(Game.Find("Ring Container"));

		AIFlightManager ai = AIFlightManager.Instance;
		Assert.Equal(1000, ai.AIWaypointPositions.Count);
		EngineHost.ContextMenu(ai, "Add AI waypoints to scene");
		Assert.Equal(1000, ai.AIWaypointsInScene.Count);
		ai.AIWaypointsInScene[7].transform.position = new Vector3(4, 5, 6);
		EngineHost.ContextMenu(ai, "Copy AI waypoints from scene");
		Assert.Equal(new Vector3(4, 5, 6), ai.AIWaypointPositions[7]);
		EngineHost.ContextMenu(ai, "Remove AI waypoints from scene");
		Assert.Empty(ai.AIWaypointsInScene);
		// With no layer to find ground on, generating gives up instead of trying forever.
		ai.AIWaypointCollisionLayers = 0;
		// Wait returns false after 60 seconds, so a generator that never stops fails the assert
		// instead of blocking the run.
		Assert.True(System.Threading.Tasks.Task.Run(() => EngineHost.ContextMenu(ai, "Generate Random AI waypoints")).Wait(60000));
		// After giving up, the list is empty; the 1000 earlier waypoints are not kept.
		Assert.Empty(ai.AIWaypointPositions);

		MapChunkDataStorageY chunk = MapChunkManager.Instance.MapChunk.X[2].Y[5];
		// Chunk X2 Y5 is in the scene as its preload clone, in the low-quality state.
		Assert.Equal("PRELOAD X2 Y5(Clone)", chunk.ChunkObject.name);
		Assert.Equal(MapChunkDataStorageY.ChunkStates.LowQuality, chunk.ChunkState);
	}

	// ---- rules ----

	/// <summary>A popup for the 1st, 25th, 50th, 75th and 100th ring only.</summary>
	[Theory]
	[InlineData(24, "25 Rings Collected!")]
	[InlineData(10, null)]
	public void RingMilestonesShowAPopup(int before, string title)
	{
		Play.Start();
		SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected = before;
		Play.Fly(0);
		// Rings that are already counted are left out of the level: with 24 collected before, 76
		// remain.
		Assert.Equal(100 - before, LM.CollectableRings.Count);
		FlyThroughARing();

		string screen = Play.Do("wait 1");
		Assert.Equal(before + 1, SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected);
		// Going from 10 to 11 reaches no milestone, so neither popup element appears.
		if (title == null)
		{
			Assert.DoesNotContain("MessageTitle", screen);
			Assert.DoesNotContain("RingCount", screen);
		}
		else
		{
			Assert.Contains("[MessageTitle] " + title, screen);
			Assert.Contains("[RingCount] " + (before + 1) + " / 100", screen);
		}
	}

	[Fact]
	public void WaypointsCountInOrderAndTheStarOnce()
	{
		Play.Start();
		Play.Fly(0);
		// Each waypoint's material name shows its state.
		Material Of(int i) => Game.Find("Waypoint " + i).GetComponent<MeshRenderer>().material;

		Play.Place(0, 50, 2400);
		Play.Do("wait 1");
		// Waypoint 1 stays inactive while waypoint 0 is still uncollected.
		Assert.Equal("WaypointInactive", Of(1).name);
		Play.Place(0, 200, 1900);
		Play.Do("wait 1");
		Play.Place(0, 50, 1400);
		Play.Do("wait 1");
		Assert.Equal("WaypointCollected", Of(0).name);
		Assert.Equal("WaypointActive", Of(1).name);

		Play.Place(0, 60, 1800);
		string screen = Play.Do("wait 1");
		Assert.True(FlightManager.Instance.BonusStarCollected);
		// The star object is removed from the scene once it is collected.
		Assert.Null(Game.Find("BonusStar"));
		Assert.Contains("[MessageTitle] Bonus Stars", screen);
		Assert.Contains("Bonus star collected!", Play.Log);
	}
}
