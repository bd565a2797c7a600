using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In the scene, Objects carry sprites and PrefabObjects carry prefabs.
/// </summary>
public class ObjectCollection : MonoBehaviour
{
	public GameObject[] Stations;
	public List<WorldObject> Objects;
	public List<WorldObject> PrefabObjects;
}
