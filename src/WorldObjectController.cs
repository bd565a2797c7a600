/*
 * A pooled roadside object. Init shows a sprite on MainRenderer, or else a child instance of the
 * object's prefab, fading in if asked, and Update deactivates the object once its world z drops
 * below −20.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class WorldObjectController: MonoBehaviour
{
	public SpriteRenderer MainRenderer = null;

	private Transform _transform;
	
	public void Init(WorldObject worldObject, bool withFade = true)
	{
		// Removes children left from an earlier Init, so a reused object doesn't accumulate prefab
		// instances.
		Clear();

		if(worldObject.MainSprite != null)
		{
			MainRenderer.sprite = worldObject.MainSprite;
			MainRenderer.enabled = true;
		}
		else
		{
			MainRenderer.enabled = false;
			
			var main = UnityEngine.Object.Instantiate(worldObject.MainPrefab);
			main.transform.SetParent(GetTransform());
			main.transform.localPosition = Vector3.zero;
		}

		if(withFade)
		{
			MainRenderer.color = new Color(1, 1, 1, 0);
			MainRenderer.DOColor(Color.white, 2.0f).Play();
		}
		else
		{
			MainRenderer.color = Color.white;
		}
	}

	private void Clear()
	{
		// Clear children
		List<GameObject> children = new List<GameObject>();
		// Children are gathered into a list before being destroyed, rather than destroyed while
		// the transform is iterated.
		foreach (Transform child in GetTransform()) children.Add(child.gameObject);
		children.ForEach(child => Destroy(child));
	}

	private void Awake()
	{
		gameObject.SetActive(false);
	}

	void Update()
	{
		if(GetTransform().position.z < -20)
		{
			gameObject.SetActive(false);
		}
	}

	Transform GetTransform()
	{
		if(_transform == null)
			_transform = GetComponent<Transform>();
		return _transform;
	}
}
