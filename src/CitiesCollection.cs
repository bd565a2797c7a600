using System;

[Serializable]
public class CitiesCollection
{
	public CityInfo[] Cities;

	/// <summary>
	/// Matches by Title and gives null when no city matches.
	/// </summary>
	public CityInfo GetCityForId (string title)
	{
		return Array.Find (Cities, city => city.Title == title);
	}
}
