/*
 * Exercises themes through the Play helper: cycling and remembering them, the yearly seasonal
 * announcement, the secret-tap unlock, note-object animations, staff dimming and blinking in play,
 * feedback markers, availability rules and spawn counts. Every test starts fresh with currentver
 * set to the build number. Scene objects are found by path, so renaming them breaks these checks.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ThemeTests
{
	/// <summary>
	/// Name of the first child under the theme button's content, e.g. Ladybug(Clone) for the
	/// default theme.
	/// </summary>
	static string ThemeButton { get { return Program.Resolve("Button - Theme/Content").transform.GetChild(0).name; } }

	static ThemeRepository Themes { get { return OuterGameLoop.Instance.GetComponent<ConfigController>().GetConfigData<ThemeRepository>("themesettings"); } }

	[Fact]
	public void SwitchingCyclesThroughTheAvailableThemesAndIsRemembered()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Assert.Equal("Ladybug(Clone)", ThemeButton);
		Play.Run("tap OuterGameLoop SwitchTheme");
		Assert.Equal("Soccer", OuterGameLoop.Instance.CurrentTheme.themeName);
		Assert.Equal("SoccerBall(Clone)", ThemeButton);
		// Soccer tints the treble staff white with alpha CC and swaps the garden background for
		// the pitch.
		Assert.Equal("FFFFFFCC", Play.Get<UITexture>("GrandStaff-Game/GrandStaff-Treble").color.ToString());
		Assert.True(Program.Resolve("BackgroundContainer/Background-Pitch").activeSelf);
		Assert.False(Program.Resolve("BackgroundContainer/Background-Garden").activeSelf);
		// The Soccer button surviving the restart shows that the choice is persisted.
		Play.Restart();
		Assert.Equal("SoccerBall(Clone)", ThemeButton);
		// Past the locked secret themes and the seasonal ones, with the seasonal setting off.
		Play.Run("tap OuterGameLoop SwitchTheme");
		Assert.Equal("Ladybugs", OuterGameLoop.Instance.CurrentTheme.themeName);
	}

	[Fact]
	public void ASeasonalThemeInSeasonIsAnnouncedOnceAYear()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno), ("setting-seasonalthemes", 1));
		// Which theme is in season depends on today's date, so the test has two outcomes: with
		// none available, the announcement window must stay hidden.
		Theme inSeason = Themes.themes.FirstOrDefault(t => t.IsSeasonal && t.IsAvailable);
		if (inSeason == null) {
			Assert.False(NewThemeWindow.Instance.Visible);
			return;
		}
		Assert.True(NewThemeWindow.Instance.Visible);
		Assert.Equal("SEASONAL THEME!", Play.Get<UILabel>("TitleBanner/TitleLabel").text);
		Assert.Equal(inSeason.themeName.ToUpper(), Play.Get<UILabel>("NewThemeWindow/ThemeName").text);
		Assert.Same(inSeason, OuterGameLoop.Instance.CurrentTheme);
		Play.Run("tap NewThemeWindow Hide");
		Assert.True(HomeScreen.Instance.Visible);
		// The announcement is recorded per theme as the current year, which is why the restart
		// below shows no window.
		Assert.Equal(DateTime.Today.Year, PlayerPrefs.GetInt("theme-announced-" + inSeason.themeName.ToLower()));
		Play.Restart();
		Assert.False(NewThemeWindow.Instance.Visible);

		Play.Run("tap SettingsMenu ToggleSeasonal");
		Assert.False(OuterGameLoop.Instance.CurrentTheme.IsSeasonal);
	}

	[Fact]
	public void FiveTapsOnSoccerUnlockBasketball()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		// The first secret tap lands on Ladybugs and does not count; after switching to Soccer,
		// four taps leave the window closed and the fifth unlocks Basketball.
		Play.Run("tap OuterGameLoop SecretThemeButton", "tap OuterGameLoop SwitchTheme");
		for (int i = 0; i < 4; i++) { Play.Run("tap OuterGameLoop SecretThemeButton"); }
		Assert.False(NewThemeWindow.Instance.Visible);
		Play.Run("tap OuterGameLoop SecretThemeButton");
		Assert.True(NewThemeWindow.Instance.Visible);
		Assert.Equal("THEME UNLOCKED!", Play.Get<UILabel>("TitleBanner/TitleLabel").text);
		Assert.Equal("BASKETBALL", Play.Get<UILabel>("NewThemeWindow/ThemeName").text);
		Assert.Equal("Basketball", OuterGameLoop.Instance.CurrentTheme.themeName);
		Assert.Equal(new[] { "Background-Court" }, Program.Resolve("BackgroundContainer").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
		// Unlocking again returns false when the second argument is true but true when it is
		// false; an unknown name returns false.
		Assert.False(OuterGameLoop.Instance.UnlockThemeByName("Basketball", true));
		Assert.True(OuterGameLoop.Instance.UnlockThemeByName("Basketball", false));
		Assert.False(OuterGameLoop.Instance.UnlockThemeByName("No Such Theme", false));
	}

	[Fact]
	public void TheShowcaseLoopsUntilTheWindowIsHidden()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		OuterGameLoop.Instance.UnlockThemeByName("Basketball", false);
		Transform ball = Program.Resolve("NoteObjectContainer").transform.GetChild(0);
		Play.Run("wait 0.5");
		// Two samples 3.3 seconds apart must differ, showing the pulse keeps running with an
		// iTween still attached.
		Vector3 pulse = ball.localScale;
		Play.Run("wait 3.3");
		Assert.NotEqual(pulse, ball.localScale);
		Assert.NotEmpty(ball.GetComponents<iTween>());
		Play.Run("tap NewThemeWindow Hide");
		Vector3 stopped = ball.localScale;
		Play.Run("wait 0.5");
		Assert.Equal(stopped, ball.localScale);
	}

	[Fact]
	public void EachNoteObjectEntersToItsPlaceAndLeavesIt()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Vector3 place = new Vector3(0, -100, -100);
		foreach (string prefab in new[] { "Ladybug", "SoccerBall", "Balloon", "Dino", "Jet", "Snowflake" }) {
			AbstractNoteObject note = UnityEngine.Object.Instantiate((AbstractNoteObject)Resources.Load("NoteObjects/" + prefab, typeof(AbstractNoteObject)));
			note.transform.SetParent(Program.Resolve("note_objects").transform, false);
			Play.Run("wait 0.1");
			note.EnterScene(place);
			// The ball drops onto its place inside the note object, which stands there at once.
			Transform moving = prefab == "SoccerBall" ? note.transform.GetChild(0) : note.transform;
			Vector3 goal = prefab == "SoccerBall" ? Vector3.zero : place;
			Play.Run("wait 0.2");
			// After 0.2 seconds the object must not yet sit at its goal at full scale, so entry is
			// animated; after 1.4 seconds in total it must be there.
			Assert.False(moving.localPosition == goal && moving.localScale == Vector3.one, prefab + " arrived at once");
			Play.Run("wait 1.2");
			if (prefab == "Dino") {
				Assert.Equal("enter", note.GetComponentInChildren<Animator>().state);
				Assert.Equal("EnterIdle", note.GetComponentInChildren<Animator>().trigger);
			}
			Assert.Equal(goal, moving.localPosition);
			Assert.Equal(Vector3.one, moving.localScale);
			note.ExitScene();
			Play.Run("wait 1.2");
			// Leaving counts if the object moved off its goal or shrank to zero scale.
			Assert.True(moving.localPosition != goal || moving.localScale == Vector3.zero, prefab + " stayed");
		}
		Play.NoErrors();
	}

	[Fact]
	public void InAGameTheObjectsTakeTurnsBlinkAndTheStaffFollowsTheClef()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno), ("current-level", 2), ("theme-unlocked-piano safari", 1), ("current-theme", "Piano Safari"));
		Assert.Equal(6, Program.Resolve("note_objects").transform.childCount);
		Play.Run("tap CoreGameLoop StartSession", "answer 1", "key space");
		// The active note object's index is private, so it is read through reflection.
		FieldInfo current = typeof(CoreGameLoop).GetField("currentNoteObject", BindingFlags.Instance | BindingFlags.NonPublic);
		int[] shown = new int[6];
		int prev = -1, prev2 = -1;
		// Over nine targets the active object never repeats either of the previous two, and at
		// least four of the six get a turn.
		for (int i = 0; i < 9; i++) {
			int now = (int)current.GetValue(CoreGameLoop.Instance);
			Assert.NotEqual(prev, now);
			Assert.NotEqual(prev2, now);
			shown[now]++;
			string note = Play.Target;
			// A bass-clef note at scale index 36 or more fades the treble staff to a quarter of
			// its CC alpha, 0.25 × 204 / 255 = 0.2; otherwise the alpha is 1, compared to three
			// decimals.
			bool bass = NotationFunctions.GetClefFromNote(note) == 'b' && NotationFunctions.GetScaleIndexFromString(note) >= 36;
			Assert.Equal(bass ? 0.25f * 0xCC / 255f : 1f, Play.Get<UITexture>("GrandStaff-Game/GrandStaff-Treble").color.a, 3);
			prev2 = prev;
			prev = now;
			Play.Run("key space");
		}
		Assert.True(shown.Count(n => n > 0) >= 4);

		// A wrong answer hides the active object's texture, and a second later it is shown again.
		Play.Run("wait 1", "tap CoreGameLoop IncorrectTest");
		AbstractNoteObject blinking = CoreGameLoop.Instance.noteObjects[(int)current.GetValue(CoreGameLoop.Instance)];
		Assert.False(blinking.GetComponentInChildren<UITexture>().enabled);
		Play.Run("wait 1");
		Assert.True(blinking.GetComponentInChildren<UITexture>().enabled);
	}

	[Fact]
	public void FeedbackMarkersGrowAndShrinkUnlessLessAnimation()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Play.Calibrate();
		Transform correct = Program.Resolve("CorrectFeedbackContainer").transform;
		Play.Run("play " + Play.Target, "wait 0.2");
		Assert.Equal(Vector3.one * 0.45f, correct.localScale);
		Play.Run("wait 1");
		Assert.Equal(Vector3.zero, correct.localScale);

		// With less animation on, neither the correct nor the incorrect marker grows at all.
		Play.Run("tap SettingsMenu ToggleLessAnimation", "play " + Play.Target, "wait 0.6");
		Assert.Equal(Vector3.zero, correct.localScale);
		Play.Run("tap CoreGameLoop IncorrectTest");
		Assert.Equal(Vector3.zero, Program.Resolve("IncorrectFeedbackContainer").transform.localScale);
	}

	[Fact]
	public void AvailabilityFollowsTheLockTheSeasonAndTheSetting()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno), ("setting-seasonalthemes", 1));
		// Away is six months ahead, so Later's window never includes today; Hidden is secret and
		// in season, and Now spans only today.
		DateTime today = DateTime.Today, away = today.AddMonths(6);
		Theme plain = new Theme { themeName = "Plain" };
		Theme hidden = new Theme { themeName = "Hidden", secret = true, monthStart = today.Month, dayStart = 1, monthEnd = today.Month, dayEnd = today.Day };
		Theme now = new Theme { themeName = "Now", monthStart = today.Month, dayStart = today.Day, monthEnd = today.Month, dayEnd = today.Day };
		Theme later = new Theme { themeName = "Later", monthStart = away.Month, dayStart = 1, monthEnd = away.Month, dayEnd = 28 };
		Assert.True(plain.IsAvailable && now.IsAvailable);
		Assert.False(hidden.IsAvailable || later.IsAvailable);
		// Once unlocked, the secret theme is available and stays so after seasonal themes are
		// switched off, while the seasonal Now does not.
		hidden.IsUnlocked = true;
		Assert.True(hidden.IsAvailable);
		SettingsRepo.Instance.SeasonalThemes = false;
		Assert.False(now.IsAvailable);
		Assert.True(hidden.IsAvailable && plain.IsAvailable);
	}

	[Fact]
	public void FewerPrefabsGetMoreCopiesEach()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		string[] prefabs = { "Ladybug", "Dino", "Jet", "Balloon" };
		// Expected counts for one to four prefabs: 3 copies of one prefab, 2 of each for two or
		// three, and 1 of each for four.
		int[] expected = { 3, 4, 6, 4 };
		for (int n = 1; n <= 4; n++) {
			Theme theme = new Theme { themeName = "Test", staffColour = "000000FF", backgroundPrefab = "Test", noteObjectPrefabs = prefabs.Take(n).ToArray() };
			theme.InitTheme();
			theme.ActivateTheme(ClefType.Both);
			Play.Run("wait 0.1");
			Assert.Equal(expected[n - 1], Program.Resolve("note_objects").GetComponentsInChildren<AbstractNoteObject>().Length);
		}
	}
}
