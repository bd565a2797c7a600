using System;
using UnityEngine;

/// <summary>
/// A scenery piece: a sprite, or a prefab when MainSprite is null.
/// </summary>
[Serializable]
public class WorldObject
{
	public Sprite MainSprite;
	public GameObject MainPrefab;
	public float MinOffset = 5f;
	public float MaxOffset = 15f;

	/// <summary>
	/// A random distance to the left or right of the track.
	/// </summary>
	public Vector3 GetOffset ()
	{
		float x = UnityEngine.Random.Range (MinOffset, MaxOffset);
		return new Vector3 (UnityEngine.Random.Range (0, 2) == 0 ? -x : x, 0, 0);
	}
}
