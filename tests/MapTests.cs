/*
 * Checks the city map. It covers where nodes are placed, the Current, Selected and Locked marks,
 * and ways with arrows between cities. It also covers centring on the saved destination, drag
 * limits, and choosing a destination by tapping a node. The "screen" command returns text that
 * lists shown object paths, and "where" returns a position as text ending in a newline.
 */
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
	const string Node = "Canvas/Map/Content/CityNode(Clone)";

	[Fact]
	public void OpeningShowsNodesMarksWaysAndCentresOnTheSavedDestination ()
	{
		string screen = Do ("screen");
		Assert.Equal ("(210, -310, 0)", Host.Find (Node + "[1]").transform.localPosition.ToString ());
		Assert.Contains (Node + "[0]/Current", screen);
		Assert.Contains (Node + "[1]/Selected", screen);
		Assert.Contains (Node + "[2]/Locked", screen);
		Assert.DoesNotContain (Node + "[4]/Locked", screen);
		Assert.Contains ("Way(Clone)[0]/Arrow", screen);
		Assert.DoesNotContain ("Way(Clone)[2]/", screen);
		// The first way starts at the first node's position.
		Assert.Equal (Do ("where " + Node + "[0]"), Do ("where Canvas/Map/Content/Ways/Way(Clone)[0]"));
		Assert.Equal (570.1f, Get<RectTransform> ("Canvas/Map/Content/Ways/Way(Clone)[0]").sizeDelta.y, 1);

		// Selecting node 4 and rebuilding the map through the garage centres the content on that
		// node after 1.5 s.
		Do ("press " + Node + "[4] OnClick", "press Game OnGarageClick", "press Game OnGarageClose", "wait 1.5");
		Assert.Contains (Node + "[4]/Selected", Do ("screen"));
		Assert.Equal ("(-240, 960, 0)\n", Do ("where " + Node + "[4]"));
		// The map content holds six children, the Ways container among them, and that container
		// holds ten ways.
		Assert.Equal (6, Host.Find ("Canvas/Map/Content").transform.childCount);
		Assert.Equal (10, Host.Find ("Canvas/Map/Content/Ways").transform.childCount);
	}

	[Fact]
	public void DragMovesTheContentWithinThePaddedBounds ()
	{
		// Vertical dragging only: the 50-unit horizontal part is ignored and y rises by 100, from
		// 960 to 1060. Large drags stop at 270 and at 3060.
		Assert.Equal ("(0, 1060, 0)\n", Do ("drag Canvas/Map 50 100", "where Canvas/Map/Content"));
		Assert.Equal ("(0, 270, 0)\n", Do ("drag Canvas/Map 0 -5000", "where Canvas/Map/Content"));
		Assert.Equal ("(0, 3060, 0)\n", Do ("drag Canvas/Map 0 5000", "where Canvas/Map/Content"));
		Get<MapController> ("Canvas/Map").AffectX = true;
		Assert.Equal ("(500, 3060, 0)\n", Do ("drag Canvas/Map 500 0", "where Canvas/Map/Content"));
		// With AffectX on, x moves as well, but 500 + 1000 stops at 780 and -2000 stops at 330.
		Assert.Equal ("(780, 3060, 0)\n", Do ("drag Canvas/Map 1000 0", "where Canvas/Map/Content"));
		Assert.Equal ("(330, 3060, 0)\n", Do ("drag Canvas/Map -2000 0", "where Canvas/Map/Content"));
	}

	[Fact]
	public void TappingAConnectedCityMakesItTheDestination ()
	{
		string screen = Do ("press " + Node + "[4] OnClick", "screen");
		Assert.Contains (Node + "[4]/Selected", screen);
		Assert.DoesNotContain (Node + "[1]/Selected", screen);
		Assert.Contains ("Way(Clone)[1]/Arrow", screen);
		Assert.Contains ("Way(Clone)[2]/Normal", screen);
		Assert.DoesNotContain ("Way(Clone)[8]/", screen);
		// Tapping node 4 marks it Selected and saves 5 as SelectedCity.
		Assert.Equal (5, PlayerPrefs.GetInt ("SelectedCity"));
	}

	[Fact]
	public void TappingTheCurrentCityChangesNothingAndALockedOneSelectsANeighbour ()
	{
		string screen = Do ("screen");
		// Tapping the current city leaves the screen text identical.
		Assert.Equal (screen, Do ("press " + Node + "[0] OnClick", "screen"));
		PlayerPrefs.SetInt ("CurrentCity", 3);
		// Reopening through the garage rebuilds the map from the changed CurrentCity. Tapping then
		// picks a neighbour instead: node 4 gives node 3, and node 0 gives node 1.
		Do ("press Game OnGarageClick", "press Game OnGarageClose");
		Assert.Contains (Node + "[3]/Selected", Do ("press " + Node + "[4] OnClick", "screen"));
		Assert.Contains (Node + "[1]/Selected", Do ("press " + Node + "[0] OnClick", "screen"));

		Get<CityInfoController> (Node + "[2]").GetCityInfo ().ConnectedWith = new [] { "city4" };
		// The selection still follows connections that are changed at run time on node 2's city
		// info.
		Assert.Contains (Node + "[3]/Selected", Do ("press " + Node + "[4] OnClick", "screen"));
	}
}
