using System.Collections.Generic;
using Dordevel;
using UnityEngine;
using Zenject;

/// <summary>
/// The flow between the screens: the map at start, a level on Play, its result, the map again from
/// the destination; and the garage with a card per train and a row per param of the current train.
/// </summary>
public class GameController : MonoBehaviour
{
	public MapController Map;
	public TrainController Train;
	public CabinController Cabin;
	public ResultsController Results;
	public GameObject Garage;
	public Transform TrainCards;
	public Transform TrainParams;

	[Inject]
	private DiContainer _container;
	[Inject]
	private PlayerData _player;
	[Inject]
	private IDataManager _playerData;
	[Inject]
	private TrainsCollection _trains;

	private CityInfo _destination;
	private readonly List<TrainInfoController> _cards = new List<TrainInfoController> ();
	private readonly List<TrainParamController> _params = new List<TrainParamController> ();

	private void Start ()
	{
		OpenMap ();
	}

	private void OpenMap ()
	{
		Cabin.gameObject.SetActive (false);
		Garage.SetActive (false);
		Map.gameObject.SetActive (true);
		Map.Init ();
	}

	public void OnPlayClick ()
	{
		_destination = _player.GetSelectedCity ();
		Map.gameObject.SetActive (false);
		Cabin.gameObject.SetActive (true);
		Train.Init (_player.GetCurrentTrain (), Cabin, _destination, OnLevelFinished, Cabin.ShowMessage);
	}

	private void OnLevelFinished (TrainController.GameResult result)
	{
		Train.StopAllSounds ();
		// Read before adding, so Results gets the old total and the gain; for example, 40 stored
		// plus 12 loaded stores 52.
		int experience = _playerData.GetInt (Data.Params.Experience);
		_playerData.SetInt (Data.Params.Experience, experience + result.PassengersLoaded);
		Results.Show (result, experience, result.PassengersLoaded, () => {
			Results.Hide ();
			// The destination becomes the current city only once the results are closed.
			_player.SetCurrentCity (_destination);
			OpenMap ();
		});
	}

	public void OnGarageClick ()
	{
		Map.gameObject.SetActive (false);
		Garage.SetActive (true);
		for (int i = 0; i < _trains.Trains.Length; i++) {
			// Cards are made only when fewer exist than trains, and they are reused on later
			// visits.
			if (_cards.Count <= i) {
				_cards.Add (Create<TrainInfoController> (TrainCards));
			}
			_cards [i].Init (_trains.Trains [i], OnTrainChoosed);
		}
		ShowParams ();
	}

	public void OnGarageClose ()
	{
		OpenMap ();
	}

	private void OnTrainChoosed (TrainInfo train)
	{
		_player.SetCurrentTrain (train);
		for (int i = 0; i < _cards.Count; i++) {
			_cards [i].Init (null, OnTrainChoosed);
		}
		ShowParams ();
	}

	private void ShowParams ()
	{
		TrainInfo train = _player.GetCurrentTrain ();
		bool isVideoLoaded = DordevelLocator.getPlugin ().IsRewardedVideoLoaded;
		for (int i = 0; i < train.Params.Length; i++) {
			if (_params.Count <= i) {
				_params.Add (Create<TrainParamController> (TrainParams));
			}
			// Each row gets ShowParams as its callback, which redraws every row with the current
			// coins.
			_params [i].Init (train.Params [i], _playerData.GetInt (Data.Params.Coins), ShowParams);
			_params [i].SetCanUpgradeByVideo (isVideoLoaded);
			if (isVideoLoaded) {
				_params [i].SetCanAddBonus ();
			}
		}
	}

	private T Create<T> (Transform parent) where T : Component
	{
		// Each Resolve copies the bound prefab, since GameInstaller binds these types without
		// AsSingle.
		T item = _container.Resolve<T> ();
		item.transform.SetParent (parent);
		return item;
	}
}
