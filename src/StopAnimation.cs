/*
 * Tweens the attached Image to transparent white over one second, then back, repeating forever.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class StopAnimation : MonoBehaviour
{
	// Use this for initialization
	private void Start () {
		Image img = GetComponent<Image>();
		img.DOColor(new Color(1,1,1,0), 1.0f).SetLoops(-1, LoopType.Yoyo).Play();
	}
}
