// Stand-ins for the small plug-ins: the Android permission granter (asks like a dialog and
// remembers what was granted), UniRate (the app-store rating prompt), UniPasteBoard (the
// clipboard) and iPhoneSpeaker (audio routing, nothing to do on this phone).
using System;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace PartaGames.Android
{
	public static class PermissionGranterUnity
	{
		static readonly HashSet<string> granted = new HashSet<string>();

		public static bool IsPermissionGranted(string permission) { return granted.Contains(permission); }

		/// <summary>Asks the player, Allow or Deny, and answers the callback with the choice.</summary>
		public static void GrantPermission(string permission, Action<string, bool> callback)
		{
			NativeUI.Show("Permission", "Allow access: " + permission + "?", new[] { "Allow", "Deny" }, (button, text) => {
				if (button == "Allow") { granted.Add(permission); }
				callback?.Invoke(permission, button == "Allow");
			});
		}

		internal static void Reset() { granted.Clear(); }
	}
}

/// <summary>The rating prompt: asks until the player has gone to rate the app.</summary>
public class UniRate
{
	public static UniRate Instance { get; } = new UniRate();

	public bool ShouldPromptForRating() { return PlayerPrefs.GetInt("unirate-rated", 0) == 0; }

	public void RateIfNetworkAvailable()
	{
		PlayerPrefs.SetInt("unirate-rated", 1);
		Application.OpenURL("market://details?id=" + Application.identifier);
	}
}

/// <summary>The clipboard: what is copied is printed, for the player to paste.</summary>
public static class UniPasteBoard
{
	public static void SetClipBoardString(string value) { Host.Output.WriteLine("[clipboard] " + value); }
}

public static class iPhoneSpeaker
{
	public static void ForceToSpeaker() { }
}
