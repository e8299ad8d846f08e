using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;

/// <summary>
/// The host: loads the scene, runs frames of 1/30 s and reads a player's commands, one a line, from
/// standard input; after each command one frame runs.
/// </summary>
public static class Program
{
	public const string PrefsFile = "playerprefs.txt";
	public const string RemoteSettingsFile = "remotesettings.txt";

	public static int Main(string[] args)
	{
		bool demo = args.Length > 0 && args[0] == "demo";
		Start(demo);
		string line;
		while (!Application.QuitRequested && (line = Console.ReadLine()) != null) {
			if (line.Trim() == "quit") { break; }
			if (line.Trim() == "" || line.StartsWith("#")) { continue; }
			Console.WriteLine("> " + line);
			Run(line);
		}
		if (!demo) { PlayerPrefs.Save(PrefsFile); }
		return 0;
	}

	/// <summary>Starts the game, or the demo, as a phone would: saved prefs, remote settings, one frame.</summary>
	public static void Start(bool demo)
	{
		Host.Reset();
		PlayerPrefs.Load(PrefsFile);
		RemoteSettings.Load(RemoteSettingsFile);
		if (demo) { Scene.LoadDemo(); } else { Scene.Load(); }
		Host.RunFrame();
	}

	/// <summary>Carries out one of the player's commands, then runs a frame.</summary>
	public static void Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
		switch (words[0]) {
		case "tap":
			int steps = PathLength(words, 1);
			GameObject target = Resolve(string.Join(" ", words.Skip(1).Take(steps)));
			if (target == null || words.Length < steps + 2) { Host.Output.WriteLine("nothing to tap at " + rest); break; }
			string method = words[steps + 1];
			if (!Host.Send(target, method, words.Length > steps + 2 ? string.Join(" ", words.Skip(steps + 2)) : null)) {
				Host.Output.WriteLine(target.name + " has no " + method);
			}
			break;
		case "type":
			int fieldSteps = PathLength(words, 1);
			GameObject field = Resolve(string.Join(" ", words.Skip(1).Take(fieldSteps)));
			UIInput input = field != null ? field.GetComponent<UIInput>() : null;
			if (input == null) { Host.Output.WriteLine("no input field at " + rest); break; }
			input.value = string.Join(" ", words.Skip(fieldSteps + 1));
			break;
		case "key":
			Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
			break;
		case "play":
			if (words[1] == "off") {
				Microphone.Hear(0, 0);
			} else {
				float level = words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0.5f;
				Microphone.Hear(440f * (float)Math.Pow(2, (NotationFunctions.GetMidiNoteFromString(words[1]) - 69) / 12.0), level);
			}
			break;
		case "answer":
			string text = words.Length > 2 ? rest.Substring(words[1].Length).Trim() : "";
			if (!NativeUI.Answer(int.Parse(words[1]), text)) { Host.Output.WriteLine("no dialog with a button " + words[1]); }
			break;
		case "show":
			Texture2D picture = new Texture2D(1, 1) { name = Path.GetFileName(words[1]) };
			picture.LoadImage(File.ReadAllBytes(words[1]));
			QRCodeDecodeController.CameraImage = picture;
			break;
		case "wait":
			float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
			for (int i = 1; i < Math.Round(seconds / Host.FrameTime); i++) { Host.RunFrame(); }
			break;
		case "look":
			GameObject seen = Resolve(rest);
			Host.Output.Write(seen == null ? "nothing at " + rest + "\n" : Look(seen));
			break;
		default:
			Host.Output.WriteLine("unknown command: " + words[0]);
			break;
		}
		Host.RunFrame();
	}

	/// <summary>How many words from the second on name the longest path that leads to an object, leaving `after` words.</summary>
	static int PathLength(string[] words, int after)
	{
		for (int n = words.Length - 1 - after; n > 1; n--) {
			if (Resolve(string.Join(" ", words.Skip(1).Take(n))) != null) { return n; }
		}
		return 1;
	}

	/// <summary>An object by path: names at any depth, then a number as a step picks that child.</summary>
	public static GameObject Resolve(string path)
	{
		string[] steps = path.Split('/');
		int named = steps.TakeWhile(s => !s.All(char.IsDigit)).Count();
		GameObject go = Host.Lookup(string.Join("/", steps.Take(named)));
		foreach (string step in steps.Skip(named)) {
			if (go == null) { return null; }
			Transform t = go.transform;
			go = step.All(char.IsDigit) ? (int.Parse(step) < t.childCount ? t.GetChild(int.Parse(step)).gameObject : null) : t.Find(step)?.gameObject;
		}
		return go;
	}

	/// <summary>What the object and those below it show, a line each.</summary>
	public static string Look(GameObject go, int depth = 0)
	{
		Transform t = go.transform;
		string line = new string(' ', depth * 2) + go.name + ((depth == 0 ? go.activeInHierarchy : go.activeSelf) ? "" : " (hidden)");
		if (t.localPosition != Vector3.zero) { line += " at " + t.localPosition; }
		if (t.localScale != Vector3.one) { line += " scale " + t.localScale; }
		if (t.localEulerAngles != Vector3.zero) { line += " turned " + t.localEulerAngles; }
		foreach (Component c in go.GetComponents<Component>()) {
			if (c is Renderer r) { line += " | " + r.material; }
			else if (c.GetType().GetMethod("ToString").DeclaringType != typeof(UnityEngine.Object)) { line += " | " + c; }
		}
		string text = line + "\n";
		foreach (Transform child in t) { text += Look(child.gameObject, depth + 1); }
		return text;
	}
}
