// Flying: controls, alerts, landing, crashes, failures and the rules under them.
using System;
using UnityEngine;
using Xunit;
using Sound = SoundManager.SoundList;

/// <summary>
/// Drives whole flights through the Play and Game helpers: it starts the game, picks a plane,
/// places it on the map, sends scripted taps, drags, keys and waits, then checks the returned
/// screen text, the log, sounds and manager state. The first group follows what a player does and
/// the second pins down the rules under it, often by setting manager fields directly to reach a
/// case quickly. FlightManager.Instance is the shared state that almost every assertion reads. Each
/// test calls Play.Start before anything else.
/// </summary>
public class FlightTests
{
	static FlightManager FM => FlightManager.Instance;

	// ---- what the player does ----

	[Fact]
	public void PlaneTakesOffAndRaisesItsGear()
	{
		// The propeller's rotation is captured before takeoff, so the later inequality shows that
		// the engine has turned it.
		Play.Start();
		Play.Fly(0);
		Transform propeller = Play.Plane.SelfPlanePartHandler.PlaneParts.Propeller.Part;
		Quaternion still = propeller.localRotation;

		string screen = Play.TakeOff();
		Assert.False(FM.IsOnGround);
		Assert.DoesNotContain("[Altitude] 0 FT", screen);
		Assert.True(Play.Height > 5f);
		Assert.Equal(1f, Play.Plane.EngineSource.volume);
		Assert.NotEqual(still, propeller.localRotation);
		// The sprite names show each toggle's state: the pressed sprite while the engine runs, the
		// plain one once the gear is up.
		Assert.Equal("DarkButton2_press", Game.Find("EngineToggle").GetComponent<UISprite>().spriteName);

		Play.Do("tap LandingGearToggle");
		Assert.False(FM.IsLandingGearDown);
		Assert.Contains("Landing gear raised", Play.Log);
		Assert.True(Play.Sound(Sound.RaiseGear).isPlaying);
		Assert.Equal("DarkButton2", Game.Find("LandingGearToggle").GetComponent<UISprite>().spriteName);
	}

	[Fact]
	public void LowFlightWithGearUpWarnsAndTheLogFades()
	{
		Play.Start();
		Play.Fly(0);
		Play.Do("tap EngineToggle", "tap LandingGearToggle", "wait 3");

		Assert.Contains("Low Altitude! (Pull up or lower landing gear)", Play.Log);
		Assert.True(Play.Sound(Sound.PullUpWarn).isPlaying);
		Assert.Contains("Engine started", Game.Screen());

		// A further 13 seconds, 16 in all, is enough for the engine-start line to fade from the
		// log, although it was shown on screen after the first 3.
		Play.Do("wait 13");
		Assert.DoesNotContain("Engine started", Play.Log);
	}

	[Fact]
	public void TouchingDownInTheLandingZoneCompletesTheLevel()
	{
		Play.Start();
		Play.Fly(0);
		Play.Do("tap EngineToggle");
		// Keeps the current height and moves the plane to z 3000, where a single second of waiting
		// is enough to complete the level.
		Play.Place(0, Play.Height, 3000);

		string screen = Play.Do("wait 1");
		Assert.StartsWith("Screens: Pass", screen);
		Assert.Contains("[PlaneName] Trainer", screen);
		Assert.Contains("- Landed the Trainer safely", screen);
		// The regex accepts any rating from 90 through 100, which matches the stored PilotRating_0
		// check below.
		Assert.Matches(@"\[PilotRating\] (9\d|100)%", screen);
		Assert.True(PlayerPrefs.GetInt("PilotRating_0", -1) >= 90);
		Assert.Equal(1, SaveDataManager.Instance.PlayerAnalytics.TotalCompleted);
		Assert.Contains("event: Level Completed", Play.Printed);

		Assert.StartsWith("Screens: Intro", Play.Do("tap CompleteReturnToMenu"));
		Assert.Equal(LevelManager.PlayerLevelStates.Menu, LevelManager.Instance.ActiveLevelState);
	}

