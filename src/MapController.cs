/*
 * Builds and drives a scrollable city map. Init resets the player's state and starts a coroutine
 * that, one frame later, destroys the old city views, creates one controller per city in the
 * collection under Content, and records the bounding box of their positions as _visibleArea. That
 * box, padded by EdgeOffset, clamps every drag and every centering tween through
 * GetCorrectedPosition. After building, it centers on the player's selected city, selects a
 * neighbour of the current city and has each city controller draw ways to its connected cities.
 * Selection state lives in the city controllers, in _selectedCity and in PlayerData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

public class MapController : MonoBehaviour, IDragHandler
{

	[Inject]
	private DiContainer _container;
	[Inject]
	private CitiesCollection _collection;
	[Inject]
	private PlayerData _player;

	public RectTransform Content;
	public Transform WaysParent;

	/// <summary>
	/// When false, horizontal movement is locked: drags ignore delta.x and every corrected position
	/// gets x = 0.
	/// </summary>
	public bool AffectX;

	private RectTransform _mapRectTransform;
	private CityInfo _selectedCity;
	private CityInfoController _currentCity;

	private readonly List<CityInfoController> _cityContollers = new List<CityInfoController> ();

	/// <summary>
	/// Bounds of city positions relative to Content, filled and padded in GenerateItems;
	/// GetCorrectedPosition reads it, so clamping is only meaningful after generation.
	/// </summary>
	private Rect _visibleArea;
	/// <summary>
	/// Padding as a fraction of the map rect's scaled size, with the bottom edge getting 2.5 times
	/// as much; with width 800, scale 1 and 0.5, xMin drops by 400 and xMax grows by 400.
	/// </summary>
	public float EdgeOffset = 0.5f;

	public void Init ()
	{
		_player.CheckAndResetCurrentPlayer ();

		if (_mapRectTransform == null) {
			_mapRectTransform = GetComponent<RectTransform> ();
		}

		// Stopping a pending GenerateItems keeps repeated Init calls from building the cities
		// twice.
		StopAllCoroutines ();
		StartCoroutine (GenerateItems ());
	}

	public CityInfoController CenterAtCity (CityInfo city)
	{
		if (city == null) {
			return null;
		}
		for (int i = 0; i < _cityContollers.Count; i++) {
			if (!city.Equals (_cityContollers [i].GetCityInfo ())) {
				continue;
			}
			RectTransform aim = _cityContollers [i].GetComponent<RectTransform> ();
			// Offset that puts the city at the middle of the map rect: a city at local (100, -300)
			// on an 800x600 map gives (-100+400, 300+300) = (300, 600) before clamping.
			Vector2 pos = new Vector2 (-aim.localPosition.x, -aim.localPosition.y) + _mapRectTransform.rect.size / 2f;
			if (!AffectX) {
				pos.x = 0;
			}
			// The tween runs for one second, but the controller is returned at once, before the
			// move finishes.
			Content.DOLocalMove (GetCorrectedPosition (pos), 1f).Play ();
			return _cityContollers [i];
		}
		return null;
	}

	private CityInfoController GetCityInfoController (CityInfo city)
	{
		for (int i = 0; i < _cityContollers.Count; i++) {
			if (city.Equals (_cityContollers [i].GetCityInfo ())) {
				return _cityContollers [i];
			}
		}
		return null;
	}

	public void SelectCity (CityInfo city)
	{
		if (city == null) {
			return;
		}

		for (int i = 0; i < _cityContollers.Count; i++) {
			// Every controller is told whether it is the chosen one, so the previous selection is
			// cleared in the same pass.
			_cityContollers [i].Select (city.Equals (_cityContollers [i].GetCityInfo ()));
		}

		// This separate pass runs only after every Select call, so no style is refreshed while
		// selection flags are still partly updated.
		for (int i = 0; i < _cityContollers.Count; i++) {
			_cityContollers [i].CheckButtonStyle ();
		}

		_player.SetSelectedCity (city);
		_selectedCity = city;
	}

	public CityInfo GetSelectedCity ()
	{
		return _selectedCity;
	}

	public void OnDrag (PointerEventData eventData)
	{
		if (eventData == null) {
			return;
		}

		Vector3 pos = Content.position;
		if (AffectX) {
			pos.x += eventData.delta.x;
		}
		pos.y += eventData.delta.y;

		// Clamping after each delta keeps the map from being dragged past the padded city bounds.
		Content.position = GetCorrectedPosition (pos);
	}

	private Vector2 GetCorrectedPosition (Vector2 currentPosition)
	{

		// Each test stops the offset from pulling a bound of _visibleArea inside the matching edge
		// of the map rect. Example: rect xMin -400 at scale 1 and _visibleArea.xMin -500; x = 150
		// gives -350 > -400, so x becomes -400 - (-500) = 100.
		if (_visibleArea.xMin + currentPosition.x > _mapRectTransform.rect.xMin * _mapRectTransform.lossyScale.x) {
			currentPosition.x = _mapRectTransform.rect.xMin * _mapRectTransform.lossyScale.x - _visibleArea.xMin;
		}

		if (_visibleArea.xMax + currentPosition.x < _mapRectTransform.rect.xMax * _mapRectTransform.lossyScale.x) {
			currentPosition.x = _mapRectTransform.rect.xMax * _mapRectTransform.lossyScale.x - _visibleArea.xMax;
		}

		if (_visibleArea.yMin + currentPosition.y > _mapRectTransform.rect.yMin * _mapRectTransform.lossyScale.x) {
			currentPosition.y = _mapRectTransform.rect.yMin * _mapRectTransform.lossyScale.x - _visibleArea.yMin;
		}

		if (_visibleArea.yMax + currentPosition.y < _mapRectTransform.rect.yMax * _mapRectTransform.lossyScale.x) {
			currentPosition.y = _mapRectTransform.rect.yMax * _mapRectTransform.lossyScale.x - _visibleArea.yMax;
		}

		// Zeroed last, so the horizontal clamps above have no effect when AffectX is false.
		if (!AffectX) {
			currentPosition.x = 0;
		}
		return currentPosition;
	}

	private IEnumerator GenerateItems ()
	{
		yield return null;
		Clear ();
		CityInfo current = _player.GetCurrentCity ();
		// Reset so that bounds from an earlier build are dropped.
		_visibleArea = new Rect (0, 0, 0, 0);
		for (int i = 0; i < _collection.Cities.Length; i++) {
			CityInfoController controller = _container.Resolve<CityInfoController> ();
			controller.transform.SetParent (Content);
			controller.Init (
				_collection.Cities [i],
				OnCityChoosed,
				OnLockedChoosed,
				current,
				_mapRectTransform.rect.size / 2f
			);

			// World-space offset from Content, the same space as the Content.position that OnDrag
			// adjusts.
			Vector2 pos = controller.transform.position - Content.position;

			// The first city seeds every bound.
			if (pos.x < _visibleArea.xMin || i == 0) {
				_visibleArea.xMin = pos.x;
			}
			if (pos.x > _visibleArea.xMax || i == 0) {
				_visibleArea.xMax = pos.x;
			}
			if (pos.y < _visibleArea.yMin || i == 0) {
				_visibleArea.yMin = pos.y;
			}
			if (pos.y > _visibleArea.yMax || i == 0) {
				_visibleArea.yMax = pos.y;
			}

			_cityContollers.Add (controller);
		}

		_visibleArea.xMax += _mapRectTransform.rect.width * _mapRectTransform.lossyScale.x * EdgeOffset;
		_visibleArea.yMax += _mapRectTransform.rect.height * _mapRectTransform.lossyScale.x * EdgeOffset;

		_visibleArea.xMin -= _mapRectTransform.rect.width * _mapRectTransform.lossyScale.x * EdgeOffset;
		// The bottom bound gets extra room: it is pushed 2.5 times further than the other edges.
		_visibleArea.yMin -= _mapRectTransform.rect.height * _mapRectTransform.lossyScale.x * EdgeOffset * 2.5f;

		// The current city's controller is kept so the choose handlers can compare taps against
		// it.
		_currentCity = GetCityInfoController (current);

		CityInfo city = _player.GetSelectedCity ();

		// Centering comes before selection, so the view moves to the saved selection even when the
		// steps below replace it.
		CenterAtCity (city);

		// The first neighbour of the current city is selected by default; if the saved selection
		// is one of the neighbours, it is selected again and overrides that default. SelectCity
		// also stores the choice in PlayerData, so only a neighbour stays saved. Neighbours are
		// matched by Title.
		if (current.ConnectedWith != null && current.ConnectedWith.Length > 0) {
			SelectCity (_collection.GetCityForId (current.ConnectedWith [0]));
			if (city != null) {
				for (int i = 0; i < current.ConnectedWith.Length; i++) {
					if (current.ConnectedWith [i].Equals (city.Title)) {
						SelectCity (city);
					}
				}
			}
		}

		// Ways are built last, after every controller exists, because each one looks up its
		// neighbours by title.
		GenerateWays ();
	}

	private void GenerateWays ()
	{
		for (int i = 0; i < _cityContollers.Count; i++) {
			string[] connections = _cityContollers [i].GetConnectedCities ();
			List<CityInfoController> controllers = new List<CityInfoController> ();
			for (int j = 0; j < connections.Length; j++) {
				// A title with no matching controller adds null to the array.
				controllers.Add (GetControllerByCityTitle (connections [j]));
			}
			_cityContollers [i].GenerateWays (WaysParent, controllers.ToArray ());
		}
	}

	private CityInfoController GetControllerByCityTitle (string cityTitle)
	{
		for (int i = 0; i < _cityContollers.Count; i++) {
			if (_cityContollers [i].GetCityInfo ().Title.Equals (cityTitle)) {
				return _cityContollers [i];
			}
		}
		return null;
	}

	private void Clear ()
	{
		List<GameObject> children = new List<GameObject> ();

		// Only direct children are visited; WaysParent is skipped, so it and its own children
		// stay.
		foreach (Transform child in Content) {
			if (child != WaysParent) {
				children.Add (child.gameObject);
			}
		}
		// Destroy takes effect at frame end, while the controller list is emptied at once.
		children.ForEach (child => Destroy (child));

		_cityContollers.Clear ();
	}

	private void OnCityChoosed (CityInfoController controller)
	{
		// Tapping the current city does nothing; any other unlocked city becomes the selection.
		if (!controller.GetCityInfo ().Title.Equals (_currentCity.GetCityInfo ().Title)) {
			SelectCity (controller.GetCityInfo ());
		}
	}

	/// <summary>
	/// Tapping a locked city selects a neighbour of the current city: ConnectedWith[1] if the
	/// locked city comes later in the collection and there is a second connection, else
	/// ConnectedWith[0].
	/// </summary>
	private void OnLockedChoosed (CityInfoController controller)
	{
		int locked = 0;
		int current = 0;
		for (int i = 0; i < _collection.Cities.Length; i++) {
			if (controller.GetCityInfo ().Title.Equals (_collection.Cities [i].Title)) {
				locked = i;
			}
			if (_currentCity.GetCityInfo ().Title.Equals (_collection.Cities [i].Title)) {
				current = i;
			}
		}
		// A title that isn't found leaves its index at 0. Example: current city at index 2 with
		// two connections and a locked city at index 5 gives 5 > 2, so ConnectedWith[1] is chosen.
		if (locked > current && _currentCity.GetCityInfo ().ConnectedWith.Length > 1) {
			OnCityChoosed (GetControllerByCityTitle (_currentCity.GetCityInfo ().ConnectedWith [1]));
		} else {
			OnCityChoosed (GetControllerByCityTitle (_currentCity.GetCityInfo ().ConnectedWith [0]));
		}
	}
}
