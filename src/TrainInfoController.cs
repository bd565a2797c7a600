/*
 * Fills one train card from a TrainInfo and handles its button. Init shows the lock, price and
 * video-lock icons, the train's parameters and capacity, and marks the player's current train. A
 * click then chooses the train, unlocks it by video, or buys it with coins, and passes it to the
 * callback given to Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Dordevel;

public class TrainInfoController : MonoBehaviour
{
    
    public Text Engine;
    public Text Stop;
    public Text Brake;
    public Text Wagon;
    public Text Price;
    public Text Capacity;

    public Image TrainLogo;

    public GameObject LockIconMoney;
    public GameObject PriceLabel;
    public GameObject MarkIcon;

    public GameObject SecondLockImage;
    public GameObject SecondTrainVideoLock;

    private TrainInfo _info;

	private Action<TrainInfo> _onChoosed;

	[Inject]
	private PopupController _popup;
	[Inject]
	private IDataManager _playerData;
	[Inject]
	private PlayerData _player;

	public void Init (TrainInfo info, Action<TrainInfo> onChoosed)
	{
		// A null info keeps the stored train, so a refresh can pass null after a first real Init.
		if (info != null) {
			_info = info;
		}
		_info.ClearBonus ();
		_onChoosed = onChoosed;

		bool isUnlocked = _info.IsUnlocked;

		PriceLabel.SetActive (!isUnlocked);
		LockIconMoney.SetActive (!isUnlocked);

		SecondLockImage.SetActive (false);
		// A price of exactly 1000000 swaps the coin lock for the second lock image.
		if (_info.PriceInCoins == 1000000) {
			LockIconMoney.SetActive (false);
			SecondLockImage.SetActive (!isUnlocked);
		}

        SecondTrainVideoLock.SetActive(_info.CanChooseByVideo() && DordevelLocator.getPlugin().IsRewardedVideoLoaded);
        // The coin lock is hidden while the video lock shows, so at most one of those two icons is
        // visible.
        LockIconMoney.SetActive(LockIconMoney.activeSelf && !SecondTrainVideoLock.activeSelf);

        if (SecondTrainVideoLock.activeSelf) {
			Analytics.LogEvent ("unity_request", "type", "train2");
		}

		Price.text = _info.PriceInCoins.ToString ();
		Engine.text = _info.GetParam (TrainInfo.ParamType.Engine).Value.ToString ();
		Stop.text = _info.GetParam (TrainInfo.ParamType.Stop).Value.ToString ();
		Brake.text = _info.GetParam (TrainInfo.ParamType.Brakes).Value.ToString ();
		// Regular, medium and big wagon counts joined with '+', the last two in rich-text colours.
		Wagon.text =
			string.Format ("{0}+<color=#00ff00>{1}</color>+<color=#ff00ff>{2}</color>",
				_info.GetParam (TrainInfo.ParamType.WagonsRegular).Value,
				_info.GetParam (TrainInfo.ParamType.WagonsMedium).Value,
				_info.GetParam (TrainInfo.ParamType.WagonsBig).Value);

		Capacity.text = _info.GetMaxPassengersCount ().ToString ();

		MarkIcon.SetActive (_player.GetCurrentTrain ().Equals (_info));
		TrainLogo.sprite = _info.Logo;
	}

	public void MarkTrain (bool selected)
	{
		MarkIcon.SetActive (selected);
	}

	public void OnButtonClick ()
	{
		Analytics.LogEvent ("button_train", "train", _info.Title);
		// A train that allows video unlock uses the video instead of coins, and is chosen only if
		// the video completes.
		if (!_info.IsUnlocked) {
			if (_info.CanChooseByVideo ()) {
				Analytics.LogEvent ("unity_show", "type", "train2");
				DordevelLocator.getPlugin ().ShowRewardedVideoAd (result => {
					if (result) {
						_info.UnlockByVideo ();
						ChooseTrain ();
					}
				});
			} else {
				int coins = _playerData.GetInt (Data.Params.Coins);
				// An exact balance is enough: 500 coins buy a 500-coin train and leave 0; coins
				// are deducted after Unlock.
				if (coins >= _info.PriceInCoins) {
					_info.Unlock ();
					_playerData.SetInt (Data.Params.Coins, coins - _info.PriceInCoins);
					ChooseTrain ();
				} else {
					_popup.Show (Localizator.s ("not_enough_money", SystemLanguage.Unknown));
				}
			}
		} else {
			ChooseTrain ();
		}
	}

	private void ChooseTrain ()
	{
		if (_onChoosed != null) {
			_onChoosed (_info);
		}
	}
}
