using System;
using UnityEngine;

[Serializable]
public class CityInfo
{
	public string Title;
	/// <summary>
	/// Holds the Titles of the cities this one links to.
	/// </summary>
	public string[] ConnectedWith;
	public int Passengers;
	public int StationsAtWay;
	public Vector2 Position;
}
