/*
 * Results screen after a run. Show animates experience from the previous total to the new one and
 * reveals the left column rows at one-second steps, from 0 to 3 seconds. When the reward is
 * positive and a rewarded video is loaded, a right column offers the reward plus a 50% bonus, and
 * the bonus button plays the video before closing. Each close path runs the callback given to
 * Show.
 */
using System;
using UnityEngine;
using Zenject;

public class ResultsController : MonoBehaviour
{
	public GameObject RightPane;
	public GameObject ButtonGray;
	public GameObject ButtonGreen;

	public ResultLine PassengersCount;
	public ResultLine PassedStationsCount;
	public ResultLine RewardCount;
	public ResultLine ClaimButton;
	public ResultLine ClaimButton1;

	public ResultLine PassengersCountRight;
	public ResultLine PassedStationsCountRight;
	public ResultLine RewardCountRight;
	public ResultLine ClaimButtonRight;
	public TextCounterView Experience;

	[Inject]
	private IDataManager _playerData;

	private int _rewardBonus;
	private Action _onClose;

	public void Show (TrainController.GameResult result, int expBefore, int exp, Action onClose)
	{
		_onClose = onClose;
		gameObject.SetActive (true);
		Experience.ForceSetValue (expBefore);
		// exp is the gain, so the counter ends at expBefore + exp.
		Experience.SetValue (exp + expBefore);
		PassengersCount.Show (result.PassengersLoaded, 0);
		PassedStationsCount.Show (result.StationsPassed, 1);
		RewardCount.Show (result.Reward, 2);
		ClaimButton.Show (0, 3);
		ClaimButton1.Show (0, 3);

		if (result.Reward > 0 && Dordevel.DordevelLocator.getPlugin ().IsRewardedVideoLoaded) {
			RightPane.SetActive (true);
			// Rounded up: a reward of 5 gives a bonus of ceil(2.5) = 3, shown as 8 in the right
			// column.
			_rewardBonus = Mathf.CeilToInt (result.Reward * 0.5f);
			PassengersCountRight.Show (result.PassengersLoaded, 0);
			PassedStationsCountRight.Show (result.StationsPassed, 1);
			RewardCountRight.Show (result.Reward + _rewardBonus, 2);
			ClaimButtonRight.Show (0, 3);
			ButtonGray.SetActive (true);
			ButtonGreen.SetActive (false);
			Analytics.LogEvent ("unity_request", "type", "x2", "bonus", _rewardBonus);
		} else {
			RightPane.SetActive (false);
			ButtonGray.SetActive (false);
			ButtonGreen.SetActive (true);
		}
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
	}

	public void OnClaimButton ()
	{
		if (_onClose != null) {
			_onClose ();
		}
	}

	public void OnBonusClaimButton ()
	{
		if (Dordevel.DordevelLocator.getPlugin ().IsRewardedVideoLoaded) {
			Analytics.LogEvent ("unity_show", "type", "x2", "bonus", _rewardBonus);
			Dordevel.DordevelLocator.getPlugin ().ShowRewardedVideoAd (isCompleted => {
				if (isCompleted) {
					// Coins are added only when the video finished; the screen closes either way.
					_playerData.SetInt (Data.Params.Coins, _playerData.GetInt (Data.Params.Coins) + _rewardBonus);
				}

				if (_onClose != null) {
					_onClose ();
				}
			});
		} else {
			// If the video is no longer loaded, the bonus is skipped and the screen just closes.
			if (_onClose != null) {
				_onClose ();
			}
		}
	}
}
