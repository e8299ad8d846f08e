/*
 * Runs one play session of a sight-reading game. The microphone is recorded into a looping clip on
 * an AudioSource, and every frame its output is measured for loudness and pitch. It first
 * calibrates a tuning offset and volume floor from a played C4, then judges each note drawn on the
 * grand staff. StartSession resets state and starts the mic, and Update feeds detections into a
 * scored ring buffer. Accepted or rejected pitches go through NoteIsCorrect or NoteIsIncorrect,
 * which pick the next note object and note until the deck is empty and ShowLevelComplete runs.
 * Thresholds come from RemoteSettings with in-code defaults, and most analytics events are skipped
 * in debug builds.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;

/// <summary>
/// Derives from Singleton&lt;CoreGameLoop&gt;. Awake resolves every scene object with
/// GameObject.Find by exact name or path. If one is renamed or moved, Find returns null and the
/// GetComponent call that follows throws.
/// </summary>
public class CoreGameLoop : Singleton<CoreGameLoop>
{
    /// <summary>
    /// Protected, so code outside the class hierarchy can't create instances with new.
    /// </summary>
    protected CoreGameLoop() {}

    private OuterGameLoop _outerGameLoop;
    public UILabel noteText;

	/// <summary>
	/// Awake sets these from the first and second AudioSource components on this GameObject, so the
	/// GameObject needs at least two and their order matters. micAudio plays the live recording,
	/// and fxAudio plays the sound effects.
	/// </summary>
	private AudioSource micAudio;
	private AudioSource fxAudio;

    public string selectedDevice {get; private set;}
	public AudioClip clipStartGame;
	public AudioClip clipMiddleCAccepted;
	public AudioClip clipCorrect;
	public AudioClip clipIncorrect;
	public AudioClip clipGameComplete;
	public AudioClip clipExit;

	/// <summary>
	/// The clip last chosen by NoteIsCorrect. While an effect is sounding, Update uses it to decide
	/// which detected pitches to discard as echoes of that clip.
	/// </summary>
	private AudioClip currentClip;

	private PitchDetector.Detector pitchDetector;
	private int minFreq;
	private int maxFreq;
	private bool micSelected = false;
	/// <summary>
	/// These are two sample windows read from the same mic output, each sized as sample rate ×
	/// interval in milliseconds ÷ 1000. For example, at 48000 Hz, 100 ms gives 4800 samples and 105
	/// ms gives 5040. The different lengths give the detector two independent readings per frame.
	/// </summary>
	private float[] data;
	private float[] dataB;

    /// <summary>
    /// This is a ring buffer of cumulativeDetectionsWindow entries (default 30). detectionsMade
    /// holds the rounded, tuning-corrected MIDI note per frame, with 0 meaning no note.
    /// detectionsMadePrecise holds the same reading before rounding, and repetitions() scores
    /// matches by the gap between the two.
    /// </summary>
    private int cumulativeDetectionsWindow;
	private int cumulativeDetectionsRepsRequired;
	private int[] detectionsMade;
	private float[] detectionsMadePrecise;
	private int detectionPointer = 0;
	private int pitchTimeInterval = 100;
	private int pitchTimeIntervalB = 105;
	/// <summary>
	/// All three are in dB relative to refValue. minVolumeDB gates calibration input. During note
	/// guessing, a frame counts only at avgVolumeDB + volumeDBMargin or above.
	/// </summary>
	private float minVolumeDB;
	private float avgVolumeDB;
	private float volumeDBMargin;
    private int currentDetectedNote = 0;
    private string currentDetectedNoteName;

    /// <summary>
    /// This is the reference RMS for the dB conversion in Update. An RMS of 0.1 gives 0 dB, and an
    /// RMS of 0.01 gives 20·log10(0.1) = -20 dB, which is the default minVolumeDB.
    /// </summary>
    private float refValue = 0.1f;
	private bool listening = false;

	/// <summary>
	/// This is calibration state. tuningOffset is the player's deviation from C4 in semitones, and
	/// it is subtracted from every later detection. The reps counters track consecutive accepted
	/// and rejected readings. effectiveRepsReqd is how many accepted readings end calibration.
	/// </summary>
	private float tuningOffsetSum;
	private float tuningOffset;
	private int tuningReps;
	private int badTuningReps;
	private int noRmsValueReps;
	private int waitForCTuningRepsRequired;
    private int waitForCTuningRepsRequiredQuick;
    private int effectiveRepsReqd;

    /// <summary>
    /// These count frames where the detected note matched the target. A counts frames decided by
    /// the first buffer, B by the second, and AB where both agreed. They are only reported through
    /// analytics.
    /// </summary>
    private int diversityHitsA;
    private int diversityHitsB;
    private int diversityHitsAB;

    public AbstractNoteObject[] noteObjects;
    private GameObject noteObjectsParent;

	private UIWidget GameProgress;
	private UISlider ProgressBar;
	private GameObject TimerWidget;
	private UILabel TimerLabel;
	private PenaltyLabel PenaltyLabel;
	private GameObject HighScoreWidget;
	private UILabel HighScoreLabel;
    private UILabel HintLabel;
    public HelpTextWidget HelpTextWidget;
	private PlayCToStartWidget PlayCToStart;
	private UISlider PlayCProgressBar;
	private MicPermissionMessage MicPermission;
	private LevelCompleteWindow LevelCompleteWindow;
	private GameObject SkipButton;
	private UISprite PauseButtonSprite;

	private GameObject LedgersAndNotes;
	private FlashFeedback CorrectFeedback;
	private FlashFeedback IncorrectFeedback;
	private float timeElapsed = 0.0f;
	private float timeOnCurrentNote = 0.0f;
	private float avgTime;
	private float timeOfLastIncorrectGuess;
	private int skipped = 0;
	private int penalties = 0;
	private bool waitingForC = false;
	private bool isPaused = false;
    private bool _sleepDisabled;

    public bool IsWaitingForC {get{return waitingForC;}}
    public bool IsPlayingGame {get{return listening;}}

    /// <summary>
    /// notePosition() indexes this by MIDI note minus startMidiNote, clamped to 0..51, so only the
    /// first 52 of its 60 entries are reachable.
    /// </summary>
    private int[] notePositions = new int[] {0,1,-1,2,-2,3,4,-4,5,-5,6,-6,7,8,-8,9,-9,10,11,-11,12,-12,13,-13,14,15,-15,16,-16,17,18,-18,19,-19,20,-20,21,22,-22,23,-23,24,25,-25,26,-26,27,-27,28,29,-29,30,-30,31,32,-32,33,-33,34,-34};
    private int top_down_margin = 20;

    /// <summary>
    /// This indexes noteObjects. It is the object that currently shows the target note, and
    /// SelectNextNoteObject changes it.
    /// </summary>
    private int currentNoteObject = 0;

    private ClefType currentClefs;

    /// <summary>
    /// Awake fills indices 0–3 with the bass ledger lines b1–b4 and 4–7 with the treble lines
    /// t1–t4. updateLedgerLines depends on this order.
    /// </summary>
    private UITexture[] ledgerLineObjects = new UITexture[8];

    private UILabel AccidentalLabel;
    private UILabel DebugLabel;
    private float ratio = 0.0f;

    private int startMidiNote = 35;
    private int endMidiNote = 86;
    private int midiNoteToGuess = 0;
    /// <summary>
    /// These are the last two note objects used. SelectNextNoteObject never returns either of them,
    /// so the same object is not reused for consecutive notes.
    /// </summary>
    private int prevNoteObject = -1;
    private int prev2NoteObject = -2;
    private string noteToGuess = string.Empty;
    /// <summary>
    /// This is the MIDI note last accepted or penalised. Update will not penalise this note, or one
    /// an octave above or below it, again.
    /// </summary>
    private int prevMidiGuess = 0;
    /// <summary>
    /// This is the frame and time at which fxAudio was last seen playing. Update uses them to
    /// ignore pitches for a short margin after an effect stops.
    /// </summary>
    private int audioWasPlayingFrame = 0;
    private float audioWasPlayingTime = 0.0f;
    private int notesComplete = 0;
    private static Color fadedWhite = new Color(1f, 1f, 1f, 0.3f);

    /// <summary>
    /// This is the deck of note names still to be asked in this session. SelectNextNote removes one
    /// at random per note, and an empty list ends the level.
    /// </summary>
    private List<string> notesRemaining = new List<string>();

    public LevelConfig levelConfig;
    /// <summary>
    /// PauseSessionDialogResult compares the chosen button text against these strings, so a label
    /// change applies to both the dialog and the comparison.
    /// </summary>
    public static string BUTTON_CONTINUE = "Continue";
    public static string BUTTON_SKIP = "Skip Note (5sec penalty)";
    public static string BUTTON_QUIT = "Quit";

    private int surveyDetectionAccuracyRating;

	/// <summary>
	/// Reads tunables once per load. pitchTimeIntervalB prefers a value saved in PlayerPrefs over
	/// the remote one, so a value set through SetPitchTimeIntervalB survives restarts. Calibration
	/// starts out needing the quick rep count.
	/// </summary>
	void Awake() {
        minVolumeDB = RemoteSettings.GetFloat("MinVolumeDB", -20.0f);
        volumeDBMargin = RemoteSettings.GetFloat("VolumeDBMargin", -1.0f);
        waitForCTuningRepsRequired = RemoteSettings.GetInt("WaitForCTuningRepsRequiredV2", 20);
        waitForCTuningRepsRequiredQuick = RemoteSettings.GetInt("WaitForCTuningRepsRequiredQuick", 10);
        cumulativeDetectionsRepsRequired = RemoteSettings.GetInt("CumulativeDetectionsRepsRequiredV3", 15);
        cumulativeDetectionsWindow = RemoteSettings.GetInt("CumulativeDetectionsWindowV2", 30);
        pitchTimeIntervalB = PlayerPrefs.GetInt("PitchTimeIntervalB", RemoteSettings.GetInt("PitchTimeIntervalB", 105));
        effectiveRepsReqd = waitForCTuningRepsRequiredQuick;

        pitchDetector = new PitchDetector.Detector();
        // The detector is given the output sample rate because samples are taken from the
        // AudioSource's output (GetOutputData), not from the recorded clip.
        pitchDetector.setSampleRate(AudioSettings.outputSampleRate);

        micAudio = GetComponents<AudioSource>()[0];
        fxAudio = GetComponents<AudioSource>()[1];

        _outerGameLoop = GameObject.Find("OuterGameLoop").GetComponent<OuterGameLoop>();
        noteObjectsParent = GameObject.Find("note_objects");

        GameProgress = GameObject.Find("GameProgress").GetComponent<UIWidget>();
        ProgressBar = GameObject.Find("GameProgress/ProgressBar").GetComponent<UISlider>();

        HintLabel = GameObject.Find("NoteHintLabel").GetComponent<UILabel>();

        HelpTextWidget = GameObject.Find("HelpTextWidget").GetComponent<HelpTextWidget>();

        TimerWidget = GameObject.Find("TimerIndicator");
        TimerLabel = GameObject.Find("TimerIndicator/TimerLabel").GetComponent<UILabel>();
    	PenaltyLabel = GameObject.Find("PenaltyLabel").GetComponent<PenaltyLabel>();

        HighScoreWidget = GameObject.Find("HighScoreIndicator");
        HighScoreLabel = GameObject.Find("HighScoreIndicator/HighScoreLabel").GetComponent<UILabel>();

        PlayCToStart = GameObject.Find("PlayCToStart").GetComponent<PlayCToStartWidget>();
        PlayCProgressBar = GameObject.Find("PlayCToStart/ProgressBar").GetComponent<UISlider>();
        MicPermission = GameObject.Find("MicPermission").GetComponent<MicPermissionMessage>();

        // The results window is reached through its Singleton instance instead of GameObject.Find.
        LevelCompleteWindow = Singleton<LevelCompleteWindow>.Instance;

        SkipButton = GameObject.Find("Button - Skip");
        PauseButtonSprite = GameObject.Find("Button - Pause").GetComponent<UISprite>();

        LedgersAndNotes = GameObject.Find("ledgers and notes");
        CorrectFeedback = GameObject.Find("CorrectFeedbackContainer").GetComponent<FlashFeedback>();
        IncorrectFeedback = GameObject.Find("IncorrectFeedbackContainer").GetComponent<FlashFeedback>();

        HintLabel.enabled = false;
        this.HelpTextWidget.HideHelpText();
        
        // We have to use localScale instead of iTween.ScaleTo(..., iTween.Hash(... "islocal", true ...)), because the
        // latter appears to break as soon as the GameObject in question has been unparented.
        CorrectFeedback.gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
        IncorrectFeedback.gameObject.transform.localScale = new Vector3(0f, 0f, 0f);

        // The skip button is only visible in debug builds. However, Update's space-key skip is not
        // gated by build type.
        SkipButton.SetActive(Debug.isDebugBuild);
        PenaltyLabel.Hide();

		// Paths end in b1..b4 and t1..t4. A missing line makes GetComponent throw here, and the
		// later foreach would fail on a null entry.
		for(int i=0; i<4; i++){
			ledgerLineObjects[i] = (GameObject.Find("GrandStaff-Game/GrandStaff-Bass/ledger_lines/ledger_line_b"+(i+1))).GetComponent<UITexture>();
		}

		for(int i=0; i<4; i++){
			ledgerLineObjects[i+4] = (GameObject.Find("GrandStaff-Game/GrandStaff-Treble/ledger_lines/ledger_line_t"+(i+1))).GetComponent<UITexture>();
		}

		foreach(var line in ledgerLineObjects){
			line.enabled = false;
		}

		AccidentalLabel = GameObject.Find("AccidentalLabel").GetComponent<UILabel>();
		AccidentalLabel.enabled = false;

		DebugLabel = GameObject.Find("DebugLabel").GetComponent<UILabel>();
		// The debug label is hidden outside debug builds, but other methods still write its text.
		DebugLabel.gameObject.SetActive(Debug.isDebugBuild);
	}

	/// <summary>
	/// Runs after Awake, so the interval and window sizes read there are available here. If no
	/// microphone is present, Microphone.devices is empty and indexing it throws.
	/// </summary>
	void Start() {
        selectedDevice = Microphone.devices[0].ToString();
        micSelected = true;
		GetMicCaps();

		// For example, with 44100 Hz output and a 100 ms interval: round(44100 × 100 / 1000) =
		// 4410 samples.
		int noteSampleLength = (int)Mathf.Round(AudioSettings.outputSampleRate*pitchTimeInterval/1000f);
		int noteSampleLengthB = (int)Mathf.Round(AudioSettings.outputSampleRate*pitchTimeIntervalB/1000f);
		data = new float[noteSampleLength];
		dataB = new float[noteSampleLengthB];

		// The detection arrays are sized once here. ClearDetectionBuffer and the modulo in Update
		// both rely on this length staying equal to cumulativeDetectionsWindow.
		detectionsMade = new int[cumulativeDetectionsWindow];
		detectionsMadePrecise = new float[cumulativeDetectionsWindow];
    }

    /// <summary>
    /// The setter returns early when the value is unchanged, so Screen.sleepTimeout is written and
    /// logged only on a real change.
    /// </summary>
    public bool SleepDisabled
    {
        get { return _sleepDisabled; }
        set {
            if (_sleepDisabled == value) {
                return;
            }
            _sleepDisabled = value;
            if (_sleepDisabled) {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            } else {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }
            Debug.Log("sleepTimeout disabled: " + _sleepDisabled);
        }
    }

    /// <summary>
    /// Penalties cost 5 s each. For example, 42.3 s played with 3 penalties gives 42.3 + 15 = 57.3
    /// s.
    /// </summary>
    public float TotalTime {
        get { return timeElapsed + PenaltyTime; }
    }

    public float PenaltyTime {
       get { return penalties * 5f; }
    }

	/// <summary>
	/// Each frame it refreshes the timer label, then, while a session is live and not paused, runs
	/// timing and hints. It measures the mic output and either calibrates against C4 or judges the
	/// current target.
	/// </summary>
	void Update() {
		// Under a minute it shows two decimals, for example "57.30". From 60 s on,
		// NotationFunctions.FormatTime formats it.
		if(TotalTime < 60) {
			TimerLabel.text = TotalTime.ToString("N2");
		} else {
			TimerLabel.text = NotationFunctions.FormatTime(TotalTime, 1);
		}

		if (listening && !isPaused) {
            if(Input.GetKeyDown("space")) {
                SkipNote();
            }

			// The elapsed time and per-note time only advance once calibration has ended, so time
			// spent playing C4 is not scored.
			if(!waitingForC){
				timeElapsed += Time.deltaTime;
				timeOnCurrentNote += Time.deltaTime;

                // If the player stays on one note longer than ScreenTimeoutSeconds (default 180),
                // the screen may sleep again. NoteIsCorrect sets SleepDisabled back to true.
                if (SleepDisabled && timeOnCurrentNote > RemoteSettings.GetInt("ScreenTimeoutSeconds", 180)) {
                    SleepDisabled = false;
                }

                // hints
                if (!HintLabel.enabled && timeOnCurrentNote > 20f && Singleton<SettingsRepo>.Instance.Hints) {
                    // After 20 s on one note with hints on, the hint is placed over the current
                    // note object and scaled up from zero. The enabled check in the condition
                    // stops the tween from restarting each frame.
                    HintLabel.text = NotationFunctions.NoteStringToHintString(noteToGuess);
                    HintLabel.transform.localPosition = noteObjects[currentNoteObject].transform.localPosition;
                    HintLabel.gameObject.transform.localScale = Vector3.zero;
                    HintLabel.enabled = true;
                    iTween.ScaleTo(HintLabel.gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, "easeType", "easeOutElastic", "islocal", true, "time", 0.8f));
                }
                // The general help text appears only during the first four notes, after 8 s on a
                // note.
                if (!HelpTextWidget.childrenEnabled && timeOnCurrentNote > 8f && notesComplete < 4 && Singleton<SettingsRepo>.Instance.Hints) {
                    HelpTextWidget.ShowHelpText();
                }
            }
        }

		if(listening && !isPaused) {
            // This records when an effect was last heard, so the echo filter below can keep
            // rejecting pitches for a few frames after the clip ends.
            if (fxAudio.isPlaying) {
                audioWasPlayingFrame = Time.frameCount;
                audioWasPlayingTime = Time.time;
            }

            // Workaround for audio method Microphone.Start failing after screensaver etc.
            if (Microphone.GetPosition(selectedDevice) < 2500
                && Microphone.GetPosition(selectedDevice) > 500
                && micAudio.time > 0.1f) {
                // When the mic's write position is between 500 and 2500 samples into the looping
                // clip and playback is over 0.1 s in, playback is restarted from the clip start.
                micAudio.Stop();
                micAudio.Play();
            }

			// Loudness is computed from the first buffer only. A buffer of silence gives an RMS of
			// 0, and Log10(0) makes dbValue negative infinity, which falls below every volume
			// threshold.
			float rmsValue = 0.0f;
			float dbValue = 0.0f;
			micAudio.GetOutputData(data, 0);
			micAudio.GetOutputData(dataB, 0);

  			for(int i=0; i < data.Length; i++){
				rmsValue += data[i] * data[i];
			}
			rmsValue = Mathf.Sqrt(rmsValue / data.Length);
			dbValue = 20 * Mathf.Log10(rmsValue / refValue);

            // Zero-RMS frames add up across the session. The counter is reset only when a sound
            // arrives while the permission message is visible. The message opens when the count
            // equals the setting (default 35), and that frame is then dropped.
            if (rmsValue == 0.0f) {
                Debug.Log("NoRmsValue Reps:"+noRmsValueReps);
                noRmsValueReps++;
                if (noRmsValueReps == RemoteSettings.GetInt("NoRmsValueRepsBeforeMessage", 35)) {
                    Debug.Log("MicPermission.ShowMessage(); noRmsValueReps=" + noRmsValueReps);
                    MicPermission.ShowMessage();
                    return;
                }
            } else if (MicPermission.gameObject.activeSelf) {
                noRmsValueReps = 0;
                MicPermission.HideMessage();
            }
            // The same detector analyses both buffers in turn, so each result must be read
            // straight after its DetectPitch call. Swapping the order would return the second
            // buffer's pitch twice. A value under 0.001 is treated as no pitch found.
            pitchDetector.DetectPitch(data);
            float noteGuess = pitchDetector.lastMidiNotePrecise(0);
            pitchDetector.DetectPitch(dataB);
            float noteGuessB = pitchDetector.lastMidiNotePrecise(0);

            // This is a two-character tag for which buffer decided the guess. It is shown in the
            // debug log and label.
            string noteMethodUsed = "  ";

			// Calibration: each loud, stable reading near C4 counts toward effectiveRepsReqd, and
			// readings far from the running offset eventually restart the count around the new
			// value.
			if(waitingForC){
                // Note: "fxAudio.isPlaying" should be filtering out the sound effect played
                //   at the moment that the game starts, but not the ping played from
                //   the playCToStart button.
                if(fxAudio.isPlaying){
                    return;
                }

				// Quiet frames leave every calibration counter untouched, so they neither add
				// progress nor count as bad readings.
				if(dbValue < minVolumeDB){
				    if (noteText != null) {
                        noteText.text = "Too Soft!! (" + dbValue.ToString("F0") + " dB)";
				    }
                    
			    } else {
                    // The second buffer is used only when the first found nothing. In every other
                    // case the first buffer's reading is used.
                    float noteGuessC;
                    if(noteGuess < 0.001f && noteGuessB > 0.001f){
                        // only noteGuessB detected a note, so we'll have to go with that
                        noteGuessC = noteGuessB;
                    }else if(noteGuess > 0.001f && noteGuessB < 0.001f){
                        // only noteGuess detected a note, so we'll have to go with that
                        noteGuessC = noteGuess;
                    }else{
                        noteGuessC = noteGuess;
                    }
                    
                    // The offset is the reading minus C4's MIDI number. A C4 played 0.2 semitones
                    // sharp gives 0.2, and C3 gives about -12.
                    float tempTuningOffset = noteGuessC - NotationFunctions.GetMidiNoteFromString("C4");

                    // Readings 40 or more semitones from C4 are rejected and don't count as bad
                    // readings.
                    if (tempTuningOffset <= -40f || tempTuningOffset >= 40f) {
                        if(noteText != null) {
                            noteText.text = "Offset: " + tempTuningOffset.ToString("F2") + " - Too Extreme! (Note: "+noteGuessC+","+dbValue.ToString("F0")+" dB)";
                        }
                    // Accept if within tolerance ...
                    } else if(Mathf.Abs(tempTuningOffset - tuningOffset) < RemoteSettings.GetFloat("TuningTolerance", 0.3f)) {
                        if(noteText != null) {
						    noteText.text = "Offset: " + tempTuningOffset.ToString("F2") + " (" + dbValue.ToString("F0") + " dB)";
                        }
						// Sums and counts are updated before the offset is recomputed, so the mean
						// at 372 already includes this reading.
						tuningOffsetSum += tempTuningOffset;
                        // This keeps a running mean: it multiplies by the old count, adds the new
                        // value, and divides by the new count at 375. For example, an average of
                        // -10 dB over 2 reps plus a -16 dB reading gives (-20 - 16) / 3 = -12 dB.
                        avgVolumeDB = avgVolumeDB * tuningReps + dbValue;
						badTuningReps = 0;
						tuningReps++;

                        // With the rolling option, an offset of 0.2 and a reading of 0.4 give 0.3.
                        // Without it, the offset is the mean of all accepted readings.
                        if (RemoteSettings.GetBool("TuningUseRollingAverage", false)) {
						    tuningOffset = (tuningOffset + tempTuningOffset) / 2f;
                        } else {
						    tuningOffset = tuningOffsetSum / tuningReps;    
                        }

                        avgVolumeDB /= tuningReps;

						// Under the defaults this is 10 readings when the last reset found an
						// offset under 0.3 semitones, and 20 otherwise.
						if(tuningReps >= effectiveRepsReqd){
							Debug.Log("TuningComplete: "+(Mathf.Round(tuningOffset * 10) / 10)+" avgVolumeDB="+avgVolumeDB+" ("+volumeDBMargin+")");

                            if (!Debug.isDebugBuild) {
                                Analytics.CustomEvent("AutoCalibrationComplete", new Dictionary<string, object>
                                {
                                    {"tuningOffset", NotationFunctions.RoundToDecimalPlaces(tuningOffset, 1)},
                                    {"avgVolumeDB", Mathf.RoundToInt(avgVolumeDB)}
                                });
                            }

                            // By default the measured average is replaced by minVolumeDB, so note
                            // guessing accepts frames at or above -20 + (-1) = -21 dB.
                            if (RemoteSettings.GetBool("UseMinVolumeDBInsteadOfAvg", true)) {
                                avgVolumeDB = minVolumeDB;
                            }
                            // This narrows the detector to 26 semitones either side of C4 (after
                            // clamping and the tuning shift in SetFreqRange) until drawNote sets a
                            // range for each note.
                            SetFreqRange("C4", RemoteSettings.GetInt("FreqRangeSemitonesCalibrationStage", 26));

							// waitingForC is still true here, so NoteIsCorrect plays the accepted
							// clip, starts the clock and draws the first note.
							NoteIsCorrect("C4");
						}
					} else {
						// The first three out-of-tolerance readings in a row are ignored, and the
						// fourth restarts calibration around itself. Any accepted reading clears
						// badTuningReps, so only consecutive misses count.
						if(badTuningReps < RemoteSettings.GetInt("TuningRepsToIgnoreBeforeReset", 3)){
							badTuningReps++;
						}else{
							tuningOffset = tempTuningOffset;
							tuningOffsetSum = 0f;
							tuningReps = 0;
							badTuningReps = 0;
                            avgVolumeDB = 0f;
                            // After a restart, a player close to concert pitch needs the quick
                            // count (default 10), and one further off needs the full count
                            // (default 20).
                            effectiveRepsReqd = Mathf.Abs(tuningOffset) < 0.3f ? waitForCTuningRepsRequiredQuick : waitForCTuningRepsRequired;
                            Debug.Log("effectiveRepsReqd = " + effectiveRepsReqd + " (tuningOffset = " + tuningOffset + ")");
                        }
					}

					// For example, 5 accepted of 10 required shows 0.5. A restart sets tuningReps
					// to 0, so the bar drops back to empty.
					PlayCProgressBar.value = (float)tuningReps / (float)effectiveRepsReqd;
				}
			}else{
                // Note judging: each frame yields one tuned MIDI guess (0 for none), which is
                // filtered for effect echoes, stored in the ring buffer and scored. The result is
                // checked against the target, and may be penalised.
                int guessResult = 0;
                float offsetNoteGuess = 0.0f;

                // timeOnCurrentNote is reset by NoteIsCorrect, so every new note gets this grace
                // period. The early return also keeps these frames out of the detection buffer.
                if (timeOnCurrentNote < RemoteSettings.GetFloat("MinTimeOnCurrentNote", 0.5f)) {
                    // suppress early octave-down detection
                    return;
                }

				// Quiet frames still store a 0 in the buffer rather than returning. The newest
				// entry is then 0, so findMode reports no note.
				if(dbValue < (avgVolumeDB + volumeDBMargin)){
					if(noteText != null) {
                        noteText.text = "Too Soft!! (" + dbValue.ToString("F0") + " dB < " + (avgVolumeDB + volumeDBMargin) + ")";
                    }
					guessResult = 0;
					offsetNoteGuess = 0f;
				}else{
                    // The tuning offset is removed before rounding. For example, a reading of 64.3
                    // with an offset of 0.4 becomes 63.9, which rounds to 64.
                    int intOffsetDetectedNote = Mathf.RoundToInt(noteGuess - tuningOffset);
                    int intOffsetDetectedNoteB = Mathf.RoundToInt(noteGuessB - tuningOffset);

					// When the two buffers disagree by more than a quarter semitone, the guess
					// comes from whichever buffer alone found a pitch. Otherwise it is whichever
					// rounded reading equals the target, checking the first buffer first. Failing
					// that, the first buffer's reading is used.
					if(Mathf.Abs(noteGuessB - noteGuess) > 0.25f){
						if(noteGuess < 0.001f && noteGuessB > 0.001f){   // Only B found a note
                            guessResult = intOffsetDetectedNoteB;
                            offsetNoteGuess = noteGuessB - tuningOffset;
                            noteMethodUsed = "-b";
                            if(guessResult == midiNoteToGuess) {
                                diversityHitsB++;
                            }
						}else if (noteGuess > 0.001f && noteGuessB < 0.001f){ // Only A found a note
                            guessResult = intOffsetDetectedNote;
                            offsetNoteGuess = noteGuess - tuningOffset;
                            noteMethodUsed = "a-";
                            if(guessResult == midiNoteToGuess) {
                                diversityHitsA++;
                            }
                        }else if(intOffsetDetectedNote == midiNoteToGuess){
							guessResult = intOffsetDetectedNote;
							offsetNoteGuess = noteGuess - tuningOffset;
							noteMethodUsed = "a+";
                            diversityHitsA++;
                        }else if(intOffsetDetectedNoteB == midiNoteToGuess){
                            guessResult = intOffsetDetectedNoteB;
                            offsetNoteGuess = noteGuessB - tuningOffset;
                            noteMethodUsed = "+b";
                            diversityHitsB++;
						}else{
							guessResult = intOffsetDetectedNote;
							offsetNoteGuess = noteGuess - tuningOffset;
							noteMethodUsed = "++";
						}
					}else{
                        // Readings within a quarter semitone of each other agree, and the first
                        // buffer's value is used unless both found nothing.
                        if(noteGuess < 0.001f && noteGuessB < 0.001f){
							guessResult = 0;
							offsetNoteGuess = 0f;
							noteMethodUsed = "--";
						}else{
							guessResult = intOffsetDetectedNote;
							offsetNoteGuess = noteGuess - tuningOffset;
							noteMethodUsed = "ab";
                            if (guessResult == midiNoteToGuess) {
                                diversityHitsAB++;
                            }
                        }
					}
				}

                // Silence (0) skips echo filtering. A pitched frame heard during an effect, or
                // within 10 frames or 0.2 s after it, is checked against the clip that currentClip
                // names.
                if(guessResult != 0){
                    bool mayHaveBeenCorrectPing = fxAudio.isPlaying
                        || (Time.frameCount - audioWasPlayingFrame) < RemoteSettings.GetInt("SoundFxFilteringMarginFrames", 10)
                        || (Time.time - audioWasPlayingTime) < RemoteSettings.GetFloat("SoundFxFilteringMarginSeconds", 0.200f);

                    // The rounded tuning offset is added back below, so the comparison uses the
                    // raw pitch the speaker produced, not the player-corrected one.
                    if (mayHaveBeenCorrectPing) {
                        if (currentClip == clipCorrect) {
                            // Filter for concert A caused by correct answer confirmation
                            if(guessResult + (int)Mathf.Round(tuningOffset) == NotationFunctions.GetMidiNoteFromString("A5") || guessResult + (int)Mathf.Round(tuningOffset) == NotationFunctions.GetMidiNoteFromString("A6") || guessResult + (int)Mathf.Round(tuningOffset) == NotationFunctions.GetMidiNoteFromString("D5")) {
                                Debug.Log("Filtered out concert A5/6 (correct ping)");
                                return;
                            }
                        } else if (currentClip == clipIncorrect) {
                            // no filtering for the incorrect tone
                        } else if (currentClip == clipMiddleCAccepted) {
                            // Filter for G4/G5
                            if (pitchDetector.midiNoteToString(guessResult + (int)Mathf.Round(tuningOffset)).StartsWith("G", StringComparison.Ordinal)) {
                                Debug.Log("Filtered out concert G* (MiddleCAccepted)");
                                return;
                            }
                            if (guessResult + (int)Mathf.Round(tuningOffset) == NotationFunctions.GetMidiNoteFromString("C3")) {
                                Debug.Log("Filtered out concert C3 (MiddleCAccepted)");
                                return;
                            }
                        } else {
                            // For any other clip (start, exit, or none yet), every pitched frame
                            // in the margin is dropped.
                            return;
                        }
                    }
                }

				// The pointer advances before the write, so findMode reads the entry just stored.
				// With a 30-entry window, pointer 29 wraps to 0.
				detectionPointer++;
				detectionPointer = detectionPointer % cumulativeDetectionsWindow;
				detectionsMade[detectionPointer] = guessResult;
				detectionsMadePrecise[detectionPointer] = offsetNoteGuess;

                // findMode returns the newest guess if its score clears the threshold, otherwise
                // 0. repsRequired receives that score.
                int repsRequired = 0;
				int mostFrequent = findMode(ref repsRequired);

                // The flag is true when the tuned reading lies within 0.05 semitones of its
                // rounded note and that note is the target.
                var noteGuessOffset = Mathf.Abs(offsetNoteGuess - guessResult);
                var detectedOffByQuarterOrHalfToneCorrectly = noteGuessOffset < 0.05f && guessResult == midiNoteToGuess;

				// The logged number is the deviation from the rounded note. For example, 63.9
				// tuned against 64 shows "-0.10".
				if(guessResult != 0) {
					Debug.Log("Detected: "+pitchDetector.midiNoteToString(guessResult)+" "+String.Format("{0:0.00}", NotationFunctions.RoundToDecimalPlaces(offsetNoteGuess - guessResult, 2))+" ("+noteMethodUsed+")");
					DebugLabel.text = pitchDetector.midiNoteToString(guessResult)+" "+String.Format("{0:0.00}", NotationFunctions.RoundToDecimalPlaces(offsetNoteGuess - guessResult, 2))+" ("+noteMethodUsed+")";
				}

				if(mostFrequent == 0){
					if(noteText != null) {
                        noteText.text = "Note: ?? (" + dbValue.ToString("F0") + " dB)";
                    }

				} else {
                    if(noteText != null) {
					    noteText.text = "Note: " + pitchDetector.midiNoteToString(mostFrequent) + " (" + dbValue.ToString("F0") + " dB)";
                    }
				}

				// A target is accepted as soon as the newest scored guess equals it, so one noisy
				// frame of the right note can't pass alone unless enough matching entries already
				// fill the buffer.
				if(mostFrequent == midiNoteToGuess){
					NoteIsCorrect(noteToGuess);
				} else {
                    // A penalty needs penalties enabled and a score of at least 20 (two very clean
                    // frames). The guess must be within 25 semitones of the target and not the
                    // last penalised or accepted note or its octave. No effect may have played in
                    // the last 2 frames, and at least 1 s must have passed since the previous
                    // penalty.
                    if (Singleton<SettingsRepo>.Instance.WrongAnswerPenalties
                      && repsRequired >= RemoteSettings.GetInt("IncorrectNoteRepsRequired", 20)
                      && mostFrequent >= midiNoteToGuess - 25
                      && mostFrequent <= midiNoteToGuess + 25
                      && mostFrequent != prevMidiGuess       // don't keep penalising for the same mistake
                      && mostFrequent != prevMidiGuess - 12  // don't penalise if guessing an octave higher or lower than the previous one
                      && mostFrequent != prevMidiGuess + 12
                      && Time.frameCount - audioWasPlayingFrame > 2
                      && Time.fixedTime - timeOfLastIncorrectGuess > 1) {
                        // Time.fixedTime is used for the one-second spacing between penalties,
                        // independent of the frame-based echo margin.
                        timeOfLastIncorrectGuess = Time.fixedTime;
					    NoteIsIncorrect(mostFrequent);
                    }
				}
			}
        }
	}

    /// <summary>
    /// Converts a note-centred window into frequency limits for the detector. The centre is clamped
    /// to F3..C5 by default, shifted by tuningOffset, widened by rangeSemitones each way, capped at
    /// D8 and B0, then turned into Hz.
    /// </summary>
    private void SetFreqRange(string centreNote, int rangeSemitones) {
        int midiCentreIdx = NotationFunctions.GetMidiNoteFromString(centreNote);
        // For example, a target of A5 is clamped down to C5. With an offset of 0.3 and 26
        // semitones, the window is C5+0.3±26 before the absolute caps.
        midiCentreIdx = Mathf.Clamp(midiCentreIdx, NotationFunctions.GetMidiNoteFromString(RemoteSettings.GetString("FreqRangeMinCentreNote", "F3")),
            NotationFunctions.GetMidiNoteFromString(RemoteSettings.GetString("FreqRangeMaxCentreNote", "C5")));
        float upperLimitMidiIdx = Mathf.Min(midiCentreIdx + tuningOffset + rangeSemitones, NotationFunctions.GetMidiNoteFromString(RemoteSettings.GetString("FreqRangeMaxNoteAbsolute", "D8")));
        float lowerLimitMidiIdx = Mathf.Max(midiCentreIdx + tuningOffset - rangeSemitones, NotationFunctions.GetMidiNoteFromString(RemoteSettings.GetString("FreqRangeMinNoteAbsolute", "B0")));
        float upperLimitFreq = NotationFunctions.GetFreqFromMidiNotePrecise(upperLimitMidiIdx);
        float lowerLimitFreq = NotationFunctions.GetFreqFromMidiNotePrecise(lowerLimitMidiIdx);
  		pitchDetector.SetFreqRange(lowerLimitFreq, upperLimitFreq);
        if (DebugLabel != null) {
            DebugLabel.text = "FreqRange = " + lowerLimitFreq.ToString("F1") + "-" + upperLimitFreq.ToString("F1");
        }
        Debug.Log("FreqRange = " + lowerLimitFreq.ToString("F1") + "-" + upperLimitFreq.ToString("F1") + " Ctr:" + centreNote);
    }
		
	/// <summary>
	/// On platforms reporting the record permission as missing, it requests it and continues in the
	/// callback. Otherwise it continues at once with an empty name and true.
	/// </summary>
	public void StartSession() {
        if (!PartaGames.Android.PermissionGranterUnity.IsPermissionGranted("android.permission.RECORD_AUDIO")) {
            PartaGames.Android.PermissionGranterUnity.GrantPermission("android.permission.RECORD_AUDIO", StartSessionPermissionsChecked);
        } else {
            this.StartSessionPermissionsChecked(string.Empty, true);
        }
    }
    /// <summary>
    /// Neither argument is read, so setup runs whatever the permission result was.
    /// </summary>
    public void StartSessionPermissionsChecked(string permission, bool result) {
        // setUpMic only reports failure when StartCoroutine throws a UnityException. In that case
        // an alert is shown, the session is stopped and the menu returns.
        if (!setUpMic()) {
            
            NPBinding.UI.ShowAlertDialogWithSingleButton("Error Accessing Microphone", "An unknown error occurred while attempting to initialize the microphone. Please report this error to feedback@support.example.", "OK", null);
            if (!Debug.isDebugBuild) {
                Analytics.CustomEvent("SetUpMicError");
            }
            StopSession();
            GoBackToMenu();
            return;
        }

        // The start clip plays on fxAudio, and the calibration branch of Update returns while
        // fxAudio is playing, so this sound can't be taken as the C4.
        fxAudio.mute = !Singleton<SettingsRepo>.Instance.SoundEffects;
        fxAudio.PlayOneShot(clipStartGame);
		currentClefs = Singleton<OuterGameLoop>.Instance.CurrentClefs;
		AccidentalLabel.color = Singleton<OuterGameLoop>.Instance.CurrentTheme.StaffColor;
        PauseButtonSprite.spriteName = "ButtonIcons_Cancel";
        if(!Debug.isDebugBuild){
            Analytics.CustomEvent("GameStarted", new Dictionary<string, object>
            {
                {"levelNum", ("Level" + levelConfig.LevelNum)},
                {"clefs", currentClefs.ToString()},
                {"levelCode", levelConfig.LevelCodeCanonical},
                {"theme", Singleton<OuterGameLoop>.Instance.CurrentTheme.themeName},
                {"hints", (Singleton<SettingsRepo>.Instance.Hints ? "on" : "off")},
                {"penalties", (Singleton<SettingsRepo>.Instance.WrongAnswerPenalties ? "on" : "off")},
                {"buildno", OuterGameLoop.buildno},
                {"deviceModel", SystemInfo.deviceModel},
                {"deviceFamily", NotationFunctions.deviceFamily()},
                {"osVersion", NotationFunctions.getOsVersion()},
            });
        }
 		// waitingForC is set before listening is set at the end, so the first Update that runs the
 		// session is already in calibration.
 		waitingForC = true;

        // Calibration uses the middle analysis window and a wide 50–1600 Hz range, and drawNote
        // replaces both for each note.
        SetPitchTimeInterval(RemoteSettings.GetInt("PitchTimeInterval2", 110));
        pitchDetector.SetFreqRange(RemoteSettings.GetFloat("PitchTrackerMidRangeMinFreq", 50.0f), RemoteSettings.GetFloat("PitchTrackerMidRangeMaxFreq", 1600.0f));

        // tuningOffset and effectiveRepsReqd are not reset here, so the first calibration readings
        // are compared with the previous session's offset.
        tuningOffsetSum = 0f;
		tuningReps = 0;
		badTuningReps = 0;
		avgVolumeDB = 0f;
        noRmsValueReps = 0;


		notesRemaining.Clear();
		notesComplete = 0;
		skipped = 0;
		ProgressBar.value = 0f;
        timeElapsed = 0f;
        penalties = 0;
        // C4 is set as the target so a skip during calibration passes "C4" to NoteIsCorrect.
        noteToGuess = "C4";
        midiNoteToGuess = NotationFunctions.GetMidiNoteFromString(noteToGuess);
        currentNoteObject = 0;

        // for post-analysis
        diversityHitsA = 0;
        diversityHitsB = 0;
        diversityHitsAB = 0;

		// float.MaxValue means no best time is stored. In that case the timer is shown instead of
		// the high-score widget.
		float levelBestTime = levelConfig.GetHighScore(currentClefs);
		if(levelBestTime != float.MaxValue){
            HighScoreLabel.text = NotationFunctions.FormatTime(levelBestTime, 1);
		}
        // initialize timer widget label.  This is the display label (updated on Update()), as opposed to TotalTime, which is the internal elapsed time recorder.
		TimerLabel.text = "0:00";
		HighScoreWidget.SetActive(levelBestTime != float.MaxValue);
		TimerWidget.SetActive(levelBestTime == float.MaxValue);

		Singleton<ViewManager>.Instance.CurrentView = Singleton<InGameGUI>.Instance;
		LevelCompleteWindow.gameObject.SetActive(false);

		PlayCProgressBar.value = 0f;
		PlayCToStart.Show();
        MicPermission.HideMessage();
        PlayCToStart.ShowReady();

        // Note objects are collected again each session, and the two-step history is cleared
        // before the first pick.
        noteObjects = noteObjectsParent.GetComponentsInChildren<AbstractNoteObject>();
        prevNoteObject = -1;
        prev2NoteObject = -1;
        currentNoteObject = SelectNextNoteObject();

        // Fills the deck. SelectNextNote draws and removes from it one at a time.
        AddNotesToList(levelConfig.GetFilteredNotesDeck(currentClefs));

		// This is set last so Update does not process audio until every field above is ready.
		listening = true;
        Debug.Log ("LevelCode: " + levelConfig.LevelCodeCanonical + (levelConfig.LevelNum == 0 ? "" : currentClefs.ToString()));
    }

	/// <summary>
	/// Ends calibration. From here Update advances the clocks and judges notes, and the pause
	/// button switches from cancel to pause.
	/// </summary>
	public void StartTheClock() {
		waitingForC = false;
        PauseButtonSprite.spriteName = "ButtonIcons_Pause";
		PlayCToStart.Hide(false);
        HighScoreWidget.SetActive(false);
		TimerWidget.SetActive(true);
	}

	/// <summary>
	/// isPaused stops all audio processing in Update. During calibration, pausing quits
	/// immediately. Otherwise a three-button native dialog is shown and PauseSessionDialogResult
	/// handles the choice.
	/// </summary>
	public void PauseSession() {
		isPaused = true;
        SleepDisabled = false;
        fxAudio.PlayOneShot(clipExit);
        LedgersAndNotes.SetActive(false);
        if(IsWaitingForC){
            CancelGameNoPrompt();
        } else {
            NPBinding.UI.ShowAlertDialogWithMultipleButtons("Pause Menu", "Do you want to continue?", new String[] {BUTTON_CONTINUE, BUTTON_SKIP, BUTTON_QUIT}, PauseSessionDialogResult);
        }
    }

    /// <summary>
    /// Any choice resumes play first. Skip then skips the current note, and Quit sends analytics,
    /// stops the mic and returns to the home screen.
    /// </summary>
    public void PauseSessionDialogResult(String choice){
        isPaused = false;
        LedgersAndNotes.SetActive(true);
        SleepDisabled = true;
        if(choice == BUTTON_SKIP){
            SkipNote();
        }
        if(choice == BUTTON_QUIT){
            if(!Debug.isDebugBuild){
                Analytics.CustomEvent("GameCanceled", new Dictionary<string, object>
                {
                    {"levelNum", ("Level" + levelConfig.LevelNum)},
                    {"clefs", currentClefs.ToString()},
                    {"levelCode", levelConfig.LevelCodeCanonical},
                    {"time", NotationFunctions.RoundToDecimalPlaces(TotalTime, 1)},
                    {"skipped", skipped},
                    {"theme", _outerGameLoop.CurrentTheme.themeName},
                    {"hints", (Singleton<SettingsRepo>.Instance.Hints ? "on" : "off")},
                    {"tuningOffset", NotationFunctions.RoundToDecimalPlaces(tuningOffset, 1)},
                    {"progress", ProgressBar.value},
                });
            }
            StopSession();
            GoBackToMenu();
            // Detection statistics are only reported when more than 1% of the level was completed.
            if (ProgressBar.value > 0.01f) {
                ReportDiversityHits(false);
            }
        }

    }

    /// <summary>
    /// Goes through the Quit path, so analytics and cleanup are the same as for the dialog choice.
    /// </summary>
    public void CancelGameNoPrompt(){
        PauseSessionDialogResult(BUTTON_QUIT);
    }


    public void GoBackToMenu() {
		Singleton<ViewManager>.Instance.CurrentView = Singleton<HomeScreen>.Instance;
		Singleton<TimerToggleButton>.Instance.Visible = true;
    }

    /// <summary>
    /// Stops Update processing, lets the screen sleep again, and ends the recording.
    /// </summary>
    public void StopSession() {
		listening = false;
        SleepDisabled = false;
        StopMicrophone();
    }


    /// <summary>
    /// A coroutine: it freezes the score and stops the mic at once, waits 0.5 s before hiding the
    /// notes and showing results, and sends analytics. After 10 more seconds it lets the screen
    /// sleep unless a new session has started.
    /// </summary>
    public IEnumerator ShowLevelComplete(){
        fxAudio.PlayOneShot(clipGameComplete);

        // avgTime includes penalties. For example, 60 s total over a 20-note deck gives 3.0 s per
        // note. timeElapsed is passed on without penalties, and the penalty count is passed
        // separately.
        avgTime = NotationFunctions.RoundToNearestMillisecond(TotalTime / (levelConfig.GetFilteredNotesDeck(currentClefs).Length));
        timeElapsed = NotationFunctions.RoundToNearestMillisecond(timeElapsed);

		// Clearing listening here stops Update from judging further frames during the 0.5 s wait.
		listening = false;
		StopMicrophone();
		
		yield return new WaitForSeconds(0.5f);
		hideNotes();

		Singleton<ViewManager>.Instance.CurrentView = Singleton<LevelCompleteWindow>.Instance;
		LevelCompleteWindow.LoadResults(levelConfig, currentClefs, timeElapsed, penalties, avgTime, skipped > 0);

        if(!Debug.isDebugBuild){
            var analyticsResult = Analytics.CustomEvent("GameComplete", new Dictionary<string, object> {
                {"levelCode", (levelConfig.LevelCodeCanonical + (levelConfig.LevelNum == 0 ? currentClefs.ToString() : ""))},
                {"timePerNote", NotationFunctions.RoundToDecimalPlaces(avgTime, 1)},
                {"penalties", penalties},
                {"skipped", skipped},
                {"theme", _outerGameLoop.CurrentTheme.themeName},
                {"hints", (Singleton<SettingsRepo>.Instance.Hints ? "on" : "off")},
                {"penaltiesEnabled", (Singleton<SettingsRepo>.Instance.WrongAnswerPenalties ? "on" : "off")},
                {"buildno", OuterGameLoop.buildno},
                {"tuningOffset", NotationFunctions.RoundToDecimalPlaces(tuningOffset, 1)},
                {"timerVisible", Singleton<TimerToggleButton>.Instance.Visible ? "visible" : "hidden"},
            });
            Debug.Log("AnalyticsResult: " + analyticsResult);
        }
        ReportDiversityHits(true);

        yield return new WaitForSeconds(10f); // set so sleep is always enabled after the level complete screen pops up
        // listening is true again only if a new session started during the wait, in which case
        // sleep is left as that session set it.
        if (!listening) {
            SleepDisabled = false;
        }
    }

    /// <summary>
    /// Sends the analytics event, then calls UniRate's RateIfNetworkAvailable.
    /// </summary>
    public void RateNowButton(){
        if(!Debug.isDebugBuild){
            Analytics.CustomEvent("RateNowButtonPressed", new Dictionary<string, object> {
                {"levelNum", ("Level" + levelConfig.LevelNum)},
                {"clefs", currentClefs.ToString()},
                {"timePerNote", NotationFunctions.RoundToDecimalPlaces(avgTime, 1)},
                {"stars", levelConfig.GetNumStars(TotalTime, currentClefs)},
                {"skipped", skipped},
                {"theme", _outerGameLoop.CurrentTheme.themeName},
                {"hints", (Singleton<SettingsRepo>.Instance.Hints ? "on" : "off")},
                {"buildno", OuterGameLoop.buildno},
                {"tuningOffset", NotationFunctions.RoundToDecimalPlaces(tuningOffset, 1)},
                {"timerVisible", Singleton<TimerToggleButton>.Instance.Visible ? "visible" : "hidden"},
            });
        }
        UniRate.Instance.RateIfNetworkAvailable();
    }


	/// <summary>
	/// During calibration a skip sets a zero offset and uses minVolumeDB as the volume floor.
	/// Otherwise it counts a skipped note, and outside debug builds it adds a 5 s penalty. Both
	/// paths then advance as if the note had been played.
	/// </summary>
	public void SkipNote() {
        if(listening == false){
            return;
        }

		if(waitingForC){
			tuningOffset = 0f;
			avgVolumeDB = minVolumeDB;

            if (!Debug.isDebugBuild) {
                Analytics.CustomEvent("SkipCalibration");
            }

		} else {
			// The skip is counted in every build, but the penalty below applies only outside debug
			// builds.
			skipped ++;
            if(!Debug.isDebugBuild){
                Analytics.CustomEvent("SkipNote", new Dictionary<string, object> {
					{"note", noteToGuess},
					{"timeOnNote", NotationFunctions.RoundToDecimalPlaces(timeOnCurrentNote, 1)},
                });
            }
			// The extra 5 s reaches CorrectFeedback.ShowFeedback in NoteIsCorrect before
			// timeOnCurrentNote is reset.
			if(!Debug.isDebugBuild){
				penalties ++;
				timeOnCurrentNote += 5.0f;
			}
		}

        NoteIsCorrect(noteToGuess);
	}

	/// <summary>
	/// prevNote is the note just solved. It becomes prevMidiGuess, so replaying it right away isn't
	/// penalised, and SelectNextNote uses it to avoid drawing the same pitch again.
	/// </summary>
	public void NoteIsCorrect(String prevNote){
		Debug.Log("Note Is Correct! " + prevNote);
        prevMidiGuess = NotationFunctions.GetMidiNoteFromString(prevNote);
		// Playing the C4 acceptance clip sets currentClip, so the G and C3 echo filters in Update
		// apply while it sounds.
		if(waitingForC){
			currentClip = clipMiddleCAccepted;
			fxAudio.PlayOneShot(currentClip);
			StartTheClock();
		}else{
			currentClip = clipCorrect;
			fxAudio.PlayOneShot (currentClip);
			notesComplete ++;
            CorrectFeedback.ShowFeedback(timeOnCurrentNote);
        }
        SleepDisabled = true;

        timeOnCurrentNote = 0.0f;
        HintLabel.enabled = false;
        this.HelpTextWidget.HideHelpText();

        // The order matters. The history shifts before a new object is chosen so the one just used
        // is excluded, and currentNoteObject must be set before SelectNextNote draws on it.
        noteObjects[currentNoteObject].ExitScene();
        prev2NoteObject = prevNoteObject;
        prevNoteObject = currentNoteObject;
        currentNoteObject = SelectNextNoteObject();
        SelectNextNote(prevNote);
    }

    /// <summary>
    /// Applies a penalty for a random MIDI note from 40 to 59, since Random.Range with ints
    /// excludes its upper bound.
    /// </summary>
    public void IncorrectTest() {
        NoteIsIncorrect(UnityEngine.Random.Range(40, 60));
    }

	/// <summary>
	/// Each call adds one 5 s penalty and plays feedback on the current note object. It doesn't
	/// change currentClip.
	/// </summary>
	public void NoteIsIncorrect(int midiGuess){
        prevMidiGuess = midiGuess;
		fxAudio.PlayOneShot (clipIncorrect);
        IncorrectFeedback.ShowFeedback(0f);
		penalties ++;
        iTweenExtensions.PunchScale(TimerLabel.gameObject, Vector3.one * 0.4f, 0.8f, 0.0f);
        PenaltyLabel.PlayAnimation();
        StartCoroutine(noteObjects[currentNoteObject].Blink());

		// The wrong-notes tip appears once 6 penalties have built up within the first 10 completed
		// notes (defaults).
		if(penalties >= RemoteSettings.GetInt("HelpTextWrongNotesTipPenaltiesThreshold", 6) && notesComplete <= RemoteSettings.GetInt("HelpTextWrongNotesTipNotesCompleteWindow", 10)){
            HelpTextWidget.ShowWrongNotesTipText();
		}

	}

    /// <summary>
    /// This picks uniformly among all indices except prevNoteObject and prev2NoteObject. It draws
    /// from Length-2 values and steps past each excluded index in ascending order. For example,
    /// with 5 objects and previous indices 1 and 3, draws 0, 1 and 2 become 0, 2 and 4. When both
    /// previous indices are -1, every draw is shifted by two.
    /// </summary>
    private int SelectNextNoteObject()
    {
        int possibleNextSelection = UnityEngine.Random.Range(0, noteObjects.Length - 2);

        if (possibleNextSelection >= Mathf.Min(prevNoteObject, prev2NoteObject))
        {
            possibleNextSelection++;
        }

        if (possibleNextSelection >= Mathf.Max(prevNoteObject, prev2NoteObject))
        {
            possibleNextSelection++;
        }

        return possibleNextSelection;
    }

	/// <summary>
	/// Updates progress. It ends the level when the deck is empty, otherwise it clears old
	/// detections, draws a random note (avoiding an immediate repeat where possible), removes it
	/// from the deck and draws it on the staff.
	/// </summary>
	private void SelectNextNote(String prevNote){
        // Measured before the draw. For example, a 20-note deck with 5 left shows 1 - 4/20 = 0.8,
        // and the bar reaches 1.0 when the last note is drawn.
        ProgressBar.value = (1.0f - (notesRemaining.Count - 1) / (float)levelConfig.GetFilteredNotesDeck(currentClefs).Length);
        if (notesRemaining.Count == 0){
			StartCoroutine(ShowLevelComplete());
			return;
		}

        // Without this, frames from the previous note would still score in findMode and could
        // accept or penalise the new target.
        ClearDetectionBuffer();

        int prevMidiNote = NotationFunctions.GetMidiNoteFromString(prevNote);
        const int MAX_EXTRA_TRIES_FOR_NON_DUPLICATE_NOTE = 2;
        int extraTries = 0;
        int index;
        // Up to three draws are made to avoid repeating prevNote. Redraws happen only when the
        // deck has more than two notes per repetition (integer division) and more than one note
        // left, so a repeat is still possible.
        do {
            index = UnityEngine.Random.Range(0, notesRemaining.Count);
            noteToGuess = notesRemaining[index];
            midiNoteToGuess = NotationFunctions.GetMidiNoteFromString(noteToGuess);
            Debug.Log("noteToGuess = " + noteToGuess + " (prevNote = " + prevNote + ")");
            ++extraTries;
        } while (prevMidiNote == midiNoteToGuess && extraTries <= MAX_EXTRA_TRIES_FOR_NON_DUPLICATE_NOTE
            && levelConfig.NotesCount(ClefType.Both) / levelConfig.Reps > 2
            && notesRemaining.Count > 1);
		// index is from the final draw, so exactly that note leaves the deck.
		notesRemaining.RemoveAt(index);

		drawNote(noteToGuess);
        if(noteText != null) {
            noteText.text = "Target: " + noteToGuess;
        }
	}

	/// <summary>
	/// Duplicates are kept, so a note listed several times is asked that many times.
	/// </summary>
	private void AddNotesToList(string[] noteNames){
        foreach(string noteName in noteNames)
        {
            notesRemaining.Add(noteName);
        }
	}

	/// <summary>
	/// Moves every note object to y = 800 and clears the ledger lines, hint, help text and
	/// accidental.
	/// </summary>
	public void hideNotes(){
        foreach (var obj in noteObjects)
        {
            obj.transform.localPosition = new Vector3(0f, 800f, 0f);
        }

		// A clef of ' ' matches neither 'b' nor 't', so all eight ledger lines are switched off.
		updateLedgerLines(0, ' ');

        HintLabel.enabled = false;
        this.HelpTextWidget.HideHelpText();
        AccidentalLabel.enabled = false;
	}

	/// <summary>
	/// Indices outside the 35..86 span are clamped, so a note below 35 reads entry 0 and one above
	/// 86 reads entry 51.
	/// </summary>
	private int notePosition(int note){
		int result = note - startMidiNote;
		if(result < 0)	result = 0;
		if(result > endMidiNote - startMidiNote) result = endMidiNote-startMidiNote;
		return notePositions[result];
	}

	/// <summary>
	/// Sets the detector up for the note's height, then places the note, ledger lines and
	/// accidental. Lower notes use longer analysis windows: 130 ms up to C3, 110 ms up to A4, and
	/// 100 ms above (defaults).
	/// </summary>
	private void drawNote(string note){
        int scaleIndex = NotationFunctions.GetScaleIndexFromString(note);
		char clef = NotationFunctions.GetClefFromNote(note);

        if (scaleIndex <= NotationFunctions.GetScaleIndexFromString(RemoteSettings.GetString("PitchTimeInterval1NoteCutoff", "C3"))) {
            SetPitchTimeInterval(RemoteSettings.GetInt("PitchTimeInterval1", 130));
        } else if (scaleIndex <= NotationFunctions.GetScaleIndexFromString(RemoteSettings.GetString("PitchTimeInterval2NoteCutoff", "A4"))) {
            SetPitchTimeInterval(RemoteSettings.GetInt("PitchTimeInterval2", 110));
        } else {
            SetPitchTimeInterval(RemoteSettings.GetInt("PitchTimeInterval3", 100));
        }
        // The detector range is recentred on each target, 26 semitones each way by default, so
        // far-off pitches are not reported.
        SetFreqRange(note, RemoteSettings.GetInt("FreqRangeSemitones", 26));

        var notePos = NotationFunctions.CalculateNotePosition(scaleIndex, clef);

		updateLedgerLines(scaleIndex, clef);

        noteObjects[currentNoteObject].EnterScene(notePos);
        
		// The accidental label shares the note's position, and natural notes hide it.
		AccidentalType accidental = NotationFunctions.GetAccidentalTypeFromNoteString(note);

        if(accidental == AccidentalType.Natural){
			AccidentalLabel.enabled = false;
		}else{
			AccidentalLabel.transform.localPosition = notePos;
			AccidentalLabel.text = NotationFunctions.AccidentalTypeToNoteHedzSymbol(accidental);
			AccidentalLabel.enabled = true;
		}
	}

	private void updateLedgerLines(int scaleIndex, char clef){

		ledgerLineObjects[0].enabled = (clef == 'b' && scaleIndex <= 21);
		ledgerLineObjects[1].enabled = (clef == 'b' && scaleIndex <= 23);
		ledgerLineObjects[2].enabled = (clef == 'b' && scaleIndex >= 35);
		ledgerLineObjects[3].enabled = (clef == 'b' && scaleIndex >= 37);

		ledgerLineObjects[4].enabled = (clef == 't' && scaleIndex <= 33);
		ledgerLineObjects[5].enabled = (clef == 't' && scaleIndex <= 35);
		ledgerLineObjects[6].enabled = (clef == 't' && scaleIndex >= 47);
		ledgerLineObjects[7].enabled = (clef == 't' && scaleIndex >= 49);

		if(GameProgress.transform.localPosition.x < 300 && clef == 't' && scaleIndex >= 47){
			GameProgress.alpha = 0.3f;
		}else{
			GameProgress.alpha = 1f;
		}

        // The clef change applies only in two-clef sessions. Single-clef sessions keep the clef
        // chosen at start.
        if(currentClefs == ClefType.Both){
            if(clef == 'b' && scaleIndex >= 36){ // this would be D3 or above
                _outerGameLoop.CurrentTheme.ApplyClefSelection(ClefType.Bass); // shift displayed clef to bass (hide treble) because the grandstaff is shifted up
            }else if(clef == 't' && scaleIndex <= 34){ // this would be B3 or below
                _outerGameLoop.CurrentTheme.ApplyClefSelection(ClefType.Treble); // shift displayed clef to treble (hide bass) because the grandstaff is shifted down
            }else{
                _outerGameLoop.CurrentTheme.ApplyClefSelection(ClefType.Both);
            }
        }

        // The help text is moved to the opposite side of the staff from the note's clef.
        switch(clef){
        case 'b':
            HelpTextWidget.transform.localPosition = new Vector3(0f, 220f, 0f);
			break;
		case 't':
            HelpTextWidget.transform.localPosition = new Vector3(0f, -220f, 0f);
			break;
		}
	}

	/// <summary>
	/// Kept so StopMicrophone can stop a startup that is still waiting for the first recorded
	/// samples.
	/// </summary>
	private Coroutine micStarting;

	/// <summary>
	/// Returns true as soon as the startup coroutine is scheduled, before recording has begun. The
	/// loop setting lets the AudioSource keep playing the looping recording clip.
	/// </summary>
	private bool setUpMic() {
        micAudio.volume = 1;
		micAudio.clip = null;
        micAudio.loop = true; // Set the AudioClip to loop
		micAudio.mute = false;
        try
        {
            micStarting = StartCoroutine(StartMicrophone());
        }
        catch (UnityException)
        {
            return false;
        }

		Debug.Log("setUpMic success");
		return true;
	}

	/// <summary>
	/// Unity reports zero for both limits when the device accepts any rate. In that case 44100 Hz
	/// is used as the recording rate in StartMicrophone.
	/// </summary>
	public void GetMicCaps() {
		Microphone.GetDeviceCaps(selectedDevice, out minFreq, out maxFreq); // Gets the frequency of the device
		if((minFreq + maxFreq) == 0) {
			maxFreq = 44100;
		}
	}

    /// <summary>
    /// Records into a 2-second looping clip at maxFreq. It waits in 10 ms steps until samples
    /// arrive, then restarts playback so the AudioSource output follows the live input.
    /// </summary>
    public IEnumerator StartMicrophone() {
        micAudio.clip = Microphone.Start(selectedDevice, true, 2, maxFreq);
            // Starts recording
        Debug.Log("GetPosition: " + (Microphone.GetPosition(selectedDevice)));
        while (Microphone.GetPosition(selectedDevice) <= 0)
        {
            // Delay the playing of the clip until recording has started
            yield return new WaitForSeconds(0.01f);
        }
        Debug.Log("micAudio.Play");
        micAudio.Stop();
        micAudio.Play(); // Play the audio source!
    }

	/// <summary>
	/// The startup coroutine is stopped first so it can't call Play after the mic has been ended.
	/// </summary>
	public void StopMicrophone() {
		if (micStarting != null) {
			StopCoroutine(micStarting);
		}
		micAudio.Stop();
		Microphone.End(selectedDevice);
	}

    /// <summary>
    /// Scores how strongly the ring buffer supports the entry at the given index. Each entry with
    /// the same value adds points: 1 for silence, or by precision. Under 0.03 semitones off scores
    /// 10, under 0.05 scores 7, under 0.1 scores 5, under 0.2 scores 2, and otherwise 1. For
    /// example, matches 0.02, 0.04 and 0.15 off score 10 + 7 + 2 = 19.
    /// </summary>
    private int repetitions(int element) {
        int rt = 0;
        int elementData = detectionsMade[element];

        for (int index = 0; index < cumulativeDetectionsWindow; ++index) {
            if (detectionsMade[index] == elementData) {
                // Entries that match the value 0 have no precise reading to judge, so each adds a
                // flat point.
                if (elementData == 0) {
                    ++rt;
                }else{
                    float detectionResultError = Mathf.Abs(detectionsMadePrecise[index] - detectionsMade[index]);
                    if (detectionResultError < RemoteSettings.GetFloat("PitchDetectionTuningThreshold1", 0.03f)) {
                        rt += RemoteSettings.GetInt("PitchDetectionTuningThreshold1Points", 10);
                    }else if(detectionResultError < RemoteSettings.GetFloat("PitchDetectionTuningThreshold2", 0.05f)) {
                        rt += RemoteSettings.GetInt("PitchDetectionTuningThreshold2Points", 7);
                    }else if(detectionResultError < RemoteSettings.GetFloat("PitchDetectionTuningThreshold3", 0.1f)) {
                        rt += RemoteSettings.GetInt("PitchDetectionTuningThreshold3Points", 5);
                    }else if(detectionResultError < RemoteSettings.GetFloat("PitchDetectionTuningThreshold4", 0.2f)) {
                        rt += RemoteSettings.GetInt("PitchDetectionTuningThreshold4Points", 2);
                    }else{
                        // +1 for unclear detection
                        rt += 1;
                    }
                }
            }
        }
        return rt;
    }

    /// <summary>
    /// Only the newest entry is considered. Its value is returned if its score reaches
    /// cumulativeDetectionsRepsRequired - 1 (14 by default), otherwise 0. For example, two entries
    /// of 64 that are 0.02 and 0.04 off score 17 and return 64. totalReps gets that score, or 0
    /// when the result is 0.
    /// </summary>
    public int findMode(ref int totalReps)
    {
        int result = 0;

        int highestMatchCount = cumulativeDetectionsRepsRequired - 1;
        int index = detectionPointer;

        int repCount = repetitions(index);

        if (repCount >= highestMatchCount)
        {
            highestMatchCount = repCount;
            result = detectionsMade[index];
        }

        // A silent newest entry may score highly, but totalReps is still reported as 0 so it can't
        // trigger a penalty.
        if (result == 0)
        {
            totalReps = 0;
        } else {
            
            totalReps = highestMatchCount;
        }
        
        return result;
    }

    /// <summary>
    /// Zero means no note, so a cleared buffer scores nothing toward any pitched target.
    /// </summary>
    public void ClearDetectionBuffer(){
        for(int i=0; i<cumulativeDetectionsWindow; i++){
            detectionsMade[i] = 0;
        }

        for (int i = 0; i < cumulativeDetectionsWindow; i++){
            detectionsMadePrecise[i] = 0.0f;
        }
    }

    /// <summary>
    /// Picks an interval from 60 to 179 ms, since the int Random.Range upper bound is exclusive,
    /// and saves it like a manual setting.
    /// </summary>
    public void RandomisePitchTimeInterval(){
        SetPitchTimeIntervalB(UnityEngine.Random.Range(60, 180));
    }

	/// <summary>
	/// The first buffer is reallocated, so the next Update reads and measures the new length. For
	/// example, 130 ms at 48000 Hz gives 6240 samples.
	/// </summary>
	public void SetPitchTimeInterval(int newPitchTimeInterval){
		pitchTimeInterval = newPitchTimeInterval;
		if(DebugLabel != null) {
            DebugLabel.text = pitchTimeInterval.ToString();
        }
		Debug.Log("Resetting buffer with pitchTimeInterval = " + pitchTimeInterval);
        int noteSampleLength = (int)Mathf.Round(AudioSettings.outputSampleRate * pitchTimeInterval / 1000f);
		data = new float[noteSampleLength];
	}

	/// <summary>
	/// The value is saved to PlayerPrefs, and Awake prefers it on the next load, so this interval
	/// persists across sessions.
	/// </summary>
	public void SetPitchTimeIntervalB(int newPitchTimeInterval){
		pitchTimeIntervalB = newPitchTimeInterval;
        PlayerPrefs.SetInt("PitchTimeIntervalB", newPitchTimeInterval);
		Debug.Log("Resetting buffer with pitchTimeIntervalB = " + pitchTimeIntervalB);
        int noteSampleLength = (int)Mathf.Round(AudioSettings.outputSampleRate * pitchTimeIntervalB / 1000f);
		dataB = new float[noteSampleLength];
	}

    /// <summary>
    /// Unlike most events here, this one is sent in debug builds too. It then offers the detection
    /// survey.
    /// </summary>
    public void ReportDiversityHits(bool gameComplete) {
        Debug.Log(string.Format("DIVERSITY RESULTS: A={0}, B={1}, AB={2}", diversityHitsA, diversityHitsB, diversityHitsAB));
        var analyticsResult = Analytics.CustomEvent("DiversityResults", new Dictionary<string, object> {
            {"levelNum", levelConfig.LevelNum},
            {"clefs", currentClefs.ToString()},
            {"skipped", skipped},

            {"divA", diversityHitsA},
            {"divB", diversityHitsB},
            {"divAB", diversityHitsAB},
            {"gameComplete", gameComplete},

            {"deviceModel", SystemInfo.deviceModel},
            {"deviceFamily", NotationFunctions.deviceFamily()},
        });
        Debug.Log("AnalyticsResult: " + analyticsResult);
        ShowSurveyDetectionAccuracy();
    }

    /// <summary>
    /// The survey is offered only after enough level completions since the last answer, and only
    /// once enough days have passed.
    /// </summary>
    public void ShowSurveyDetectionAccuracy() {
        // For example, with the last answer at 12 completions and a minimum of 5, the survey can
        // appear from completion 17 on.
        if (PlayerPrefs.GetInt("counter-levelcomplete", 0) < PlayerPrefs.GetInt("SurveyDetectionAccuracyLastAnsweredLevelCompletions", 0) + RemoteSettings.GetInt("SurveyDetectionAccuracyMinLevelCompletions", 5)) {
            return;
        }
        int promptIntervalDays = RemoteSettings.GetInt("SurveyDetectionAccuracyPromptIntervalDays", 30);
        // "Ask me Later" shortens the wait to 3 days by default instead of 30.
        if (PlayerPrefs.GetString("SurveyDetectionAccuracyLastResponse", "") == "Ask me Later") {
            promptIntervalDays = RemoteSettings.GetInt("SurveyDetectionAccuracyPromptIntervalDaysAskMeLater", 3);
        }
        // Days are encoded as year × 1000 + day of year; the interval is taken off today's date
        // before it is encoded, so it counts across a new year.
        if (PlayerPrefs.GetInt("SurveyDetectionAccuracyLastAnsweredDate", 0) < (DateTime.Today.AddDays(-promptIntervalDays).Year * 1000 + DateTime.Today.AddDays(-promptIntervalDays).DayOfYear)) {
            // On SDK levels below 21 a three-button set without "Ask me Later" is shown, in a
            // different order. The handler matches on the text, so order doesn't affect the
            // rating.
            NPBinding.UI.ShowAlertDialogWithMultipleButtons(
                RemoteSettings.GetString("SurveyDetectionAccuracyPromptTitle", "Help Us Improve!"),
                RemoteSettings.GetString("SurveyDetectionAccuracyPromptMessage", "Please rate recent note detection reliability:"),
                NotationFunctions.getSdkInt() < 21 ?
                new String[] { "Poor", "Excellent", "Average" } :
                new String[] { "Excellent", "Average", "Poor", "Ask me Later" },
                SurveyDetectionAccuracyResult1
            );
        }
    }

    /// <summary>
    /// The date, completion count and response are stored before the switch, so "Ask me Later" also
    /// restarts both waits. A response matching no case leaves the previous rating in place.
    /// </summary>
    public void SurveyDetectionAccuracyResult1(string response) {
        PlayerPrefs.SetInt("SurveyDetectionAccuracyLastAnsweredDate", DateTime.Today.Year * 1000 + DateTime.Today.DayOfYear);
        PlayerPrefs.SetInt("SurveyDetectionAccuracyLastAnsweredLevelCompletions", PlayerPrefs.GetInt("counter-levelcomplete", 0));
        PlayerPrefs.SetString("SurveyDetectionAccuracyLastResponse", response);
        switch (response) {
            case "Ask me Later":
                return;
            case "Excellent":
                surveyDetectionAccuracyRating = 5;
                break;
            case "Average":
                surveyDetectionAccuracyRating = 3;
                break;
            case "Poor":
                surveyDetectionAccuracyRating = 1;
                break;
        }
        // The free-text prompt follows every rated answer, and its buttons are passed on to
        // SurveyDetectionAccuracyResult2.
        NPBinding.UI.ShowSingleFieldPromptDialogWithPlainText(
            "Feedback",
            "Thanks! Optionally, tell me more about your Note Rush experience.",
            "Comments (optional)",
            new String[] { "Skip", "Send" },
            SurveyDetectionAccuracyResult2
        );
    }

    /// <summary>
    /// The typed comments are sent only when "Send" was pressed, and an empty string is sent
    /// otherwise.
    /// </summary>
    public void SurveyDetectionAccuracyResult2(string buttonPressed, string textResponse) {
        if(!Debug.isDebugBuild){
            Analytics.CustomEvent("SurveyDetectionAccuracy", new Dictionary<string, object> {
                {"rating", surveyDetectionAccuracyRating},
                {"comments", (buttonPressed == "Send") ? textResponse : string.Empty},

                {"pitchTimeIntervalB", pitchTimeIntervalB},
                {"levelNum", levelConfig.LevelNum},
                {"clefs", currentClefs.ToString()},

                {"buildno", OuterGameLoop.buildno},
                {"deviceModel", SystemInfo.deviceModel},
                {"deviceFamily", NotationFunctions.deviceFamily()},
                {"osVersion", NotationFunctions.getOsVersion()},
                {"counterLevelComplete", PlayerPrefs.GetInt("counter-levelcomplete", 0)},
            });
        }
    }

}
