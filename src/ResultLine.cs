/*
 * Reveals one result row after a delay. Show(value, delay) hides the row and schedules the
 * parameterless Show through Invoke, which fades the row in and counts a child TextCounterView up
 * from zero to the stored value.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;



public class ResultLine : MonoBehaviour
{
	private CanvasGroup _canvasGroup;
	private TextCounterView _counter;

	private int _value;

	public void Show (int value, float delay)
	{
		CacheComponents ();
		_canvasGroup.alpha = 0;
		_value = value;
		// Cancelling first makes a repeat call replace the pending reveal instead of adding a
		// second one.
		CancelInvoke ();
		Invoke ("Show", delay);
	}

	public void Show ()
	{
		CacheComponents ();

		_canvasGroup.DOFade (1f, 0.5f).Play ();

		if (_counter != null) {
			_counter.ForceSetValue (0);
			_counter.SetValue (_value);
		}
	}

	private void CacheComponents ()
	{
		if (_canvasGroup == null) {
			_canvasGroup = GetComponent<CanvasGroup> ();
		}

		if (_canvasGroup == null) {
			_canvasGroup = gameObject.AddComponent<CanvasGroup> ();
		}

		if (_counter == null) {
			_counter = GetComponentInChildren<TextCounterView> ();
		}
	}
}
