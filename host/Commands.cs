// The player's part, in text: once the game has started, the host reads commands from standard input, one a line,
// ticking the player loop between them, until `quit` or the end of input (with no input at all it shows the
// screen once).
//   screen         what shows: the HUD, the active screen, then the dialogs and sequences open over it, top first;
//                  under each its texts and the objects that take a tap, by a path that `tap` accepts, with
//                  (badge) where a notification badge is up and (finger) where the tutorial's finger points
//   tap PATH       a click on that object as the event system gives one (pointer down, held a few frames as a
//                  finger is, up, click), a few frames;
//                  where objects share one whole path, PATH #N names the Nth of them
//   back           the Android back key
//   wait SECONDS   the loop runs that long
//   quit
// An address that the game opens leaves the game, as on a device: it goes to the background
// (OnApplicationPause(true)) and the player's next command brings it back (OnApplicationPause(false)).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Commands
{
	const int FramesAfterInput = 10;
	const int FramesPressed = 3;

	// runs the commands typed; runFrames ticks the loop that many frames, paced to the clock
	public static void Play(Action<int> runFrames)
	{
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			for (string line; (line = Console.In.ReadLine()) != null;) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		bool typed = false, away = false;
		while (!PlayerLoop.hasQuit)
		{
			if (lines.TryTake(out string line))
			{
				typed = true;
				if (away) PlayerLoop.ApplicationPause(away = false);
				if (!Do(line.Trim(), runFrames)) return;
				if (PlayerLoop.urlOpened) PlayerLoop.ApplicationPause(away = true);
				PlayerLoop.urlOpened = false;
			}
			else if (lines.IsCompleted)
			{
				if (!typed) Screen();
				return;
			}
			else runFrames(1);
		}
	}

	static bool Do(string line, Action<int> runFrames)
	{
		if (line.Length == 0) return true;
		Console.WriteLine("> " + line);
		string[] words = line.Split(new[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "screen":
				Screen();
				break;
			case "tap":
				if (Tap(arg, runFrames)) runFrames(FramesAfterInput);
				break;
			case "back":
				Input.PressKey(KeyCode.Escape);
				runFrames(FramesAfterInput);
				break;
			case "wait":
				if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
					runFrames((int)(seconds / PlayerLoop.frameTime));
				else Console.WriteLine("wait SECONDS");
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("commands: screen, tap PATH, back, wait SECONDS, quit");
				break;
		}
		return true;
	}

	// --- what shows ---

	static void Screen()
	{
		List<GameObject> active = ActiveObjects();
		var order = active.Select((go, i) => (go, i)).ToDictionary(p => p.go, p => p.i);
		var sections = new List<(string kind, GameObject root)>();
		if (HudManager.instance != null && order.ContainsKey(HudManager.instance.gameObject)) sections.Add(("hud", HudManager.instance.gameObject));
		foreach (ScreenBase s in Object.FindObjectsOfType<ScreenBase>().Where(s => s.isActiveAndEnabled && order.ContainsKey(s.gameObject)))
			sections.Add(("screen", s.gameObject));
		sections.AddRange(Object.FindObjectsOfType<MonoBehaviour>()
			.Where(b => (b is DialogBase || b.GetType().Name.EndsWith("Sequence")) && b.isActiveAndEnabled && order.ContainsKey(b.gameObject))
			.Select(b => b.gameObject).Distinct().OrderByDescending(go => order[go]).Select(go => ("over", go)));
		var roots = new HashSet<GameObject>(sections.Select(s => s.root));
		foreach ((string kind, GameObject root) in sections)
		{
			var lines = new List<string>();
			Walk(root.transform, root, roots, active, lines, null);
			Console.WriteLine("[" + kind + "] " + string.Join(", ", root.GetComponents<MonoBehaviour>().Select(b => b.GetType().Name)));
			foreach (string l in lines) Console.WriteLine("  " + l);
		}
		if (sections.Count == 0) Console.WriteLine("(nothing shows)");
	}

	// texts in hierarchy order; a tappable object with the texts inside it as its label
	static void Walk(Transform t, GameObject root, HashSet<GameObject> roots, List<GameObject> active, List<string> lines, List<string> label)
	{
		GameObject go = t.gameObject;
		if (!Shows(go) || go != root && roots.Contains(go)) return;
		string text = go.GetComponents<Component>().Select(TextOf).Where(s => !string.IsNullOrEmpty(s)).Select(Quote).FirstOrDefault() ?? Mark(go);
		if (Handlers(go).Any())
		{
			var own = new List<string>();
			if (text != null) own.Add(text);
			int at = lines.Count;
			lines.Add(null);
			foreach (Transform child in t) Walk(child, root, roots, active, lines, own);
			Selectable selectable = go.GetComponent<Selectable>();
			lines[at] = "tap " + ShortPath(go, active) + (selectable != null && !selectable.IsInteractable() ? " (not interactable)" : "")
				+ string.Concat(own.Select(s => "  " + s));
			return;
		}
		if (text != null)
		{
			if (label != null) label.Add(text);
			else lines.Add(text);
		}
		foreach (Transform child in t) Walk(child, root, roots, active, lines, label);
	}

	static string TextOf(Component c) =>
		c is TMP_Text tmp && tmp.isActiveAndEnabled ? tmp.text : c is Text text && text.isActiveAndEnabled ? text.text : null;

	static string Quote(string s) => "\"" + s.Replace("\n", "\\n") + "\"";

	// a notification badge that is up (an object named ...Notification), the tutorial's floating finger
	static string Mark(GameObject go) =>
		go.GetComponent<FloatingFinger>() != null ? "(finger)" : go.name.EndsWith("Notification", StringComparison.Ordinal) ? "(badge)" : null;

	static IEnumerable<Component> Handlers(GameObject go) => go.GetComponents<Component>().Where(c =>
		(c is IPointerClickHandler || c is IPointerDownHandler || c is IPointerUpHandler) && (!(c is Behaviour b) || b.isActiveAndEnabled));

	// --- the paths that tap accepts ---

	// an active object that no disabled Canvas of its own hides
	static bool Shows(GameObject go) => go.activeSelf && !(go.GetComponent<Canvas>() is Canvas c && !c.enabled);

	// every object that shows, in hierarchy order
	static List<GameObject> ActiveObjects()
	{
		var all = new List<GameObject>();
		void Add(Transform t)
		{
			if (!Shows(t.gameObject)) return;
			all.Add(t.gameObject);
			foreach (Transform child in t) Add(child);
		}
		foreach (Transform t in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Add(t);
		return all;
	}

	static string FullPath(GameObject go) => go.transform.parent == null ? go.name : FullPath(go.transform.parent.gameObject) + "/" + go.name;

	static bool Names(string fullPath, string path) => fullPath == path || fullPath.EndsWith("/" + path);

	// the shortest end of the hierarchy path that names this one object, else the whole path and its number
	static string ShortPath(GameObject go, List<GameObject> active)
	{
		string full = FullPath(go);
		string[] parts = full.Split('/');
		for (int n = 1; n < parts.Length; n++)
		{
			string end = string.Join("/", parts.Skip(parts.Length - n));
			if (active.Count(o => Names(FullPath(o), end)) == 1) return end;
		}
		List<GameObject> same = active.Where(o => FullPath(o) == full).ToList();
		return same.Count > 1 ? full + " #" + (same.IndexOf(go) + 1) : full;
	}

	static bool Tap(string path, Action<int> runFrames)
	{
		int hash = path.LastIndexOf(" #", StringComparison.Ordinal);
		int number = 0;
		if (hash > 0 && int.TryParse(path.Substring(hash + 2), out number)) path = path.Substring(0, hash);
		GameObject[] found = ActiveObjects().Where(o => number > 0 ? FullPath(o) == path : Names(FullPath(o), path)).ToArray();
		if (number > 0) found = found.Skip(number - 1).Take(1).ToArray();
		if (found.Length != 1)
		{
			Console.WriteLine(found.Length == 0 ? "no active object at " + path : path + " names " + found.Length + " objects: " + string.Join(", ", found.Select(FullPath)));
			return false;
		}
		var data = new PointerEventData(EventSystem.current) { position = found[0].transform.position };
		Send(found[0], c => (c as IPointerDownHandler)?.OnPointerDown(data));
		runFrames(FramesPressed);
		if (found[0] == null) return true;
		Send(found[0], c => (c as IPointerUpHandler)?.OnPointerUp(data));
		Send(found[0], c => (c as IPointerClickHandler)?.OnPointerClick(data));
		return true;
	}

	// as the event system does: a handler's exception is logged and the others still run
	static void Send(GameObject go, Action<Component> handle)
	{
		foreach (Component c in Handlers(go).ToArray())
		{
			try { handle(c); }
			catch (Exception e) { UnityEngine.Debug.LogException(e); }
		}
	}
}
