/*
 * Shows a number in a Text component on the same object. ForceSetValue writes it at once, while
 * SetValue counts from the number on screen to the target over TimeToSet seconds, in 0.04-second
 * steps, through a coroutine.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;



public class TextCounterView : MonoBehaviour
{
	private Text _text;

	public float TimeToSet = 1f;

	public void ForceSetValue<T> (T value)
	{
		StopAllCoroutines ();
		InitText ();
		if (_text != null) {
			_text.text = value.ToString ();
		}
	}

	public void SetValue (long value)
	{
		InitText ();
		if (_text != null) {
			StopAllCoroutines ();
			// A coroutine can't start on an inactive object, so the value is written directly
			// instead.
			if (gameObject.activeInHierarchy) {
				StartCoroutine (UpdateValue (value));
			} else {
				ForceSetValue (value);
			}
		}
	}

	private IEnumerator UpdateValue (long targetValue)
	{
		long startValue = 0;
		// Text that isn't a number leaves startValue at 0.
		long.TryParse (_text.text, out startValue);

		float delayInSeconds = 0.04f;
		WaitForSeconds delay = new WaitForSeconds (delayInSeconds);
		float time = 0f;

		while (time < TimeToSet) {
			// Linear steps: going from 0 to 100 over 1 s adds about 4 per tick. The last value in
			// the loop can fall short, so the exact target is written after it.
			_text.text = ((long)(startValue + (time / TimeToSet) * (targetValue - startValue))).ToString ();
			yield return delay;
			time += delayInSeconds;
		}

		_text.text = targetValue.ToString ();
	}

	private void InitText ()
	{
		if (_text == null) {
			_text = GetComponent<Text> ();
		}
	}

	public long GetValue ()
	{
		InitText ();
		// Throws if the text is not a whole number.
		return long.Parse (_text.text);
	}
}
