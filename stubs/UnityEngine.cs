// Stand-in for the Unity engine's object model (UnityEngine): objects, components, transforms, the
// lifecycle, coroutines, Invoke, Instantiate and the frame loop. Not the engine; only what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		readonly int _id = ++_nextId;
		internal bool _destroyed;
		public virtual string name { get; set; }

		public int GetInstanceID () => _id;

		public override string ToString () => name;

		/// <summary>
		/// Only a GameObject is destroyed, and at once; a component passed here is left in place,
		/// whereas Unity removes it and delays every destruction to the end of the frame.
		/// </summary>
		public static void Destroy (Object obj) => (obj as GameObject)?.DestroyNow ();

		public static T Instantiate<T> (T original) where T : Object
		{
			if (original is Component c) {
				GameObject copy = Instantiate (c.gameObject, null);
				return (T)(object)copy.GetComponent (c.GetType ());
			}
			return (T)(object)Instantiate ((GameObject)(object)original, null);
		}

		/// <summary>Copies the hierarchy; beforeAwake (Zenject's injection) runs before its Awake.</summary>
		internal static GameObject Instantiate (GameObject original, Action<GameObject> beforeAwake)
		{
			var map = new Dictionary<Object, Object> ();
			GameObject copy = CopyTree (original, map);
			foreach (var pair in map) {
				if (pair.Key is Component) {
					CopyFields (pair.Key, pair.Value, map);
				}
			}
			copy.name = original.name + "(Clone)";
			copy.transform.localPosition = original.transform.position;
			beforeAwake?.Invoke (copy);
			if (original.activeSelf) {
				copy.SetActive (true);
			}
			return copy;
		}

		static GameObject CopyTree (GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject (src.name) { tag = src.tag, _active = map.Count > 0 && src.activeSelf };
			map [src] = go;
			map [src.transform] = go.transform;
			foreach (Component c in src._components.Where (c => !(c is Transform))) {
				map [c] = go.Attach ((Component)Activator.CreateInstance (c.GetType ()));
			}
			foreach (Transform child in src.transform) {
				CopyTree (child.gameObject, map).transform.Link (go.transform);
			}
			return go;
		}

		static void CopyFields (Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType (); t != typeof (Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsPublic || f.IsDefined (typeof (SerializeField))) {
						// Only public and [SerializeField] fields are copied, with references into
						// the copied tree redirected, but lists and serializable class values stay
						// shared with the original, where Unity clones them.
						f.SetValue (to, MapValue (f.GetValue (from), map));
					}
				}
			}
		}

		static object MapValue (object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) {
				return map.TryGetValue (o, out Object copy) ? copy : o;
			}
			if (value is Array array && typeof (Object).IsAssignableFrom (array.GetType ().GetElementType ())) {
				var copy = (Array)array.Clone ();
				for (int i = 0; i < copy.Length; i++) {
					copy.SetValue (MapValue (copy.GetValue (i), map), i);
				}
				return copy;
			}
			return value;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component> ();
		internal bool _active = true;
		public string tag = "Untagged";
		public Transform transform { get; }

		public GameObject (string name = "GameObject")
		{
			this.name = name;
			transform = (Transform)Attach (new RectTransform ());
			Engine.All.Add (this);
		}

		public bool activeSelf => _active;

		public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value)
		{
			if (_active == value) {
				return;
			}
			bool was = activeInHierarchy;
			_active = value;
			Engine.ActiveChanged (this, was);
		}

		public bool CompareTag (string value) => tag == value;

		internal Component Attach (Component c)
		{
			c.gameObject = this;
			_components.Add (c);
			return c;
		}

		public T AddComponent<T> () where T : Component, new()
		{
			var c = (T)Attach (new T ());
			if (activeInHierarchy && c is MonoBehaviour mb) {
				Engine.Awake (mb);
			}
			return c;
		}

		public T GetComponent<T> () => _components.OfType<T> ().FirstOrDefault ();

		public T [] GetComponents<T> () => _components.OfType<T> ().ToArray ();

		public Component GetComponent (Type type) => _components.FirstOrDefault (type.IsInstanceOfType);

		/// <summary>
		/// Searches inactive objects too, unlike Unity, whose parameterless GetComponentInChildren
		/// skips components on inactive GameObjects.
		/// </summary>
		public T GetComponentInChildren<T> () => Engine.Subtree (this).Select (g => g.GetComponent<T> ()).FirstOrDefault (c => c != null);

		internal void DestroyNow ()
		{
			if (_destroyed) {
				return;
			}
			// Of the messages, only OnDestroy is sent, and only to components that woke; Unity
			// first sends OnDisable to those that were enabled.
			transform.Link (null);
			foreach (GameObject g in Engine.Subtree (this).ToList ()) {
				foreach (MonoBehaviour mb in g._components.OfType<MonoBehaviour> ()) {
					Engine.Stop (mb, true);
					if (mb._awoken) {
						Engine.Call (mb, "OnDestroy");
					}
				}
				g._destroyed = true;
				Engine.All.Remove (g);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag => gameObject.tag;

		public T GetComponent<T> () => gameObject.GetComponent<T> ();

		public T GetComponentInChildren<T> () => gameObject.GetComponentInChildren<T> ();

		public bool CompareTag (string value) => gameObject.CompareTag (value);
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started;

		public Coroutine StartCoroutine (IEnumerator routine) => Engine.StartCoroutine (this, routine);

		public void StopCoroutine (Coroutine routine)
		{
			if (routine != null) {
				routine.Done = true;
			}
		}

		public void StopAllCoroutines () => Engine.Stop (this, false);

		public void Invoke (string methodName, float time) => Engine.Invokes.Add ((this, methodName, Engine.Now + time));

		public void CancelInvoke () => Engine.Invokes.RemoveAll (i => i.owner == this);

		public void CancelInvoke (string methodName) => Engine.Invokes.RemoveAll (i => i.owner == this && i.method == methodName);
	}

	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		readonly List<Transform> _children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get => _parent; set => SetParent (value); }

		public int childCount => _children.Count;

		public Transform GetChild (int index) => _children [index];

		public IEnumerator GetEnumerator () => _children.ToList ().GetEnumerator ();

		internal void Link (Transform parent)
		{
			_parent?._children.Remove (this);
			_parent = parent;
			parent?._children.Add (this);
		}

		/// <summary>
		/// Keeps the world position but not the world rotation or scale, which Unity's SetParent
		/// also keeps by default.
		/// </summary>
		public void SetParent (Transform parent)
		{
			bool was = gameObject.activeInHierarchy;
			Vector3 world = position;
			Link (parent);
			position = world;
			Engine.ActiveChanged (gameObject, was);
		}

		public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale (_parent.lossyScale, localScale);

		public Vector3 position {
			// The parent's rotation is not applied, unlike Unity, so positions under a rotated
			// parent differ from the engine's.
			get => _parent == null ? localPosition : _parent.position + Vector3.Scale (_parent.lossyScale, localPosition);
			set {
				if (_parent == null) {
					localPosition = value;
				} else {
					Vector3 s = _parent.lossyScale, d = value - _parent.position;
					localPosition = new Vector3 (d.x / s.x, d.y / s.y, d.z / s.z);
				}
			}
		}

		public Quaternion rotation {
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse (_parent.rotation) * value;
		}

		public Vector3 eulerAngles { set => rotation = Quaternion.Euler (value.x, value.y, value.z); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 pivot = new Vector2 (0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2 (0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2 (0.5f, 0.5f);

		public Vector2 anchoredPosition {
			get => localPosition;
			set => localPosition = new Vector3 (value.x, value.y, localPosition.z);
		}

		/// <summary>
		/// Size comes from sizeDelta alone; Unity adds the parent's size between stretched anchors,
		/// so this differs whenever anchorMin and anchorMax differ.
		/// </summary>
		public Rect rect => new Rect (-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal double WakeAt;
		internal long Frame;
		internal bool Done;
	}

	public class WaitForSeconds
	{
		internal readonly float Seconds;

		public WaitForSeconds (float seconds)
		{
			Seconds = seconds;
		}
	}

	public static class Time
	{
		public static float deltaTime => Engine.FrameTime;
		public static float time => (float)Engine.Now;
	}

	/// <summary>
	/// The stand-in's own frame loop. Run advances game time in fixed frames of FrameTime seconds:
	/// FixedUpdate, the physics step, Update (Start first), due Invokes, then due coroutines.
	/// </summary>
	public static class Engine
	{
		public const float FrameTime = 0.02f;
		internal static readonly List<GameObject> All = new List<GameObject> ();
		internal static readonly List<(MonoBehaviour owner, string method, double at)> Invokes = new List<(MonoBehaviour, string, double)> ();
		static readonly List<Coroutine> _coroutines = new List<Coroutine> ();
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo> ();
		static long _frame;

		public static double Now => _frame * (double)FrameTime;

		public static IEnumerable<GameObject> Roots => All.Where (g => g.transform.parent == null).ToList ();

		/// <summary>Forgets every object and all state of the stand-ins, for a new scene.</summary>
		public static void Reset ()
		{
			All.Clear ();
			Invokes.Clear ();
			_coroutines.Clear ();
			_frame = 0;
			PlayerPrefs.DeleteAll ();
			DG.Tweening.TweenDriver.Tweens.Clear ();
			Amplitude.Instance.Events.Clear ();
			Dordevel.DordevelLocator.Reset ();
		}

		public static void Run (float seconds)
		{
			for (int n = Mathf.RoundToInt (seconds / FrameTime); n > 0; n--) {
				_frame++;
				List<Component> active = All.Where (g => g.activeInHierarchy).SelectMany (g => g._components).ToList ();
				List<MonoBehaviour> live = active.OfType<MonoBehaviour> ().ToList ();
				Each (live, "FixedUpdate");
				foreach (Rigidbody body in active.OfType<Rigidbody> ()) {
					body.Step ();
				}
				Each (live, "Update");
				foreach (var i in Invokes.Where (i => i.at <= Now + 1e-6).ToList ()) {
					if (Invokes.Remove (i)) {
						Call (i.owner, i.method);
					}
				}
				foreach (Coroutine c in _coroutines.ToList ()) {
					if (!c.Done && c.Frame < _frame && c.WakeAt <= Now + 1e-6) {
						Step (c);
					}
				}
				_coroutines.RemoveAll (c => c.Done);
			}
		}

		static void Each (List<MonoBehaviour> live, string method)
		{
			foreach (MonoBehaviour mb in live) {
				if (mb.gameObject.activeInHierarchy && !mb._destroyed) {
					if (!mb._started) {
						mb._started = true;
						Call (mb, "Start");
					}
					Call (mb, method);
				}
			}
		}

		internal static void Call (MonoBehaviour mb, string method)
		{
			var key = (mb.GetType (), method);
			if (!_methods.TryGetValue (key, out MethodInfo m)) {
				_methods [key] = m = key.Item1.GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			}
			try {
				m?.Invoke (mb, null);
			} catch (TargetInvocationException e) {
				Debug.LogException (e.InnerException);
			}
		}

		internal static IEnumerable<GameObject> Subtree (GameObject go) => new [] { go }.Concat (go.transform.Cast<Transform> ().SelectMany (t => Subtree (t.gameObject)));

		internal static void Awake (MonoBehaviour mb)
		{
			if (!mb._awoken) {
				mb._awoken = true;
				Call (mb, "Awake");
			}
			if (mb.gameObject.activeInHierarchy) {
				Call (mb, "OnEnable");
			}
		}

		/// <summary>Runs Awake/OnEnable on what became active, stops the coroutines of what became inactive.</summary>
		internal static void ActiveChanged (GameObject go, bool was)
		{
			if (was == go.activeInHierarchy) {
				return;
			}
			// Unity sends OnDisable here; this stub only stops the coroutines and sends OnDisable
			// nowhere.
			if (was) {
				foreach (GameObject g in Subtree (go)) {
					g._components.OfType<MonoBehaviour> ().ToList ().ForEach (mb => Stop (mb, false));
				}
				return;
			}
			foreach (MonoBehaviour mb in go._components.OfType<MonoBehaviour> ().ToList ()) {
				if (!go.activeInHierarchy) {
					return;
				}
				Awake (mb);
			}
			foreach (Transform child in go.transform) {
				if (child.gameObject.activeSelf && go.activeInHierarchy) {
					ActiveChanged (child.gameObject, false);
				}
			}
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because " + owner.name + " is inactive");
				return null;
			}
			var c = new Coroutine { Owner = owner, Routine = routine };
			_coroutines.Add (c);
			Step (c);
			return c;
		}

		static void Step (Coroutine c)
		{
			try {
				if (!c.Routine.MoveNext ()) {
					c.Done = true;
					return;
				}
				c.Frame = _frame;
				// Any yield other than WaitForSeconds waits one frame, so yielding a nested
				// coroutine or IEnumerator does not wait for it to finish as Unity does.
				c.WakeAt = Now + ((c.Routine.Current as WaitForSeconds)?.Seconds ?? 0);
			} catch (Exception e) {
				c.Done = true;
				Debug.LogException (e);
			}
		}

		internal static void Stop (MonoBehaviour owner, bool invokes)
		{
			_coroutines.ForEach (c => c.Done |= c.Owner == owner);
			if (invokes) {
				owner.CancelInvoke ();
			}
		}
	}
}