	[Fact]
	public void FlyingIntoTheMountainWrecksThePlane()
	{
		Play.Start();
		Play.Fly(0);
		// The plane is put just short of the mountain, and the 30 along z moves it into it within
		// the one-second wait.
		Play.Place(-2500, Play.Height, 1595);
		Play.Plane.SelfRigidbody.velocity = new Vector3(0, 0, 30);

		string screen = Play.Do("wait 1");
		Assert.True(FM.IsCrashed);
		Assert.Contains("Major collision! Plane wrecked!", Play.Log);
		Assert.True(FM.ExplosionPool[0].GetComponent<ParticleSystem>().isPlaying);
		Assert.Contains("ResetAndFreezePlane", screen);
		Assert.StartsWith("Screens: Fail", screen);
		Assert.Contains("[FailReason] Plane crashed", screen);
		Assert.Contains("[FailTip] Touch down gently", screen);
		Assert.Equal(1, SaveDataManager.Instance.PlayerAnalytics.TotalCrashes);

		// Retrying clears the crash flag, and the ResetAndFreezePlane button no longer appears on
		// the screen.
		screen = Play.Do("tap RetryLevel", "wait 1");
		Assert.StartsWith("Screens: Ingame", screen);
		Assert.False(FM.IsCrashed);
		Assert.DoesNotContain("ResetAndFreezePlane", screen);
	}

	[Fact]
	public void LeavingTheMapCountsDownToFailure()
	{
		Play.Start();
		Play.Fly(0);
		Play.Place(96000, Play.Height, 0);

		// After 5 seconds outside the map the warning still counts down; 11 seconds in all reach
		// the failure.
		Assert.Contains("You're leaving the map! Failure in (5s)", Play.Do("wait 5"));
		string screen = Play.Do("wait 6");
		Assert.StartsWith("Screens: Fail", screen);
		Assert.Contains("[FailReason] Out of bounds", screen);
	}

	[Fact]
	public void EngineFailureSetsAFireAndAClockThatFailsTheLevel()
	{
		Play.Start();
		Play.Fly(1);
		// Key K forces an engine failure at once, and the level clock switches to the failure
		// countdown, which starts at 24 minutes.
		string screen = Play.Do("key K");

		Assert.True(FM.IsMalfunctionActive);
		Assert.Contains("Critial engine failure!", Play.Log);
		Assert.True(Play.Sound(Sound.FireAlarm).isPlaying);
		Assert.True(Play.Plane.EngineMalfunctionFire[FM.MalfunctionEngineID].isPlaying);
		Assert.Contains("[TimeLeft] Engine failure! 24:", screen);

		// Setting the clock to one second lets a two-second wait run it out, so the test does not
		// wait out the whole countdown.
		TimerManager.Instance.TimeRemaining = 1f;
		screen = Play.Do("wait 2");
		Assert.StartsWith("Screens: Fail", screen);
		Assert.Contains("[FailReason] Time up", screen);
	}

