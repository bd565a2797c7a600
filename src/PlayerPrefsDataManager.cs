using UnityEngine;

public class PlayerPrefsDataManager : IDataManager
{
	public int GetInt (Data.Params key)
	{
		// Missing keys give 0, which PlayerData reads as unset.
		return PlayerPrefs.GetInt (key.ToString (), 0);
	}

	public void SetInt (Data.Params key, int value)
	{
		PlayerPrefs.SetInt (key.ToString (), value);
	}
}
