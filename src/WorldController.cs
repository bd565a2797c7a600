/*
 * Keeps the scrolling world filled ahead of the train while its transform moves toward negative z.
 * Init resets the pools and counters and starts three coroutines: land tiles every second,
 * roadside objects and stations every 0.2 s, and rain toggled at random intervals. Stations form a
 * fixed pool created once from ObjectCollection, and GetNextStation, GetDistanceToNextStation and
 * IsTrainAtStation query the active ones. Init can run again for each level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Zenject;
using System.Collections.Generic;

public class WorldController : MonoBehaviour
{
	[Inject]
	private RainController _rain;
	
	[Inject]
	private DiContainer _container;
	
	[Inject]
	private GOStack<LandTileController> _landTiles;
	
	[Inject]
	private GOStack<WorldObjectController> _landObjects;
	
	private List<StationController> _stations;
	
	[Inject]
	private ObjectCollection _objectsSprites;
	
	[Inject]
	private IStaticDataManager _constData;
	
	public float TileSize = 100.0f;
	public float MaxDistanceBetweenObjects = 10.0f;
	public float VisibleAreaTiles = 500.0f;
	public float VisibleArea = 300.0f;
	public int MinStationDistance = 200;
	public int MaxStationDistance = 400;
	private bool _isFirstTime = true;
    
	private Transform _worldTransform;
	private bool _isInited;
	/// <summary>
	/// Index of the next tile or object slot to fill. Each pass resumes from it, so nothing is
	/// placed twice.
	/// </summary>
	private int _landGeneratedUntil;
	private int _objectsGeneratedUntil;
	/// <summary>
	/// Local z past which the next station may be placed; it grows by 200 to 399 after each
	/// placement.
	/// </summary>
	private int _nextTrainPosition;
	private int _maxPassengers;
   
	private void Awake()
	{
		gameObject.SetActive(false);
		transform.position = new Vector3(0, -1, 0);
	}

	public void Init(int maxPassengers)
	{
		_maxPassengers = maxPassengers;
		_landTiles.Reset();
		_landObjects.Reset();
		_isFirstTime = true;

		_landGeneratedUntil = 0;
		// Starts at −5, so objects are also placed behind the origin.
		_objectsGeneratedUntil = -5;
		_rain.gameObject.SetActive(false);
        
		// Pool setup and station instantiation happen only on the first Init.
		if(!_isInited)
		{
			_isInited = true;
			gameObject.SetActive(true);
			_worldTransform = transform;
			_landTiles.Init(transform, null, 6);
			_landObjects.Init(transform, null, 20);

			// Initialize station sprites
			_stations = new List<StationController>();
			for(int i = 0; i < _objectsSprites.Stations.Length; i++)
			{
				GameObject station = Instantiate(_objectsSprites.Stations[i]);
				station.transform.SetParent(transform);
				_stations.Add(station.GetComponent<StationController>());
			}
		}

		// Hide stations
		for(int i = 0; i < _stations.Count; i++)
			_stations[i].gameObject.SetActive(false);

		// Starts at −2, so the first free slot can hold a station.
		_nextTrainPosition = -2;
		StopAllCoroutines();
		StartCoroutine(GenerateLandTiles());
		StartCoroutine(GenerateObjectTiles());
		StartCoroutine(WeatherSetter());
	}

	/// <summary>
	/// Returns the active station with the smallest world z. With onlyPositive, stations at or
	/// behind z 0 are skipped. Example: with z values −5, 10 and 30, the result is −5, or 10 with
	/// onlyPositive. Returns null if none is active.
	/// </summary>
	public StationController GetNextStation(bool onlyPositive = false)
	{
		StationController result = null;
		for(int i = 0; i < _stations.Count; i++)
		{
			if(!_stations[i].gameObject.activeSelf)
				continue;

			if(result != null && _stations[i].transform.position.z >= result.transform.position.z)
				continue;

			if(onlyPositive && _stations[i].transform.position.z <= 0)
				continue;

			result = _stations[i];

		}
		return result;
	}

	public float GetDistanceToNextStation(bool onlyPositive = false)
	{
		var stationToNext = GetNextStation(onlyPositive);
		if(stationToNext != null)
			return stationToNext.transform.position.z + 7f;
		return float.MaxValue;
	}

	public bool IsTrainAtStation(bool bigRange = false)
	{
		var distance = GetDistanceToNextStation();
		// The normal range is −20 to 8, and the wide range is −30 to 40. Example: a distance of 30
		// counts only with bigRange.
		return distance < (bigRange ? 40 : 8) && distance > (bigRange ? -30 : -20);
	}

	
	
	private IEnumerator GenerateLandTiles()
	{
		var delay = new WaitForSeconds(1f);

		while(true)
		{
			// Example: world z −250 gives −ceil((−250 − 500) / 100) = 7, so tiles 0 to 6 exist.
			int needGenerate = -Mathf.CeilToInt((_worldTransform.position.z - VisibleAreaTiles) / TileSize);

			for(int i = _landGeneratedUntil; i < needGenerate; i++)
			{
				LandTileController controller = _landTiles.Get();
				controller.transform.SetParent(_worldTransform);
				controller.transform.localPosition = new Vector3(0, 0, i * TileSize);
				controller.gameObject.SetActive(true);
				controller.InstalWall();
			}

			_landGeneratedUntil = needGenerate;

			yield return delay;
		}
	}

	private IEnumerator GenerateObjectTiles()
	{
		var delay = new WaitForSeconds(.2f);

		while(true)
		{
			int needGenerate = -Mathf.CeilToInt((_worldTransform.position.z - VisibleArea) / MaxDistanceBetweenObjects);
			List<StationController> availableStations = _stations.FindAll(s => !s.gameObject.activeSelf);

			int i;
			for(i = _objectsGeneratedUntil; i < needGenerate; ++i)
			{
				// A station goes in when one is free and the slot's z, three slots ahead, passes
				// the threshold. Skipping 6 more slots leaves a gap around it.
				if(availableStations.Count > 0 &&
					(i + 3) * MaxDistanceBetweenObjects > _nextTrainPosition)
				{
					var randomStation = availableStations[UnityEngine.Random.Range(0, availableStations.Count)];
					availableStations.Remove(randomStation);
					randomStation.Init(new Vector3(0, 0, (i + 3) * MaxDistanceBetweenObjects), _constData, _maxPassengers);
					_nextTrainPosition += UnityEngine.Random.Range(MinStationDistance, MaxStationDistance);

					i += 6;
				}
				else
				{

					var size = _objectsSprites.Objects.Count + _objectsSprites.PrefabObjects.Count;
					var index = UnityEngine.Random.Range(0, size);
					// Index picks uniformly across sprite and prefab entries combined.
					var objType = index >= _objectsSprites.Objects.Count ?
						_objectsSprites.PrefabObjects[index - _objectsSprites.Objects.Count] :
						_objectsSprites.Objects[index];


					WorldObjectController controller = _landObjects.Get();
					controller.transform.SetParent(_worldTransform);
					controller.transform.localPosition = new Vector3(0, 0, i * MaxDistanceBetweenObjects) 
						+ objType.GetOffset();
					controller.gameObject.SetActive(true);
					// Objects from the first pass appear at once, and later ones fade in.
					controller.Init(objType, !_isFirstTime); 
				}
			}

			// After a station skip, i can pass needGenerate, and saving it keeps later passes from
			// refilling those slots.
			_objectsGeneratedUntil = i;
			_isFirstTime = false;

			yield return delay;
		}
	}

	private IEnumerator WeatherSetter()
	{
		while(true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(5.0f, 60.0f));
			_rain.gameObject.SetActive(!_rain.gameObject.activeSelf);
		}
	}
}
