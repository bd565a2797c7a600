/*
 * Static helpers that send an event title, plus zero to three named parameters, to the analytics
 * SDK singleton's logEvent. Each overload packs its name/value pairs into a new dictionary, so
 * callers never build a collection themselves.
 */
using System.Collections.Generic;
using UnityEngine;

public class Analytics : MonoBehaviour
{

    public static void LogEvent (string title)
    {
		Amplitude.Instance.logEvent (title);
    }

    public static void LogEvent (string title, string param1title, object param1value)
    {
        Amplitude.Instance.logEvent (title, new Dictionary<string, object> { { param1title, param1value } });
    }

    /// <summary>
    /// Passing the same title twice throws ArgumentException, because a collection initializer
    /// calls Dictionary.Add for each pair.
    /// </summary>
    public static void LogEvent (string title, string param1title, object param1value, string param2title, object param2value)
    {
        Amplitude.Instance.logEvent (title, new Dictionary<string, object> { { param1title, param1value }, { param2title, param2value } });
    }

    public static void LogEvent (string title, string param1title, object param1value, string param2title, object param2value, string param3title, object param3value)
    {
        Amplitude.Instance.logEvent (title, new Dictionary<string, object> { { param1title, param1value }, { param2title, param2value }, { param3title, param3value } });
    }
}
