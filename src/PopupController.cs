/*
 * Modal message box: Show fades in a dim background, slides the panel down from above and stores
 * two callbacks. The close or OK button then hides the popup and runs one of them. Awake hides it,
 * so it stays inactive until Show is called.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class PopupController : MonoBehaviour
{
	public Text Message;
	public RectTransform Panel;
	public Image Background;
	public GameObject CancelButton;

	private Action _onClose;
	private Action _onOk;

	private void Awake ()
	{
		Hide ();
	}

	public void Show (string message, Action onClose = null, Action onOk = null)
	{
		Background.color = new Color (0, 0, 0, 0);
		Background.DOColor (new Color (0, 0, 0, .5f), 1f).Play ();

		Panel.anchoredPosition = new Vector2 (0, 1000);
		Panel.DOAnchorPos (Vector2.zero, 0.5f).SetEase (Ease.OutBack).Play ();

		// The cancel button appears only when an OK action is given; a plain message shows a
		// single button.
		CancelButton.SetActive (onOk != null);

		gameObject.SetActive (true);
		Message.text = message;
		_onClose = onClose;
		_onOk = onOk;
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
	}

	public void OnCloseClick ()
	{
		Hide ();
		if (_onClose != null) {
			_onClose ();
		}
	}

	public void OnOkClick ()
	{
		Hide ();
		if (_onOk != null) {
			_onOk ();
		} else if (_onClose != null) {
			_onClose ();
		}
	}
}
