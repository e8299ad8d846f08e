/*
 * Drives the level designer through the shared Play helpers. Each test starts from a fresh save
 * with the current build number stored, runs tap, answer, type, show, key and wait commands, and
 * then checks dialogs, widgets, saved prefs, gallery files and the log. Open stores the welcome's
 * dismissal flag and enters the designer from level selection, so most tests begin inside it with
 * no tour dialog. QRPicture and Load turn text into a QR image file and back into a texture, so
 * scanning and sharing can be checked end to end. GateCode reads the parental gate's question so
 * that the right digits can be typed.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class DesignerTests
{
	/// <summary>
	/// Read on every access rather than cached, so after Play.Fresh or Play.Restart it returns
	/// whatever instance the game then holds.
	/// </summary>
	static LevelEditorManager Designer { get { return LevelEditorManager.Instance; } }

	/// <summary>
	/// The level the designer edits; assertions read its notes, reps, name and codes directly
	/// instead of inferring them from the screen.
	/// </summary>
	static LevelConfig Custom { get { return Designer.CustomLevelConfig; } }

	/// <summary>
	/// Saving the dismissed-welcome flag before the game starts keeps the tour dialogs closed, so
	/// the two taps that follow land straight in the designer with nothing in front of it.
	/// </summary>
	static void Open()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno), ("flag-dismissedLevelDesignerWelcome", 1));
		Play.Run("tap OuterGameLoop btnShowLevelSelectionWindow", "tap LevelSelectionWindow OpenCustomNoteSelector");
	}

	/// <summary>A PNG of a QR code holding the text, as a phone's screen or a print-out shows it.</summary>
	static string QRPicture(string text)
	{
		// Set from the finish callback; File.WriteAllBytes reads it right after Encode returns, so
		// encoding has to report back before Encode returns or made is still null there.
		Texture2D made = null;
		QRCodeEncodeController encoder = new GameObject("encoder").AddComponent<QRCodeEncodeController>();
		encoder.onQREncodeFinished += tex => made = tex;
		encoder.Encode(text);
		// The name comes from the text's hash, so different texts usually get their own files, and
		// the same text within one run writes to the same path again.
		string file = Path.Combine(Path.GetTempPath(), "card-" + text.GetHashCode() + ".png");
		File.WriteAllBytes(file, made.EncodeToPNG());
		return file;
	}

	/// <summary>The digits that the open parental gate spells out, as a parent types them.</summary>
	static string GateCode()
	{
		// A word's index in this array is its digit, so "four two" becomes "42".
		string[] words = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };
		// Takes the topmost native dialog's message, its second block after a blank line, and that
		// block's first line, which holds the spelled digits separated by single spaces.
		string spelled = NativeUI.Open.Last().Message.Split("\n\n")[1].Split('\n')[0];
		// A word missing from the list gives IndexOf's -1, which would put "-1" into the typed
		// code.
		return string.Concat(spelled.Split(' ').Select(w => System.Array.IndexOf(words, w)));
	}

	[Fact]
	public void TheDesignerOpensWithItsTourUntilItIsFinished()
	{
		// Unlike Open, no welcome flag is saved here, so the designer opens with the first tour
		// dialog.
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Play.Run("tap OuterGameLoop btnShowLevelSelectionWindow", "tap LevelSelectionWindow OpenCustomNoteSelector", "wait 0.5");
		Assert.True(Designer.Visible);
		Assert.Equal("Welcome to Level Designer!", Play.Dialog);
		// Answer 2 leaves the tour; closing and reopening shows the welcome again, so leaving
		// early does not count as finishing it.
		Play.Run("answer 2", "tap LevelEditorManager CloseEditor", "tap LevelSelectionWindow OpenCustomNoteSelector", "wait 0.5");
		// Answer 1 walks the three steps in order: welcome, sharing, then scanning.
		Play.Run("answer 1");
		Assert.Equal("Share Your Creations", Play.Dialog);
		Play.Run("answer 1");
		Assert.Equal("Scan or Open", Play.Dialog);
		// After the last step the tour counts as finished, so a reopen shows no dialog.
		Play.Run("answer 1", "tap LevelEditorManager CloseEditor", "tap LevelSelectionWindow OpenCustomNoteSelector", "wait 0.5");
		Assert.Null(Play.Dialog);

		// With the custom level current, the level button opens the designer.
		Play.Run("tap TrebleNaturals/notes/3 ToggleActive", "tap TrebleNaturals/notes/5 ToggleActive", "tap LevelEditorManager ActivateLevel");
		// Once the custom level has been activated, the home screen's level button leads to the
		// designer.
		Play.Run("tap OuterGameLoop btnChangeCurrentLevel");
		Assert.True(Designer.Visible);
	}

	[Fact]
	public void TogglingNotesMovesTheLedgersAndReencodesTheCard()
	{
		Open();
		UITexture qr = Play.Get<UITexture>("LevelCard/QRCode");
		// With only note 0 chosen the QR texture is named white, and the first ledger line in the
		// spaces row turns black while the second in the lines row stays uncoloured.
		Play.Run("tap TrebleNaturals/notes/0 ToggleActive");
		Assert.Equal("white", qr.mainTexture.name);
		Assert.Equal(Color.black, Play.Get<UITexture>("TrebleNaturals/ledger_lines_spaces/ledger_line_t1").color);
		Assert.NotEqual(Color.black, Play.Get<UITexture>("TrebleNaturals/ledger_lines_lines/ledger_line_t2").color);
		// A drag gives every note it passes the state of the first one tapped.
		Play.Run("tap TrebleNaturals/notes/17 ToggleActive", "tap TrebleNaturals/notes/16 DragOver", "tap TrebleNaturals/notes/15 DragOver");
		// Tapping 17 turns it on and the drags turn on 16 and 15 as well, so with note 0 the
		// treble naturals hold four notes, listed as G3t, A5t, B5t, C6t.
		Assert.Equal(new[] { "G3t", "A5t", "B5t", "C6t" }, Custom.TrebleNoteClusters[AccidentalType.Natural].GetSelectedNotes());
		// Adding higher notes blackens further ledger lines, here t4 in the lines row.
		Assert.Equal(Color.black, Play.Get<UITexture>("TrebleNaturals/ledger_lines_lines/ledger_line_t4").color);
		Assert.Equal(Color.black, Play.Get<UITexture>("TrebleNaturals/notes/16/NoteHead").color);
		// A bass flat note shows the flat sign on its accidental label.
		Play.Run("tap BassFlats/notes/4 ToggleActive");
		Assert.Equal("♭", Play.Get<UILabel>("BassFlats/notes/4/Accidental").text);
		// Re-encoding the card waits after a change: 0.1 s after the last tap the texture is still
		// white, and by 0.3 s it decodes to the level's URL.
		Play.Run("wait 0.1");
		Assert.Equal("white", qr.mainTexture.name);
		Play.Run("wait 0.2");
		Assert.Equal(Custom.LevelURL, QRCodeDecodeController.DecodeByStaticPic((Texture2D)qr.mainTexture));

		// Reps is read before each tap, so six reads give 1, 2, 3, 5, 8 and the wrap back to 1;
		// after the sixth tap the value, and the label, is 2.
		int[] reps = new int[6];
		for (int i = 0; i < 6; i++) {
			reps[i] = Custom.Reps;
			Play.Run("tap LevelEditorManager CycleRepsMultiplier");
		}
		Assert.Equal(new[] { 1, 2, 3, 5, 8, 1 }, reps);
		Assert.Equal("2", Play.Get<UILabel>("Button-Reps/RepsLabel").text);

		// The typed name takes effect through EditLevelName and appears in the URL form-encoded,
		// the space as a plus.
		Play.Run("type LevelCardName Scales Run", "tap LevelEditorManager EditLevelName");
		Assert.Contains("t=Scales+Run&", Custom.LevelURL);
		// Answer 1 on Clear Notes? keeps the notes: five remain, four treble naturals and one bass
		// flat. Answer 2 clears all of them and turns the note head grey again.
		Play.Run("tap LevelEditorManager ClearLevel");
		Assert.Equal("Clear Notes?", Play.Dialog);
		Play.Run("answer 1");
		Assert.Equal(5, Custom.NotesCountByAccidental(null));
		Play.Run("tap LevelEditorManager ClearLevel", "answer 2");
		Assert.Equal(0, Custom.NotesCountByAccidental(null));
		Assert.Equal(NoteToggleWidget.grey, Play.Get<UITexture>("TrebleNaturals/notes/16/NoteHead").color);
	}

	[Fact]
	public void AnActivatedLevelBecomesCurrentAndPlaysItsNotesWithRepetitions()
	{
		Open();
		// A single chosen note is refused with Please Choose More Notes.
		Play.Run("tap BassNaturals/notes/14 ToggleActive", "tap LevelEditorManager ActivateLevel");
		Assert.Equal("Please Choose More Notes", Play.Dialog);
		// A second note plus one reps tap gives two notes at 2 reps; activating makes this level
		// current and returns to the home screen.
		Play.Run("answer 1", "tap TrebleSharps/notes/4 ToggleActive", "tap LevelEditorManager CycleRepsMultiplier", "tap LevelEditorManager ActivateLevel");
		Assert.True(HomeScreen.Instance.Visible);
		Assert.Equal("My Level Card", Play.Get<UILabel>("HomeScreen/LevelInfo/LevelName").text);
		// Two notes at two reps make 4 notes, and the treble sharp's two repetitions make 2
		// sharps.
		Assert.Equal("4 notes (2 sharps)", Play.Get<UILabel>("HomeScreen/LevelInfo/LevelDescription").text);
		// The custom level is saved as current-level 0, with its code under current-levelcode.
		Assert.Equal(0, PlayerPrefs.GetInt("current-level"));
		string saved = PlayerPrefs.GetString("current-levelcode");

		// The first space skips waiting for middle C; each later space moves to the next note, and
		// Target reads it from the log.
		Play.Run("tap CoreGameLoop StartSession", "answer 1", "key space");
		string[] played = new string[4];
		for (int i = 0; i < 4; i++) {
			played[i] = Play.Target;
			Play.Run("key space");
		}
		// Sorting removes the random order: each chosen note comes up exactly twice, matching reps
		// 2.
		Assert.Equal(new[] { "C4b", "C4b", "D4t♯", "D4t♯" }, played.OrderBy(n => n).ToArray());

		// Edits that were not played are dropped when the designer closes.
		Play.Restart();
		// The restart reloads the saved code; changes made afterwards and closed without
		// activating leave the code as saved.
		Assert.Equal(saved, Custom.LevelCode);
		Play.Run("tap OuterGameLoop btnChangeCurrentLevel", "tap TrebleNaturals/notes/3 ToggleActive", "tap LevelEditorManager CloseEditor");
		Assert.Equal(saved, Custom.LevelCode);
	}

	[Fact]
	public void TheCardIsSavedCopiedMailedAndShared()
	{
		Open();
		// Two notes and a 0.3 s wait give a card with an encoded QR before sharing starts.
		Play.Run("tap TrebleNaturals/notes/3 ToggleActive", "tap TrebleNaturals/notes/5 ToggleActive", "wait 0.3");
		string gallery = VoxelBusters.NativePlugins.MediaLibrary.Folder;
		// The gallery folder may not exist on a fresh run, so the count starts at zero then.
		int before = Directory.Exists(gallery) ? Directory.GetFiles(gallery).Length : 0;
		// Sharing first asks the parental gate; a wrong code gives Incorrect Code and no share
		// menu.
		Play.Run("tap LevelEditorManager SendLevelCard");
		Assert.Equal("Parent/Teacher Access Only", Play.Dialog);
		Play.Run("answer 2 000");
		Assert.Equal("Incorrect Code", Play.Dialog);
		Assert.False(ShareMenu.Instance.Visible);
		Play.Run("answer 1", "tap LevelEditorManager SendLevelCard");
		// Continue with the spelled code opens the share menu.
		Play.Run("answer 1 " + GateCode());
		Assert.True(ShareMenu.Instance.Visible);
		Play.Run("tap ShareMenu/PhotoLibrary OnClick");
		Assert.Equal("Permission", Play.Dialog);
		// Saving to the photo library asks permission first; once it is granted, exactly one file
		// is added to the gallery.
		Play.Run("answer 1", "wait 0.1");
		Assert.Equal("Saved to Photo Gallery", Play.Dialog);
		Assert.Equal(before + 1, Directory.GetFiles(gallery).Length);
		// The designer's buttons panel is shown again after the save.
		Assert.True(Program.Resolve("ButtonsPanel").activeSelf);

		// Continue lets one share through; Unlock for Session lets the rest through too.
		Play.Run("answer 1", "tap LevelEditorManager SendLevelCard");
		Assert.Equal("Parent/Teacher Access Only", Play.Dialog);
		// With the session unlocked, copying writes the link to the clipboard log line and
		// confirms with a dialog.
		Play.Run("answer 2 " + GateCode(), "tap ShareMenu/Clipboard OnClick");
		Assert.Contains("[clipboard] " + Custom.LevelURL, Play.Log.ToString());
		Assert.Equal("Level Card Link Copied to Clipboard", Play.Dialog);
		// Later SendLevelCard taps open the menu without the gate; email and the generic share
		// each write a [share] line to the log.
		Play.Run("answer 1", "tap LevelEditorManager SendLevelCard", "tap ShareMenu/Email OnClick", "wait 0.1");
		Assert.Contains("[share] mail subject: Note Rush Level Card: My Level Card", Play.Log.ToString());
		Play.Run("tap LevelEditorManager SendLevelCard", "tap ShareMenu/Other OnClick", "wait 0.1");
		Assert.Contains("[share] text: Practise reading the notes on this Level Card by scanning it into Note Rush, or just tap the following link! " + Custom.LevelURL + "\n  image: ", Play.Log.ToString());

		// Counts and log taken before Hide are compared afterwards to show that cancelling saves
		// and shares nothing.
		int shared = Directory.GetFiles(gallery).Length;
		string log = Play.Log.ToString();
		Play.Run("tap LevelEditorManager SendLevelCard", "tap ShareMenu Hide", "wait 0.1");
		Assert.Null(Play.Dialog);
		Assert.Equal(shared, Directory.GetFiles(gallery).Length);
		Assert.False(ShareMenu.Instance.Visible);
		// Splitting on the tag counts its occurrences, so equal lengths mean no new [share] line
		// was written.
		Assert.Equal(log.Split("[share]").Length, Play.Log.ToString().Split("[share]").Length);
	}

	[Fact]
	public void CardsAreScannedWithTheCameraOrOpenedFromTheGallery()
	{
		Open();
		// Refusing camera permission shows Camera Permission Denied; granting it on the second try
		// starts the camera and the scanner GUI.
		Play.Run("tap LevelEditorManager ScanLevelCode", "answer 2");
		Assert.Equal("Camera Permission Denied", Play.Dialog);
		Play.Run("answer 1", "tap LevelEditorManager ScanLevelCode", "answer 1");
		Assert.True(Designer.CameraActive);
		Assert.True(Program.Resolve("QRScannerGUI").activeSelf);
		// Show places a picture in front of the camera; a level link decodes, stops the camera and
		// loads its name, reps and notes.
		Play.Run("show " + QRPicture("http://www.levelcards.example/l/?t=Two&v=1&s=0-41&r=3"), "wait 0.1");
		Assert.False(Designer.CameraActive);
		Assert.Equal("Two", Custom.LevelName);
		Assert.Equal(3, Custom.Reps);
		Assert.Equal(new[] { "G3t♯", "F4t♯" }, Custom.TrebleNoteClusters[AccidentalType.Sharp].GetSelectedNotes());

		// Opening from the gallery reads the shown picture too: plain text gives No Valid Code
		// Found!, and a link with v=2 gives Update Required!.
		Play.Run("show " + QRPicture("just some text"), "tap LevelEditorManager ScanFromImage");
		Assert.Equal("Open from Photo Gallery", Play.Dialog);
		Play.Run("answer 1");
		Assert.Equal("No Valid Code Found!", Play.Dialog);
		Play.Run("answer 1", "show " + QRPicture("http://www.levelcards.example/l/?v=2&n=1-1"), "tap LevelEditorManager ScanFromImage");
		Assert.Equal("Update Required!", Play.Dialog);
	}

	[Fact]
	public void ThemeCardsUnlockThemesUnlessRetired()
	{
		Open();
		// A theme link opens the new theme window and switches the theme.
		Assert.True(Designer.ApplyLevelURL("https://www.card-link.example/t/?t=pianosafari&key=59f1d3e7-bae5-4ae1-818a-24b5bfedfe8a", "test"));
		Assert.True(NewThemeWindow.Instance.Visible);
		Assert.Equal("Piano Safari", OuterGameLoop.Instance.CurrentTheme.themeName);
		// Disabling a theme key through RemoteSettings makes its card fail with Theme Card
		// Expired!.
		RemoteSettings.Set("theme-disable-2758301e-81e3-4e15-933b-91c5001567c8", "true");
		Assert.False(Designer.ApplyLevelURL("http://www.level-cards.example/t/?t=dinosaurs&key=2758301e-81e3-4e15-933b-91c5001567c8", "test"));
		Assert.Equal("Theme Card Expired!", Play.Dialog);

		// A mode=create link returns false yet turns Supersonics mode on: the icon appears and the
		// card's QR carries theme=supersonics.
		Assert.False(Designer.ApplyLevelURL("http://www.level-cards.example/t/?mode=create&name=supersonics&key=robh7k0vrllm1bkx-iweyigei1366agyq", "test"));
		Assert.Equal("Supersonics Mode Enabled", Play.Dialog);
		Assert.True(Program.Resolve("LevelCard/SupersonicsIcon").activeSelf);
		Assert.Contains("theme=supersonics", QRCodeDecodeController.DecodeByStaticPic((Texture2D)Play.Get<UITexture>("LevelCard/QRCode").mainTexture));
		// After both dialogs close, reopening the designer and choosing notes keeps
		// theme=supersonics in the new link.
		Play.Run("answer 1", "answer 1", "tap OuterGameLoop btnShowLevelSelectionWindow", "tap LevelSelectionWindow OpenCustomNoteSelector");
		Play.Run("tap TrebleNaturals/notes/3 ToggleActive", "tap TrebleNaturals/notes/5 ToggleActive", "wait 0.3");
		string link = Custom.LevelURL;
		Assert.Contains("theme=supersonics", link);
		string gallery = VoxelBusters.NativePlugins.MediaLibrary.Folder;
		int before = Directory.Exists(gallery) ? Directory.GetFiles(gallery).Length : 0;
		Play.Run("tap LevelEditorManager SendLevelCard");
		Play.Run("answer 1 " + GateCode(), "tap ShareMenu/PhotoLibrary OnClick", "answer 1", "wait 0.1");
		// Saving adds two files here; sorting by write time and then name fixes the order the
		// search below goes through.
		string[] saved = Directory.GetFiles(gallery).OrderBy(File.GetLastWriteTimeUtc).ThenBy(f => f).ToArray();
		Assert.Equal(before + 2, saved.Length);

		// On another phone, the bare QR code of that card unlocks the Supersonics theme.
		Play.Fresh(("currentver", OuterGameLoop.buildno), ("flag-dismissedLevelDesignerWelcome", 1));
		// Each saved file is loaded, and the first that decodes to non-empty text is the card's
		// QR.
		Texture2D picture = saved.Select(Load).First(t => QRCodeDecodeController.DecodeByStaticPic(t) != "");
		Assert.Equal(link, QRCodeDecodeController.DecodeByStaticPic(picture));
		// On the fresh save, applying that link unlocks Supersonics and titles the banner THEME
		// UNLOCKED!.
		Assert.True(Designer.ApplyLevelURL(link, "test"));
		Assert.Equal("Supersonics", OuterGameLoop.Instance.CurrentTheme.themeName);
		Assert.Equal("THEME UNLOCKED!", Play.Get<UILabel>("TitleBanner/TitleLabel").text);
	}

	static Texture2D Load(string file)
	{
		// The 1x1 size only makes a texture to load into; LoadImage replaces it with the PNG's
		// size and pixels.
		Texture2D t = new Texture2D(1, 1);
		t.LoadImage(File.ReadAllBytes(file));
		return t;
	}

	[Fact]
	public void TheBackKeyClosesTheCameraThenTheShareMenuThenTheDesigner()
	{
		Open();
		// Escape with the camera open stops only the camera; the designer stays.
		Play.Run("tap LevelEditorManager ScanLevelCode", "answer 1", "key escape");
		Assert.False(Designer.CameraActive);
		Assert.True(Designer.Visible);
		Play.Run("tap LevelEditorManager SendLevelCard");
		// With the share menu open, escape closes just the menu.
		Play.Run("answer 1 " + GateCode(), "key escape");
		Assert.False(ShareMenu.Instance.Visible);
		Assert.True(Designer.Visible);
		// With nothing else open, escape leaves the designer for level selection.
		Play.Run("key escape");
		Assert.False(Designer.Visible);
		Assert.True(LevelSelectionWindow.Instance.Visible);
	}

	[Fact]
	public void LevelCodesRoundTripAndBadLinksAreRefused()
	{
		Open();
		// Level number 0 is the one the designer saves as the current custom level.
		LevelConfig made = new LevelConfig { LevelNum = 0 };
		made.TrebleNoteClusters[AccidentalType.Natural].NoteChoices[0].active = true;
		made.TrebleNoteClusters[AccidentalType.Natural].NoteChoices[1].active = true;
		made.BassNoteClusters[AccidentalType.Flat].NoteChoices[17].active = true;
		made.Reps = 5;
		made.LevelName = "A & B";
		// The name stays out of the canonical code, which holds the version, the chosen-note
		// groups and the reps.
		Assert.Equal("v=1&n=0-3&f=1-0&r=5", made.LevelCodeCanonical);
		LevelConfig read = new LevelConfig { LevelNum = 0 };
		// Setting LevelURL parses the link back; the name with an ampersand survives, so the URL
		// has to escape it.
		read.LevelURL = made.LevelURL;
		Assert.Equal(made.LevelCodeCanonical, read.LevelCodeCanonical);
		Assert.Equal("A & B", read.LevelName);
		Assert.Equal(new[] { "F4b♭" }, read.BassNoteClusters[AccidentalType.Flat].GetSelectedNotes());
		Assert.Equal("A4t", made.TrebleNoteClusters[AccidentalType.Natural].GetNoteChoice("A4").NoteString);
		// A level with a nonzero number and a notes deck has the canonical code Level followed by
		// that number.
		Assert.Equal("Level2", new LevelConfig { LevelNum = 2, NotesDeck = new[] { "C4" } }.LevelCodeCanonical);

		// A link on another host throws FormatException, and a v=2 code throws
		// ArgumentOutOfRangeException.
		Assert.Throws<System.FormatException>(() => read.LevelURL = "http://elsewhere.example/l/?v=1");
		Assert.Throws<System.ArgumentOutOfRangeException>(() => read.LevelCode = "v=2");
		// ApplyLevelURL reports a bad link with Invalid Code! and a false return instead of an
		// exception.
		Assert.False(Designer.ApplyLevelURL("http://www.levelcards.example/l/?v", "test"));
		Assert.Equal("Invalid Code!", Play.Dialog);
	}
}
