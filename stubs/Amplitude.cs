// Stand-in for the Amplitude analytics SDK: it keeps the events that it was sent and logs each one.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Amplitude
{
	public static readonly Amplitude Instance = new Amplitude ();

	public readonly List<(string name, IDictionary<string, object> properties)> Events = new List<(string, IDictionary<string, object>)> ();

	public void logEvent (string name, IDictionary<string, object> properties = null)
	{
		Events.Add ((name, properties));
		Debug.Log ("Amplitude: " + name + (properties == null ? "" : " " + string.Join (", ", properties.Select (p => p.Key + "=" + p.Value))));
	}
}
