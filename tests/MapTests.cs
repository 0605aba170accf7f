// The map: minimap, HD map download and removal, chunk streaming.
using UnityEngine;
using Xunit;
using State = MapChunkDataStorageY.ChunkStates;

public class MapTests
{
	/// <summary>
	/// Indexes the chunk grid by X first, then Y.
	/// </summary>
	static MapChunkDataStorageY Chunk(int x, int y) => MapChunkManager.Instance.MapChunk.X[x].Y[y];

	static Transform Marker(string name) => Game.Find("Marker " + name).transform;

	// ---- what the player does ----

	[Fact]
	public void MinimapMarkersFollowThePlaneAndTheZoom()
	{
		Play.Start();
		Play.Fly(0);

		// The destination 4200 away sits on the minimap's edge as an off-screen arrow.
		Transform zone = Marker("LandingZone 0");
		// The marker is clamped to the minimap's edge: its distance from the centre equals
		// MinimapRadius to two decimals.
		Assert.Equal(MinimapManager.Instance.MinimapRadius, zone.localPosition.magnitude, 2);
		Assert.Equal("DefaultOffScreen", zone.GetComponent<UISprite>().spriteName);
		// The player's own marker stays at the minimap's centre.
		Assert.Equal(Vector3.zero, Marker("SelfMarker 0").localPosition);

		Play.Place(200, Play.Height, 3300);
		Play.Do("wait 1");
		// Once the plane is nearer, the marker sits inside the radius with its normal sprite
		// instead of the arrow.
		Assert.Equal("LandingZone", zone.GetComponent<UISprite>().spriteName);
		Assert.True(zone.localPosition.magnitude < MinimapManager.Instance.MinimapRadius);
		Transform minimapCamera = MinimapCamera.Instance.transform;
		// The minimap camera follows the plane's x and z to within one unit.
		Assert.Equal(200f, minimapCamera.position.x, 1);
		Assert.Equal(3300f, minimapCamera.position.z, 1);

		Play.Do("tap MinimapZoomIn");
		Assert.Equal(2f, MinimapManager.Instance.ZoomLevel);
		// Zoom level 2 goes with an orthographic size of 200, and the tighter view pushes the
		// landing zone off-screen again.
		Assert.Equal(200f, MinimapCamera.Instance.SelfCamera.orthographicSize);
		Assert.Equal("DefaultOffScreen", zone.GetComponent<UISprite>().spriteName);
		Play.Do("tap MinimapZoomOut", "tap MinimapZoomOut");
		Assert.Equal(8f, MinimapManager.Instance.ZoomLevel);

		// The starting ring has no marker: ring 0's (moved into view) stays.
		MinimapManager.Instance.SetMarkerLocation(MinimapManager.MarkerType.Collectable, 0, new Vector3(0, 40, 1000));
		Play.Place(0, 40, 880);
		Play.Plane.SelfRigidbody.velocity = new Vector3(0, 0, 60);
		Play.Do("wait 1");
		Assert.Equal(1, SaveDataManager.Instance.PlayerAnalytics.TotalRingsCollected);
		Assert.NotNull(Game.Find("Marker Collectable 0"));
	}

	[Fact]
	public void HDMapDownloadsAndIsRemovedAgain()
	{
		Play.Start();
		// The download asks first; nothing starts until QuestionPopupYes is tapped.
		Play.Do("tap Options", "tap DownloadHDMap");
		Assert.Contains("[QuestionTitle] Download High Quality Map?", Game.Screen());

		Assert.Contains("[MessageTitle] Download started!", Play.Do("tap QuestionPopupYes"));
		string screen = Play.Do("wait 5");
		Assert.True(MapChunkManager.Instance.IsHDMapAvailable);
		Assert.True(SaveDataManager.Instance.PlayerAnalytics.HasDownloadedHDMap);
		// After the download, the options offer removal in place of download, and the progress
		// label is gone.
		Assert.Contains("RemoveHDMap", screen);
		Assert.DoesNotContain("DownloadHDMap", screen);
		Assert.DoesNotContain("DownloadProgressLabel", screen);

		Play.Do("tap RemoveHDMap");
		screen = Play.Do("tap QuestionPopupYes");
		// Confirming removal clears both the map flag and the saved analytics flag.
		Assert.False(MapChunkManager.Instance.IsHDMapAvailable);
		Assert.False(SaveDataManager.Instance.PlayerAnalytics.HasDownloadedHDMap);
		Assert.Contains("DownloadHDMap", screen);
	}

