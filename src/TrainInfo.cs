using System;
using UnityEngine;

/// <summary>
/// A train and its upgradable params; the getters count value plus bonus.
/// </summary>
[Serializable]
public class TrainInfo
{
	public enum ParamType
	{
		Engine,
		Stop,
		Brakes,
		WagonsRegular,
		WagonsMedium,
		WagonsBig
	}

	[Serializable]
	public class Param
	{
		public ParamType Id;
		public int Value;
		public int MaxValue;
		public int Price;
		[NonSerialized]
		public int Bonus;

		public int GetPrice ()
		{
			// Cost of the next level: Price 100 at Value 2 costs 300.
			return Price * (Value + 1);
		}

		public void AddLevel ()
		{
			Value = Mathf.Min (Value + 1, MaxValue);
		}
	}

	public string Title;
	public int PriceInCoins;
	public bool CanUnlockByVideo;
	public bool Unlocked;
	public Param[] Params;

	[NonSerialized]
	private bool _unlockedByVideo;
	[NonSerialized]
	private Sprite _logo;

	public bool IsUnlocked {
		get { return Unlocked || _unlockedByVideo; }
	}

	public Sprite Logo {
		get {
			if (_logo == null) {
				_logo = new Sprite ();
				_logo.name = Title;
			}
			return _logo;
		}
	}

	public void Unlock ()
	{
		Unlocked = true;
	}

	public void UnlockByVideo ()
	{
		_unlockedByVideo = true;
	}

	public void ClearUnlockByVideo ()
	{
		_unlockedByVideo = false;
	}

	public bool CanChooseByVideo ()
	{
		return !IsUnlocked && CanUnlockByVideo;
	}

	public void ClearBonus ()
	{
		foreach (Param param in Params) {
			param.Bonus = 0;
		}
	}

	public Param GetParam (ParamType id)
	{
		return Array.Find (Params, param => param.Id == id);
	}

	public float GetMaxSpeed ()
	{
		return GetValue (ParamType.Engine);
	}

	/// <summary>Relative speed (0..1) gained per second.</summary>
	public float GetAcceleraion ()
	{
		// Engine 3 gives 0.2 per second, so it takes five seconds to go from a stop to full speed.
		return 0.05f + 0.05f * GetValue (ParamType.Engine);
	}

	/// <summary>Relative speed (0..1) lost per second.</summary>
	public float GetDecceleraion ()
	{
		return 0.05f + 0.05f * GetValue (ParamType.Brakes);
	}

	/// <summary>Deceleration multiplier of a forced stop.</summary>
	public float GetStopSpeed ()
	{
		return 1f + 0.5f * GetValue (ParamType.Stop);
	}

	public int GetMaxPassengersCount ()
	{
		// Two regular wagons and one big wagon give 2*50 + 100 = 200 passengers.
		return 50 * GetValue (ParamType.WagonsRegular)
			+ 75 * GetValue (ParamType.WagonsMedium)
			+ 100 * GetValue (ParamType.WagonsBig);
	}

	private int GetValue (ParamType id)
	{
		// A train without a param of this id throws NullReferenceException.
		Param param = GetParam (id);
		return param.Value + param.Bonus;
	}
}
