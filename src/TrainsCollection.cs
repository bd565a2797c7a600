using System;

[Serializable]
public class TrainsCollection
{
	/// <summary>
	/// Array order fixes the index that PlayerData stores as index + 1.
	/// </summary>
	public TrainInfo[] Trains;
}
