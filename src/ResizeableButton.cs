/*
 * Gives a UI element a press effect: pointer down tweens its scale to 80% of the scale it had in
 * Awake, and pointer up tweens it back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;


public class ResizeableButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private UnityEngine.UI.Button _button;
	private RectTransform _rectTransform;

	private float _baseScale = 1f;

	private void Awake ()
	{
		_button = GetComponent<UnityEngine.UI.Button> ();
		_rectTransform = GetComponent<RectTransform> ();
		_baseScale = _rectTransform.localScale.x;
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		// Without a Button component the effect always plays; with one, it plays only while the
		// button is interactable.
		if (_button == null || _button.interactable) {
			_rectTransform.DOScale (Vector3.one * _baseScale * 0.8f, 0.3f).SetEase (Ease.OutQuart).Play ();
		}
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		if (_button == null || _button.interactable) {
			_rectTransform.DOScale (Vector3.one * _baseScale, 0.3f).SetEase (Ease.OutQuart).Play ();
		}
	}
}