	[Fact]
	public void BackKeyPausesTheFlight()
	{
		Play.Start();
		Play.Fly(0);

		Assert.StartsWith("Screens: Ingame, PauseScreen (paused)", Play.Do("key Escape"));
		// The newline after Ingame shows that no pause screen is listed any more.
		Assert.StartsWith("Screens: Ingame\n", Play.Do("tap ResumeGame"));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void StrengthMultiplierStepsByHalfWithAFloor()
	{
		Play.Start();
		Play.Fly(0);

		// Matching "X1" with the newline keeps it from also matching "X1.5".
		Assert.Contains("[PlaneStrength] X1\n", Play.Do("key Escape"));
		Assert.Contains("[PlaneStrength] X1.5", Play.Do("tap RaisePlaneStrengthMultiplier"));
		// Paused, a button still takes a tap a second.
		Assert.Contains("[PlaneStrength] X2", Play.Do("tap RaisePlaneStrengthMultiplier"));
		// Two lowering taps go back down from 2 by halves: 2, then 1.5, then 1; the next tap gives
		// 0.5 and a further one stays at 0.5, the floor.
		Assert.Contains("[PlaneStrength] X1\n", Play.Do("tap LowerPlaneStrengthMultiplier", "tap LowerPlaneStrengthMultiplier"));
		Assert.Contains("[PlaneStrength] X0.5", Play.Do("tap LowerPlaneStrengthMultiplier"));
		Assert.Contains("[PlaneStrength] X0.5", Play.Do("tap LowerPlaneStrengthMultiplier"));
		Assert.Equal(0.5f, FM.BreakForceMultiplier);
	}

	[Fact]
	public void DebugButtonsSetTurbulenceAndTheDebugCamera()
	{
		Play.Start();
		Play.Fly(0);
		Play.TakeOff();

		// Thunder must set a nonzero roll; sunny weather plus two seconds must bring it back to
		// zero within three decimals.
		Play.Do("tap DebugThunder");
		Assert.NotEqual(0f, Play.Plane.PlaneRollValue.magnitude);
		Play.Do("tap DebugSunny", "wait 2");
		Assert.Equal(0f, Play.Plane.PlaneRollValue.magnitude, 3);
		Play.Do("tap DebugToggleNewCam");
		Assert.True(DebugNewCam.Instance.NewCam.activeSelf);
		Play.Do("tap DebugToggleNewCam");
		Assert.False(DebugNewCam.Instance.NewCam.activeSelf);
	}

	// ---- rules ----

	/// <summary>A part breaks at 7000 + 500 x multiplier (a weak part at 4000) and explodes at 10000 + 500 x multiplier.</summary>
	[Theory]
	[InlineData("Wing_Left", 5f, 1f, false, false)]
	[InlineData("Wing_Left", 9f, 1f, true, false)]
	[InlineData("Wing_Left", 15f, 1f, true, true)]
	[InlineData("Wing_Left", 9f, 5f, false, false)]
	[InlineData("Propeller", 5f, 1f, true, false)]
	public void PartsBreakAndExplodeAboveTheirThresholds(string part, float speed, float multiplier, bool breaks, bool explodes)
	{
		// Rows are set on both sides of each threshold. At multiplier 1 a wing breaks at 7500, so
		// speed 5 leaves it whole, 9 breaks it and 15 also passes 10500 and explodes. At
		// multiplier 5 the break point rises to 9500, so the same speed of 9 no longer breaks it.
		// The weak propeller, at 4000, breaks at speed 5.
		Play.Start();
		Play.Fly(0);
		FM.BreakForceMultiplier = multiplier;
		// The wing tip or the propeller 0.2 short of the mountain's side, moving into it.
		bool wing = part == "Wing_Left";
		Play.Place(wing ? -2094f : -2500f, Play.Height, wing ? 2000f : 1595.5f);
		// One step after placing comes before setting the velocity, so the new position takes
		// effect before the part moves.
		EngineHost.Step();
		Play.Plane.SelfRigidbody.velocity = wing ? new Vector3(-speed, 0, 0) : new Vector3(0, 0, speed);

		PartStorage parts = Play.Plane.SelfPlanePartHandler.PlaneParts;
		PartData data = wing ? parts.WingLeft : parts.Propeller;
		// Steps at most 50 times, stopping as soon as the part breaks, so a part that should hold
		// gets the full 50 steps to prove it.
		for (int i = 0; i < 50 && !data.IsPartBroken; i++)
			EngineHost.Step();

		Assert.Equal(breaks, data.IsPartBroken);
		Assert.Equal(breaks, FM.IsCrashed);
		Assert.Equal(explodes, FM.ExplosionPool[0].GetComponent<ParticleSystem>().isPlaying);
		if (breaks && wing)
			Assert.Contains("Wing Left detached!", Play.Log);
	}

	/// <summary>Throttle cut from full on the ground: the engine eases down at the rate of the band the new throttle falls in.</summary>
	[Theory]
	[InlineData(90, nameof(PlaneConfig.AccelSlowDownMaxGrounded))]
	[InlineData(60, nameof(PlaneConfig.AccelSlowDownMidHighGrounded))]
	[InlineData(30, nameof(PlaneConfig.AccelSlowDownMidLowGrounded))]
	[InlineData(0, nameof(PlaneConfig.AccelSlowDownMinGrounded))]
	public void EngineEasesAtItsThrottleBandsRate(int throttle, string rateField)
	{
		Play.Start();
		Play.Fly(0);
		// Drags the lever to full and waits three seconds, so the engine percent is well up before
		// the cut.
		Play.Do("tap EngineToggle", "drag ThrottleLever 0 100", "wait 3");
		float before = Play.Plane.EnginePercent, target = throttle / 100f;

		// Drags down from full by throttle − 100, for example −10 for the 90% row, so the new
		// throttle lands in the band under test.
		Play.Do("drag ThrottleLever 0 " + (throttle - 100));
		// The grounded rates apply only while on the ground, so the test checks that before it
		// reads them.
		Assert.True(FM.IsOnGround);
		// 51 frames of Lerp(percent, target, AccelerationSpeed x rate x deltaTime).
		PlaneConfig config = FM.GetActivePlaneConfig();
		// The fraction of the gap from before to target that is still left after the frames.
		float left = (Play.Plane.EnginePercent - target) / (before - target);
		// Each Lerp leaves (1 − k) of the gap, so after 51 frames left = (1 − k)^51 and k = 1 −
		// left^(1/51). For left 0.5 that is k ≈ 0.0135, and dividing by AccelerationSpeed ×
		// deltaTime gives the rate.
		float rate = (1f - (float)Math.Pow(left, 1.0 / 51)) / (config.AccelerationSpeed * Time.deltaTime);
		float expected = (float)typeof(PlaneConfig).GetField(rateField).GetValue(config);
		// The ±10% margin allows for the rounding of frame times and of the lever position.
		Assert.InRange(rate, expected * 0.9f, expected * 1.1f);
	}

	[Fact]
	public void DroppingOntoTheGroundIsAHardLanding()
	{
		Play.Start();
		Play.Fly(0);
		// Dropped from a height of 30 with no speed, the plane falls for four seconds and hits the
		// ground too hard.
		Play.Place(0, 30, 0);

		string screen = Play.Do("wait 4");
		Assert.Contains("event: Landed too hard", Play.Printed);
		Assert.True(FM.IsCrashed);
		Assert.Contains("[FailReason] Plane crashed", screen);
	}

	[Fact]
	public void SlowSteepClimbStallsTheEngine()
	{
		Play.Start();
		Play.Fly(0);
		Play.Do("tap EngineToggle");
		Transform body = Play.Plane.SelfRigidbody.transform;
		Play.Place(0, 300, 0);
		// An x angle of −30 puts the nose 30 degrees up. Forty along forward then makes a slow,
		// steep climb.
		body.rotation = Quaternion.Euler(-30, 0, 0);
		Play.Plane.SelfRigidbody.velocity = body.forward * 40;

		Play.Do("wait 1");
		Assert.True(Play.Plane.IsStalled);
		Assert.False(FM.IsEngineStarted);
		Assert.Contains("Engine Stalled! Lower pitch and restart engine!", Play.Log);
		Assert.True(Play.Sound(Sound.TooFast).isPlaying);
	}

	[Fact]
	public void ComingBackInsideTheMapRestartsTheCountdown()
	{
		Play.Start();
		Play.Fly(0);
		float y = Play.Height;
		Play.Place(96000, y, 0);
		Play.Do("wait 6");
		Play.Place(0, y, 0);
		Play.Do("wait 1");
		// Coming back inside the map must reset the time outside to zero, not just pause it.
		Assert.Equal(0f, FM.TimeInNoFlyZone);

		Play.Place(96000, y, 0);
		// A further 6 seconds outside does not fail the level, which it would if the earlier 6
		// seconds had still counted, and the counter reads about 6.
		Assert.StartsWith("Screens: Ingame", Play.Do("wait 6"));
		Assert.InRange(FM.TimeInNoFlyZone, 5f, 7f);
	}

	[Theory]
	[InlineData(0, true)]
	[InlineData(2, false)]
	public void OnlyASeaPlaneSitsOnWater(int plane, bool crashes)
	{
		Play.Start();
		Play.Fly(plane);
		// This spot is water: the Trainer (plane 0) crashes there, while plane 2 floats.
		Play.Place(2500, Play.Height, 1500);

		string screen = Play.Do("wait 2");
		Assert.Equal(crashes, FM.IsCrashed);
		Assert.Equal(crashes, screen.Contains("[FailReason] Plane crashed"));
		Assert.Equal(crashes, Play.Sound(Sound.WaterCrash).isPlaying);
	}

	[Fact]
	public void EngineFailsOnlyAfterItsTimeInTheAir()
	{
		Play.Start();
		Play.Fly(0);
		// A two-second malfunction time, so the test does not wait for the usual one. Three
		// seconds on the ground must not set off the failure, because only the time in the air
		// counts.
		FM.WantedMalfunctionTime = 2f;
		Play.Do("wait 3");
		Assert.False(FM.IsMalfunctionActive);

		Play.TakeOff();
		Assert.True(FM.IsMalfunctionActive);
		Assert.Contains("Critial engine failure!", Play.Log);
	}

	[Fact]
	public void PausingKeepsDoubleSpeed()
	{
		Play.Start();
		Play.Fly(0);

		Assert.Contains("[SpeedLabel] X2", Play.Do("tap ToggleDoubleSpeed"));
		Assert.Equal(2f, Time.timeScale);
		Play.Do("key Escape");
		// The pause sets the time scale to 0, and resuming must bring back 2, not 1.
		Assert.Equal(0f, Time.timeScale);
		Play.Do("tap ResumeGame");
		Assert.Equal(2f, Time.timeScale);
		Assert.Contains("[SpeedLabel] X1", Play.Do("tap ToggleDoubleSpeed"));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ReverseCameraAndViewButtonsFollowTheirState()
	{
		Play.Start();
		Play.Fly(0);

		string screen = Play.Do("tap ReverseToggle");
		Assert.False(FM.IsDrivingGearForward);
		Assert.Contains("[DriveGearLabel] R", screen);
		Assert.Contains("Reverse gear set", Play.Log);

		Transform camera = CameraFollow.Instance.transform;
		Quaternion before = camera.rotation;
		// A horizontal drag of 200 on the camera area must turn the camera.
		Play.Do("drag CameraDrag 200 0");
		Assert.NotEqual(before, camera.rotation);

		Play.Do("tap NextCamera");
		Assert.Equal(1, CameraFollow.Instance.CameraAngleID);
		Assert.Equal(Play.Plane.ExtraCameraAngles[1].position, camera.position);
		// Two more taps after index 1 bring the angle index back around to 0.
		Play.Do("tap NextCamera", "tap NextCamera");
		Assert.Equal(0, CameraFollow.Instance.CameraAngleID);
	}

	[Fact]
	public void AMiscPartDoesNotShowExhaust()
	{
		Play.Start();
		PartStorage parts = FM.FlightHandlerList[1].SelfPlanePartHandler.PlaneParts;
		GameObject beacon = new GameObject("Beacon");
		beacon.transform.parent = parts.BodyMiddle.Part;
		// The EmissionModule is a struct, but it wraps the particle system, so glow reads the
		// beacon's live emission flag later.
		ParticleSystem.EmissionModule glow = beacon.AddComponent<ParticleSystem>().emission;
		glow.enabled = false;
		parts.OtherMisc.Add(new PartData { Part = beacon.transform });
		Play.Fly(1);
		Play.Do("tap EngineToggle", "drag ThrottleLever 0 60", "wait 1");

		Assert.True(parts.EngineTurbine[1].SelfParticleSystem.emission.enabled);
		// Starting the engines turns on turbine emission, but a misc part's particle system must
		// keep the state it already had.
		Assert.False(glow.enabled);
	}

	[Fact]
	public void OnlyAPlaneWithRetractableGearRaisesIt()
	{
		Play.Start();
		Play.Fly(1);
		// Plane 1 has gear that cannot be raised, so the tap only logs a message and the gear
		// stays down.
		Play.Do("tap LandingGearToggle");

		Assert.Contains("The landing gear of this plane cannot be raised!", Play.Log);
		Assert.True(FM.IsLandingGearDown);
	}

	[Theory]
	[InlineData(0, "Smoke", null, true)]
	[InlineData(1, "???", "This plane does not have a special action!", false)]
	[InlineData(2, "Water", "Must be higher off the ground to spray water!", false)]
	public void SpecialActsOnlyWhereThePlaneHasOne(int plane, string label, string message, bool on)
	{
		Play.Start();
		Play.Fly(plane);
		// Each plane shows its own special label. Plane 0 turns on smoke at once, plane 1 has
		// none, and plane 2 refuses to spray water while on the ground.
		string screen = Play.Do("tap ToggleSpecial");

		Assert.Contains("[SpecialLabel] " + label, screen);
		Assert.Equal(on, Play.Plane.SpecialEnabled);
		if (message != null)
			Assert.Contains(message, Play.Log);
		if (plane == 0)
			Assert.True(Play.Plane.Special_SmokeTrail.emission.enabled);
	}

	[Fact]
	public void SprayingEmptiesTheTankOnce()
	{
		Play.Start();
		Play.Fly(2);
		Play.TakeOff();
		// Lifts the plane to 400 at its current z, high enough for spraying, then waits a second
		// before turning it on.
		Play.Place(0, 400, Play.Plane.SelfRigidbody.transform.position.z);
		Play.Do("wait 1", "tap ToggleSpecial");
		Assert.True(Play.Plane.SpecialEnabled);
		Assert.True(WaterSprayerManager.Instance.WaterSprayEffect.isPlaying);

		// A nearly empty tank runs out within the one-second wait. The spray must then switch off
		// once, with the tank shown at 0%.
		WaterSprayerManager.Instance.WaterLevel = 0.02f;
		string screen = Play.Do("wait 1");
		Assert.False(Play.Plane.SpecialEnabled);
		Assert.False(WaterSprayerManager.Instance.WaterSprayEffect.isPlaying);
		Assert.Contains("[WaterTank] Water: 0%", screen);
		Assert.Contains("Out of water!", Play.Log);
	}

	[Theory]
	[InlineData("RetryLevelRandomPlane", false)]
	[InlineData("ResetAndFreezePlane", true)]
	public void RetryingAfterAFailureFliesAgain(string button, bool samePlane)
	{
		Play.Start();
		Play.Fly(0);
		// The same water spot fails plane 0, which leaves no control mode until the retry.
		Play.Place(2500, Play.Height, 1500);
		Play.Do("wait 1");
		Assert.Equal(GameManager.ControlModes.None, GameManager.Instance.ActiveControlMode);

		string screen = Play.Do("tap " + button, "wait 1");
		Assert.StartsWith("Screens: Ingame, ControlSelection", screen);
		// The random-plane retry must pick a plane other than 0, and the reset retry keeps plane
		// 0.
		Assert.Equal(samePlane, PlaneManager.Instance.CurrentPlane == 0);
		// Right after the restart the clock shows 25:00 or a few seconds under it.
		Assert.Matches(@"\[TimeLeft\] Time left: (25:00|24:5\d)", screen);
	}

	[Fact]
	public void QuittingAFlightAsksFirst()
	{
		Play.Start();
		Play.Fly(0);

		Assert.Contains("[QuestionTitle] Quit to menu?", Play.Do("key Escape", "tap QuitLevelToMenu"));
		Assert.StartsWith("Screens: Ingame, PauseScreen", Play.Do("tap QuestionPopupNo"));
		// The first quit is declined and the game resumed, so the second request starts from
		// normal play.
		Play.Do("tap ResumeGame", "key Escape", "tap QuitLevelToMenu", "tap QuestionPopupYes");
		Assert.StartsWith("Screens: Intro", Game.Screen());
		Assert.Equal(LevelManager.PlayerLevelStates.Menu, LevelManager.Instance.ActiveLevelState);
		// Leaving from the pause screen must set the time scale back to 1.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ReplayingTheTutorialAsksTwiceThenStartsTheLevelAgain()
	{
		Play.Start();
		Play.Fly(1);

		Assert.Contains("[QuestionTitle] Replay Tutorial?", Play.Do("tap GameHelp"));
		Assert.Contains("[QuestionTitle] Confirm Replay Tutorial?", Play.Do("tap QuestionPopupYes", "wait 1"));
		// A second yes starts the load, and during it plane 1's selection model is shown.
		Assert.StartsWith("Screens: Loading", Play.Do("tap QuestionPopupYes"));
		Assert.True(PlaneManager.Instance.Planes[1].PlaneSelectModel.activeSelf);
		Assert.StartsWith("Screens: Ingame", Play.Do("wait 1"));
		Assert.Equal(LevelManager.PlayerLevelStates.Ingame, LevelManager.Instance.ActiveLevelState);
		Assert.Equal(1, PlaneManager.Instance.CurrentPlane);
	}
}
