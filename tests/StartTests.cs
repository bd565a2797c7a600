/*
 * Checks that the map shows city nodes with titles and the current mark, and that after boarding
 * the throttle moves the world more than 20 units in five seconds.
 */
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void MapShowsANodePerCityAndPlayDrivesTheWorld ()
	{
		string screen = Do ("screen");
		Assert.Contains ("CityNode(Clone)[4]/Title: Oakdale", screen);
		Assert.Contains ("CityNode(Clone)[0]/Current", screen);

		StartAndBoard ();
		Do ("press Train SetTargetSpeed 1", "wait 5");
		Assert.True (Get<WorldController> ("World").transform.position.z < -20);
		Assert.EndsWith (" m", Text ("Canvas/Cabin/Distance"));
	}
}
