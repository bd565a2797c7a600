using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One AudioSource per sound name, its clip from Resources/Sounds/.
/// </summary>
public class SoundManager : MonoBehaviour
{
	private readonly Dictionary<string, AudioSource> _sources = new Dictionary<string, AudioSource> ();

	public void LoadSound (string name)
	{
		if (!_sources.ContainsKey (name)) {
			AudioSource source = gameObject.AddComponent<AudioSource> ();
			source.clip = Resources.Load<AudioClip> ("Sounds/" + name);
			_sources [name] = source;
		}
	}

	/// <summary>
	/// A source already playing is left as it is.
	/// </summary>
	public void Play (string name, bool loop = false, bool load = false)
	{
		if (load) {
			LoadSound (name);
		}
		AudioSource source;
		if (_sources.TryGetValue (name, out source) && !source.isPlaying) {
			source.loop = loop;
			source.Play ();
		}
	}

	public void Stop (string name)
	{
		AudioSource source;
		if (_sources.TryGetValue (name, out source)) {
			source.Stop ();
		}
	}
}
