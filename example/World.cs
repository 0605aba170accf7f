// The menu scene's world: map and chunks, runways, collectables, planes, cameras and scene pieces (blank placeholders).
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// 18 chunks per side makes 324 chunks; MapScale is the scale of the map container the chunk
	/// placeholders sit in.
	/// </summary>
	const int Chunks = 18, ChunkSize = 1050;
	const float MapScale = 10f;
	const string HDMapUrl = "http://data.example/assetbundles/com.example.AirplaneFirefighterSimulator/mountainmap.hd";

	/// <summary>The content the game loads by name: the map chunks (Resources) and the HD map (download).</summary>
	public static void RegisterContent(bool mapServerOnline)
	{
		// For each chunk, the LOD object goes into resources under a name such as "LOD X3 Y7", and
		// the HD object goes into the bundle's table under "HD X3 Y7.prefab".
		Dictionary<string, Object> hd = new Dictionary<string, Object>();
		for (int x = 0; x < Chunks; x++)
			for (int y = 0; y < Chunks; y++)
			{
				string xy = " X" + x + " Y" + y;
				// These are made with new GameObject rather than Go, so they are not switched off
				// and get no parent.
				GameObject lod = new GameObject("LOD" + xy);
				lod.AddComponent<MeshRenderer>();
				lod.layer = Layer("AllGround");
				EngineHost.RegisterResource("LOD" + xy, lod);
				GameObject hdChunk = new GameObject("HD" + xy);
				hdChunk.AddComponent<MeshRenderer>();
				hdChunk.layer = Layer("AllGround");
				hd["HD" + xy + ".prefab"] = hdChunk;
			}
		// When the map server counts as offline, no download is registered, and only the LOD
		// resources exist.
		if (mapServerOnline)
			EngineHost.RegisterDownload(HDMapUrl, new AssetBundle(hd));
	}

	static GameObject world, mainMap, mapContainer, primaryRenderPlane, runwayA, runwayB, newCam;
	static GameObject ringPrefab, splashPrefab, firePrefab, iconPrefab, aiWaypointPrefab, jeepPrefab;
	static LevelDataHandler levelData;
	static ProFlareBatch primaryFlares, minimapFlares;
	static Camera reflectionCamera;
	static Transform jeepSpawn;
	static ParticleSystem waterSpray;
	static PhysicMaterial wheelMaterial;
	/// <summary>
	/// A layer bit mask of ground, minimap ground and water, built in BuildWorld and shared by the
	/// ring, flight and AI managers.
	/// </summary>
	static int groundMask;
	static List<GameObject> ingameOnly, startingRings;
	static List<FlightHandler> flightHandlers;
	static List<AIFlightHandler> aiHandlers;
	static List<PlaneInternalData> planes;

	/// <summary>
	/// A solid is a box collider that is not a trigger, on the given layer and tag, with a
	/// renderer.
	/// </summary>
	static GameObject Solid(string name, GameObject parent, string layer, string tag, float x, float y, float z, float sx, float sy, float sz)
	{
		GameObject g = Go(name, parent, x, y, z);
		g.layer = Layer(layer);
		g.tag = tag;
		Add<MeshRenderer>(g);
		Box(g, sx, sy, sz);
		return g;
	}

	/// <summary>
	/// A trigger is square in x and y and 8 deep in z, and keeps its parent's layer.
	/// </summary>
	static GameObject Trigger(string name, GameObject parent, string tag, float x, float y, float z, float size)
	{
		GameObject g = Go(name, parent, x, y, z);
		g.tag = tag;
		Add<MeshRenderer>(g);
		Box(g, size, size, 8, true);
		return g;
	}

	static void BuildWorld()
	{
		world = Go("World");
		ingameOnly = new List<GameObject>();
		startingRings = new List<GameObject>();
		// Layer n sets bit 1 << n, so the three layers are combined with OR into one mask.
		groundMask = (1 << Layer("AllGround")) | (1 << Layer("MinimapGround")) | (1 << Layer("Water"));
		wheelMaterial = new PhysicMaterial { name = "FakeWheel" };

		// Prefabs
		firePrefab = Prefab("FireEffect");
		Add<ParticleSystem>(firePrefab);
		Add<ParticleSystem>(Go("Smoke", firePrefab));
		Asset(firePrefab);
		splashPrefab = Prefab("SplashEffect");
		Add<ParticleSystem>(splashPrefab);
		Asset(splashPrefab);
		ringPrefab = Prefab("CollectableRing");
		ringPrefab.tag = "Collectable";
		Add<MeshRenderer>(ringPrefab);
		Box(ringPrefab, 60, 60, 8, true);
		// The ring prefab is a 60 by 60 trigger with the Collectable tag and a Ring handler, like
		// the starting ring placed below.
		Add<CollectableHandler>(ringPrefab).Type = CollectableHandler.CollectableType.Ring;
		Asset(ringPrefab);
		aiWaypointPrefab = Prefab("AIWaypoint");
		Add<MeshRenderer>(aiWaypointPrefab);
		Asset(aiWaypointPrefab);
		jeepPrefab = Prefab("Jeep");
		jeepPrefab.layer = Layer("Motorcycle");
		Box(jeepPrefab, 2, 2, 4);
		// The jeep's rigidbody is kinematic, so physics does not move it.
		Add<Rigidbody>(jeepPrefab).isKinematic = true;
		Asset(jeepPrefab);
		iconPrefab = Prefab("PlaneSelectIcon");
		Box(iconPrefab, 200, 120, 1);
		// Game.IsButton counts PlaneSelectIconDataHandler, so icons made from this prefab are
		// listed as buttons.
		PlaneSelectIconDataHandler icon = Add<PlaneSelectIconDataHandler>(iconPrefab);
		icon.Border = Sprite(iconPrefab, "Border", "IconBorder");
		icon.PlaneImage = Sprite(iconPrefab, "PlaneImage");
		icon.PlaneTitle = Label(iconPrefab, "PlaneTitle");
		icon.DiscountOverlay = Go("DiscountOverlay", iconPrefab);
		icon.DiscountLabel = Label(icon.DiscountOverlay, "DiscountLabel");
		Asset(iconPrefab);

		// The map: flat ground with a lake and a mountain, the chunk placeholders, the runways
		mainMap = Go("MainMap", world);
		// The ground's centre is at y -10 and it is 20 tall, so its top is at y 0.
		Solid("Ground", mainMap, "AllGround", "Ground", 0, -10, 0, 200000, 20, 200000);
		// The lake's centre is at y -4.7 and it is 10 tall, so its top is at y 0.3, just above the
		// ground; it spans x 1750 to 3250 and z 750 to 2250.
		GameObject lake = Solid("Lake", mainMap, "Water", "Water", 2500, -4.7f, 1500, 1500, 10, 1500);
		// The lake's collider is the only entry in WaterReferences.
		Add<WaterReferences>(mainMap).WaterColliders.Add(lake.GetComponent<BoxCollider>());
		GameObject probe = Go("LakeReflection", lake);
		ReflectionProbeCameraMirror mirror = Add<ReflectionProbeCameraMirror>(probe);
		mirror.Probe = Add<ReflectionProbe>(Go("Probe", probe));
		// The mountain's centre is at y 300 and it is 600 tall, so it rises from y 0 to y 600.
		Solid("Mountain", mainMap, "AllGround", "Ground", -2500, 300, 2000, 800, 600, 800);
		mapContainer = Go("MapContainer", mainMap);
		mapContainer.transform.localScale = Vector3.one * MapScale;
		for (int x = 0; x < Chunks; x++)
			for (int y = 0; y < Chunks; y++)
			{
				// Where MapChunkManager's pre-map loading put each low quality chunk.
				float cx = (ChunkSize * (Chunks - (x + 1)) - (ChunkSize * (Chunks / 2f) - ChunkSize / 2f)) * MapScale;
				float cz = (ChunkSize * (Chunks - (y + 1)) - (ChunkSize * (Chunks / 2f) - ChunkSize / 2f)) * MapScale;
				GameObject chunk = Go("PRELOAD X" + x + " Y" + y + "(Clone)", mapContainer);
				// The position is set in world space, because localPosition would be multiplied by
				// the container's scale of 10.
				chunk.transform.position = new Vector3(cx, 0, cz);
				chunk.layer = Layer("AllGround");
				Add<MeshRenderer>(chunk);
				MapChunkHandler h = Add<MapChunkHandler>(chunk);
				h.MapChunkX = x;
				h.MapChunkY = y;
				// Every placeholder starts in the low quality state.
				h.ChunkStateType = MapChunkDataStorageY.ChunkStates.LowQuality;
			}
		runwayA = Runway("Runway A", 0);
		// The destination runway is 3500 units along z from the spawn runway.
		runwayB = Runway("Runway B", 3500);

		// The level: spawn (runway A), destination (runway B), a starting ring, the bonus star, waypoints, a jeep drop
		levelData = Add<LevelDataHandler>(Go("LevelData", mainMap));
		levelData.TotalLevelTime = 1500; // time to fly on to the map's edge, even on one engine
		levelData.IsLevelTimed = true;
		// The starting ring is 40 up and 900 ahead of runway A's centre, on its centre line.
		GameObject ring = Trigger("StartingRing", mainMap, "Collectable", 0, 40, 900, 60);
		CollectableHandler rh = Add<CollectableHandler>(ring);
		rh.Type = CollectableHandler.CollectableType.Ring;
		rh.IsStartingRing = true;
		startingRings.Add(ring);
		Add<CollectableHandler>(Trigger("BonusStar", mainMap, "Collectable", 0, 60, 1800, 60)).Type = CollectableHandler.CollectableType.Star;
		// The two waypoints are 50 up at z 1400 and 2400, and are added to Waypoints in that
		// order.
		for (int i = 0; i < 2; i++)
		{
			GameObject wp = Trigger("Waypoint " + i, mainMap, "Waypoint", 0, 50, 1400 + 1000 * i, 80);
			WaypointHandler wh = Add<WaypointHandler>(wp);
			wh.WaypointRenderer = wp.GetComponent<MeshRenderer>();
			levelData.Waypoints.Add(wh);
		}
		jeepSpawn = Go("JeepSpawn", mainMap, 40, 1, -600).transform;
		// The checkpoint trigger is at the jeep spawn point, and LogCollision sits on it.
		GameObject checkpoint = Go("JeepCheckpoint", mainMap, 40, 1, -600);
		Box(checkpoint, 10, 10, 10, true);
		Add<LogCollision>(checkpoint);
		for (int i = 0; i < 2; i++)
			Add<CharacterRotateTowardPlayer>(Add<MeshRenderer>(Go("Marshal " + i, mainMap, -30 + 60 * i, 1, -650)).gameObject);
		GameObject windsock = Go("Windsock", mainMap, 50, 5, -500);
		Add<AmIVisible>(windsock).SelfRenderer = Add<MeshRenderer>(windsock);

		// Cameras
		GameObject cam = Go("Main Camera", world, 0, 10, -20);
		CameraFollow follow = Add<CameraFollow>(cam);
		follow.SelfCamera = Add<Camera>(cam);
		primaryFlares = Add<ProFlareBatch>(cam);
		// The reflection probe's mirror follows the main camera; cameraDrag was made in
		// BuildScreens, so this needs BuildScreens to have run first.
		mirror.MainCamera = follow.SelfCamera;
		cameraDrag.PrimaryCameraFollow = follow;
		newCam = Go("NewCam", world);
		Add<Camera>(newCam);
		// The new camera starts hidden, and DebugNewCam gets it.
		newCam.SetActive(false);
		GameObject refl = Go("ReflectionCamera", world);
		reflectionCamera = Add<Camera>(refl);
		CameraCopyTransform copy = Add<CameraCopyTransform>(refl);
		copy.Target = cam.transform;
		GameObject cube = Go("CubemapCamera", world, 0, 100, 0);
		MakeCubemap mc = Add<MakeCubemap>(cube);
		mc.SelfCamera = Add<Camera>(cube);
		mc.InCubemap = new Cubemap { name = "SkyCubemap" };
		GameObject minimapCam = Go("MinimapCamera", world);
		MinimapCamera mmc = Add<MinimapCamera>(minimapCam);
		mmc.SelfCamera = Add<Camera>(minimapCam);
		minimapFlares = Add<ProFlareBatch>(minimapCam);
		minimapCam.SetActive(false);
		// The minimap camera starts hidden and goes into ingameOnly, which WireManagers hands to
		// MenuScreenManager.
		ingameOnly.Add(minimapCam);

		// Scene pieces: the crash render plane, the repeating test explosion, ambient sound
		primaryRenderPlane = Go("PrimaryRenderPlane", world);
		Add<MeshRenderer>(primaryRenderPlane);
		primaryRenderPlane.SetActive(false);
		Add<ResetExplosion>(Go("ExplosionTest", world, 0, 0, -2000));
		Add<ParticleSystem>(Go("Explosion", world, 0, 0, -2000));
		GameObject ambient = Go("AmbientSound", world);
		PlayRandomSoundLoop loop = Add<PlayRandomSoundLoop>(ambient);
		loop.SelfAudioSource = Add<AudioSource>(ambient);
		loop.AudioLoops.Add(new AudioClip { name = "Birds" });

		// The planes: the player's (hidden until selected) and the AI traffic
		flightHandlers = new List<FlightHandler>();
		aiHandlers = new List<AIFlightHandler>();
		planes = new List<PlaneInternalData>();
		GameObject hangar = Go("Planes", world);
		// The planes' ids follow this order, 0 to 2, and only the plane with id 0 gets a smoke
		// trail.
		Plane(hangar, "Trainer", "Trainer", 1, true, false);
		Plane(hangar, "Twin Prop", "Twin", 2, false, false);
		Plane(hangar, "Water Bomber", "Bomber", 1, true, true);
		// The AI root is 500 up and 6000 behind the origin.
		AIPlane(Go("AI Planes", world, 0, 500, -6000));
	}

	static GameObject Runway(string name, float z)
	{
		GameObject r = Go(name, mainMap, 0, 0, z);
		Add<MeshRenderer>(Go("Strip", r));
		RunwayData data = Add<RunwayData>(r);
		// The two spawn points are 700 units from the runway centre at each end, and the backward
		// one is turned 180 degrees to face the other way.
		data.SpawnPosFwd = Go("SpawnFwd", r, 0, 0, -700).transform;
		data.SpawnPosBkwd = Go("SpawnBkwd", r, 0, 0, 700).transform;
		data.SpawnPosBkwd.localRotation = Quaternion.Euler(0, 180, 0);
		GameObject zone = Go("LandingZone", r, 0, 30, 0);
		zone.tag = "Landing Zone";
		zone.layer = Layer("Ignore Raycast");
		// The landing zone is a trigger 80 wide, 60 tall and 1600 long, 30 up, with the Landing
		// Zone tag.
		Box(zone, 80, 60, 1600, true);
		data.RunwayPos = zone.transform;
		RunwayLightFlash flash = Add<RunwayLightFlash>(r);
		for (int i = 0; i < 8; i++)
		{
			// Even i goes to x −25 and odd i to x 25, and i / 2 sets the row, so the pairs stand
			// at z −700, −500, −300 and −100.
			GameObject light = Go("Light " + i, r, i % 2 == 0 ? -25 : 25, 0.2f, -700 + 200 * (i / 2));
			Add<MeshRenderer>(light);
			flash.Lights.Add(Add<LightHandler>(light));
		}
		return r;
	}

	static PlaneConfig Config() => new PlaneConfig
	{
		UpliftFactor = 0.5f, AccelerationSpeed = 1f, MaxSpeed = 100f, ForwardForce = 9000f,
		ButtonPitchSpeed = 0.6f, ButtonRollSpeed = 0.1f, ButtonYawSpeed = 0.5f,
		AccelerometerPitchSpeed = 0.6f, AccelerometerRollSpeed = 0.1f, AccelerometerYawSpeed = 0.5f
	};

	/// <summary>A blank airframe on Body (the rigidbody root part): fuselage, wings with flaps and wing tip trails, tail, engines with propellers.</summary>
	static GameObject Airframe(GameObject plane, PlanePartHandler parts, int engines, List<ParticleSystem> fires)
	{
		// The body is 1.5 up and carries the rigidbody; it is both the root part and the middle
		// body part.
		PartStorage p = parts.PlaneParts;
		GameObject body = Go("Body", plane, 0, 1.5f, 0);
		Rigidbody rb = Add<Rigidbody>(body);
		rb.mass = 1000;
		Box(body, 1.6f, 1.6f, 4);
		parts.RootPart = body.transform;
		p.BodyMiddle.Part = body.transform;
		p.BodyFront.Part = Part(body, "Body_Front", 0, 0, 3, 1.4f, 1.4f, 2);
		p.BodyRear.Part = Part(body, "Body_Rear", 0, 0.1f, -3.5f, 1, 1, 3);
		p.WingLeft.Part = Part(body, "Wing_Left", -3.3f, 0.3f, 0.3f, 5, 0.3f, 2);
		p.WingRight.Part = Part(body, "Wing_Right", 3.3f, 0.3f, 0.3f, 5, 0.3f, 2);
		p.WingInnerFlapLeft.Part = Flap(p.WingLeft.Part, "Flap_Left", 20, 0);
		p.WingInnerFlapRight.Part = Flap(p.WingRight.Part, "Flap_Right", -20, 0);
		p.TailWingRear.Part = Part(body, "Tail_Fin", 0, 1.1f, -4.6f, 0.2f, 1.4f, 1.2f);
		p.TailWingLeft.Part = Part(body, "Tail_Left", -1.3f, 0.2f, -4.6f, 2, 0.2f, 1);
		p.TailWingRight.Part = Part(body, "Tail_Right", 1.3f, 0.2f, -4.6f, 2, 0.2f, 1);
		p.TailWingFlapLeft.Part = Flap(p.TailWingLeft.Part, "Elevator_Left", 0, 20);
		p.TailWingFlapRight.Part = Flap(p.TailWingRight.Part, "Elevator_Right", 0, 20);
		PartData[] props = { p.Propeller, p.Propeller2 };
		for (int i = 0; i < engines; i++)
		{
			// One engine sits on the body's nose at z 3.9; with two, engine 0 is on the left wing
			// and engine 1 on the right, each at z 1.3.
			Transform mount = engines == 1 ? body.transform : (i == 0 ? p.WingLeft.Part : p.WingRight.Part);
			// The size is 0, so Part gives the engine mount no collider.
			Transform engine = Part(mount.gameObject, engines == 1 ? "Engine" : (i == 0 ? "Engine_Left" : "Engine_Right"), 0, 0, engines == 1 ? 3.9f : 1.3f, 0, 0, 0);
			Add<ParticleSystem>(Go("Exhaust", engine.gameObject));
			// The player planes pass their FlightHandler's EngineMalfunctionFire list; the AI
			// plane passes a new list that nothing keeps.
			fires.Add(Add<ParticleSystem>(Go("EngineFire", engine.gameObject)));
			p.EngineTurbine.Add(new PartData { Part = engine });
			Transform prop = Part(engine.gameObject, i == 0 ? "Propeller" : "Propeller2", 0, 0, 0.4f, 1, 1, 0.2f); // small, as its box turns with it
			prop.gameObject.tag = "WeakPart";
			// The propeller's ID is the engine index, matching the Propeller or Propeller2 slot it
			// fills.
			Add<PropellerController>(prop.gameObject).PropellerID = i;
			props[i].Part = prop;
		}
		return body;
	}

	/// <summary>
	/// A collider is added only when sx is above 0, so a zero size makes an empty mount.
	/// </summary>
	static Transform Part(GameObject parent, string name, float x, float y, float z, float sx, float sy, float sz)
	{
		GameObject g = Go(name, parent, x, y, z);
		if (sx > 0)
			Box(g, sx, sy, sz);
		return g.transform;
	}

	static Transform Flap(Transform wing, string name, float roll, float pitch)
	{
		// Flaps sit 0.7 behind their wing; the wing flaps roll 20 and −20 degrees, and the
		// elevators pitch 20.
		GameObject g = Go(name, wing.gameObject, 0, 0, -0.7f);
		FlapController f = Add<FlapController>(g);
		f.RollAngle = roll;
		f.PitchAngle = pitch;
		return g.transform;
	}

	/// <summary>A gear leg: a pivot that folds (if retractable) with the wheel (a mesh collider) length below it.</summary>
	static MeshCollider Gear(GameObject body, PartData slot, string side, float x, float z, bool retractable, float length = 0.6f)
	{
		// For example, the main wheels' pivots are at y 1.2 in the plane (body 1.5 less 0.3), so
		// the wheel centres are at y 0.6, and the front wheel's at y 0.8.
		GameObject pivot = Go("Gear_" + side, body, x, -0.3f, z);
		// Only retractable gear gets a LandingGearHandler; fixed gear is just a pivot and a wheel.
		if (retractable)
			Add<LandingGearHandler>(pivot);
		slot.Part = pivot.transform;
		GameObject wheel = Go("Wheel_" + side, pivot, 0, -length, 0);
		wheel.transform.localScale = new Vector3(0.3f, 0.6f, 0.6f);
		// The wheel uses the shared FakeWheel physics material from BuildWorld.
		MeshCollider c = Add<MeshCollider>(wheel);
		c.material = wheelMaterial;
		return c;
	}

	static void Plane(GameObject hangar, string name, string shortName, int engines, bool retractable, bool seaPlane)
	{
		// The id is the plane's index, and the same index is used in planes and flightHandlers;
		// Game.View looks up FlightHandlerList with CurrentPlane, so the two lists must stay in
		// step.
		int id = planes.Count;
		// Planes are placed 40 apart along x, at z −1500.
		GameObject plane = Go(name, hangar, 40 * id, 0, -1500);
		plane.SetActive(false);
		FlightHandler fh = Add<FlightHandler>(plane);
		PlanePartHandler parts = Add<PlanePartHandler>(plane);
		parts.IsPlayerControlledPlane = true;
		parts.UniquePlaneID = id;
		GameObject body = Airframe(plane, parts, engines, fh.EngineMalfunctionFire);
		PartStorage p = parts.PlaneParts;
		// Only the two main wheels go into WheelMeshColliders; the front wheel is built but not
		// listed.
		fh.WheelMeshColliders.Add(Gear(body, p.LandingGearLeft, "Left", -1.2f, 1, retractable));
		fh.WheelMeshColliders.Add(Gear(body, p.LandingGearRight, "Right", 1.2f, 1, retractable));
		Gear(body, p.LandingGearFront, "Front", 0, 2.6f, retractable, 0.4f); // shorter: the plane rests on its main wheels, a little ahead of the centre
		fh.SelfRigidbody = body.GetComponent<Rigidbody>();
		fh.SelfPlanePartHandler = parts;
		fh.CenterOfMassTransform = Go("CenterOfMass", body, 0, -0.2f, 0.2f).transform;
		fh.CameraYAdjust = 3;
		fh.CameraZAdjust = -14;
		fh.ExtraCameraAngles.Add(Go("Cam_Follow", body, 0, 3, -14).transform);
		fh.ExtraCameraAngles.Add(Go("Cam_Cockpit", body, 0, 0.6f, 1.8f).transform);
		fh.ExtraCameraAngles.Add(Go("Cam_Wing", body, -6, 1.5f, -3).transform);
		fh.WindSource = Add<AudioSource>(Go("WindSound", body));
		fh.EngineSource = Add<AudioSource>(Go("EngineSound", body));
		fh.LeftTrail = Add<TrailRenderer>(Go("Trail_Left", p.WingLeft.Part.gameObject, -2.5f, 0, 0));
		fh.RightTrail = Add<TrailRenderer>(Go("Trail_Right", p.WingRight.Part.gameObject, 2.5f, 0, 0));
		fh.TrailMaterial = new Material { name = "Trail" };
		if (id == 0)
		{
			fh.Special_SmokeTrail = Add<ParticleSystem>(Go("SmokeTrail", body, 0, 0, -5));
			ParticleSystem.EmissionModule e = fh.Special_SmokeTrail.emission;
			// The smoke trail is built with its emission switched off.
			e.enabled = false;
		}
		if (seaPlane)
			waterSpray = Add<ParticleSystem>(Go("WaterSpray", body, 0, -1, -1));
		flightHandlers.Add(fh);
		planes.Add(new PlaneInternalData
		{
			PlaneName = name, PlaneShortName = shortName, IconSpriteName = "Icon" + shortName,
			Speed = 0.6f, Handling = 0.6f, Weight = 0.4f, Fuel = 1, ZoomDistance = 14,
			Seats = engines == 1 ? 4 : 12, TotalEngines = engines, IsSeaPlane = seaPlane, HasLandingGear = retractable,
			PlaneSettings = Config(), PlaneSelectModel = plane,
			CockpitRef = seaPlane ? PlaneManager.CockpitReferences.SeaPlane : engines == 1 ? PlaneManager.CockpitReferences.Cessna : PlaneManager.CockpitReferences.Default
		});
	}

	static void AIPlane(GameObject root)
	{
		GameObject plane = Go("AI Plane 0", root);
		plane.SetActive(false);
		AIFlightHandler ai = Add<AIFlightHandler>(plane);
		PlanePartHandler parts = Add<PlanePartHandler>(plane);
		// The AI plane's id counts AI handlers, separately from the player planes' ids.
		parts.UniquePlaneID = aiHandlers.Count;
		// The AI plane has one engine and no gear, and its engine fire list is not kept.
		GameObject body = Airframe(plane, parts, 1, new List<ParticleSystem>());
		ai.SelfRigidbody = body.GetComponent<Rigidbody>();
		ai.SelfPlanePartHandler = parts;
		// The AI plane's centre of mass is at the body's origin.
		ai.CenterOfMassTransform = Go("CenterOfMass", body).transform;
		ai.WindSource = Add<AudioSource>(Go("WindSound", body));
		ai.EngineSource = Add<AudioSource>(Go("EngineSound", body));
		aiHandlers.Add(ai);
	}
}
