/*
 * Drives the freshly loaded scene with the host's text commands and checks side effects. These are
 * the analytics events and their properties over a level and the garage, the button press scale,
 * the blinking stop sign, and result lines that fade in one after another. It also checks that the
 * garage button icon follows the chosen train, and that a zombie wanders, stops and dies when the
 * camera touches it, then wanders again. The waits are in game seconds, and the base class fixes
 * the random seed, so the ranges asserted here stay repeatable.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EffectsTests : GameTest
{
	/// <summary>
	/// The map's garage button, used both as the press-scale target and as the icon that shows the
	/// chosen train.
	/// </summary>
	const string Button = "Canvas/Map/GarageButton";

	/// <summary>
	/// Takes the first recorded event with that name, so later duplicates are ignored: of the three
	/// level_station_miss events only the first, with current_number 1, is read. First throws when
	/// no such event was recorded.
	/// </summary>
	static object Prop (string name, string key) => Amplitude.Instance.Events.First (e => e.name == name).properties [key];

	static void WaitFor (string path)
	{
		// Polls in 0.02-second steps for at most 5000 steps, which is 100 game seconds, and
		// returns quietly on timeout so that the assertions after it fail instead.
		for (int i = 0; i < 5000 && !Shown (path); i++) {
			Do ("wait 0.02");
		}
	}

	[Fact]
	public void LevelAndGarageSendTheirEvents ()
	{
		// Boards only at the first stop and then holds full throttle, so the later stations are
		// driven past, giving the three level_station_miss events.
		StartAndBoard ();
		Do ("press Train SetTargetSpeed 1");
		WaitFor ("Canvas/Results");
		// The whole event stream must match in this exact order, tutorial events included.
		Assert.Equal (new [] { "level_start", "tutor_start", "level_station_ok", "tutor_station", "tutor_movement", "level_station_miss", "level_station_miss", "level_station_miss", "level_finished", "tutor_finished" }, Events);
		Assert.Equal ("train1", Prop ("level_start", "train"));
		Assert.Equal (3, Prop ("level_station_ok", "total_number"));
		Assert.Equal (1, Prop ("level_station_miss", "current_number"));
		Assert.Equal ("city2", Prop ("level_finished", "city"));
		Assert.Equal (0, Prop ("tutor_finished", "rewards"));

		// Enough coins for the purchase. The commands claim the result, open the garage, press the
		// second train card and then the first parameter row.
		Coins = 5000;
		Do ("press Canvas/Results OnClaimButton", "press Game OnGarageClick", "press Canvas/Garage/Trains/TrainCard(Clone)[1] OnButtonClick", "press Canvas/Garage/Params/ParamRow(Clone)[0] OnClick");
		Assert.Equal ("train2", Prop ("unity_request", "type"));
		Assert.Equal ("train2", Prop ("button_train", "train"));
		Assert.Equal ("train2", Prop ("unity_show", "type"));
		// The characteristic property holds the enum value itself, not its name as text.
		Assert.Equal (TrainInfo.ParamType.Engine, Prop ("button_upgrade", "characteristic"));
	}

	[Fact]
	public void ButtonSignCountersLinesAndTrainIconAnimate ()
	{
		Transform button = Host.Find (Button).transform;
		Do ("down " + Button, "wait 0.3");
		// Held down for 0.3 s, the button shrinks to 0.8 scale, compared to three decimal places.
		// Released, it returns to 1.
		Assert.Equal (0.8f, button.localScale.x, 3);
		Do ("up " + Button, "wait 0.3");
		Assert.Equal (1f, button.localScale.x, 3);

		Do ("press Game OnPlayClick", "wait 1", "press Train TryToggleDoors", "wait 0.2");
		// 0.2 s after the doors open, the on-board counter is only part way to its total, so it
		// counts up rather than jumping.
		Assert.InRange (int.Parse (Text ("Canvas/Cabin/OnBoard")), 1, 40);
		Do ("wait 3", "press Train TryToggleDoors", "wait 1");
		Assert.Equal ("100", Text ("Canvas/Cabin/OnBoard"));

		Do ("press Train SetTargetSpeed 1");
		WaitFor ("Canvas/Cabin/StopSign");
		Image sign = Get<Image> ("Canvas/Cabin/StopSign");
		Do ("wait 1");
		// The stop sign blinks: nearly transparent one second after it appears, nearly opaque a
		// second later.
		Assert.True (sign.color.a < 0.1f);
		Do ("wait 1");
		Assert.True (sign.color.a > 0.9f);

		WaitFor ("Canvas/Results");
		Do ("wait 0.2");
		// 0.2 s after the results show, the Passengers line is mid-fade while the Stations line
		// has not started.
		Assert.InRange (Get<CanvasGroup> ("Canvas/Results/Left/Passengers").alpha, 0.1f, 0.9f);
		Assert.Equal (0, Get<CanvasGroup> ("Canvas/Results/Left/Stations").alpha);
		Do ("press Canvas/Results OnClaimButton", "wait 1");
		Assert.Equal ("3", Text ("Canvas/Results/Left/Stations/Value"));

		Assert.Equal ("train1", Get<Image> (Button).sprite.name);
		Do ("press Game OnGarageClick", "press Canvas/Garage/Trains/TrainCard(Clone)[1] OnButtonClick", "press Game OnGarageClose");
		// Choosing the second card and closing the garage swaps the garage button sprite from
		// train1 to train2.
		Assert.Equal ("train2", Get<Image> (Button).sprite.name);
	}

	[Fact]
	public void AButtonThatIsNotInteractableDoesNotShrink ()
	{
		Get<Button> (Button).interactable = false;
		Do ("down " + Button, "wait 0.3");
		// Compared exactly against 1, because no shrink animation may start on a button that is
		// not interactable.
		Assert.Equal (1f, Host.Find (Button).transform.localScale.x);
	}

	[Fact]
	public void ZombieWandersDiesOnTheCameraAndWandersAgain ()
	{
		Transform zombie = Host.Find ("Zombie").transform;
		Animator animator = Get<Animator> ("Zombie");
		Do ("wait 3");
		Assert.True (animator.GetBool ("Move"));
		Vector3 from = zombie.position;
		Do ("wait 0.5");
		Vector3 at = zombie.position;
		Quaternion look = Quaternion.LookRotation (at - from, Vector3.up), turned = zombie.rotation;
		// The zombie has left x = 0, stays on the ground plane, and faces its way of travel. The
		// absolute quaternion dot product near 1 means the two rotations match, since q and -q are
		// the same rotation.
		Assert.True (at.x != 0 && at.y == 0 && Mathf.Abs (look.x * turned.x + look.y * turned.y + look.z * turned.z + look.w * turned.w) > 0.99f);
		Do ("touch Zombie MainCamera", "wait 0.5");
		Assert.False (animator.GetBool ("Move"));
		Assert.True (animator.GetBool ("Death"));
		// Touched by the camera, it stops in place with the death flag set. Four seconds later it
		// has moved again.
		Assert.Equal (at, zombie.position);
		Do ("wait 4");
		Assert.NotEqual (at, zombie.position);
	}
}
