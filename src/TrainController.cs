/*
 * Runs one level of the train ride. Init resets every counter, starts the world and lets Update
 * act half a second later. Update then moves the world toward negative z at the current speed,
 * eases that speed toward the target and steps through State values as the train nears, stops at
 * or passes each station. SetTargetSpeed and TryToggleDoors carry player input: opening the doors
 * at a new station pays for the passengers on board and starts loading, and closing them records
 * the load. Once arrivals reach the city's StationsAtWay, FinalizeLevel locks input and
 * ShowResultMessage reports a GameResult to the callback given to Init.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;
using Dordevel;
using Dordevel.Advertising;
using Zenject;
using UnityEngine.UI;

public class TrainController : MonoBehaviour
{
	/// <summary>
	/// SetState ignores a request for the current state, so each case's side effects run once per
	/// transition.
	/// </summary>
	public enum State
	{
		BetweenStations,
		StationApproaching,
		AtStation,
		AtStationStopped,
		AtStationOpenedDoors,
		AtStationLoaded,
		PassedStation
	}
	
	
    [Inject]
    private SoundManager _sound;

	/// <summary>
	/// These start as empty delegates, so TryToggleDoors can invoke them even when nothing is
	/// subscribed.
	/// </summary>
	public Action OnDoorOpened = () => {};
	public Action OnDoorClosed = () => {};
	
	/// <summary>
	/// SetState calls this on every entry to BetweenStations; the default only logs the three
	/// counts.
	/// </summary>
	public Action<int, int, int> BetweenStations = (stationsArrived, stationsNotPassed, stationsAtWay) =>
	{
		Debug.LogFormat("<b>AtStation</b>: stationsArrived = {0}/{2}, stationsNotPassed = {1}", stationsArrived, stationsNotPassed, stationsAtWay);
	};

	private State _state = State.BetweenStations;

	private TrainInfo _info;
	private CabinController _cabin;

	private float _currentSpeed;
	private float _targetSpeed;
	private float _acceleration = 0.2f;
	private float _deceleration = 0.2f;
	/// <summary>
	/// Multiplier on _deceleration. SetTargetSpeed sets it to the train's stop speed for a forced
	/// stop, and Update puts it back to 1 once the train halts.
	/// </summary>
	private float _decelerationRate = 1f;
	private bool _isDoorsOpened;
	/// <summary>
	/// Allows one AddPassengers per stop; it is cleared when the doors first open at a newly
	/// reached station.
	/// </summary>
	private bool _isBeepClicked;
	private bool _tutorMovementSent = false;

	/// <summary>
	/// Station the doors were opened at, or null while travelling. Update clears it once the train
	/// leaves station range, and several checks use null to tell a missed station from a served
	/// one.
	/// </summary>
	private StationController _currentStationAtWhichStopped;
	private StationController _currentPassingStation;
	/// <summary>
	/// Keeps level_station_ok from being logged twice when the train stops again at the same
	/// station.
	/// </summary>
	private StationController _lastLoggedStation;

	private Action<GameResult> _onGameFinished;
	private Action<string> _onMessage;
	private bool _isLevelFinalized = false;

	public class GameResult
	{
		public int PassengersLoaded = 0;
		public int StationsPassed = 0;
		public int Reward = 0;
	}

	[Inject]
	private WorldController _world;
	[Inject]
	private IDataManager _playerData;
	[Inject]
	private IStaticDataManager _constData;
	[Inject]
	private PlayerData _player;

	private Transform _worldTransform;

	/// <summary>
	/// Passengers on board that have not yet been paid for. _allPassengersValue is the delivered
	/// total, and _stationsNotPassed counts first door openings at a station.
	/// </summary>
	private int _loadedValue;
	private int _allPassengersValue;
	private int _stationsArrived;
	private int _stationsNotPassed;

	private Coroutine _loadCoroutine;

	private CityInfo _city;
	private Coroutine _boardingMessageCoroutine;

	/// <summary>
	/// Set when the train halts at a station before the doors open; while set, SetTargetSpeed keeps
	/// the train still until the doors are toggled.
	/// </summary>
	private bool _stopLock = false;
	private bool _isFirstLevels = false;
	private bool _isGameStarted = false;

	string _betweenStationsText;

	private void Awake()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Must run before each level. The early CancelInvoke drops a pending ShowResultMessage or
	/// StartGame from the previous level.
	/// </summary>
	public void Init(TrainInfo info, CabinController cabin, CityInfo city, Action<GameResult> onGameFinished, Action<string> onMessage)
	{
		CancelInvoke();
		_onGameFinished = onGameFinished;
		_onMessage = onMessage;
		_city = city;
		_info = info;
		_cabin = cabin;
		_worldTransform = _world.transform;

		gameObject.SetActive(true);
		_player.ClearUnlockedByVideoTrains();
		_player.CheckAndResetCurrentPlayer();
		_stopLock = false;
		// These three cities use the wider station range in IsTrainAtStation.
		_isFirstLevels = city.Title.Equals("city1") || city.Title.Equals("city2") || city.Title.Equals("city3");
		_worldTransform.position = Vector3.zero;

		_currentSpeed = 0;
		_targetSpeed = 0;
		_isDoorsOpened = false;
		_loadedValue = 0;
		_allPassengersValue = 0;
		_isBeepClicked = false;
		_stationsArrived = 0;
		_stationsNotPassed = 0;
		_tutorMovementSent = false;
		_currentStationAtWhichStopped = null;

		_acceleration = _info.GetAcceleraion();
		_deceleration = _info.GetDecceleraion();

		if (_loadCoroutine != null) StopCoroutine(_loadCoroutine);
		_cabin.AllPassengersText.ForceSetValue(_loadedValue);
		_cabin.PassengersText.ForceSetValue(_allPassengersValue);

		// Integer division, capped by the train's capacity: 1000 passengers over 4 stations gives
		// 250, and a capacity of 200 lowers it to 200. StationsAtWay must not be zero.
		var passengerAtStation = Mathf.Min(_info.GetMaxPassengersCount(), _city.Passengers / _city.StationsAtWay);
		Debug.Log("Passengers at station " + passengerAtStation);
		_world.Init(passengerAtStation);
		_currentPassingStation = _world.GetNextStation();
		_cabin.SetDoorsState(_isDoorsOpened);

		_sound.LoadSound("engine"+_cabin.SoundSuffix);
	    _sound.LoadSound("stop" + _cabin.SoundSuffix);

		_isLevelFinalized = false;

		Analytics.LogEvent("level_start", "train", _info.Title, "city", _city.Title);

		if(!_player.IsTutorialShown())
            Analytics.LogEvent("tutor_start");

		_isGameStarted = false;
		CancelInvoke();
		// Update returns early until StartGame runs, so the train cannot move during the first
		// half second.
		Invoke("StartGame", .5f);

		_lastLoggedStation = null;
	}
	
	private void StartGame()
	{
		_isGameStarted = true;
	}

	/// <summary>
	/// Open doors or a stop lock force the target to 0 and show a hint instead. A finalized level
	/// ignores every call.
	/// </summary>
	public void SetTargetSpeed(float value, bool force = false)
	{
		if(_isLevelFinalized)
			return;

		if(_isDoorsOpened)
		{
			_targetSpeed = 0;
			_cabin.ShowText(Dordevel.Localizator.s("close_doors_first", SystemLanguage.Unknown), 0);
			return;
		}

		if(_stopLock)
		{
			_targetSpeed = 0;
			_cabin.ShowText(Dordevel.Localizator.s("open_doors", SystemLanguage.Unknown), 0);
			return;
		}

		// With force, braking uses the train's stop speed as a multiplier. Without it the
		// multiplier is 1.
		_decelerationRate = force ? _info.GetStopSpeed() : 1;
		_targetSpeed = value;
		
		if(_targetSpeed > 0 && !_tutorMovementSent && !_player.IsTutorialShown())
		{
			_tutorMovementSent = true;
			Analytics.LogEvent("tutor_movement");
		}
	}

	public float GetCurrentSpeed()
	{
		return _currentSpeed;
	}

	public float GetMaxSpeedRelative()
	{
		// Example: a max speed of 8 against an engine maximum of 10 gives 0.8; the result never
		// exceeds 1.
		return Mathf.Min(1f, _info.GetMaxSpeed() / _info.GetParam(TrainInfo.ParamType.Engine).MaxValue);
	}

	public int GetFineValue()
	{
		// Example: 120 passengers on board at a fine of 2 each gives 240.
		int passengerFine = (int)_constData.Get("PassengerFine");
		return _loadedValue * passengerFine;
	}

	/// <summary>
	/// Any toggle clears the stop lock. Closing stops loading, records the load and ends the level
	/// at the last station. Opening works only while stopped at a station.
	/// </summary>
	public void TryToggleDoors()
	{
		_stopLock = false;

		if(_isDoorsOpened) // Close doors
		{
			OnDoorClosed();
			_isDoorsOpened = false;
			_cabin.SetAllPassengersText(_loadedValue);
			if(_loadCoroutine != null) StopCoroutine(_loadCoroutine);
			if(_boardingMessageCoroutine != null) StopCoroutine(_boardingMessageCoroutine);
			_sound.Play("close" + _cabin.SoundSuffix, false, true);
			SetState(State.AtStationLoaded, _loadedValue);
			// Non-null here, because the doors can only open after this station has been set.
			_currentStationAtWhichStopped.SetLighter(true);

			if(_stationsArrived >= _city.StationsAtWay)
				FinalizeLevel();
		}
		else // Open doors
		{
			if(CanOpenDoors())
			{
				OnDoorOpened();
				_isDoorsOpened = true;
				var passengerProfit = (int)_constData.Get("PassengerPrice");
				SetState(State.AtStationOpenedDoors);

				// Reopening the doors at the same stop skips this block, so payment and counters
				// change once per station.
				if(_currentStationAtWhichStopped == null) // Process station if it's not approaching, but passed
				{
					_currentStationAtWhichStopped = _world.GetNextStation();
					_currentStationAtWhichStopped.SetGreenZone(false);
					// Example: 150 passengers at a price of 3 each gives 450 coins.
					var reward = _loadedValue * passengerProfit;

					if(reward > 0)
					{
						_cabin.ShowText(string.Format(Dordevel.Localizator.s("reward", SystemLanguage.Unknown), _loadedValue, reward));
						if(_boardingMessageCoroutine != null) StopCoroutine(_boardingMessageCoroutine);
						_boardingMessageCoroutine = StartCoroutine(ShowBoardingMessage(2));

						_playerData.SetInt(Data.Params.Coins, _playerData.GetInt(Data.Params.Coins) + reward);
						if(_onMessage != null)
							_onMessage("+" + reward);
					}

					_allPassengersValue += _loadedValue;
					_loadedValue = 0;
					_cabin.SetAllPassengersText(_loadedValue);
					_cabin.SetPassengersText(_allPassengersValue);
					_isBeepClicked = false;

					_stationsNotPassed++;

					// Fires at even arrival counts, such as the 2nd and 4th stations.
					if(_stationsArrived % 2 == 0 && _stationsArrived > 0)
					{
						Debug.Log("Show non-skip");
						DordevelLocator.getPlugin().ShowInterstitial();
					}
				}
					
				// Any earlier loading coroutine is stopped first, so only one runs at a time.
				if(_loadCoroutine != null) StopCoroutine(_loadCoroutine);
				_loadCoroutine = StartCoroutine(LoadPassengers());
				_sound.Play("open" + _cabin.SoundSuffix, false, true);
				_sound.Play("cheer", false, true);
			}
			else
			{
				_cabin.ShowText(Dordevel.Localizator.s("doors_tip", SystemLanguage.Unknown));
			}
		}
		
		_cabin.SetDoorsState(_isDoorsOpened);
	}

	/// <summary>
	/// Works only while stopped with a station set, and once per stop.
	/// </summary>
	public void OnBeepClicked()
	{
		if(_currentStationAtWhichStopped != null && !_isBeepClicked)
		{
			_currentStationAtWhichStopped.AddPassengers();
			_isBeepClicked = true;
		}
	}

	public void StopAllSounds()
    {
	    _sound.Stop("cheer");
	    _sound.Stop("open" + _cabin.SoundSuffix);
	    _sound.Stop("engine" + _cabin.SoundSuffix);
	    _sound.Stop("stop" + _cabin.SoundSuffix);
    }
	
	/// <summary>
	/// Shows its message only if the doors are still open after the delay.
	/// </summary>
	private IEnumerator ShowBoardingMessage(float delay = 0)
	{
		if(delay > 0)
			yield return new WaitForSeconds(delay);
		
		if(_state == State.AtStationOpenedDoors)
			_cabin.ShowText(Dordevel.Localizator.s("boarding", SystemLanguage.Unknown));
	}

	/// <summary>
	/// Every half second this requests 50 to 99 passengers from the stopped station and adds what
	/// GetAndSpendValue returns. The first empty result shows the completion hint once, and a later
	/// non-empty result re-arms it. The loop ends once the doors close.
	/// </summary>
	private IEnumerator LoadPassengers()
	{
		var isDoorHintLaunched = false;
		var delay = new WaitForSeconds(0.5f);

		while(_isDoorsOpened)
		{
			var curLoad = _currentStationAtWhichStopped.GetAndSpendValue(UnityEngine.Random.Range(50, 100));
			_loadedValue += curLoad;
			_cabin.AllPassengersText.SetValue(_loadedValue);
			if(curLoad <= 0)
			{
				if(!isDoorHintLaunched)
				{
					isDoorHintLaunched = true;
					_cabin.ShowDelayedDoorHint();
					_cabin.ShowText(Dordevel.Localizator.s("boarding_complete", SystemLanguage.Unknown));
					if(_boardingMessageCoroutine != null)
					{
						StopCoroutine(_boardingMessageCoroutine);
						_boardingMessageCoroutine = null;
					}
				}
			}
			else
			{
				isDoorHintLaunched = false;
			}

			yield return delay;
		}
	}

	bool CanOpenDoors()
	{
		// The doors open only when the train is fully stopped within station range.
		return _world.IsTrainAtStation(_isFirstLevels) && _currentSpeed <= 0;
	}

	void SetState(State state, object param1 = null)
	{
		if(state == _state)
			return;

		_state = state;

		switch(state)
		{
			case State.BetweenStations:
				// A non-null stopped station means the train left a station it served. Null means
				// it passed one without stopping, which charges the fine, floored so the coin
				// balance never goes negative, and loses the passengers on board.
				if(_currentStationAtWhichStopped != null)
				{
					_betweenStationsText = "station_is_approaching";
                    // Example: 5 stations with 2 arrived shows 3 remaining.
                    _cabin.ShowText(string.Format(Dordevel.Localizator.s("stations_remain",SystemLanguage.Unknown), _city.StationsAtWay - _stationsArrived), 3);
				}
				else
				{
					if(param1 == null)
						param1 = 0;

					_betweenStationsText = "station_passed";
					Analytics.LogEvent("level_station_miss", "current_number", _stationsArrived, "total_number", _city.StationsAtWay, "speed", _currentSpeed);
					_playerData.SetInt(Data.Params.Coins, Mathf.Max(_playerData.GetInt(Data.Params.Coins) - GetFineValue(), 0));
					_loadedValue = 0;
					_cabin.SetAllPassengersText(_loadedValue);
					_cabin.HideStopSign();
				}

				BetweenStations(_stationsArrived, _stationsNotPassed, _city.StationsAtWay);

				// Passing the last station without stopping also ends the level.
				if(_stationsArrived >= _city.StationsAtWay)
					FinalizeLevel();

				break;

			case State.AtStation:
				// Entered while moving into station range. param1 is the rounded distance passed
				// in by Update.
				_stationsArrived++;

				if(param1 != null)
					_cabin.ShowText(string.Format(Dordevel.Localizator.s("stop_at_station",SystemLanguage.Unknown), param1));

				// Moves on to the nearest active station.
				_currentPassingStation = _world.GetNextStation();
				break;

			case State.PassedStation:
				_cabin.ShowText(Dordevel.Localizator.s("station_passed",SystemLanguage.Unknown));
				break;

			case State.AtStationStopped:
				_cabin.HideStopSign();
				_currentPassingStation.SetGreenZone(false);
				if(_currentStationAtWhichStopped == null)
					_stopLock = true;
				_cabin.ShowText(Dordevel.Localizator.s("open_doors", SystemLanguage.Unknown));
				_cabin.ShowDelayedDoorHint();

				if(_currentPassingStation != _lastLoggedStation)
				{
					_lastLoggedStation = _currentPassingStation;
					Analytics.LogEvent("level_station_ok", "current_number", _stationsArrived, "total_number", _city.StationsAtWay);

					if(!_player.IsTutorialShown())
						Analytics.LogEvent("tutor_station", "current_number", _stationsArrived, "total_number", _city.StationsAtWay);
				}

				if(_onMessage != null)
				{
					// GetDistanceToNextStation rates the stop: under 2 is excellent, under 10
					// great, otherwise good. For example, 5.3 rates great.
					var distance = _world.GetDistanceToNextStation();
					if(distance < 2f)
						_onMessage(Dordevel.Localizator.s("excellent", SystemLanguage.Unknown));
					else if(distance < 10f)
						_onMessage(Dordevel.Localizator.s("great", SystemLanguage.Unknown));
					else
						_onMessage(Dordevel.Localizator.s("good", SystemLanguage.Unknown));
				}

				break;

			case State.AtStationOpenedDoors:
				StartCoroutine(ShowBoardingMessage());
				break;

			case State.AtStationLoaded:
				if(param1 != null)
					_cabin.ShowText(string.Format(Dordevel.Localizator.s("at_board",SystemLanguage.Unknown), param1), 3);
				if(!_player.IsTutorialShown())
					_cabin.ShowHandlerHint();
				break;

		}
	}

	private void Update()
	{
		if (!_isGameStarted)
			return;

		if(_currentSpeed > 0)
		{
			// World units per second equal speed times max speed times 5. Example: 0.5 × 4 × 5 =
			// 10.
			_worldTransform.position += new Vector3(0, 0, -_currentSpeed * _info.GetMaxSpeed() * 5f * Time.deltaTime);
			_cabin.SetDistance(-_worldTransform.position.z);
			var distance = Mathf.RoundToInt(_world.GetDistanceToNextStation(true));

			// Entering range with no served station announces the station. Inside range after the
			// doors have opened, the state stays as it is.
			if(_world.IsTrainAtStation(_isFirstLevels) && _currentStationAtWhichStopped == null)
			{
				_cabin.ShowStopSign();
				SetState(State.AtStation, distance);
			}
			else if(!_world.IsTrainAtStation(_isFirstLevels))
				SetState(State.BetweenStations);

			if(_state == State.BetweenStations && !_isLevelFinalized)
			{
                // The countdown shows only for distances from 1 to 999; otherwise the text is
                // cleared.
                if(distance > 0 && distance < 1000)
                {
                    _cabin.ShowText(string.Format(Dordevel.Localizator.s(_betweenStationsText, SystemLanguage.Unknown), distance), 0);
                    // The stop sign appears once the remaining distance is shorter than the
                    // estimated braking distance.
                    if (distance < StopDistance())
                    {
                      _cabin.ShowStopSign();
                    }
                }
				else
                   _cabin.ShowText(string.Empty, 0);

			}

			// Clearing this once the train leaves range is what lets the next station count as
			// new.
			if(_currentStationAtWhichStopped != null && !_world.IsTrainAtStation(_isFirstLevels))
				_currentStationAtWhichStopped = null;

			// The engine sound plays while accelerating or holding speed, and the brake sound
			// plays while slowing.
			if(_targetSpeed >= _currentSpeed)
			{
			    _sound.Play("engine" + _cabin.SoundSuffix, true);
			    _sound.Stop("stop" + _cabin.SoundSuffix);
			}
			else
			{
				_sound.Play("stop" + _cabin.SoundSuffix, true);
			    _sound.Stop("engine" + _cabin.SoundSuffix);
			}

		}
		else
		{
			_sound.Stop("engine" + _cabin.SoundSuffix);
		    _sound.Stop("stop" + _cabin.SoundSuffix);

			// Halting in range with the doors closed and no station served yet triggers the
			// stopping logic.
			if(!_isDoorsOpened && _currentStationAtWhichStopped == null && _world.IsTrainAtStation(_isFirstLevels))
				SetState(State.AtStationStopped);
		}

		// Change current speed
		if(_currentSpeed <= _targetSpeed)
		{
			// Acceleration is clamped so the speed never overshoots the target. Example: 0.2 ×
			// 0.02 s adds 0.004 per frame.
			_currentSpeed = Mathf.Clamp(_currentSpeed + _acceleration * Time.deltaTime, 0, _targetSpeed);
		}
		else
		{
			// Speed is floored at 0, and reaching 0 resets the forced-stop multiplier.
			_currentSpeed = Mathf.Max(_currentSpeed - _decelerationRate * _deceleration * Time.deltaTime, 0);
			if(_currentSpeed <= 0)
				_decelerationRate = 1;
		}
	}

	int StopDistance()
	{
		// Braking distance v²/(2a) plus two seconds at v, scaled to world units. Example: v 0.5, a
		// 0.25, max speed 4 gives (0.5 + 1) × 20 = 30.
		return (int) (((_currentSpeed * _currentSpeed) / (2f * _deceleration) + _currentSpeed * 2f) * _info.GetMaxSpeed() * 5f);
	}

	/// <summary>
	/// Stops the loading and message coroutines and pending invokes, and sets the flag that makes
	/// SetTargetSpeed ignore input.
	/// </summary>
	void FinalizeLevel()
	{
		_cabin.ShowText(Dordevel.Localizator.s("level_finished",SystemLanguage.Unknown), 10f);
		_targetSpeed = 0;
		_isLevelFinalized = true;
		StopAllCoroutines();
		CancelInvoke();
		Invoke("ShowResultMessage", 2f);
	}

	void ShowResultMessage()
	{
		var passengerProfit = (int)_constData.Get("PassengerPrice");
		var result = new GameResult()
		{
			PassengersLoaded = _allPassengersValue,
			Reward = _allPassengersValue * passengerProfit,
			StationsPassed = Mathf.Min(Mathf.Max(0, _city.StationsAtWay - _stationsNotPassed + 1), _city.StationsAtWay)
		};

		Analytics.LogEvent("level_finished", "rewards", result.Reward, "city", _city.Title);

		if(!_player.IsTutorialShown())
		{
			Analytics.LogEvent("tutor_finished", "rewards", result.Reward);
			// Marked shown once, so the tutorial events stop on later levels.
			_player.SetTutorialShown();
		}

		if(_onGameFinished != null)
			_onGameFinished(result);
	}

}
