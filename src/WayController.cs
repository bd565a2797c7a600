/*
 * Draws one road segment between cities. Init stretches a 20-unit-wide rect from a start point to
 * the connected city and rotates it to face that city. SetViewState then shows it as an arrow or a
 * plain line, or hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class WayController : MonoBehaviour
{
    public GameObject Normal;
    public GameObject Arrow;
    private CityInfoController _connection;

	public void Init (Vector3 start, CityInfoController connection)
	{
		_connection = connection;

		Vector3 connectionCenter = _connection.transform.position;
		RectTransform rt = GetComponent<RectTransform> ();

		rt.anchorMax = new Vector2 (0.5f, 0.5f);
		rt.anchorMin = new Vector2 (0.5f, 0.5f);
		rt.pivot = new Vector2 (0.5f, 0);
		// The length is divided by the parent's scale so the world distance comes out right once
		// that scale applies; the bottom pivot keeps the start point fixed.
		rt.sizeDelta = new Vector2 (20f, (connectionCenter - start).magnitude / rt.parent.lossyScale.x);
		rt.localScale = Vector3.one;
		rt.position = start;

		// Minus 90 because the rect extends along its local y axis: a target straight to the right
		// gives atan2 = 0, so the angle is -90 degrees.
		float angle = Mathf.Atan2 (connectionCenter.y - start.y, connectionCenter.x - start.x) * Mathf.Rad2Deg - 90;
		rt.eulerAngles = new Vector3 (0, 0, angle);
	}

	public CityInfoController GetConnection ()
	{
		return _connection;
	}

	public void SetViewState (CityInfoController from)
	{
        Normal.SetActive (false);
        Arrow.SetActive(false);
		if (from.IsCurrent () && GetConnection ().IsSelected ()) {
            Arrow.SetActive (true);
		} else if (!(from.IsSelected () && GetConnection ().IsCurrent ())) {
            Normal.SetActive (true);
		}
	}
}