	[Fact]
	public void ChunksNearThePlaneLoadAndFarOnesUnload()
	{
		Play.Start();
		Play.Fly(0);
		// Seven seconds let the chunk loads around the starting position finish.
		Play.Do("wait 7");

		// The plane sits between chunks 8 and 9 on both axes (centres at +-5250).
		Assert.Equal(State.HighQuality, Chunk(8, 9).ChunkState);
		Assert.Equal(State.HighQuality, Chunk(9, 9).ChunkState);
		Assert.Equal(State.LowQuality, Chunk(0, 0).ChunkState);

		Play.Place(36750, Play.Height, 36750);
		Play.Do("wait 7");
		Assert.Equal(State.HighQuality, Chunk(5, 5).ChunkState);
		Assert.Equal(State.LowQuality, Chunk(8, 9).ChunkState);
		// Falling back reuses the cached low-quality object itself, the same instance, rather than
		// a new one.
		Assert.Same(Chunk(8, 9).CachedLowQualityChunkObject, Chunk(8, 9).ChunkObject);

		// A map of 17 x 18 chunks with Z reversed: chunk Y4 lies at (4 + 1.5 - 18 / 2) chunks on Z.
		MapChunkManager map = MapChunkManager.Instance;
		map.TotalXChunks = 17;
		map.UseReversedZ = true;
		// Runs the chunk loader directly as a coroutine under the changed settings; the wait lets
		// it finish.
		map.StartCoroutine(map.AsyncLoadMapChunk(3, 4));
		Play.Do("wait 1");
		// Worked through, 4 + 1.5 - 9 = -3.5 chunks, scaled by ChunkSize and the container's z
		// scale, and checked to within one unit.
		Assert.Equal(-3.5f * map.ChunkSize * map.MapContainer.transform.localScale.z, Chunk(3, 4).ChunkObject.transform.position.z, 1f);
	}

	// ---- rules ----

	[Fact]
	public void WithTheHDMapNearChunksLoadInHD()
	{
		Play.Start();
		// Back leaves the options screen before the flight starts.
		Play.Do("tap Options", "tap DownloadHDMap", "tap QuestionPopupYes", "wait 5", "tap Back");
		Play.Fly(0);
		Play.Do("wait 7");

		Assert.Equal(State.HighDefinition, Chunk(9, 9).ChunkState);
		Assert.StartsWith("HD X9 Y9", Chunk(9, 9).ChunkObject.name);
		Assert.Equal(State.LowQuality, Chunk(0, 0).ChunkState);
	}

	[Fact]
	public void FailedDownloadSaysSoAndKeepsTheStandardMap()
	{
		// The map server is set offline for this boot, so the download fails.
		Play.Start(null, mapServerOnline: false);
		string screen = Play.Do("tap Options", "tap DownloadHDMap", "tap QuestionPopupYes", "wait 3");
		// The start message appears even when the download is going to fail.
		Assert.Contains("[MessageTitle] Download started!", screen);
		// The failure is a persistent message: it waits until the one shown is closed.
		screen = Play.Do("tap CloseMessagePopup");

		// The failure is also printed to the console.
		Assert.Contains("Failed to download map..", Play.Printed);
		Assert.Contains("[MessageTitle] Download Failed!", screen);
		Assert.False(MapChunkManager.Instance.IsHDMapAvailable);
		// No download is left running, and nothing is recorded in the analytics.
		Assert.False(MapChunkManager.Instance.IsHDMapDownloading);
		Assert.False(SaveDataManager.Instance.PlayerAnalytics.HasDownloadedHDMap);
		Assert.Contains("DownloadHDMap", screen);
		Assert.DoesNotContain("DownloadProgressLabel", screen);
	}
}
