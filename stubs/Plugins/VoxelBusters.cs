// Stand-in for the VoxelBusters native plug-ins (NPBinding): native dialogs print their title,
// text and buttons and wait for the host's answer, which calls their callback; the photo library
// is a folder of PNG files; a share prints what it shares and saves its image there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;

public static class NPBinding
{
	public static NativeUI UI { get; } = new NativeUI();
	public static MediaLibrary MediaLibrary { get; } = new MediaLibrary();
	public static Sharing Sharing { get; } = new Sharing();
}

namespace VoxelBusters.NativePlugins.UI
{
	public delegate void AlertDialogCompletion(string buttonPressed);

	public delegate void SingleFieldPromptCompletion(string buttonPressed, string inputText);
}

// Named by a using directive of the game's only; nothing in them is called.
namespace VoxelBusters.NativePlugins.Demo
{
	public static class DemoNamespace { }
}

namespace VoxelBusters.Utility
{
	public static class UtilityNamespace { }
}

namespace VoxelBusters.NativePlugins
{
	public class Dialog
	{
		public string Title;
		public string Message;
		public string[] Buttons;
		internal Action<string, string> answered;
	}

	public class NativeUI
	{
		static readonly List<Dialog> open = new List<Dialog>();

		/// <summary>The open dialogs, the newest last: it is the one on top.</summary>
		public static IReadOnlyList<Dialog> Open { get { return open; } }

		public static void Show(string title, string message, string[] buttons, Action<string, string> answered)
		{
			open.Add(new Dialog { Title = title, Message = message, Buttons = buttons, answered = answered });
			Host.Output.WriteLine("[dialog] " + title + "\n  " + message.Replace("\n", "\n  "));
			Host.Output.WriteLine("  buttons: " + string.Join("  ", buttons.Select((b, i) => (i + 1) + ") " + b)));
		}

		/// <summary>Presses button n (from 1) of the dialog on top, with text in its field.</summary>
		public static bool Answer(int n, string text)
		{
			if (open.Count == 0 || n < 1 || n > open[open.Count - 1].Buttons.Length) { return false; }
			Dialog d = open[open.Count - 1];
			open.Remove(d);
			d.answered?.Invoke(d.Buttons[n - 1], text ?? string.Empty);
			return true;
		}

		internal static void Reset() { open.Clear(); }

		public void ShowAlertDialogWithSingleButton(string title, string message, string button, AlertDialogCompletion onCompletion)
		{
			ShowAlertDialogWithMultipleButtons(title, message, new[] { button }, onCompletion);
		}

		public void ShowAlertDialogWithMultipleButtons(string title, string message, string[] buttons, AlertDialogCompletion onCompletion)
		{
			Show(title, message, buttons, (b, t) => onCompletion?.Invoke(b));
		}

		public void ShowSingleFieldPromptDialogWithPlainText(string title, string message, string placeholder, string[] buttons, SingleFieldPromptCompletion onCompletion)
		{
			Show(title, message + "\n[" + placeholder + "]", buttons, (b, t) => onCompletion?.Invoke(b, t));
		}

		public void SetPopoverPointAtLastTouchPosition() { }
	}

	public enum eImageSource { ALBUM, CAMERA, BOTH }

	public enum ePickImageFinishReason { SELECTED, CANCELLED, FAILED }

	public enum eShareResult { CLOSED }

	public delegate void PickImageCompletion(ePickImageFinishReason reason, Texture2D image);

	public delegate void SaveImageToGalleryCompletion(bool saved);

	public delegate void SharingCompletion(eShareResult result);

	public class MediaLibrary
	{
		/// <summary>The folder that stands for the phone's photo gallery.</summary>
		public static string Folder = "gallery";

		public void SetAllowsImageEditing(bool allow) { }

		public void SaveImageToGallery(Texture2D texture, SaveImageToGalleryCompletion onCompletion)
		{
			onCompletion?.Invoke(Save(texture, "photo") != null);
		}

		internal static string Save(Texture2D texture, string prefix)
		{
			try {
				Directory.CreateDirectory(Folder);
				string file = Path.Combine(Folder, prefix + "-" + (Directory.GetFiles(Folder).Length + 1) + ".png");
				File.WriteAllBytes(file, texture.EncodeToPNG());
				Host.Output.WriteLine("[gallery] saved " + file);
				return file;
			} catch (IOException) {
				return null;
			}
		}

		/// <summary>Hands over the picture the host shows, or fails when it shows none.</summary>
		public void PickImage(eImageSource source, float scaleFactor, PickImageCompletion onCompletion)
		{
			Texture2D shown = QRCodeDecodeController.CameraImage;
			onCompletion?.Invoke(shown != null ? ePickImageFinishReason.SELECTED : ePickImageFinishReason.FAILED, shown);
		}
	}

	public interface IShareView
	{
		string Describe();
		Texture2D Image { get; }
	}

	public class ShareSheet : IShareView
	{
		public string Text;
		public Texture2D Image { get; private set; }

		public void AttachImage(Texture2D image) { Image = image; }

		public string Describe() { return "text: " + Text; }
	}

	public class MailShareComposer : IShareView
	{
		public string Subject;
		public string Body;
		public Texture2D Image { get; private set; }

		public void AttachImage(Texture2D image) { Image = image; }

		public string Describe() { return "mail subject: " + Subject + "\n  body: " + Body; }
	}

	public class Sharing
	{
		public void ShowView(IShareView view, SharingCompletion onCompletion)
		{
			string file = view.Image != null ? MediaLibrary.Save(view.Image, "share") : null;
			Host.Output.WriteLine("[share] " + view.Describe() + (file != null ? "\n  image: " + file : ""));
			onCompletion?.Invoke(eShareResult.CLOSED);
		}
	}
}
