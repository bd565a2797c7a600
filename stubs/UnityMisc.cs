// Stand-in for the Unity engine's assets, audio, animation, physics, saved settings and JSON
// (UnityEngine), plus the UI (UnityEngine.UI) and pointer events (UnityEngine.EventSystems).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>A blank picture: no pixels, only a name.</summary>
	public class Sprite : Object
	{
	}

	public class TextAsset : Object
	{
		public string text;
	}

	/// <summary>A device stand-in: a clip holds no sound.</summary>
	public class AudioClip : Object
	{
	}

	/// <summary>A device stand-in: Play and Stop only set isPlaying.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play () => isPlaying = true;

		public void Stop () => isPlaying = false;
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool enabled = true;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
	}

	/// <summary>Keeps its parameters; a trigger stays set as a true bool.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _parameters = new Dictionary<string, object> ();

		public void SetBool (string name, bool value) => _parameters [name] = value;

		public bool GetBool (string name) => _parameters.TryGetValue (name, out object v) && v is bool b && b;

		public void SetFloat (string name, float value) => _parameters [name] = value;

		public float GetFloat (string name) => _parameters.TryGetValue (name, out object v) && v is float f ? f : 0;

		public void SetTrigger (string name) => _parameters [name] = true;
	}

	public class Collider : Component
	{
	}

	/// <summary>MovePosition and MoveRotation take effect at the next physics step.</summary>
	public class Rigidbody : Component
	{
		Vector3? _nextPosition;
		Quaternion? _nextRotation;

		public Vector3 position => transform.position;
		public Quaternion rotation => transform.rotation;

		public void MovePosition (Vector3 position) => _nextPosition = position;

		public void MoveRotation (Quaternion rotation) => _nextRotation = rotation;

		internal void Step ()
		{
			transform.position = _nextPosition ?? transform.position;
			transform.rotation = _nextRotation ?? transform.rotation;
			_nextPosition = null;
			_nextRotation = null;
		}
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> _ints = new Dictionary<string, int> ();

		public static int GetInt (string key, int defaultValue = 0) => _ints.TryGetValue (key, out int v) ? v : defaultValue;

		public static void SetInt (string key, int value) => _ints [key] = value;

		public static void DeleteAll () => _ints.Clear ();
	}

	/// <summary>Loads from the Resources folder beside the program: text files as TextAsset, any file as AudioClip.</summary>
	public static class Resources
	{
		public static T Load<T> (string path) where T : Object
		{
			string dir = Path.Combine (AppContext.BaseDirectory, "Resources", Path.GetDirectoryName (path));
			string file = Directory.Exists (dir) ? Directory.GetFiles (dir, Path.GetFileName (path) + ".*").FirstOrDefault () : null;
			if (file == null) {
				return null;
			}
			if (typeof (T) == typeof (TextAsset)) {
				return new TextAsset { name = path, text = File.ReadAllText (file) } as T;
			}
			return typeof (T) == typeof (AudioClip) ? new AudioClip { name = path } as T : null;
		}
	}

	public static class JsonUtility
	{
		public static T FromJson<T> (string json) => JsonSerializer.Deserialize<T> (json, new JsonSerializerOptions { IncludeFields = true });
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 delta;
	}

	public interface IDragHandler
	{
		void OnDrag (PointerEventData eventData);
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown (PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp (PointerEventData eventData);
	}
}
