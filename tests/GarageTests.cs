/*
 * Checks the garage screen in the freshly loaded scene. It covers the train cards with their
 * stats, wagon text, lock marks and current mark, and buying or choosing a train and how that
 * moves the mark, the coins and the map icon. It also covers a video unlock that lasts for one
 * ride, parameter upgrades with their price, bar and max-level hiding, and the popup when coins
 * run short. The "ads" command changes how video offers behave: with "ads 1 1" a video unlock or
 * bonus takes effect, with "ads 1 0" it does not, and "ads 0 0" swaps the video lock for a money
 * lock.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GarageTests : GameTest
{
	/// <summary>
	/// Prefixes left open, so a sibling index among the cloned cards or rows and "]" are appended.
	/// </summary>
	const string C = "Canvas/Garage/Trains/TrainCard(Clone)[", P = "Canvas/Garage/Params/ParamRow(Clone)[", Popup = "Canvas/Popup/Panel/";

	/// <summary>
	/// Lists, in this fixed order, which of the five marker children are active on a card, joined
	/// by commas. The result is an empty string when none are active.
	/// </summary>
	static string Marks (int card) => string.Join (",", new [] { "PriceLabel", "LockIconMoney", "SecondLockImage", "VideoLock", "Mark" }.Where (m => Shown (C + card + "]/" + m)));

	static float Bar (int row) => Get<Image> (P + row + "]/Bar").fillAmount;

	[Fact]
	public void CardsShowEachTrainWithItsLockAndTheCurrentMark ()
	{
		Do ("press Game OnGarageClick");
		// The second card's Engine, Stop, Brake and Capacity texts and its price, joined by
		// spaces.
		Assert.Equal ("5 2 5 175 5000", string.Join (" ", new [] { "Engine", "Stop", "Brake", "Capacity", "PriceLabel/Price" }.Select (t => Text (C + "1]/" + t))));
		Assert.Equal ("2+<color=#00ff00>1</color>+<color=#ff00ff>0</color>", Text (C + "1]/Wagon"));
		Assert.Equal ("train2", Get<Image> (C + "1]/Logo").sprite.name);
		Assert.Equal ("Mark", Marks (0));
		Assert.Equal ("PriceLabel,VideoLock", Marks (1));
		Assert.Equal ("PriceLabel,SecondLockImage", Marks (2));
		// Marks are rebuilt only when the garage opens again, hence the second OnGarageClick after
		// changing the ad state.
		Do ("ads 0 0", "press Game OnGarageClick");
		Assert.Equal ("PriceLabel,LockIconMoney", Marks (1));
	}

	[Fact]
	public void BuyingAndChoosingATrainMovesTheMarkAndTheIcon ()
	{
		Coins = 1000000;
		Do ("press Game OnGarageClick", "press " + C + "2] OnButtonClick");
		// After buying the third train the coins read 0, and its Engine row price becomes 4500.
		Assert.Equal (0, Coins);
		Assert.Equal ("Mark", Marks (2));
		Assert.Equal ("", Marks (0));
		Assert.Equal ("4500", Text (P + "0]/Price"));
		// Choosing a train already owned moves the mark without charging: the coins are still 0 at
		// the end.
		Do ("press " + C + "0] OnButtonClick");
		Assert.Equal ("Mark", Marks (0));
		Assert.DoesNotContain ("Mark", Marks (2));
		Do ("press " + C + "2] OnButtonClick", "press Game OnGarageClose");
		Assert.Equal (0, Coins);
		Assert.Equal ("train3", Get<Image> ("Canvas/Map/GarageButton").sprite.name);
	}

	[Fact]
	public void VideoUnlocksATrainForTheNextRideOnly ()
	{
		Do ("ads 1 0", "press Game OnGarageClick", "press " + C + "1] OnButtonClick");
		Assert.Equal ("Mark", Marks (0));
		Do ("ads 1 1", "press " + C + "1] OnButtonClick");
		Assert.Equal ("", Marks (0));
		// EndsWith, because PriceLabel and other markers may stay shown beside the moved Mark.
		Assert.EndsWith ("Mark", Marks (1));
		Do ("press Game OnGarageClose");
		StartAndBoard ();
		Do ("wait 1");
		// The next ride loads 175 passengers, the second train's Capacity shown in the card check
		// above.
		Assert.Equal ("175", Text ("Canvas/Cabin/OnBoard"));
		Assert.Equal (1, PlayerPrefs.GetInt ("CurrentTrain"));
	}

	[Fact]
	public void UpgradesTakeThePriceAndHideAtMaxLevel ()
	{
		Coins = 1400;
		Do ("press Game OnGarageClick", "press " + P + "1] OnClick");
		// The Stop upgrade costs 200, leaving 1200 coins, and the next one costs 300. The three
		// presses after it cost 300 + 400 + 500 = 1200, which leaves 0 and reaches the top level.
		Assert.Equal (1200, Coins);
		Assert.Equal ("Stop 300", Text (P + "1]/Label") + " " + Text (P + "1]/Price"));
		Assert.Equal (2f / 6, Bar (1), 3);
		Do ("press " + P + "1] OnClick", "press " + P + "1] OnClick", "press " + P + "1] OnClick");
		Assert.Equal (0, Coins);
		// At max level the Stop row hides its video upgrade while the Engine row still shows one.
		// With 600 coins and the garage reopened, only the Engine row's Upgrade button shows.
		Assert.True (Shown (P + "0]/UpgradeByVideo"));
		Assert.False (Shown (P + "1]/UpgradeByVideo"));
		Coins = 600;
		Do ("press Game OnGarageClick");
		Assert.True (Shown (P + "0]/Upgrade"));
		Assert.False (Shown (P + "1]/Upgrade"));
	}

	[Fact]
	public void WithoutCoinsAnUpgradeAsksForAVideoOrSaysThereIsNotEnough ()
	{
		Do ("press Game OnGarageClick", "press " + P + "0] OnClick");
		Assert.Equal ("Watch a video to upgrade?", Text (Popup + "Message"));
		Do ("press Canvas/Popup OnOkClick");
		// With the default ad state, accepting the video upgrade raises the Engine level, so the
		// price moves from 400, still shown after a cancel in the popup test, to 500. An
		// unfinished video leaves it at 500.
		Assert.Equal ("500", Text (P + "0]/Price"));
		Do ("ads 1 0", "press " + P + "0] OnClick", "press Canvas/Popup OnOkClick");
		Assert.Equal ("500", Text (P + "0]/Price"));
		Do ("ads 0 0", "press Game OnGarageClick", "press " + P + "0] OnClick");
		// With video offers turned off, the Upgrade button becomes non-interactable and pressing
		// it reports that coins are short.
		Assert.False (Get<Button> (P + "0]/Upgrade").interactable);
		Assert.Equal ("Not enough coins", Text (Popup + "Message"));
		Assert.Equal ("500", Text (P + "0]/Price"));
	}

	[Fact]
	public void VideoBonusFillsTheParamUntilTheCardsAreShownAgain ()
	{
		Do ("ads 1 0", "press Game OnGarageClick", "press " + P + "0] OnBonusClick");
		Assert.Equal (3f / 11, Bar (0), 3);
		Do ("ads 1 1", "press " + P + "0] OnBonusClick");
		Assert.Equal (10f / 11, Bar (0), 3);
		Do ("press Game OnGarageClick");
		// The video bonus fills the bar only for display: 3/11 stays 3/11 on an unfinished video
		// and jumps to 10/11 on a finished one. Reopening the garage shows 3/11 again.
		Assert.Equal (3f / 11, Bar (0), 3);
	}

	[Fact]
	public void PopupShowsAMessageWithOneButtonOrAConfirm ()
	{
		Do ("press Game OnGarageClick", "press " + C + "2] OnButtonClick");
		Assert.Equal ("Not enough coins", Text (Popup + "Message"));
		// A message popup has only the OK button, and OK hides the popup without choosing the
		// unaffordable train.
		Assert.False (Shown (Popup + "Cancel"));
		Do ("press Canvas/Popup OnOkClick");
		Assert.False (Shown ("Canvas/Popup"));
		Assert.Equal ("Mark", Marks (0));
		Do ("press " + P + "0] OnClick");
		Assert.True (Shown (Popup + "Cancel"));
		Do ("press Canvas/Popup OnCloseClick");
		Assert.False (Shown ("Canvas/Popup"));
		// The upgrade confirm adds Cancel. Closing it performs no upgrade, so the Engine price
		// stays 400.
		Assert.Equal ("400", Text (P + "0]/Price"));
	}
}
