/*
 * Drives levels through throttle and door commands. It checks the world scrolling toward negative
 * z, the distance and info texts, the stop sign, and the looping engine and stop sounds. It also
 * checks the door rules, coins lost for passing a station, pay and boarding at stops, an
 * interstitial at the second paid stop, the endless world's tiles, scenery, stations and rain, and
 * a new level after one that ended at a station. The helpers poll in 0.2-second steps and fail the
 * test once a condition has taken 600 steps, which is 120 game seconds.
 */
using System.Collections.Generic;
using System.Linq;
using Dordevel;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
	/// <summary>
	/// The world, not the train, moves. Its z falls below 0 as the train drives, so -Z is the
	/// distance covered.
	/// </summary>
	static float Z => Host.Find ("World").transform.position.z;

	static string Info => Text ("Canvas/Cabin/Info");

	static string Message => Text ("Canvas/Cabin/Message");

	static bool StopSign => Shown ("Canvas/Cabin/StopSign");

	/// <summary>
	/// Counts a sound only while a looping source with that clip is playing, so one-shot sounds
	/// never match.
	/// </summary>
	static bool Playing (string sound) => Host.Find ("Sound").GetComponents<AudioSource> ().Any (s => s.clip.name == "Sounds/" + sound && s.isPlaying && s.loop);

	static void Until (System.Func<bool> done)
	{
		for (int i = 0; !done (); i++) {
			Assert.True (i < 600);
			Do ("wait 0.2");
		}
	}

	static void ToStopSign ()
	{
		Do ("press Train SetTargetSpeed 1");
		Until (() => StopSign);
	}

	static void PassStation ()
	{
		ToStopSign ();
		Until (() => !StopSign);
	}

	static void StopAtStation ()
	{
		ToStopSign ();
		// Releasing the throttle at the sign and waiting 6 s lets the train come to rest inside
		// the station.
		Do ("press Train SetTargetSpeed 0", "wait 6");
	}

	[Fact]
	public void ThrottleScrollsTheWorldShowsDistanceCountdownStopSignAndSounds ()
	{
		StartAndBoard ();
		Do ("press Train SetTargetSpeed 1", "wait 6");
		Assert.True (Z < 0);
		// The distance label is -Z rounded to whole metres. For example, Z = -12.6 gives "13 m".
		Assert.Equal (Mathf.RoundToInt (-Z) + " m", Text ("Canvas/Cabin/Distance"));
		Assert.StartsWith ("Next station in ", Info);
		Assert.True (Playing ("engine") && !Playing ("stop"));

		Until (() => StopSign);
		// In "Next station in N ..." the fourth word is the remaining distance, checked against a
		// range when the sign appears.
		Assert.InRange (int.Parse (Info.Split (' ') [3]), 60, 67);
		// The extra "true" argument goes with the braking check: the stop loop then replaces the
		// engine loop.
		Do ("press Train SetTargetSpeed 0 true", "wait 1");
		Assert.True (Playing ("stop") && !Playing ("engine"));
		Do ("wait 2.5");
		float z = Z;
		Do ("wait 1");
		// After 3.5 s the world no longer moves and the stop loop has ended.
		Assert.Equal (z, Z);
		Assert.False (Playing ("stop"));
	}

	[Fact]
	public void StopsAskForTheDoorsWithPraiseLockTheThrottleAndPassingFines ()
	{
		Do ("press Game OnPlayClick", "wait 1", "press Train SetTargetSpeed 1", "wait 1");
		Assert.Equal ("Open the doors", Info);
		Assert.Equal ("Great!", Message);
		// The throttle does nothing before the doors are handled at the first stop. Once the doors
		// are open, it is refused with a prompt and the world stays at 0.
		Assert.Equal (0, Z);
		Do ("press Train TryToggleDoors", "press Train SetTargetSpeed 1");
		Assert.Equal ("Close the doors first", Info);
		Do ("wait 1");
		Assert.Equal (0, Z);

		Do ("press Train TryToggleDoors");
		Coins = 30;
		PassStation ();
		// Driving past a station takes the 30 coins, leaving 0.
		Assert.Equal (0, Coins);
		StopAtStation ();
		Assert.Equal ("Open the doors", Info);
		Assert.Equal ("Good", Message);
		Do ("press Train TryToggleDoors", "wait 0.7");
		// The doors at the first stop were closed at once without the boarding wait, and nothing
		// is paid at this stop.
		Assert.Equal (0, Coins);
	}

	[Fact]
	public void DoorsPayBoardOneHornAndShowAnInterstitialEverySecondStation ()
	{
		StartAndBoard ();
		StopAtStation ();
		Do ("press Train TryToggleDoors", "wait 0.7");
		Assert.Equal (200, Coins);
		// 100 delivered passengers pay 200 coins, 2 each.
		Assert.Equal ("100 passengers delivered: +200 coins", Info);
		Assert.Equal ("+200", Message);
		Do ("wait 1.4", "press Train OnBeepClicked", "press Train OnBeepClicked", "wait 2");
		Assert.Equal ("Boarding complete, close the doors", Info);
		Do ("press Train TryToggleDoors");
		// Two horn presses during boarding still bring the load to 150 passengers, and no
		// interstitial has shown yet after the first paid stop.
		Assert.Equal ("150 passengers on board", Info);
		Assert.Equal (0, DordevelLocator.getPlugin ().InterstitialsShown);

		ToStopSign ();
		Do ("press Train SetTargetSpeed 0", "wait 3", "press Train TryToggleDoors");
		// Three seconds after the throttle is released the train has not yet stopped at the
		// station, so the doors refuse. Three seconds later they open, and the interstitial
		// counter reaches 1.
		Assert.Equal ("Stop at the station to open the doors", Info);
		Do ("wait 3", "press Train TryToggleDoors");
		Assert.Equal (1, DordevelLocator.getPlugin ().InterstitialsShown);
	}

	[Fact]
	public void WorldKeepsTilesSceneryStationsAndRainComing ()
	{
		// Each entry records when the rain's visibility flips. An odd count expects the rain
		// hidden, and an even count expects it shown.
		var rain = new List<float> { Time.time };
		Do ("press Game OnPlayClick");
		var world = Host.Find ("World").transform.Cast<Transform> ();
		// A lazy query, so every Assert.All and Any below looks at the world's children again.
		var pieces = world.Select (t => t.GetComponent<WorldObjectController> ()).Where (p => p != null && p.gameObject.activeSelf);
		Assert.All (pieces, p => Assert.Equal (1, p.MainRenderer.color.a));

		Do ("wait 1", "press Train TryToggleDoors", "press Train TryToggleDoors", "press Train SetTargetSpeed 1");
		var stations = new SortedSet<float> ();
		bool faded = false;
		for (int i = 0; i < 400; i++) {
			Do ("wait 0.2");
			var tiles = world.Where (c => c.gameObject.activeSelf && c.GetComponent<LandTileController> () != null);
			// At most six land tiles are active, and one of them always lies at z 285 or beyond.
			Assert.True (tiles.Count () <= 6 && tiles.Max (c => c.position.z) >= 285);
			// Pieces never fall behind -20.5, and a piece's own renderer is on only while it has
			// no children.
			Assert.All (pieces, p => Assert.True (p.transform.position.z >= -20.5f && p.MainRenderer.enabled == (p.transform.childCount == 0)));
			faded |= pieces.Any (p => p.MainRenderer.color.a < 1);
			foreach (StationController s in world.Select (c => c.GetComponent<StationController> ()).Where (s => s != null && s.gameObject.activeSelf)) {
				// Stations are recycled before z -37.5. Their local z values go into a sorted set,
				// so neighbouring gaps can be checked at between 200 and 400.
				Assert.True (s.transform.position.z > -37.5f);
				stations.Add (s.transform.localPosition.z);
			}
			if (Shown ("Rain") != (rain.Count % 2 == 0))
				rain.Add (Time.time);
		}
		Assert.True (faded);
		Assert.Equal (3, Events.Count (e => e == "level_station_miss"));
		// Fewer than 60 children after 80 seconds of driving means objects are reused rather than
		// piling up.
		Assert.True (world.Count () < 60);
		Assert.True (stations.Count >= 4);
		Assert.All (stations.Zip (stations.Skip (1), (a, b) => b - a), d => Assert.InRange (d, 200, 400));
		Assert.True (rain.Count > 1);
		Assert.All (rain.Zip (rain.Skip (1), (a, b) => b - a), d => Assert.InRange (d, 4.8, 60.2));
	}

	[Fact]
	public void FirstStopWorksOnALevelStartedAfterOneEndedAtAStation ()
	{
		StartAndBoard ();
		PassStation ();
		PassStation ();
		StopAtStation ();
		Do ("press Train TryToggleDoors", "wait 2", "press Train TryToggleDoors", "wait 3");
		Do ("press Canvas/Results OnClaimButton", "press Game OnPlayClick", "wait 1");
		Assert.Equal ("Open the doors", Info);
		Assert.Equal ("Great!", Message);
		// In the new level the first station's green zone is inactive, and boarding there still
		// loads 100 passengers.
		Assert.False (Get<WorldController> ("World").GetNextStation ().GreenZone.activeSelf);
		Do ("press Train TryToggleDoors", "wait 2", "press Train TryToggleDoors");
		Assert.Equal ("100 passengers on board", Info);
	}
}
