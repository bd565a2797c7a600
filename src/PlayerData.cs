using System;
using Zenject;

/// <summary>
/// The player's choices, stored through IDataManager as index + 1 (0 means none).
/// </summary>
public class PlayerData
{
	[Inject]
	private IDataManager _data;
	[Inject]
	private CitiesCollection _cities;
	[Inject]
	private TrainsCollection _trains;

	public CityInfo GetCurrentCity ()
	{
		// Falls back to the first city when nothing valid is stored; throws if Cities is empty.
		return GetCity (Data.Params.CurrentCity) ?? _cities.Cities [0];
	}

	public void SetCurrentCity (CityInfo city)
	{
		// A city not in Cities stores 0, which is read back as none; the third city stores 3.
		_data.SetInt (Data.Params.CurrentCity, Array.IndexOf (_cities.Cities, city) + 1);
	}

	public CityInfo GetSelectedCity ()
	{
		return GetCity (Data.Params.SelectedCity);
	}

	public void SetSelectedCity (CityInfo city)
	{
		_data.SetInt (Data.Params.SelectedCity, Array.IndexOf (_cities.Cities, city) + 1);
	}

	public TrainInfo GetCurrentTrain ()
	{
		int index = _data.GetInt (Data.Params.CurrentTrain) - 1;
		if (index >= 0 && index < _trains.Trains.Length && _trains.Trains [index].IsUnlocked) {
			return _trains.Trains [index];
		}
		// A stored train that is locked or out of range gives the first unlocked train, or null if
		// no train is unlocked.
		return Array.Find (_trains.Trains, train => train.IsUnlocked);
	}

	public void SetCurrentTrain (TrainInfo train)
	{
		_data.SetInt (Data.Params.CurrentTrain, Array.IndexOf (_trains.Trains, train) + 1);
	}

	public void CheckAndResetCurrentPlayer ()
	{
		SetCurrentCity (GetCurrentCity ());
		SetSelectedCity (GetSelectedCity ());
		SetCurrentTrain (GetCurrentTrain ());
	}

	public void ClearUnlockedByVideoTrains ()
	{
		foreach (TrainInfo train in _trains.Trains) {
			train.ClearUnlockByVideo ();
		}
	}

	public bool IsTutorialShown ()
	{
		return _data.GetInt (Data.Params.TutorialShown) == 1;
	}

	public void SetTutorialShown ()
	{
		_data.SetInt (Data.Params.TutorialShown, 1);
	}

	private CityInfo GetCity (Data.Params key)
	{
		int index = _data.GetInt (key) - 1;
		return index >= 0 && index < _cities.Cities.Length ? _cities.Cities [index] : null;
	}
}
