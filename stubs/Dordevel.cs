// Stand-in for the maker's library Dordevel: a plain stand-in for its ad service, and its
// localisation read from the project's strings file Resources/Localization.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dordevel.Advertising;
using UnityEngine;

namespace Dordevel
{
	public static class DordevelLocator
	{
		static AdsPlugin _plugin;

		public static AdsPlugin getPlugin () => _plugin ?? (_plugin = new AdsPlugin ());

		internal static void Reset () => _plugin = null;
	}

	/// <summary>Texts by key from `key=text` lines; a missing key is returned as it is.</summary>
	public static class Localizator
	{
		static Dictionary<string, string> _texts;

		public static string s (string key, SystemLanguage language)
		{
			if (_texts == null) {
				_texts = Resources.Load<TextAsset> ("Localization").text.Split ('\n')
					.Where (l => l.Contains ('=')).ToDictionary (l => l.Substring (0, l.IndexOf ('=')), l => l.Substring (l.IndexOf ('=') + 1).TrimEnd ('\r'));
			}
			return _texts.TryGetValue (key, out string text) ? text : key;
		}
	}

	public static class LocalizeText
	{
		public static string FirstLetterToUpper (string text) => string.IsNullOrEmpty (text) ? text : char.ToUpper (text [0]) + text.Substring (1);
	}
}

namespace Dordevel.Advertising
{
	/// <summary>
	/// A plain stand-in for the ad service: no ad is shown. A rewarded video is loaded and completes
	/// unless a caller sets otherwise; interstitials are counted and logged.
	/// </summary>
	public class AdsPlugin
	{
		public bool IsRewardedVideoLoaded = true;
		public bool RewardedVideoCompletes = true;
		public int InterstitialsShown;

		public void ShowRewardedVideoAd (Action<bool> onFinished) => onFinished (RewardedVideoCompletes);

		public void ShowInterstitial ()
		{
			InterstitialsShown++;
			Debug.Log ("Ads: interstitial " + InterstitialsShown);
		}
	}
}
