using UnityEngine;

public class StationController : MonoBehaviour
{
	public GameObject GreenZone;
	public GameObject Lighter;

	private IStaticDataManager _constData;
	private int _waiting;

	public void Init (Vector3 position, IStaticDataManager constData, int maxPassengers)
	{
		transform.localPosition = position;
		gameObject.SetActive (true);
		_constData = constData;
		_waiting = maxPassengers;
		SetGreenZone (true);
		SetLighter (false);
	}

	public int GetAndSpendValue (int value)
	{
		// Never hands out more than is waiting: asking for 30 with 20 waiting returns 20 and
		// leaves 0.
		int spent = Mathf.Min (value, _waiting);
		_waiting -= spent;
		return spent;
	}

	public void AddPassengers ()
	{
		// The float constant is truncated, so 2.9 adds 2.
		_waiting += (int)_constData.Get ("HornPassengers");
	}

	public void SetGreenZone (bool active)
	{
		GreenZone.SetActive (active);
	}

	public void SetLighter (bool active)
	{
		Lighter.SetActive (active);
	}

	private void Update ()
	{
		// Past the widest station window of WorldController.IsTrainAtStation (-30).
		if (transform.position.z + 7 < -30) {
			gameObject.SetActive (false);
		}
	}
}
