/*
 * Plays whole levels and checks the results screen. It covers the delay before it shows, the
 * passenger, station and reward values, and lines fading in one per second. It also covers
 * experience and coin gains, the video pane for a bonus, and claiming, which closes the screen and
 * shows the map with node 1 as the current city.
 */
using UnityEngine;
using Xunit;

public class ResultsTests : GameTest
{
	const string R = "Canvas/Results/";

	static void DriveUntil (string info)
	{
		Do ("press Train SetTargetSpeed 1");
		// Polls the info text in 0.1-second steps for at most 900 steps, 90 s, and returns quietly
		// on timeout.
		for (int i = 0; i < 900 && !Text ("Canvas/Cabin/Info").StartsWith (info); i++) {
			Do ("wait 0.1");
		}
	}

	static void ServeAllStations ()
	{
		StartAndBoard ();
		for (int i = 0; i < 3; i++) {
			// Serves the three stations after the first: brake at the prompt, open the doors, wait
			// for boarding, close them.
			DriveUntil ("Stop at");
			Do ("press Train SetTargetSpeed 0 true", "wait 4", "press Train TryToggleDoors", "wait 3", "press Train TryToggleDoors");
		}
	}

	static float Alpha (string line) => Get<CanvasGroup> (R + "Left/" + line).alpha;

	[Fact]
	public void ClosingDoorsAtLastStationEndsTheLevelWithItsResult ()
	{
		ServeAllStations ();
		Assert.Equal ("Route finished!", Text ("Canvas/Cabin/Info"));
		// The results appear 2 s after "Route finished!", and only then is TutorialShown set.
		Assert.False (Shown ("Canvas/Results"));
		Assert.Equal (0, PlayerPrefs.GetInt ("TutorialShown"));
		Do ("wait 2");
		Assert.True (Shown ("Canvas/Results"));
		Assert.Equal (1, PlayerPrefs.GetInt ("TutorialShown"));
		Do ("wait 4");
		Assert.Equal ("300", Text (R + "Left/Passengers/Value"));
		Assert.Equal ("0", Text (R + "Left/Stations/Value"));
		// 300 passengers at 2 coins each gives a reward of 600. The stations line counts missed
		// stations, here 0.
		Assert.Equal ("600", Text (R + "Left/Reward/Value"));
	}

	[Fact]
	public void ResultLinesCountUpInTurnAndClaimOpensTheMapFromTheDestination ()
	{
		PlayerPrefs.SetInt ("Experience", 50);
		Do ("ads 0 0");
		ServeAllStations ();
		Do ("wait 2.5");
		Assert.InRange (int.Parse (Text (R + "Left/Passengers/Value")), 1, 299);
		// Experience counts up from 50 toward 50 + 300 = 350 and is saved as 350.
		Assert.InRange (int.Parse (Text (R + "Experience")), 51, 349);
		string [] lines = { "Passengers", "Stations", "Reward", "Claim" };
		for (int i = 1; i < 4; i++) {
			// Each line is visible while the next is still fully transparent, one second per step.
			Assert.True (Alpha (lines [i - 1]) > 0);
			Assert.Equal (0, Alpha (lines [i]));
			Do ("wait 1");
		}
		Assert.True (Alpha ("Claim1") > 0);
		Assert.Equal ("350", Text (R + "Experience"));
		Assert.Equal (350, PlayerPrefs.GetInt ("Experience"));
		// With video offers turned off, the bonus pane stays hidden and the green claim button
		// shows instead.
		Assert.False (Shown (R + "Right"));
		Assert.True (Shown (R + "ButtonGreen"));
		Do ("press Canvas/Results OnClaimButton");
		Assert.False (Shown ("Canvas/Results"));
		Assert.True (Shown ("Canvas/Map/Content/CityNode(Clone)[1]/Current"));
	}

	[Fact]
	public void CompletedVideoAddsHalfTheRewardAndCloses ()
	{
		ServeAllStations ();
		Do ("wait 6");
		Assert.True (Shown (R + "ButtonGray"));
		// The bonus line offers 900, the 600 reward plus half again, and a finished video pays all
		// of it.
		Assert.Equal ("900", Text (R + "Right/Reward/Value"));
		Do ("press Canvas/Results OnBonusClaimButton");
		Assert.Equal (900, Coins);
		Assert.False (Shown ("Canvas/Results"));
		Assert.True (Shown ("Canvas/Map/Content/CityNode(Clone)[1]/Current"));
	}

	[Fact]
	public void UnfinishedVideoAddsNothingButCloses ()
	{
		Do ("ads 1 0");
		ServeAllStations ();
		Do ("wait 6", "press Canvas/Results OnBonusClaimButton");
		// An unfinished video still closes the screen but pays only the base 600.
		Assert.Equal (600, Coins);
		Assert.True (Shown ("Canvas/Map/Content/CityNode(Clone)[1]/Current"));
	}

	[Fact]
	public void PassingTheLastStationEndsTheLevelAndNoRewardHidesTheVideoPane ()
	{
		StartAndBoard ();
		DriveUntil ("Route finished!");
		Assert.Equal ("Route finished!", Text ("Canvas/Cabin/Info"));
		Do ("wait 6");
		Assert.Equal ("3", Text (R + "Left/Stations/Value"));
		// Passing every station counts 3 missed stations and pays nothing, so the video pane is
		// hidden.
		Assert.Equal ("0", Text (R + "Left/Reward/Value"));
		Assert.False (Shown (R + "Right"));
		Assert.True (Shown (R + "ButtonGreen"));
	}
}
