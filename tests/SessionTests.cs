/*
 * Plays whole sessions through simulated microphone input: "play" and Microphone.Hear feed tones,
 * key space skips notes, and Play.Target reads the requested note from the log. Each session first
 * waits for middle C, which Play.Calibrate or a space press gets past. Tests then check scoring,
 * penalties, hints, the microphone message, the results window and saved prefs such as best times.
 * Play.NoErrors closes several tests by asserting that the host logged no errors.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class SessionTests
{
	static UILabel Label(string path) { return Play.Get<UILabel>(path); }

	[Fact]
	public void CalibratesOnMiddleCPlaysTheLevelAndKeepsTheBestTime()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		// A very quiet C4 is rejected as Too Soft and the game keeps waiting for middle C.
		Play.Run("tap CoreGameLoop StartSession", "answer 1", "play C4 0.005", "wait 0.5");
		Assert.StartsWith("Too Soft", Label("InGameGUI/NoteText").text);
		Assert.True(CoreGameLoop.Instance.IsWaitingForC);
		// A normal C4 passes calibration and starts the progress bar.
		Play.Run("play C4", "wait 1");
		Assert.Contains("Note Is Correct! C4", Play.Log.ToString());
		Assert.False(CoreGameLoop.Instance.IsWaitingForC);
		Assert.True(Play.Get<UISlider>("GameProgress/ProgressBar").value > 0);

		// PlayNotes answers every target until the game stops; the best time for level 1 is saved
		// under default-hs-1.
		Play.PlayNotes();
		Play.Run("wait 1");
		Assert.True(LevelCompleteWindow.Instance.Visible);
		Assert.Equal(1f, Play.Get<UISlider>("GameProgress/ProgressBar").value);
		Assert.Equal("1", Label("Result-LevelInfo/LevelLabel").text);
		Assert.True(Play.Get<UISprite>("Star_slot_03/Star_03").enabled);
		float best = PlayerPrefs.GetFloat("default-hs-1", float.MaxValue);
		Assert.True(best < 10f);
		// The result label shows the time only up to the decimal point of FormatTime's two-place
		// output.
		Assert.Equal(NotationFunctions.FormatTime(best, 2).Split('.')[0], Label("Result-Time/Label").text);

		// The next play shows the best time before the clock starts; a faster finish is a new high score.
		PlayerPrefs.SetFloat("default-hs-1", 60f);
		// With 60 s saved, the indicator shows 1:00.0 before the clock runs.
		Play.Run("tap CoreGameLoop StartSession");
		Assert.Equal("1:00.0", Label("HighScoreIndicator/HighScoreLabel").text);
		Assert.True(Program.Resolve("HighScoreIndicator").activeSelf);
		Play.Run("play C4", "wait 1");
		Play.PlayNotes();
		Play.Run("wait 2");
		Assert.Equal("NEW HIGH SCORE!!", Label("Result-Time/HighScoreLabel").text);
		Assert.True(Label("Result-Time/HighScoreLabel").enabled);
		Play.NoErrors();
	}

	[Fact]
	public void EachNoteShowsItsAccidentalAndLedgerLines()
	{
		// Level 3 includes accidentals; a note string of four or more characters carries one, and
		// only then does the label show.
		Play.Fresh(("currentver", OuterGameLoop.buildno), ("current-level", 3));
		Play.Run("tap CoreGameLoop StartSession", "answer 1", "key space");
		for (int i = 0; i < 7; i++) {
			string note = Play.Target;
			Assert.Equal(note.Length >= 4, Label("AccidentalLabel").enabled);
			int scaleIndex = NotationFunctions.GetScaleIndexFromString(note);
			bool treble = NotationFunctions.GetClefFromNote(note) == 't';
			// Treble ledger line t2 shows for treble notes at scale index 35 or below, and bass
			// line b3 for bass notes at 35 or above.
			Assert.Equal(treble && scaleIndex <= 35, Play.Get<UITexture>("GrandStaff-Treble/ledger_lines/ledger_line_t2").enabled);
			Assert.Equal(!treble && scaleIndex >= 35, Play.Get<UITexture>("GrandStaff-Bass/ledger_lines/ledger_line_b3").enabled);
			Play.Run("key space");
		}
	}

	[Fact]
	public void AnOutOfTuneReadingWeighsLessThanAnInTuneOne()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Play.Calibrate();
		int target = NotationFunctions.GetMidiNoteFromString(Play.Target);
		Play.Run("play off", "wait 1");
		// Uses the equal-tempered pitch 440·2^((m−69)/12), 0.15 semitone above the target; for
		// m=69 without the offset that gives 440 Hz.
		Microphone.Hear(440f * Mathf.Pow(2, (target + 0.15f - 69) / 12f), 0.5f);
		Play.Run("wait 0.1");
		// At 0.1 s the out-of-tune tone has not yet counted, and by 0.4 s it has and the target
		// has moved on.
		Assert.Equal(target, NotationFunctions.GetMidiNoteFromString(Play.Target));
		Play.Run("wait 0.3");
		Assert.NotEqual(target, NotationFunctions.GetMidiNoteFromString(Play.Target));

		string next = Play.Target;
		// An exact pitch is accepted within 0.1 s, sooner than the out-of-tune one.
		Play.Run("play off", "wait 1", "play " + next, "wait 0.1");
		Assert.Contains("Note Is Correct! " + next, Play.Log.ToString());
	}

	[Fact]
	public void AToneFarFromMiddleCIsNotTakenForIt()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		// G4 while waiting is not taken as middle C, so calibration continues.
		Play.Run("tap CoreGameLoop StartSession", "answer 1", "play G4", "wait 0.6");
		Assert.True(CoreGameLoop.Instance.IsWaitingForC);
		Assert.DoesNotContain("Note Is Correct!", Play.Log.ToString());
	}

	[Fact]
	public void HeldWrongNotesCostOnePenaltyEachUnlessPenaltiesAreOff()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno), ("current-level", 2));
		Play.Calibrate();
		int target = NotationFunctions.GetMidiNoteFromString(Play.Target);
		// Six wrong notes near the target, none an octave from middle C, the last note accepted.
		for (int k = 1, played = 0; played < 6; k++) {
			// Skips any note a whole octave from C4, where note−60 divides by 12; for example,
			// target 64 skips k=8, which is 72.
			if ((target + k - 60) % 12 == 0) { continue; }
			played++;
			Microphone.Hear(440f * Mathf.Pow(2, (target + k - 69) / 12f), 0.5f);
			Play.Run("wait 1.2");
			// The label shows the first penalty; the next ones overlap its hiding.
			Assert.True(played > 1 || Label("PenaltyLabel").enabled);
		}
		// Six penalties at 5 s each make 30 s; the help text then offers to ignore wrong notes.
		Assert.Equal(30f, CoreGameLoop.Instance.PenaltyTime);
		Assert.Equal("Ignore Wrong Notes?", Label("HelpTextWidget/HelpTextLabel").text);

		// Holding the same wrong note on costs nothing more.
		float before = CoreGameLoop.Instance.PenaltyTime;
		Play.Run("wait 2");
		Assert.Equal(before, CoreGameLoop.Instance.PenaltyTime);

		// With penalties off, a new wrong note adds nothing.
		Play.Run("tap SettingsMenu ToggleWrongAnswerPenalties");
		Microphone.Hear(440f * Mathf.Pow(2, (target - 2 - 69) / 12f), 0.5f);
		Play.Run("wait 1.5");
		Assert.Equal(before, CoreGameLoop.Instance.PenaltyTime);
		Play.NoErrors();
	}

	[Fact]
	public void SpaceAndThePauseMenuSkipContinueAndQuit()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		// This space skips calibration; the next one skips a note and adds a 5 s penalty.
		Play.Run("tap CoreGameLoop StartSession", "answer 1", "key space");
		Assert.False(CoreGameLoop.Instance.IsWaitingForC);
		string first = Play.Target;
		Play.Run("key space");
		Assert.NotEqual(first, Play.Target);
		Assert.Equal(5f, CoreGameLoop.Instance.PenaltyTime);

		Play.Run("tap CoreGameLoop PauseSession");
		Assert.Equal("Pause Menu", Play.Dialog);
		// Answer 1 continues, answer 2 skips with another penalty that brings the total to 10 s,
		// and answer 3 quits to the home screen.
		Play.Run("answer 1");
		Assert.True(CoreGameLoop.Instance.IsPlayingGame);
		string second = Play.Target;
		Play.Run("tap CoreGameLoop PauseSession", "answer 2");
		Assert.NotEqual(second, Play.Target);
		Assert.Equal(10f, CoreGameLoop.Instance.PenaltyTime);
		Play.Run("tap CoreGameLoop PauseSession", "answer 3");
		Assert.False(CoreGameLoop.Instance.IsPlayingGame);
		Assert.True(HomeScreen.Instance.Visible);

		// Pausing while waiting for middle C quits at once.
		Play.Run("tap CoreGameLoop StartSession", "tap CoreGameLoop PauseSession");
		Assert.Null(Play.Dialog);
		Assert.True(HomeScreen.Instance.Visible);
		Play.NoErrors();
	}

	[Fact]
	public void HelpTextAfterEightSecondsAndTheHintAfterTwenty()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Play.Calibrate();
		// After 7 silent seconds there is no help text, at 9 it shows, and at 21 the hint shows
		// the target's letter.
		Play.Run("play off", "wait 7");
		Assert.False(Play.Get<HelpTextWidget>("HelpTextWidget").childrenEnabled);
		Play.Run("wait 2");
		Assert.True(Play.Get<HelpTextWidget>("HelpTextWidget").childrenEnabled);
		Assert.False(Label("NoteHintLabel").enabled);
		Play.Run("wait 12");
		Assert.True(Label("NoteHintLabel").enabled);
		Assert.Equal(Play.Target.Substring(0, 1), Label("NoteHintLabel").text);
	}

	[Fact]
	public void SilenceShowsTheMicrophoneMessageUntilSoundReturns()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		Play.Calibrate();
		// Silence brings up the microphone message between 0.5 and 1.5 s, and a C4 hides it within
		// 0.2 s.
		Play.Run("play off", "wait 0.5");
		Assert.False(Program.Resolve("MicPermission").activeSelf);
		Play.Run("wait 1");
		Assert.True(Program.Resolve("MicPermission").activeSelf);
		Assert.True(Label("MicPermission/PermissionMsgAndroid").enabled);
		Assert.Contains("microphone", Label("MicPermission/PermissionMsgAndroid").text);
		Play.Run("play C4", "wait 0.2");
		Assert.False(Program.Resolve("MicPermission").activeSelf);
		// Quitting hides the in-game widgets with the game view.
		Play.Run("tap CoreGameLoop PauseSession", "answer 3");
		Assert.False(Program.Resolve("GameProgress").activeInHierarchy);
	}

	[Fact]
	public void ADeniedMicrophoneHearsSilenceAndTheMessageSaysSo()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		// Denying the microphone leaves C4 unheard, so calibration never ends and the message
		// shows.
		Play.Run("tap CoreGameLoop StartSession", "answer 2", "play C4", "wait 2");
		Assert.True(CoreGameLoop.Instance.IsWaitingForC);
		Assert.True(Program.Resolve("MicPermission").activeSelf);
		Assert.True(Label("MicPermission/PermissionMsgAndroid").enabled);
	}

	[Fact]
	public void ResultsDetailsRevealRatingAndTheSurvey()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno), ("counter-levelcomplete", 4));
		Play.Run("tap TimerAndHighScore ToggleTimer");
		// IncorrectTest adds one penalty while the penalty label stays hidden.
		Play.Run("tap CoreGameLoop StartSession", "answer 1", "play C4", "wait 1", "tap CoreGameLoop IncorrectTest");
		Assert.False(Label("PenaltyLabel").enabled);
		Play.PlayNotes();
		Play.Run("wait 1");
		// The results start behind a reveal button, and the stars show only after RevealResults.
		Assert.True(Program.Resolve("Button-TapToRevealResults").activeSelf);
		Assert.False(Program.Resolve("Window-Completed/Stars").activeSelf);
		Play.Run("tap LevelCompleteWindow RevealResults");
		Assert.True(Program.Resolve("Window-Completed/Stars").activeSelf);

		// The fifth completion asks about detection accuracy, then for comments.
		Assert.Equal("Help Us Improve!", Play.Dialog);
		Play.Run("answer 1");
		Assert.Equal("Feedback", Play.Dialog);
		// The accuracy answer is saved as Excellent; answer 2 with text sends the comments, which
		// are logged as comments=.
		Play.Run("answer 2 works well");
		Assert.Contains("comments=works well", Play.Log.ToString());
		Assert.Equal("Excellent", PlayerPrefs.GetString("SurveyDetectionAccuracyLastResponse"));

		Play.Run("tap LevelCompleteWindow TimeBoxTapped");
		Assert.Equal("Results", Play.Dialog);
		Assert.Contains("Penalty Time: 5sec (1 penalty)", NativeDialogText());
		Play.Run("answer 1", "tap CoreGameLoop RateNowButton");
		Assert.Contains("[open url] market://", Play.Log.ToString());
		Play.Run("tap LevelCompleteWindow LevelInfoBoxTapped");
		Assert.True(LevelSelectionWindow.Instance.Visible);
	}

	static string NativeDialogText()
	{
		// Message of the topmost native dialog; with none open the index is -1 and the lookup
		// throws.
		var open = VoxelBusters.NativePlugins.NativeUI.Open;
		return open[open.Count - 1].Message;
	}

	[Fact]
	public void RatingWidgetNeedsTwoStarsAndNoPoorSurveyAnswer()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		LevelCompleteWindow window = LevelCompleteWindow.Instance;
		// One star never qualifies, and a Poor last survey answer blocks it without adding to
		// counter-levelcomplete-stars2plus.
		Assert.False(window.ShowRatingWidgetIfEligible(1));
		PlayerPrefs.SetString("SurveyDetectionAccuracyLastResponse", "Poor");
		Assert.False(window.ShowRatingWidgetIfEligible(3));
		Assert.Equal(0, PlayerPrefs.GetInt("counter-levelcomplete-stars2plus", 0));
		PlayerPrefs.SetString("SurveyDetectionAccuracyLastResponse", "Excellent");
		bool shown = false;
		// With Excellent saved, repeated 3-star calls show the widget within 60 tries; once
		// unirate-rated is set, it shows in none of 60 more.
		for (int i = 0; i < 60 && !shown; i++) { shown = window.ShowRatingWidgetIfEligible(3); }
		Assert.True(shown);
		PlayerPrefs.SetInt("unirate-rated", 1);
		for (int i = 0; i < 60; i++) { Assert.False(window.ShowRatingWidgetIfEligible(3)); }
	}

	[Fact]
	public void DebugCallsSaveTheWindowLengthAndApplyOnePenalty()
	{
		Play.Fresh(("currentver", OuterGameLoop.buildno));
		// RandomisePitchTimeInterval saves a value from 60 to 179 under PitchTimeIntervalB that
		// survives the restart.
		Play.Run("tap CoreGameLoop RandomisePitchTimeInterval");
		int saved = PlayerPrefs.GetInt("PitchTimeIntervalB", 0);
		Assert.InRange(saved, 60, 179);
		Play.Restart();
		Play.Calibrate();
		// One IncorrectTest gives 5 s of penalty.
		Play.Run("tap CoreGameLoop IncorrectTest");
		Assert.Equal(5f, CoreGameLoop.Instance.PenaltyTime);
		// Sending a survey result logs the saved window length with it.
		CoreGameLoop.Instance.SurveyDetectionAccuracyResult2("Skip", "");
		Assert.Contains("pitchTimeIntervalB=" + saved, Play.Log.ToString());
	}
}
