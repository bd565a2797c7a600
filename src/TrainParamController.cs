/*
 * Drives one upgrade row for a train parameter. Init stores the param, works out whether it is
 * maxed and whether the given coins cover its price, fills the label, bar and price, and resets
 * the video and bonus buttons. SetCanUpgradeByVideo and SetCanAddBonus then switch on extra
 * options. Clicks spend coins or play a rewarded video, then call onPlus so the owner can refresh.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Zenject;

public class TrainParamController : MonoBehaviour
{
	public Text Label;
	public Text Value;
	public Text Price;
	public Text BonusText;
	public Image ValueBar;
	public GameObject UpgradeButton;
	public GameObject UpgradeByVideoButton;
	public GameObject BonusButton;

	private Action _onPlus;

	private bool _hasMoney;
	private bool _canUpgradeByVideo;
	private bool _reachMaxLevel;

	private TrainInfo.Param _param;

	[Inject]
	private PopupController _popup;

	[Inject]
	private IDataManager _playerData;

	public void Init (TrainInfo.Param param, int coins, Action onPlus)
	{
		// A null callback keeps the earlier one, so later Init calls may omit it.
		if (onPlus != null) {
			_onPlus = onPlus;
		}

		_param = param;
		int cost = param.GetPrice ();
		// These flags are computed once per Init; the button logic and OnClick use them until the
		// next Init.
		_reachMaxLevel = param.Value >= param.MaxValue;
		_hasMoney = coins >= cost;

		Label.text = Dordevel.LocalizeText.FirstLetterToUpper (Dordevel.Localizator.s (param.Id.ToString ().ToLower (), SystemLanguage.Unknown));
		Value.gameObject.SetActive (false);
		// The bar fill counts the bonus and divides by MaxValue + 1: value 3, bonus 1 and max 4
		// give 4/5 = 0.8, and a maxed param with no bonus also gives 4/5.
		ValueBar.fillAmount = (param.Value * 1f + param.Bonus) / (param.MaxValue + 1);
		Price.text = cost.ToString ();
		SetCanUpgradeByVideo (false);
		BonusButton.SetActive (false);
	}

	public void SetCanUpgradeByVideo (bool canUpgradeByVideo = true)
	{
		_canUpgradeByVideo = canUpgradeByVideo;

		// Coins take priority over video; with neither, the coin button stays visible but
		// disabled. A maxed param hides both upgrade buttons.
		if (_hasMoney) {
			UpgradeButton.SetActive (!_reachMaxLevel);
			UpgradeByVideoButton.SetActive (false);
			UpgradeButton.GetComponent<UnityEngine.UI.Button> ().interactable = true;
		} else if (_canUpgradeByVideo) {
			UpgradeButton.SetActive (false);
			UpgradeByVideoButton.SetActive (!_reachMaxLevel);
			Analytics.LogEvent ("unity_request", "type", "upgrade", "bonus", _param.Id);
		} else {
			UpgradeButton.SetActive (!_reachMaxLevel);
			UpgradeByVideoButton.SetActive (false);
			UpgradeButton.GetComponent<UnityEngine.UI.Button> ().interactable = false;
		}
	}

	public TrainInfo.Param GetParam ()
	{
		return _param;
	}

	public void SetCanAddBonus ()
	{
		// The text receives the missing levels, MaxValue - Value, as its format argument.
		BonusText.text = string.Format (Localizator.s ("bonus_video", SystemLanguage.Unknown), _param.MaxValue - _param.Value);
		BonusButton.SetActive (DordevelLocator.getPlugin ().IsRewardedVideoLoaded);
		Analytics.LogEvent ("unity_request", "type", "max_ch", "bonus", _param.Id);
	}

	public void OnBonusClick ()
	{
		BonusButton.SetActive (false);
		if (DordevelLocator.getPlugin ().IsRewardedVideoLoaded) {
			Analytics.LogEvent ("unity_show", "type", "max_ch", "bonus", _param.Id);
			DordevelLocator.getPlugin ().ShowRewardedVideoAd (isComplete => {
				if (!isComplete) {
					return;
				}

				// The bonus equals the gap, so Value + Bonus reaches MaxValue.
				_param.Bonus = _param.MaxValue - _param.Value;
				if (_onPlus != null) {
					_onPlus ();
				}
			});
		}
	}

	public void OnClick ()
	{
		if (_hasMoney) {
			Analytics.LogEvent ("button_upgrade", "characteristic", _param.Id);
			// The price is read before AddLevel, so the player pays the price of the current
			// level.
			_playerData.SetInt (Data.Params.Coins, _playerData.GetInt (Data.Params.Coins) - _param.GetPrice ());
			_param.AddLevel ();
			if (_onPlus != null) {
				_onPlus ();
			}
		} else if (_canUpgradeByVideo && DordevelLocator.getPlugin ().IsRewardedVideoLoaded) {
			// A video upgrade needs confirmation: the popup's OK action plays the video and adds a
			// level only if it completes, and no coins are taken.
			_popup.Show (Localizator.s ("upgrady_by_video", SystemLanguage.Unknown), null, () => {
				Analytics.LogEvent ("unity_show", "type", "upgrade", "bonus", _param.Id);
				DordevelLocator.getPlugin ().ShowRewardedVideoAd (isComplete => {
					if (!isComplete) {
						return;
					}
					_param.AddLevel ();
					if (_onPlus != null) {
						_onPlus ();
					}
				});
			});
		} else {
			_popup.Show (Localizator.s ("not_enough_money", SystemLanguage.Unknown));
		}
	}
}
