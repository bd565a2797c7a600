using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The driver's cab: counters, texts, doors, stop sign and hints.
/// </summary>
public class CabinController : MonoBehaviour
{
	public TextCounterView AllPassengersText;
	public TextCounterView PassengersText;
	public Text InfoText;
	public Text MessageText;
	public Text DistanceText;
	public GameObject StopSign;
	public GameObject DoorsOpened;
	public GameObject DoorsClosed;
	public GameObject DoorHint;
	public GameObject HandlerHint;
	public string SoundSuffix = "";

	public void SetAllPassengersText (int value)
	{
		AllPassengersText.SetValue (value);
	}

	public void SetPassengersText (int value)
	{
		PassengersText.SetValue (value);
	}

	/// <summary>
	/// Seconds of 0 keep the text until the next one.
	/// </summary>
	public void ShowText (string text, float seconds = 2f)
	{
		InfoText.text = text;
		// Cancelling first keeps a clear that was scheduled for an earlier text from wiping this
		// one early.
		CancelInvoke ("ClearText");
		if (seconds > 0) {
			Invoke ("ClearText", seconds);
		}
	}

	public void ShowMessage (string message)
	{
		MessageText.text = message;
		CancelInvoke ("ClearMessage");
		Invoke ("ClearMessage", 2f);
	}

	public void SetDistance (float distance)
	{
		// Mathf.RoundToInt rounds halves to even: 12.5 shows "12 m", 13.5 shows "14 m".
		DistanceText.text = Mathf.RoundToInt (distance) + " m";
	}

	public void SetDoorsState (bool opened)
	{
		DoorsOpened.SetActive (opened);
		DoorsClosed.SetActive (!opened);
		// Any door change drops a door hint, whether it is still pending or already shown.
		CancelInvoke ("ShowDoorHint");
		DoorHint.SetActive (false);
	}

	public void ShowStopSign ()
	{
		StopSign.SetActive (true);
	}

	public void HideStopSign ()
	{
		StopSign.SetActive (false);
	}

	public void ShowDelayedDoorHint ()
	{
		CancelInvoke ("ShowDoorHint");
		// Each call restarts the 3 s wait.
		Invoke ("ShowDoorHint", 3f);
	}

	public void ShowHandlerHint ()
	{
		HandlerHint.SetActive (true);
		CancelInvoke ("HideHandlerHint");
		Invoke ("HideHandlerHint", 3f);
	}

	private void ClearText ()
	{
		InfoText.text = string.Empty;
	}

	private void ClearMessage ()
	{
		MessageText.text = string.Empty;
	}

	private void ShowDoorHint ()
	{
		DoorHint.SetActive (true);
	}

	private void HideHandlerHint ()
	{
		HandlerHint.SetActive (false);
	}
}
