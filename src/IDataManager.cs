public interface IDataManager
{
	/// <summary>
	/// PlayerData reads 0 as nothing stored.
	/// </summary>
	int GetInt (Data.Params key);

	void SetInt (Data.Params key, int value);
}
