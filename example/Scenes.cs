// The scene builders: what the engine's scene files held (objects, components, serialized fields, editor set-up steps).
using System;
using System.Collections.Generic;
using UnityEngine;
using ButtonAction = MenuButtonHandler.ButtonAction;
using Option = OptionsButtonManager.ButtonAction;

public static partial class Scenes
{
	// ---- helpers ----

	/// <summary>A new object: a root is made inactive (activated when its scene part is wired), a child keeps its parent's state.</summary>
	static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
	{
		// Roots start inactive so none of their components wake before the builder has filled
		// their fields; a child is not switched off here and so follows its parent, which is why a
		// hidden screen or popup needs its own SetActive(false).
		GameObject g = new GameObject(name);
		if (parent == null)
			g.SetActive(false);
		else
			g.transform.SetParent(parent.transform, false);
		// The position is set after parenting, so it is relative to the parent for a child and in
		// world space for a root.
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	/// <summary>
	/// Shorthand for AddComponent, so each builder reads as a plain list of objects and components.
	/// </summary>
	static T Add<T>(GameObject g) where T : Component => g.AddComponent<T>();

	/// <summary>
	/// The size is in the object's local units, so a parent's scale changes it; a trigger box
	/// detects overlaps without blocking, which is how rings, waypoints, checkpoints and landing
	/// zones are made.
	/// </summary>
	static BoxCollider Box(GameObject g, float sx, float sy, float sz, bool trigger = false)
	{
		BoxCollider b = g.AddComponent<BoxCollider>();
		b.size = new Vector3(sx, sy, sz);
		b.isTrigger = trigger;
		return b;
	}

	/// <summary>
	/// The text defaults to empty, and Game.Screen only lists labels with text, so a label stays
	/// off the printed screen until something fills it.
	/// </summary>
	static UILabel Label(GameObject parent, string name, string text = "")
	{
		UILabel l = Add<UILabel>(Go(name, parent));
		l.text = text;
		return l;
	}

	static UISprite Sprite(GameObject parent, string name, string sprite = "")
	{
		UISprite s = Add<UISprite>(Go(name, parent));
		s.spriteName = sprite;
		return s;
	}

	/// <summary>A button: named after its action, with a collider for the taps and a MenuButtonHandler.</summary>
	static MenuButtonHandler Button(GameObject parent, ButtonAction action)
	{
		// The object is named after the enum value, and that name is what Game.Find matches, so
		// renaming an action changes the input word; one action used on two screens (Options,
		// GameHelp, QuitLevelToMenu, ClearSaveData) gives two objects of one name, which only
		// differ as NAME#0 and NAME#1 while both are active.
		GameObject g = Go(action.ToString(), parent);
		// The 100 by 40 box gives the button something to be tapped on.
		Box(g, 100, 40, 1);
		MenuButtonHandler h = Add<MenuButtonHandler>(g);
		h.CurrentButtonAction = action;
		return h;
	}

	static int Layer(string name) => LayerMask.NameToLayer(name);

	/// <summary>
	/// The inactive root that prefabs are built under; it is made on first use and destroyed at the
	/// end of BuildMenu.
	/// </summary>
	static GameObject prefabHolder;

	/// <summary>A prefab under construction: a child of an inactive holder, so its scripts don't wake.</summary>
	static GameObject Prefab(string name)
	{
		if (prefabHolder == null)
			prefabHolder = Go("Prefabs");
		return Go(name, prefabHolder);
	}

	/// <summary>Makes a built prefab an asset (out of the scene); clones of it start active.</summary>
	static GameObject Asset(GameObject prefab)
	{
		// The prefab is registered under "Prefabs/" plus its name, so renaming it changes the path
		// it is found by.
		EngineHost.RegisterResource("Prefabs/" + prefab.name, prefab);
		return prefab;
	}

	// ---- scene_loading ----

	public static void BuildLoading()
	{
		// Every root here is filled in while inactive and switched on only at the end, so each
		// script finds its references set when it starts.
		GameObject services = Go("Services");
		Add<GoogleAnalytics>(services);
		Add<AdMob_Manager>(services);
		Add<IAS_Manager>(services);

		GameObject ui = Go("Loading UI");
		LoadingScript ls = Add<LoadingScript>(ui);
		ls.ProgressPercent = Label(ui, "ProgressPercent");
		ls.ProgressBar = Sprite(ui, "ProgressBar", "Bar");
		ls.BackgroundMovement = Sprite(ui, "BackgroundMovement", "Clouds");
		// The scrolling cloud sprite is given a width of 1200.
		ls.BackgroundMovement.width = 1200;

		GameObject plane = Go("Loading Plane");
		// The model sits at (0, 1, 5) under the plane root.
		Add<LoadingPlaneWobble>(Go("Plane Model", plane, 0, 1, 5));

		services.SetActive(true);
		ui.SetActive(true);
		plane.SetActive(true);
	}

	// ---- scene_menu ----

	static GameObject managers, ui;
	static GameObject introScreen, ingameScreen, optionsScreen, pauseScreen;

	public static void BuildMenu()
	{
		// The order matters: BuildScreens sets cameraDrag, which BuildWorld reads, and
		// WireManagers reads fields from all three builders, so moving it earlier would wire
		// managers to nulls.
		managers = Go("Managers");
		ui = Go("UI Root");
		BuildScreens();
		BuildPopups();
		BuildWorld();
		WireManagers();

		// The interface sits apart from the world, on the UI layer.
		ui.transform.position = new Vector3(0, -50000, 0);
		// Passing true includes inactive children, so the hidden screens, popups and the popup
		// labels made in WireManagers also move to the UI layer.
		foreach (Transform t in ui.GetComponentsInChildren<Transform>(true))
			t.gameObject.layer = Layer("UI");

		// The scene file's state: the map hidden until a mission loads it, the rest active.
		managers.SetActive(true);
		// The roots are switched on only after all wiring and the layer change, so every manager
		// wakes with its fields set.
		ui.SetActive(true);
		world.SetActive(true);
		// The set-up steps run after activation, while MainMap is still active; the map is hidden
		// only on the next line.
		RunEditorSetup();
		mainMap.SetActive(false);
		// The prefab holder is removed after the menu scene is built.
		if (prefabHolder != null)
			UnityEngine.Object.DestroyImmediate(prefabHolder);
	}

	/// <summary>
	/// Each manager gets its own child of Managers named after its type; calling it twice for one
	/// type would make two managers of the same name.
	/// </summary>
	static T Manager<T>() where T : Component => Add<T>(Go(typeof(T).Name, managers));

	/// <summary>
	/// Its Screens list is indexed by ScreenNames, as Game.Screen also assumes when it turns each
	/// index back into a name.
	/// </summary>
	static MenuScreenManager screens;
	/// <summary>
	/// Filled by OptionGroup while the options screen is built, handed to OptionsButtonManager in
	/// WireManagers and then cleared, so a second build does not keep the first build's groups.
	/// </summary>
	static readonly List<OptionHandlerGroups> optionGroups = new List<OptionHandlerGroups>();
	static MenuButtonHandler specialButton;
	/// <summary>
	/// Objects made by BuildScreens and BuildPopups and read later by BuildWorld or WireManagers.
	/// </summary>
	static GameObject planeIconContainer, timerContainer, respawnButton, joystickControls, topBar, ringsButton, minimapRoot;
	static UILabel timerLabel, messageLog, waterLabel, reasonLabel, tipsLabel;
	static Lever_2DNGUI lever;
	static DragCameraRotation cameraDrag;
	static LevelSuccessMessageHandler success;
	static RightPlaneInfoHandler rightInfo;
	static AutoScrollUntilTouched autoScroll;
	static UICenterOnChild centerOnChild;
	static UITable iconTable;

	static void BuildScreens()
	{
		screens = Manager<MenuScreenManager>();
		// One screen is added per enum value in enum order, so Screens[(int)n] is screen n only
		// while the ScreenNames values run 0, 1, 2 and so on without gaps.
		screens.Screens.Clear();
		foreach (MenuScreenManager.ScreenNames n in Enum.GetValues(typeof(MenuScreenManager.ScreenNames)))
		{
			GameObject s = Go(n.ToString(), ui);
			// Each screen is switched off on its own, so it stays hidden when the UI root is
			// activated.
			s.SetActive(false);
			screens.Screens.Add(s);
		}
		GameObject Screen(MenuScreenManager.ScreenNames n) => screens.Screens[(int)n];

		topBar = Go("TopBar", ui);
		Button(topBar, ButtonAction.StarsTotalClicked);
		// The ring total button is kept, because LevelManager gets it as RingsButton.
		ringsButton = Button(topBar, ButtonAction.RingTotalClicked).gameObject;

		// Intro, with the plane select list
		introScreen = Screen(MenuScreenManager.ScreenNames.Intro);
		foreach (ButtonAction a in new[] { ButtonAction.IntroPlay, ButtonAction.IntroMoreGames, ButtonAction.Options, ButtonAction.GiveFeedback, ButtonAction.ExplainCashPerStar })
			Button(introScreen, a);
		GameObject select = Go("PlaneSelect", introScreen);
		// The icon container, its table and its centering component are all handed to PlaneManager
		// in WireManagers.
		planeIconContainer = Go("PlaneIcons", select);
		iconTable = Add<UITable>(planeIconContainer);
		centerOnChild = Add<UICenterOnChild>(planeIconContainer);
		autoScroll = Add<AutoScrollUntilTouched>(select);
		autoScroll.TargetScrollBar = Add<UIScrollBar>(Go("PlaneScrollBar", select));
		// The right-hand plane info sits on the same object as the RightPlaneSelectButton.
		rightInfo = Add<RightPlaneInfoHandler>(Button(select, ButtonAction.RightPlaneSelectButton).gameObject);

		Label(Screen(MenuScreenManager.ScreenNames.Loading), "LoadingLabel", "Loading mission..");

		// Ingame: the cockpit buttons and readouts
		ingameScreen = Screen(MenuScreenManager.ScreenNames.Ingame);
		// The icon and label arguments name the child sprite or label to create, and null leaves
		// it out; the engine button gets only an icon, the reverse button only a label.
		StateButton(ButtonAction.EngineToggle, ButtonStateHandler.ButtonType.Engine, "EngineIcon", null);
		StateButton(ButtonAction.LandingGearToggle, ButtonStateHandler.ButtonType.LandingGear, "GearIcon", null);
		StateButton(ButtonAction.ReverseToggle, ButtonStateHandler.ButtonType.DrivingGear, null, "DriveGearLabel");
		StateButton(ButtonAction.ToggleDoubleSpeed, ButtonStateHandler.ButtonType.DoubleSpeed, "SpeedIcon", "SpeedLabel");
		// The special button is kept, because FlightManager gets it as SpecialButtonHandler.
		specialButton = StateButton(ButtonAction.ToggleSpecial, ButtonStateHandler.ButtonType.Special, null, "SpecialLabel");
		foreach (ButtonAction a in new[] { ButtonAction.NextCamera, ButtonAction.MinimapZoomIn, ButtonAction.MinimapZoomOut, ButtonAction.GameHelp, ButtonAction.UnFreezePlane, ButtonAction.DebugThunder, ButtonAction.DebugSunny, ButtonAction.DebugToggleNewCam })
			Button(ingameScreen, a);
		respawnButton = Button(ui, ButtonAction.ResetAndFreezePlane).gameObject; // stays over the Fail screen
		// The respawn button starts hidden; RespawnButtonManager gets it.
		respawnButton.SetActive(false);
		GameObject leverObj = Go("ThrottleLever", ingameScreen);
		// The lever's collider is 80 wide and 300 tall, so drags on it reach Lever_2DNGUI.
		Box(leverObj, 80, 300, 1);
		lever = Add<Lever_2DNGUI>(leverObj);
		lever.LeverObject = Go("LeverKnob", leverObj);
		GameObject drag = Go("CameraDrag", ingameScreen);
		// This 1920 by 1080 box covers the screen, and Game.IsButton counts DragCameraRotation, so
		// it is listed among the buttons and can be dragged by name.
		Box(drag, 1920, 1080, 1);
		cameraDrag = Add<DragCameraRotation>(drag);
		GameObject altimeter = Go("Altimeter", ingameScreen);
		AltimeterHandler alt = Add<AltimeterHandler>(altimeter);
		alt.SelfProgressBar = Add<UIProgressBar>(Go("AltitudeBar", altimeter));
		alt.AltitudeLabel = Label(altimeter, "Altitude");
		timerContainer = Go("Timer", ingameScreen);
		// The timer starts hidden; TimerManager gets both the container and its label.
		timerContainer.SetActive(false);
		timerLabel = Label(timerContainer, "TimeLeft");
		messageLog = Label(ingameScreen, "MessageLog");
		waterLabel = Label(ingameScreen, "WaterTank");
		minimapRoot = Go("MinimapRoot", ingameScreen);

		// Pass and Fail
		GameObject pass = Screen(MenuScreenManager.ScreenNames.Pass);
		// The Pass screen's handler gets its three labels and the flight review built below it.
		success = Add<LevelSuccessMessageHandler>(pass);
		success.PassengersLabel = Label(pass, "Passengers");
		success.TimeRemainingLabel = Label(pass, "TimeRemaining");
		success.PlaneNameLabel = Label(pass, "PlaneName");
		GameObject review = Go("FlightReview", pass);
		FlightReview fr = Add<FlightReview>(review);
		fr.FlightReviewTitle = Label(review, "FlightReviewTitle");
		fr.PilotRatingTitle = Label(review, "PilotRatingTitle", "Pilot rating");
		fr.BlueLabelTitle = Label(review, "BlueLabelTitle", "Feedback");
		fr.PilotRatingLabel = Label(review, "PilotRating");
		fr.FeedbackLabel = Label(review, "FeedbackList");
		success.SelfFlightReview = fr;
		Button(pass, ButtonAction.CompleteReturnToMenu);

		GameObject fail = Screen(MenuScreenManager.ScreenNames.Fail);
		// Both labels start empty and are handed to DisplayShortFailureReason and DisplayFailTips
		// in WireManagers.
		reasonLabel = Label(fail, "FailReason");
		tipsLabel = Label(fail, "FailTip");
		foreach (ButtonAction a in new[] { ButtonAction.RetryLevel, ButtonAction.RetryLevelRandomPlane, ButtonAction.QuitLevelToMenu })
			Button(fail, a);

		// Options: a button per setting, in groups; one active per quality and control group
		optionsScreen = Screen(MenuScreenManager.ScreenNames.Options);
		// Sound and notification options switch on and off separately, so their groups pass false.
		OptionGroup(false, Option.ToggleSound, Option.ToggleSoundMusic, Option.ToggleSoundEffects);
		OptionGroup(false, Option.ToggleNotifications, Option.ToggleNotificationsVibration, Option.ToggleNotificationsSound);
		OptionGroup(true, Option.SetQualityHigh, Option.SetQualityMedium, Option.SetQualityLow);
		OptionGroup(true, Option.SetTiltControls, Option.SetButtonControls);
		OptionGroup(false, Option.ToggleBatterySave);
		Button(optionsScreen, ButtonAction.ClearSaveData);
		Button(optionsScreen, ButtonAction.Back);
		GameObject hd = Go("HDMap", optionsScreen);
		// Both HD map buttons sit under one object whose SetHDMapButtonState holds both.
		SetHDMapButtonState hdState = Add<SetHDMapButtonState>(hd);
		hdState.DownloadButton = Button(hd, ButtonAction.DownloadHDMap).gameObject;
		hdState.RemoveButton = Button(hd, ButtonAction.RemoveHDMap).gameObject;
		GameObject scroll = Go("OptionsScrollBar", optionsScreen);
		OptionsScrollDownAnalytics scrollAnalytics = Add<OptionsScrollDownAnalytics>(scroll);
		scrollAnalytics.SelfScrollBar = Add<UIScrollBar>(scroll);
		// ScrollValueChanged is added to the scroll bar's onChange, so each scroll reaches the
		// analytics component.
		scrollAnalytics.SelfScrollBar.onChange.Add(scrollAnalytics.ScrollValueChanged);

		// Pause (with the plane strength setting and the memory readout), back screen, control selection
		pauseScreen = Screen(MenuScreenManager.ScreenNames.PauseScreen);
		foreach (ButtonAction a in new[] { ButtonAction.ResumeGame, ButtonAction.GameHelp, ButtonAction.Options, ButtonAction.QuitLevelToMenu, ButtonAction.LowerPlaneStrengthMultiplier, ButtonAction.RaisePlaneStrengthMultiplier })
			Button(pauseScreen, a);
		// The strength display and the memory readout are components on labels, so their text
		// shows in Game.Screen.
		Add<DisplayStrengthMultiplier>(Label(pauseScreen, "PlaneStrength").gameObject);
		Add<DebugInfo>(Label(pauseScreen, "MemoryInfo").gameObject);
		foreach (ButtonAction a in new[] { ButtonAction.BackscreenYes, ButtonAction.BackscreenNo, ButtonAction.BackscreenRate })
			Button(Screen(MenuScreenManager.ScreenNames.Backscreen), a);
		// These two share their names with the SetTiltControls and SetButtonControls option
		// buttons, so Find tells them apart only by which ones are active.
		foreach (ButtonAction a in new[] { ButtonAction.SetButtonControls, ButtonAction.SetTiltControls })
			Button(Screen(MenuScreenManager.ScreenNames.ControlSelection), a);

		// The on-screen joystick, shown in game for button controls
		joystickControls = Go("JoystickControls", ui);
		// The joystick starts hidden; GameManager gets it as JoystickControls.
		joystickControls.SetActive(false);
		GameObject stick = Go("Joystick", joystickControls);
		Box(stick, 200, 200, 1);
		Add<Joystick_NGUI>(stick).StickObject = Go("Stick", stick);
	}

	static MenuButtonHandler StateButton(ButtonAction action, ButtonStateHandler.ButtonType type, string icon, string label)
	{
		MenuButtonHandler b = Button(ingameScreen, action);
		// The state handler sits on the button's own object, and the background sprite it
		// recolours is on that object too.
		ButtonStateHandler s = Add<ButtonStateHandler>(b.gameObject);
		s.Type = type;
		s.BackgroundSprite = Add<UISprite>(b.gameObject);
		s.BackgroundSprite.spriteName = "DarkButton2";
		if (icon != null)
			s.IconSprite = Sprite(b.gameObject, icon, icon);
		if (label != null)
			s.IconLabel = Label(b.gameObject, label);
		return b;
	}

	static void OptionGroup(bool oneActive, params Option[] actions)
	{
		OptionHandlerGroups group = new OptionHandlerGroups { OnlyAllowOneActive = oneActive };
		foreach (Option a in actions)
		{
			// Each option button is named after its option, and ButtonSprite is the sprite on the
			// same object; Game.State prints (on) when its spriteName equals
			// OptionsButtonManager's EnabledSpriteName and (off) otherwise.
			GameObject g = Go(a.ToString(), optionsScreen);
			Box(g, 100, 40, 1);
			OptionsButtonHandler h = Add<OptionsButtonHandler>(g);
			h.CurrentButtonAction = a;
			h.ButtonSprite = Add<UISprite>(g);
			group.OptionButtonHandlers.Add(h);
		}
		// The group is only collected here; OptionsButtonManager receives all of them in
		// WireManagers.
		optionGroups.Add(group);
	}

	static GameObject messagePopup, questionPopup, ringPopup, feedbackPopup, rewardPopup, downloadProgress, invalidSave;

	static GameObject Popup(string name)
	{
		// Popups are children of the UI root and switched off on their own, like the screens.
		GameObject g = Go(name, ui);
		g.SetActive(false);
		return g;
	}

	static void BuildPopups()
	{
		messagePopup = Popup("MessagePopup");
		Button(messagePopup, ButtonAction.CloseMessagePopup);
		questionPopup = Popup("QuestionPopup");
		Button(questionPopup, ButtonAction.QuestionPopupYes);
		Button(questionPopup, ButtonAction.QuestionPopupNo);
		ringPopup = Popup("RingPopup");
		Button(ringPopup, ButtonAction.CloseRingPopup);
		feedbackPopup = Popup("FeedbackPopup");
		Button(feedbackPopup, ButtonAction.FeedbackContactButton);
		Button(feedbackPopup, ButtonAction.CloseFeedbackPopup);
		rewardPopup = Popup("RewardNotification");
		Button(rewardPopup, ButtonAction.CloseRewardsNotify);
		downloadProgress = Popup("DownloadProgress");
		// The download progress popup gets its label only in WireManagers.
		invalidSave = Popup("InvalidSaveScreen");
		// This ClearSaveData button shares its name with the one on the Options screen.
		Button(invalidSave, ButtonAction.ClearSaveData);
	}

	/// <summary>The managers and their references to the screens, popups and world.</summary>
	static void WireManagers()
	{
		// Each manager is created here and then handed the objects made by the screen, popup and
		// world builders.
		GameManager gm = Manager<GameManager>();
		gm.JoystickControls = joystickControls;
		gm.TopBar = topBar;
		gm.PrimaryRenderPlane = primaryRenderPlane;
		gm.InvalidSaveScreen = invalidSave;
		Manager<SaveDataManager>();
		SoundManager sound = Manager<SoundManager>();
		foreach (SoundManager.SoundList n in Enum.GetValues(typeof(SoundManager.SoundList)))
			sound.SoundClips.Add(new AudioClip { name = n.ToString() });
		for (int i = 1; i <= 3; i++)
			sound.ChatterClips.Add(new AudioClip { name = "Chatter" + i });
		Manager<TutorialManager>();
		screens.MainMap = mainMap;
		// ingameOnly comes from BuildWorld and holds the minimap camera.
		screens.IngameOnlyObjects.AddRange(ingameOnly);

		TimerManager timer = Manager<TimerManager>();
		timer.TimerContainer = timerContainer;
		timer.TimerLabel = timerLabel;

		// The manager is kept in a field as well, for RunEditorSetup.
		LevelManager lm = levelManager = Manager<LevelManager>();
		// The only level spawns on runway A with white lights and ends at runway B with green
		// lights.
		LevelData level = new LevelData();
		level.SpawnAirports.Add(new AirportData { Obj = runwayA, RunwayMode = RunwayLightFlash.RunwayModes.Forward, RunwayLightColor = Color.white });
		level.DestinationAirport.Add(new AirportData { Obj = runwayB, RunwayMode = RunwayLightFlash.RunwayModes.Forward, RunwayLightColor = Color.green });
		lm.Levels.Add(level);
		lm.CurLevelDataHandler = levelData;
		lm.PrimaryProFlaresBatch = primaryFlares;
		lm.MinimapProFlaresBatch = minimapFlares;
		lm.CollectableEnabled = true;
		lm.RingsButton = ringsButton;
		lm.SuccessMessageHandler = success;
		lm.CollectableRing = ringPrefab;
		lm.RingCollisionLayers = groundMask;
		lm.StartingCollectableRings.AddRange(startingRings);

		FlightManager fm = Manager<FlightManager>();
		fm.GroundLayerMask = groundMask;
		fm.ActiveWaypointMaterial = new Material { name = "WaypointActive" };
		fm.InactiveWaypointMaterial = new Material { name = "WaypointInactive" };
		fm.CollectedWaypointMaterial = new Material { name = "WaypointCollected" };
		// PlaneSettings is called once here and again for the AI, so the two managers get separate
		// config objects.
		fm.PlaneSettings = PlaneSettings();
		fm.SplashEffect = splashPrefab;
		fm.FireEffect = firePrefab;
		fm.SpecialButtonHandler = specialButton;
		fm.FakeWheelPhysicsMaterial = wheelMaterial;
		fm.FlightHandlerList.AddRange(flightHandlers);

		PlaneManager pm = Manager<PlaneManager>();
		pm.Planes.AddRange(planes);
		pm.PlaneSelectIconContainer = planeIconContainer;
		pm.PlaneSelectIconTemplate = iconPrefab;
		pm.PlaneSelectRightInfo = rightInfo;
		pm.AutoScroller = autoScroll;
		pm.PlaneSelectCenterOnChild = centerOnChild;
		// The centering component calls back into PlaneManager when its first centering finishes.
		centerOnChild.onFinished = pm.FinishedInitialCentering;
		pm.PlaneSelectUITable = iconTable;
		pm.PlaneReflectionCamera = reflectionCamera;

		aiManager = Manager<AIFlightManager>();
		aiManager.GroundLayerMask = groundMask;
		aiManager.GlobalAIPlaneSettings = PlaneSettings();
		aiManager.AIWaypointEditorObject = aiWaypointPrefab;
		aiManager.AIWaypointCollisionLayers = groundMask;
		aiManager.FlightHandlerList.AddRange(aiHandlers);

		chunkManager = Manager<MapChunkManager>();
		chunkManager.MapContainer = mapContainer;
		chunkManager.GrassTexture = new Texture2D { name = "Grass" };
		chunkManager.ChunkSize = ChunkSize;
		// The same count is used for both axes: 18 by 18 chunks of 1050 units each.
		chunkManager.TotalXChunks = chunkManager.TotalYChunks = Chunks;

		Manager<MinimapManager>().MinimapRoot = minimapRoot;
		SkyboxManager sky = Manager<SkyboxManager>();
		foreach (LevelManager.TimeOfDay t in Enum.GetValues(typeof(LevelManager.TimeOfDay)))
			sky.SkyboxMaterials.Add(new Material { name = "Sky" + t });
		JeepDropManager jeep = Manager<JeepDropManager>();
		jeep.JeepPrefab = jeepPrefab;
		jeep.JeepSpawnPoint = jeepSpawn;
		WaterSprayerManager water = Manager<WaterSprayerManager>();
		water.WaterSprayEffect = waterSpray;
		water.WaterLevelLabel = waterLabel;
		// Game.View reads the throttle percentage through this handler.
		Manager<ThrottleStateHandler>().ThrottleLever = lever;
		Manager<InputManager>();
		Manager<AccelerometerManager>();
		Manager<DebugNewCam>().NewCam = newCam;

		OptionsButtonManager options = Manager<OptionsButtonManager>();
		options.EnabledSpriteName = "OptionOn";
		options.DisabledSpriteName = "OptionOff";
		options.OptionButtonHandlers.AddRange(optionGroups);
		optionGroups.Clear();

		QuestionPopupManager question = Manager<QuestionPopupManager>();
		question.MessageContainer = questionPopup;
		// These labels are made here, after BuildPopups; they are still put on the UI layer,
		// because BuildMenu changes layers only after WireManagers returns.
		question.MessageTitleLabel = Label(questionPopup, "QuestionTitle");
		question.MessageBodyLabel = Label(questionPopup, "QuestionBody");
		question.YesLabel = Label(questionPopup, "YesLabel");
		question.NoLabel = Label(questionPopup, "NoLabel");

		MessagePopupHandler message = Manager<MessagePopupHandler>();
		message.MessageContainer = messagePopup;
		message.MessageTitleLabel = Label(messagePopup, "MessageTitle");
		message.MessageBodyLabel = Label(messagePopup, "MessageBody");
		message.ButtonLabel = Label(messagePopup, "MessageButton");

		RingPopupHandler ring = Manager<RingPopupHandler>();
		ring.RingPopupContainer = ringPopup;
		ring.RingCountLabel = Label(ringPopup, "RingCount");
		Manager<FeedbackPopupHandler>().FeedbackContainer = feedbackPopup;

		RewardNotifyManager reward = Manager<RewardNotifyManager>();
		reward.RewardNotificationContainer = rewardPopup;
		reward.RewardQuickInfo = Label(rewardPopup, "RewardQuickInfo");
		reward.GoldIcon = Go("GoldIcon", rewardPopup);
		reward.PlaneIcon = Go("RewardPlaneIcon", rewardPopup);
		reward.PlaneIconSprite = Sprite(reward.PlaneIcon, "RewardPlaneSprite");
		reward.PlaneIconDiscountLabel = Label(reward.PlaneIcon, "RewardPlaneDiscount");
		reward.RewardDescription = Label(rewardPopup, "RewardDescription");

		Manager<MessageLogManager>().MessageLogLabel = messageLog;
		DownloadProgressManager download = Manager<DownloadProgressManager>();
		download.ProgressContainer = downloadProgress;
		download.ProgressLabel = Label(downloadProgress, "DownloadProgressLabel");
		Manager<RespawnButtonManager>().RespawnButton = respawnButton;
		Manager<DisplayShortFailureReason>().ReasonLabel = reasonLabel;
		Manager<DisplayFailTips>().TipsLabel = tipsLabel;
	}

	/// <summary>
	/// A new object on each call, so changing one manager's settings leaves the other's alone.
	/// </summary>
	static GlobalPlaneConfig PlaneSettings() => new GlobalPlaneConfig { GroundHitForceForGroundCrash = 0.015f, AlertCooldownTime = 5f };

	/// <summary>The editor set-up steps whose results the scene file held.</summary>
	static void RunEditorSetup()
	{
		// Each step is named by its text and run on a manager that WireManagers stored in a field,
		// so they need WireManagers to have run first.
		EngineHost.ContextMenu(levelManager, "Generate Random Ring Positions");
		EngineHost.ContextMenu(aiManager, "Generate Random AI waypoints");
		EngineHost.ContextMenu(chunkManager, "Auto populate PreMap from scene");
	}

	/// <summary>
	/// Set in WireManagers and read only by RunEditorSetup.
	/// </summary>
	static LevelManager levelManager;
	static AIFlightManager aiManager;
	static MapChunkManager chunkManager;
}
