// The example host: loads the scene, then reads one command a line from standard input and runs
// frames. Paths are names joined by '/'; among siblings of the same name, name[i] is the i-th; a
// name also finds an object that renamed itself to that name, a space and more.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Dordevel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// Printed once at start, and returned again for any command word that is not listed.
	/// </summary>
	public const string Help = @"commands:
  press PATH METHOD [ARGS...]  call a handler of an object (a button press), e.g. press Game OnPlayClick
  drag PATH DX DY              drag an object by DX, DY
  down PATH / up PATH          pointer down / up on an object
  touch PATH OTHER             OTHER's collider touches PATH's trigger
  ads LOADED COMPLETES         whether a rewarded video is loaded and completes (1 or 0)
  wait SECONDS                 run the game for SECONDS
  where PATH                   print the position of an object
  screen                       print the coins and the active texts and marks of the screen";

	public static void Main ()
	{
		// The scene is loaded before the first command is read, so every command runs against it.
		Scene.Load ();
		Console.WriteLine (Help);
		string line;
		while ((line = Console.ReadLine ()) != null) {
			// Each command is echoed before its output, so the transcript pairs every command with
			// what it printed.
			Console.WriteLine ("> " + line);
			Console.Write (Do (line));
		}
	}

	/// <summary>Runs one command; returns what it prints. A command takes one frame unless it waits.</summary>
	public static string Do (string command)
	{
		// RemoveEmptyEntries lets repeated spaces separate words. A blank line gives no words and
		// returns at once without running a frame.
		string [] a = command.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) {
			return "";
		}
		// Bad commands become a "cannot:" line and run no frame. Examples: a missing word
		// (IndexOutOfRangeException), a number that does not parse (FormatException), or a path
		// index past the matches (ElementAt's ArgumentOutOfRangeException, an ArgumentException).
		try {
			switch (a [0]) {
			case "press":
				Press (Find (a [1]), a [2], a.Skip (3).ToArray ());
				break;
			case "drag":
				Find (a [1]).GetComponent<IDragHandler> ().OnDrag (new PointerEventData { delta = new Vector2 (float.Parse (a [2]), float.Parse (a [3])) });
				break;
			case "down":
				Find (a [1]).GetComponent<IPointerDownHandler> ().OnPointerDown (new PointerEventData ());
				break;
			case "up":
				Find (a [1]).GetComponent<IPointerUpHandler> ().OnPointerUp (new PointerEventData ());
				break;
			case "touch":
				// The collider is passed as extra, so it fills every parameter of OnTriggerEnter.
				Press (Find (a [1]), "OnTriggerEnter", new string [0], Find (a [2]).GetComponent<Collider> ());
				break;
			case "ads":
				// Only "1" counts as true, so "ads 0 1" means not loaded but completes. The plugin
				// is shared, so the setting holds for later videos.
				DordevelLocator.getPlugin ().IsRewardedVideoLoaded = a [1] == "1";
				DordevelLocator.getPlugin ().RewardedVideoCompletes = a [2] == "1";
				break;
			case "wait":
				// Returns early, so the one-frame step at the end is not added after the wait.
				Engine.Run (float.Parse (a [1]));
				return "";
			case "where":
				return Find (a [1]).transform.position + "\n";
			case "screen":
				return Screen ();
			default:
				return Help + "\n";
			}
		} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is NullReferenceException) {
			return "cannot: " + e.Message + "\n";
		}
		// Only press, drag, down, up, touch and ads reach this line. Each advances one frame so
		// its effects settle.
		Engine.Run (Engine.FrameTime);
		return "";
	}

	/// <summary>Calls the named method of the first component that has one, the arguments converted to its parameters.</summary>
	static void Press (GameObject go, string method, string [] args, object extra = null)
	{
		foreach (Component c in go.GetComponents<Component> ()) {
			MethodInfo m = c.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) {
				ParameterInfo [] p = m.GetParameters ();
				try {
					// Each parameter takes extra if given, else the i-th word converted to its
					// type, else its default. For example, a handler (int n = 3) gets 3 with no
					// word and 5 with "5".
					m.Invoke (c, p.Select ((q, i) => extra ?? (i < args.Length ? Convert.ChangeType (args [i], q.ParameterType) : q.DefaultValue)).ToArray ());
				} catch (TargetInvocationException e) {
					// An exception thrown inside the handler is logged, not rethrown, so the
					// command still runs its frame.
					Debug.LogException (e.InnerException);
				}
				// Only the first component with the method is called, in GetComponents order.
				return;
			}
		}
		throw new ArgumentException (go.name + " has no " + method);
	}

	public static GameObject Find (string path)
	{
		GameObject found = null;
		foreach (string part in path.Split ('/')) {
			var siblings = found == null ? Engine.Roots : found.transform.Cast<Transform> ().Select (t => t.gameObject);
			int open = part.IndexOf ('[');
			string name = open < 0 ? part : part.Substring (0, open);
			// For "Wagon[2]", open is 5, so Substring (6, 8 - 5 - 2) gives "2".
			int index = open < 0 ? 0 : int.Parse (part.Substring (open + 1, part.Length - open - 2));
			// "Coin" matches "Coin" and "Coin 3" but not "Coins". The index counts both kinds of
			// match in sibling order.
			found = siblings.Where (g => g.name == name || g.name.StartsWith (name + " ")).ElementAt (index);
		}
		return found;
	}

	static string Screen ()
	{
		var text = new StringWriter ();
		text.WriteLine ("coins: " + new PlayerPrefsDataManager ().GetInt (Data.Params.Coins));
		Print (Find ("Canvas"), "Canvas", text);
		return text.ToString ();
	}

	/// <summary>Active objects that show a text, and the active leaves (marks), with their paths.</summary>
	static void Print (GameObject go, string path, TextWriter output)
	{
		Text label = go.GetComponent<Text> ();
		Image image = go.GetComponent<Image> ();
		if (label != null) {
			output.WriteLine (path + ": " + label.text);
		} else if (image != null && image.fillAmount < 1) {
			// Only a partly filled image prints. For example, 0.333 prints as "fill 0.33".
			output.WriteLine (path + ": fill " + image.fillAmount.ToString ("0.##"));
		} else if (go.transform.childCount == 0) {
			output.WriteLine (path);
		}
		var children = go.transform.Cast<Transform> ().Select (t => t.gameObject).ToList ();
		// Inactive children are skipped along with their whole subtrees.
		foreach (GameObject child in children.Where (c => c.activeSelf)) {
			// The [i] suffix appears only when siblings share the exact name, and i counts
			// inactive ones too.
			int same = children.Count (c => c.name == child.name);
			Print (child, path + "/" + child.name + (same > 1 ? "[" + children.Where (c => c.name == child.name).ToList ().IndexOf (child) + "]" : ""), output);
		}
	}
}
