using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// A pool; an inactive instance is a free one.
/// </summary>
public class GOStack<T> where T : Component
{
	[Inject]
	private DiContainer _container;

	private readonly List<T> _items = new List<T> ();
	private Transform _parent;
	private T _prefab;

	/// <summary>
	/// A null prefab makes instances through the container's binding of T.
	/// </summary>
	public void Init (Transform parent, T prefab, int count)
	{
		_parent = parent;
		_prefab = prefab;
		for (int i = 0; i < count; i++) {
			Create ();
		}
	}

	public T Get ()
	{
		T item = _items.Find (i => !i.gameObject.activeSelf);
		return item != null ? item : Create ();
	}

	public void Reset ()
	{
		_items.ForEach (i => i.gameObject.SetActive (false));
	}

	private T Create ()
	{
		T item = _prefab == null ? _container.Resolve<T> () : Object.Instantiate (_prefab.gameObject).GetComponent<T> ();
		item.transform.SetParent (_parent);
		item.gameObject.SetActive (false);
		_items.Add (item);
		return item;
	}
}
