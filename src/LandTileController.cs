using UnityEngine;

public class LandTileController : MonoBehaviour
{
	public GameObject[] Walls;

	public void InstalWall ()
	{
		int index = Random.Range (0, Walls.Length);
		for (int i = 0; i < Walls.Length; i++) {
			Walls [i].SetActive (i == index);
		}
	}

	private void Update ()
	{
		// A tile is 100 long, so it is fully behind once its start passes -100.
		if (transform.position.z < -100) {
			gameObject.SetActive (false);
		}
	}
}
