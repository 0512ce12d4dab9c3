// The example: plays the Unity player's part for the game. It points the game at a server
// (--server), keeps its saved data in a folder (--data), starts the game, runs frames in real time
// and takes lines from standard input:
//   Type.Method args        calls a public method of the active component of that type, as a
//   Type#N.Method args      button or card press would (N picks the N-th active one, from 1); an
//                           argument of a component type is given the same way
//   point Type#N            the next press is made with the pointer over that component's object
//                           (or over the N-th active object of that name)
//   type NAME TEXT          types the text into the active input field NAME, as the player would
//   screen                  prints every active window with the texts of its active labels and input fields
//   wait SECONDS            lets the game run before the next line is read
//   quit                    ends
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	static readonly Assembly Game = typeof(GameStart).Assembly;
	static readonly Stopwatch Clock = Stopwatch.StartNew();
	static double last;

	public static int Main(string[] args) {
		string server = "http://127.0.0.1:8080", data = "data";
		// The loop stops one short of the end, so a flag in last place without a value is ignored.
		// If a flag is given twice, the later value wins.
		for (int i = 0; i < args.Length - 1; i++) {
			if (args[i] == "--server") server = args[i + 1];
			if (args[i] == "--data") data = args[i + 1];
		}
		ServerController.ServerURL = server.TrimEnd('/');
		Application.persistentDataPath = System.IO.Path.GetFullPath(data);
		GameStart.Start();

		BlockingCollection<string> lines = new BlockingCollection<string>();
		// Console.ReadLine blocks, so lines are read on their own thread and frames keep running
		// while no input arrives. IsBackground keeps this thread from holding the process open
		// after Main returns.
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null)
				lines.Add(line);
			// After end of input, IsCompleted turns true once the queue is empty, so lines already
			// queued are still handled before Main returns 0.
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		while (true) {
			Frame();
			if (lines.IsCompleted)
				return 0;
			// While idle, this waits up to 33 ms per loop, so one frame runs about every 33 ms and
			// at least one frame runs before each line.
			if (!lines.TryTake(out string input, 33))
				continue;
			// Repeated spaces collapse, so "type" text is rejoined with single spaces.
			string[] words = input.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			if (words[0] == "quit")
				return 0;
			if (words[0] == "screen")
				Console.Write(Screen());
			else if (words[0] == "type" && words.Length > 1)
				Console.WriteLine(TypeText(words[1], string.Join(" ", words.Skip(2)).Replace('_', ' ')));
			else if (words[0] == "wait" && words.Length > 1 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
				Run(seconds);
			else if (words[0] == "point" && words.Length > 1) {
				// A component name is tried first; only if none matches is the name taken as an
				// object name.
				Engine.Pointed = Find(words[1])?.gameObject ?? Named(words[1]);
				Console.WriteLine((Engine.Pointed != null ? "ok point " : "no active ") + words[1]);
			}
			else {
				Console.WriteLine(Press(words[0], words.Skip(1).ToArray()));
				// The pointer lasts for one press only, including a press that failed.
				Engine.Pointed = null;
			}
		}
	}

	/// <summary>
	/// The step is the real time since the previous frame. The first step counts from the moment
	/// Clock started.
	/// </summary>
	static void Frame() {
		double now = Clock.Elapsed.TotalSeconds;
		Engine.Step((float)(now - last));
		last = now;
	}

	static void Run(double seconds) {
		// If seconds is zero or negative, no frame runs here.
		double end = Clock.Elapsed.TotalSeconds + seconds;
		while (Clock.Elapsed.TotalSeconds < end) {
			Frame();
			Thread.Sleep(20);
		}
	}

	// "Type.Method" or "Type#N.Method": calls the method of the N-th active component of that type
	public static string Press(string target, string[] args) {
		int dot = target.LastIndexOf('.');
		if (dot < 0)
			return "unknown line: " + target;
		string method = target.Substring(dot + 1);
		Behaviour target_component = Find(target.Substring(0, dot));
		if (target_component == null)
			return "no active " + target.Substring(0, dot);
		// Only the name and argument count are matched, so overloads with the same count are not
		// told apart by parameter type.
		MethodInfo m = target_component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
			.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
		if (m == null)
			return "no method " + target + " with " + args.Length + " arguments";
		try {
			// A component argument that matches nothing is passed as null. One of the wrong type
			// makes Invoke throw ArgumentException, reported as a bad argument.
			object[] values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
			object result = m.Invoke(target_component, values);
			return "ok " + target + (result != null ? " -> " + result : "");
		}
		catch (TargetInvocationException e) {
			// The whole inner exception is printed, stack trace included.
			return "failed " + target + ": " + e.InnerException;
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException) {
			return "bad argument for " + target + ": " + e.Message;
		}
	}

	// "type NAME TEXT": the player types into the active input field NAME (the field's object)
	static string TypeText(string name, string text) {
		// The field is matched by its object's name, and the first active one wins.
		InputField field = Engine.FindAll<InputField>().FirstOrDefault(f => f.name == name && f.gameObject.activeInHierarchy);
		if (field == null)
			return "no active input field " + name;
		field.text = text;
		return "ok type " + name;
	}

	// "Type" or "Type#N": the N-th active component of that type, or null
	static Behaviour Find(string target) {
		// The key is the runtime type's short name, so a subclass does not match its base class's
		// name and namespaces are ignored.
		return Nth(target, Engine.FindAll<Behaviour>().Where(c => c.gameObject.activeInHierarchy), c => c.GetType().Name);
	}

	// "Name" or "Name#N": the N-th active object of that name (a button found by its name), or null
	static GameObject Named(string target) {
		return Nth(target, Engine.Objects.Where(g => g.activeInHierarchy), g => g.name);
	}

	// "Key#N": the N-th of the active ones whose key is Key (from 1), or null
	static T Nth<T>(string target, IEnumerable<T> active, Func<T, string> key) {
		string[] parts = target.Split('#');
		int index = 1;
		// "Type#x" gives null. "#0" or a negative number gives null through ElementAtOrDefault.
		// Parts after a second '#' are ignored.
		if (parts.Length > 1 && !int.TryParse(parts[1], out index))
			return default(T);
		return active.Where(x => key(x) == parts[0]).ElementAtOrDefault(index - 1);
	}

	static object Convert(string text, Type type) {
		// Enum.Parse takes a name (case-sensitive) or a number. Invariant culture makes "1.5"
		// parse the same on every locale.
		if (typeof(Component).IsAssignableFrom(type))
			return Find(text);
		if (type.IsEnum)
			return Enum.Parse(type, text);
		if (type == typeof(string))
			return text.Replace('_', ' ');
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	// Every active window (an active object carrying one of the game's scripts) with the texts of its
	// active labels
	public static string Screen() {
		StringBuilder sb = new StringBuilder();
		// The roots are copied to a list first, so the set walked stays fixed while windows are
		// described.
		foreach (GameObject root in Engine.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
			Describe(root, sb);
		return sb.ToString();
	}

	static void Describe(GameObject window, StringBuilder sb) {
		List<string> texts = new List<string>();
		List<GameObject> inner = new List<GameObject>();
		Collect(window, texts, inner, true);
		string[] scripts = window.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == Game).Select(c => c.GetType().Name).ToArray();
		// A window with no texts prints nothing, but its inner windows are still described.
		if (texts.Count > 0)
			sb.AppendLine("[" + window.name + (scripts.Length > 0 ? " (" + string.Join(", ", scripts) + ")" : "") + "] " + string.Join(" | ", texts));
		foreach (GameObject g in inner)
			Describe(g, sb);
	}

	static void Collect(GameObject g, List<string> texts, List<GameObject> inner, bool top) {
		if (!g.activeInHierarchy)
			return;
		// A child carrying one of the game's scripts is described as its own window, and its texts
		// are kept out of the parent's line.
		if (!top && g.GetComponents<MonoBehaviour>().Any(c => c.GetType().Assembly == Game)) {
			inner.Add(g);
			return;
		}
		foreach (Text t in g.GetComponents<Text>())
			if (t.enabled && t.text.Length > 0)
				texts.Add(t.name + ": " + t.text.Replace("\n", " "));
		foreach (InputField f in g.GetComponents<InputField>())
			if (f.enabled && !string.IsNullOrEmpty(f.text))
				texts.Add(f.name + ": " + f.text);
		foreach (Transform child in g.transform)
			Collect(child.gameObject, texts, inner, false);
	}
}
