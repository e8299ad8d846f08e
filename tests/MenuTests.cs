/*
 * Checks the home screen, settings, level selection, back-key handling, start-up dialogs and small
 * widgets. It drives the game through Play's commands and reads widgets, prefs, RemoteSettings and
 * the log. Each test starts from Play.Fresh, mostly with the current build number saved so no
 * version dialog opens, and uses Play.Restart where a check needs saved values to survive a quit.
 * Label and ButtonColour look widgets up by scene path, the settings buttons by the name after
 * "Button - ".
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	static UILabel Label(string path) { return Play.Get<UILabel>(path); }

	/// <summary>
	/// A setting's button is white while it is on and tinted while it is off.
	/// </summary>
	static Color ButtonColour(string setting) { return Play.Get<UISprite>("SettingsGroup/Button - " + setting).color; }

	[Fact]
	public void SettingsToggleAreKeptAndGreyTheirButtons()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Assert.False(Program.Resolve("SettingsGroup").activeSelf);
		Play.Run("tap SettingsMenu ToggleSettingsMenu");
		Assert.True(Program.Resolve("SettingsGroup").activeSelf);
		// These four start on with white buttons; each tap turns one off and tints its button.
		foreach (string setting in new[] { "Hints", "LessAnimation", "WrongAnswerPenalties", "Sound" }) {
			Assert.Equal(Color.white, ButtonColour(setting));
			Play.Run("tap SettingsMenu Toggle" + setting);
			Assert.NotEqual(Color.white, ButtonColour(setting));
		}
		// Seasonal starts off because Play.Fresh saves setting-seasonalthemes as 0, so its button
		// is tinted until it is toggled.
		Assert.NotEqual(Color.white, ButtonColour("Seasonal"));
		Play.Run("tap SettingsMenu ToggleSeasonal");
		// Sound was turned off in the loop, so the effects audio is muted.
		Assert.True(OuterGameLoop.Instance.fxAudio.mute);
		Play.Run("tap SettingsMenu ToggleSettingsMenu");
		Assert.False(Program.Resolve("SettingsGroup").activeSelf);

		// After a restart every choice is read back from the saved prefs and each button is
		// coloured to match.
		Play.Restart();
		SettingsRepo settings = SettingsRepo.Instance;
		Assert.False(settings.Hints);
		Assert.True(settings.LessAnimation);
		Assert.False(settings.WrongAnswerPenalties);
		Assert.False(settings.SoundEffects);
		Assert.True(settings.SeasonalThemes);
		Assert.True(OuterGameLoop.Instance.fxAudio.mute);
		Assert.NotEqual(Color.white, ButtonColour("LessAnimation"));
		Assert.Equal(Color.white, ButtonColour("Seasonal"));
	}

	[Fact]
	public void SettingsDefaultWithPenaltiesFromTheRemoteSettings()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		// With all prefs gone, every setting falls back to its default: all on except
		// LessAnimation.
		PlayerPrefs.DeleteAll();
		SettingsRepo settings = SettingsRepo.Instance;
		Assert.True(settings.Hints && settings.SoundEffects && settings.SeasonalThemes && settings.WrongAnswerPenalties);
		Assert.False(settings.LessAnimation);
		// With no saved pref, the penalties default comes from RemoteSettings, and the same repo
		// instance reflects the change on its next read.
		RemoteSettings.Set("DefaultSettingWrongAnswerPenalties", "false");
		Assert.False(settings.WrongAnswerPenalties);
		// A stored value of 2 reads as off for hints.
		PlayerPrefs.SetInt("setting-hints", 2);
		Assert.False(settings.Hints);
	}

	[Fact]
	public void TheTimerButtonHidesAndShowsTheTimer()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		// One tap hides the timer and high-score widgets; a second tap shows them again.
		Play.Run("tap TimerAndHighScore ToggleTimer");
		Assert.False(Play.Get<UISprite>("TimerIndicator").enabled);
		Assert.False(Label("HighScoreIndicator/HighScoreLabel").enabled);
		Play.Run("tap TimerAndHighScore ToggleTimer");
		Assert.True(Play.Get<UISprite>("HighScoreIndicator").enabled);
		Assert.True(Label("TimerIndicator/TimerLabel").enabled);
	}

	[Fact]
	public void LevelSelectionShowsEachLevelForTheChosenClef()
	{
		// A saved best time for 2T gives that level stars in the selection list.
		Play.Fresh(("currentver", OuterGameLoop.buildno), ("default-hs-2T", 12f));
		Play.Run("tap OuterGameLoop btnChangeCurrentLevel");
		Assert.True(LevelSelectionWindow.Instance.Visible);
		Assert.True(Play.Get<UISprite>("DarkenOverlay").enabled);
		Assert.Equal("Button_BG_round_01_yellow", Play.Get<UISprite>("btnClefBoth").spriteName);
		Assert.Equal("F7B142FF", Label("LevelSelectionWidget1/LevelBox/LevelLabel").color.ToString());

		// Choosing treble moves the yellow highlight from Both to Treble and relabels the widgets
		// with treble levels; widget 0 is the designer entry.
		Play.Run("tap LevelSelectionWindow SelectClefTreble");
		Assert.Equal("Button_BG_round_01_yellow", Play.Get<UISprite>("btnClefTreble").spriteName);
		Assert.Equal("Button_BG_round_01", Play.Get<UISprite>("btnClefBoth").spriteName);
		Assert.Equal("2T", Label("LevelSelectionWidget2/LevelBox/LevelLabel").text);
		Assert.Equal("LINES - Treble", Label("LevelSelectionWidget2/LevelName").text);
		Assert.Equal("E G B D F", Label("LevelSelectionWidget2/LevelDescription").text);
		Assert.True(Play.Get<UISprite>("LevelSelectionWidget2/LevelBox/Star3/Sprite").enabled);
		// Widget 3 has no saved time, so its first star stays off.
		Assert.False(Play.Get<UISprite>("LevelSelectionWidget3/LevelBox/Star1/Sprite").enabled);
		Assert.Equal("5C88D6FF", Label("LevelSelectionWidget1/LevelBox/LevelLabel").color.ToString());
		Assert.Equal("LEVEL DESIGNER", Label("LevelSelectionWidget0/LevelName").text);

		// Picking a level returns home, removes the darkening and sets the current clef to treble.
		Play.Run("tap LevelSelectionWidget2 SelectLevel");
		Assert.True(HomeScreen.Instance.Visible);
		Assert.False(Play.Get<UISprite>("DarkenOverlay").enabled);
		Assert.Equal("2T", Label("Button - Level/Content/LevelLabel").text);
		Assert.Equal(ClefType.Treble, OuterGameLoop.Instance.CurrentClefs);
		Assert.Equal("LINES - Treble", Label("HomeScreen/LevelInfo/LevelName").text);
	}

	[Fact]
	public void TheLevelButtonHintShowsOnTheFirstOpenings()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Assert.True(Program.Resolve("HomeScreen/LevelInfo").activeSelf);
		Assert.Equal("LEVEL CHANGE BUTTON", Label("HomeScreen/LevelInfo/LevelName").text);
		// The level info panel starts out as a hint for the level button; after four rounds of
		// opening selection and picking level 1 it is hidden.
		for (int i = 0; i < 4; i++) { Play.Run("tap OuterGameLoop btnShowLevelSelectionWindow", "tap LevelSelectionWidget1 SelectLevel"); }
		Assert.False(Program.Resolve("HomeScreen/LevelInfo").activeSelf);
	}

	[Fact]
	public void TheBackKeyLeavesEachScreen()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		// Escape in level selection returns home.
		Play.Run("tap OuterGameLoop btnShowLevelSelectionWindow", "key escape");
		Assert.True(HomeScreen.Instance.Visible);
		// During play escape opens the pause menu, and answer 3 quits.
		Play.Run("tap CoreGameLoop StartSession", "answer 1", "key space", "key escape");
		Assert.Equal("Pause Menu", Play.Dialog);
		Play.Run("answer 3");
		// No welcome flag is saved, so the designer opens with its tour; answer 2 skips it, and
		// escape then returns to level selection.
		Play.Run("tap LevelSelectionWindow OpenCustomNoteSelector", "wait 1", "answer 2", "key escape");
		Assert.True(LevelSelectionWindow.Instance.Visible);
		// Escape from level selection goes home without quitting; escape on the home screen then
		// requests quit.
		Play.Run("key escape");
		Assert.False(Application.QuitRequested);
		Play.Run("key escape");
		Assert.True(Application.QuitRequested);
	}

	[Fact]
	public void TheBackKeyLeavesTheLevelCompleteWindow()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		// After the first space skips waiting for middle C, five more finish the default level;
		// escape on the complete window goes home and does not quit.
		Play.Run("tap CoreGameLoop StartSession", "answer 1", "key space");
		for (int i = 0; i < 5; i++) { Play.Run("key space"); }
		Play.Run("wait 1", "key escape");
		Assert.True(HomeScreen.Instance.Visible);
		Assert.False(Application.QuitRequested);
	}

	[Fact]
	public void TheFirstDialogDependsOnTheBuildLastRun()
	{
		// With no currentver pref the first-run welcome shows, an older saved build shows the
		// what's-new dialog, and the current build shows none.
		Play.Fresh();
		Play.Run("wait 0.5");
		Assert.Equal("Welcome to Note Rush!", Play.Dialog);
		Play.Fresh(("currentver", 140));
		Play.Run("wait 0.5");
		Assert.Equal("New: Wrong Note Penalties!", Play.Dialog);
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Play.Run("wait 0.5");
		Assert.Null(Play.Dialog);

		RemoteSettings.Set("UpdateBuildNo", "160");
		RemoteSettings.Set("UpdateTitle", "Newer build");
		Play.Restart();
		// The update values are set again after Restart, and the 0.5 s wait then brings up the
		// dialog titled by UpdateTitle.
		RemoteSettings.Set("UpdateBuildNo", "160");
		RemoteSettings.Set("UpdateTitle", "Newer build");
		Play.Run("wait 0.5");
		Assert.Equal("Newer build", Play.Dialog);
		Play.Run("answer 1");
		// Once answered, the prompt stays away on a later start with the same UpdateBuildNo.
		Play.Restart();
		RemoteSettings.Set("UpdateBuildNo", "160");
		Play.Run("wait 0.5");
		Assert.Null(Play.Dialog);
	}

	[Fact]
	public void TheHelpTextTapOffersMoreTips()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Play.Run("tap HelpTextWidget OnClick");
		Assert.Equal("Note Detection Tips", Play.Dialog);
		// Answer 2 declines and opens no link; answer 1 logs the support link.
		Play.Run("answer 2");
		Assert.DoesNotContain("[open url]", Play.Log.ToString());
		Play.Run("tap HelpTextWidget OnClick", "answer 1");
		Assert.Contains("[open url] https://www.support-site.example/troubleshooting?src=moretips", Play.Log.ToString());
	}

	[Fact]
	public void TheSmallWidgetsShowWhatTheyStandFor()
	{
		// The settings file is written before the start and deleted after it, so only this start
		// reads config version 7.
		System.IO.File.WriteAllText(Program.RemoteSettingsFile, "ActiveConfigVersion=7\n");
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		System.IO.File.Delete(Program.RemoteSettingsFile);
		Assert.Equal("Build 155, Config 7", Label("BuildNoLabel").text);
		Assert.Equal("Rate on Google Play", Label("RateLabel").text);
		Assert.Equal("GooglePlayBadge", Play.Get<UISprite>("StoreBadge").spriteName);
		Assert.False(Program.Resolve("DebugMenu").activeSelf);

		// Pressing shows PressedLabel fully; releasing fades it, partway after 0.2 s and gone by
		// 0.7 s.
		Play.Run("tap Button - Help OnPress true");
		Assert.Equal(1f, Label("PressedLabel").alpha);
		Play.Run("tap Button - Help OnPress false", "wait 0.2");
		Assert.InRange(Label("PressedLabel").alpha, 0.1f, 0.9f);
		Play.Run("wait 0.5");
		Assert.Equal(0f, Label("PressedLabel").alpha);

		// Email is a starting value that Hide has to overwrite with None.
		ShareMenu.ShareOption reported = ShareMenu.ShareOption.Email;
		ShareMenu.Instance.DialogClosed += option => reported = option;
		Play.Run("tap ShareMenu Hide");
		Assert.Equal(ShareMenu.ShareOption.None, reported);
		Assert.False(ShareMenu.Instance.Visible);
	}

	[Fact]
	public void TheViewManagerShowsOneViewAndRemembersThePrevious()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		ViewManager views = ViewManager.Instance;
		// Setting CurrentView hides the old view and records it as PrevView.
		views.CurrentView = LevelSelectionWindow.Instance;
		Assert.False(HomeScreen.Instance.Visible);
		Assert.Same(HomeScreen.Instance, views.PrevView);
		// Setting the same view again leaves PrevView unchanged.
		views.CurrentView = LevelSelectionWindow.Instance;
		Assert.Same(HomeScreen.Instance, views.PrevView);
		// A null view leaves the current view shown.
		views.CurrentView = null;
		Assert.True(LevelSelectionWindow.Instance.Visible);
	}
}
