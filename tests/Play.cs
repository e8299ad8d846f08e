using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game through the example's own start and commands, as a player would.</summary>
public static class Play
{
	public static StringWriter Log = new StringWriter();

	/// <summary>A first start on a new phone, with these prefs already saved.</summary>
	public static void Fresh(params (string key, object value)[] prefs)
	{
		Host.Reset();
		// Out of season by default, so no seasonal theme is announced whatever the date.
		PlayerPrefs.SetInt("setting-seasonalthemes", 0);
		foreach (var (key, value) in prefs) {
			if (value is int i) { PlayerPrefs.SetInt(key, i); } else if (value is float f) { PlayerPrefs.SetFloat(key, f); } else { PlayerPrefs.SetString(key, (string)value); }
		}
		Restart();
	}

	/// <summary>Quits and starts again, keeping what the game saved.</summary>
	public static void Restart()
	{
		PlayerPrefs.Save(Program.PrefsFile);
		Log = new StringWriter();
		Program.Start(false);
		Host.Output = Log;
		UnityEngine.Random.InitState(7);
	}

	public static void Run(params string[] commands)
	{
		foreach (string c in commands) { Program.Run(c); }
	}

	public static string Look(string path) { return Program.Look(Program.Resolve(path)); }

	public static T Get<T>(string path) { return Program.Resolve(path).GetComponent<T>(); }

	public static string Dialog { get { return NativeUI.Open.Count > 0 ? NativeUI.Open[NativeUI.Open.Count - 1].Title : null; } }

	/// <summary>The note the game last asked for, as its log names it.</summary>
	public static string Target {
		get {
			string log = Log.ToString();
			int i = log.LastIndexOf("noteToGuess = ");
			return i < 0 ? null : log.Substring(i + 14).Split(' ')[0];
		}
	}

	/// <summary>Starts a session, allows the microphone and calibrates on middle C.</summary>
	public static void Calibrate()
	{
		Run("tap CoreGameLoop StartSession", "answer 1", "play C4", "wait 1");
	}

	/// <summary>Plays the notes the game asks for until the level is over, or for at most this many.</summary>
	public static void PlayNotes(int most = 50)
	{
		for (int i = 0; i < most && CoreGameLoop.Instance.IsPlayingGame; i++) { Run("play " + Target, "wait 1"); }
	}

	public static void NoErrors() { Assert.Empty(Host.Errors.Select(e => e.ToString())); }
}
