public interface IStaticDataManager
{
	/// <summary>
	/// StationController truncates the value to int.
	/// </summary>
	float Get (string key);
}
