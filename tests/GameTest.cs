using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>Each test loads play's scene anew and drives it with the host's typed commands.</summary>
public abstract class GameTest
{
	protected GameTest ()
	{
		Scene.Load ();
		Random.InitState (1);
	}

	protected static string Do (params string [] commands) => string.Concat (commands.Select (Host.Do));

	protected static T Get<T> (string path) => Host.Find (path).GetComponent<T> ();

	protected static string Text (string path) => Get<Text> (path).text;

	protected static bool Shown (string path) => Host.Find (path).activeInHierarchy;

	protected static int Coins {
		get => PlayerPrefs.GetInt ("Coins");
		set => PlayerPrefs.SetInt ("Coins", value);
	}

	protected static string [] Events => Amplitude.Instance.Events.Select (e => e.name).ToArray ();

	/// <summary>Starts a level and settles its first station: doors opened, boarded, closed.</summary>
	protected static void StartAndBoard ()
	{
		Do ("press Game OnPlayClick", "wait 1", "press Train TryToggleDoors", "wait 3", "press Train TryToggleDoors");
	}
}
