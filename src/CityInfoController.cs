using System;
using System.Collections.Generic;
using Dordevel;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A city node of the map; locked means neither current nor connected with the current city.
/// </summary>
public class CityInfoController : MonoBehaviour
{
	public Text Title;
	public GameObject CurrentMark;
	public GameObject SelectedMark;
	public GameObject LockedMark;
	public WayController WayPrefab;

	private CityInfo _info;
	private Action<CityInfoController> _onChoosed;
	private Action<CityInfoController> _onLocked;
	private bool _isCurrent;
	private bool _isLocked;
	private bool _isSelected;
	private readonly List<WayController> _ways = new List<WayController> ();

	public void Init (CityInfo info, Action<CityInfoController> onChoosed, Action<CityInfoController> onLocked, CityInfo current, Vector2 offset)
	{
		_info = info;
		_onChoosed = onChoosed;
		_onLocked = onLocked;
		_isCurrent = info == current;
		// Locking looks only at the current city's ConnectedWith titles, so a link listed on just
		// one side counts only from that side.
		_isLocked = !_isCurrent && Array.IndexOf (current.ConnectedWith, info.Title) < 0;
		transform.localPosition = info.Position - offset;
		transform.localScale = Vector3.one;
		CheckButtonStyle ();
	}

	public void OnClick ()
	{
		if (_isLocked) {
			_onLocked (this);
		} else {
			_onChoosed (this);
		}
	}

	/// <summary>
	/// Only stores the flag; SelectedMark changes on the next CheckButtonStyle.
	/// </summary>
	public void Select (bool selected)
	{
		_isSelected = selected;
	}

	public bool IsSelected ()
	{
		return _isSelected;
	}

	public bool IsCurrent ()
	{
		return _isCurrent;
	}

	public CityInfo GetCityInfo ()
	{
		return _info;
	}

	public string[] GetConnectedCities ()
	{
		return _info.ConnectedWith;
	}

	public void GenerateWays (Transform parent, CityInfoController[] connections)
	{
		for (int i = 0; i < connections.Length; i++) {
			// Null entries are skipped, so callers may pass an unresolved connection as null.
			if (connections [i] == null) {
				continue;
			}
			WayController way = Instantiate (WayPrefab.gameObject).GetComponent<WayController> ();
			way.transform.SetParent (parent);
			way.Init (transform.position, connections [i]);
			_ways.Add (way);
			way.SetViewState (this);
		}
	}

	public void CheckButtonStyle ()
	{
		Title.text = Localizator.s (_info.Title, SystemLanguage.Unknown);
		CurrentMark.SetActive (_isCurrent);
		SelectedMark.SetActive (_isSelected);
		LockedMark.SetActive (_isLocked);
		_ways.ForEach (way => way.SetViewState (this));
	}

	private void OnDestroy ()
	{
		// Ways live under the parent given to GenerateWays, not under this node, so they are
		// destroyed here.
		_ways.ForEach (way => Destroy (way.gameObject));
	}
}
