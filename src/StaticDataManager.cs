using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Constants from Resources/constants.json; an unknown key throws KeyNotFoundException.
/// </summary>
public class StaticDataManager : IStaticDataManager
{
	[Serializable]
	public class Entry
	{
		public string Key;
		public float Value;
	}

	[Serializable]
	public class Entries
	{
		public Entry[] Values;
	}

	private readonly Dictionary<string, float> _values = new Dictionary<string, float> ();

	public StaticDataManager ()
	{
		// Read once per instance; GameInstaller binds it AsSingle, so this happens once per
		// container.
		Entries entries = JsonUtility.FromJson<Entries> (Resources.Load<TextAsset> ("constants").text);
		foreach (Entry entry in entries.Values) {
			// A repeated key keeps its last value.
			_values [entry.Key] = entry.Value;
		}
	}

	public float Get (string key)
	{
		return _values [key];
	}
}
