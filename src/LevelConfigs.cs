/*
 * Holds the level list with the per-star time thresholds, and the LevelConfig type that describes
 * one level. A built-in level lists its notes in NotesDeck. A custom level leaves NotesDeck null
 * and instead selects notes in one treble and one bass NoteCluster per accidental. LevelConfig
 * builds the playable deck from either source, turns a custom selection into a query-string code
 * or URL and back, and derives display text and PlayerPrefs high-score keys. Star ratings compare
 * a finished time with goal times scaled by the deck size.
 */
using UnityEngine;
using AssetLib.DesignData;
using System.Xml.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

public class LevelConfigs : DataDefinition
{
	public LevelConfig[] levels;

	/// <summary>
	/// Average time per note for each star rating; CalcGoalTime multiplies these by the deck size.
	/// </summary>
	public static float STAR2_AVG_TIME = 3.50f;
	public static float STAR3_AVG_TIME = 2.50f;
	public static float STAR4_AVG_TIME = 2.0f;
	public static float STAR5_AVG_TIME = 1.5f;
	public static float STAR6_AVG_TIME = 1.0f;
}

[Serializable]
public class LevelConfig
{
	public int LevelNum;
	public string LevelName;
	public string Description;
	public string TrebleOnlyDescription;
	public string BassOnlyDescription;
	public ClefType ClefSetting;
	
	[XmlIgnore]
	public Dictionary<AccidentalType, NoteCluster> TrebleNoteClusters;
	[XmlIgnore]
	public Dictionary<AccidentalType, NoteCluster> BassNoteClusters;
	
	public string[] NotesDeck;
	
	/// <summary>
	/// How many times each note is repeated in the deck; it is kept out of XML and carried in level
	/// codes as r instead.
	/// </summary>
	[XmlIgnore]
	public int Reps = 1;
	
	/// <summary>
	/// Every accidental gets a treble cluster from G3 to C6 and a bass cluster from C2 to F4, so
	/// the later dictionary lookups by accidental always find an entry.
	/// </summary>
	public LevelConfig ()
	{
		this.TrebleNoteClusters = new Dictionary<AccidentalType, NoteCluster> ();
		this.BassNoteClusters = new Dictionary<AccidentalType, NoteCluster> ();
		
		foreach (AccidentalType accidental in Enum.GetValues(typeof(AccidentalType))) {
			this.TrebleNoteClusters.Add (accidental, new NoteCluster (ClefType.Treble, accidental, "G3", "C6"));
			this.BassNoteClusters.Add (accidental, new NoteCluster (ClefType.Bass, accidental, "C2", "F4"));
		}
	}
	
	public bool IsCustom {
		get {
			return this.NotesDeck == null;
		}
	}

	/// <summary>
	/// For custom levels the clef argument is ignored, and each accidental's selected treble and
	/// bass notes are added Reps times. Built-in levels return NotesDeck itself for Both, with no
	/// repetition. Otherwise notes are kept by pitch, and a clef letter in the note string
	/// overrides the pitch test.
	/// </summary>
	public string[] GetFilteredNotesDeck(ClefType clef)
	{
		var deck = new List<string>();
		
		if (this.IsCustom) {
			foreach (AccidentalType accidental in Enum.GetValues(typeof(AccidentalType))) {
				for (var i = 0; i < this.Reps; i++ ) {
					deck.AddRange(this.TrebleNoteClusters[accidental].GetSelectedNotes());
					deck.AddRange(this.BassNoteClusters[accidental].GetSelectedNotes());
				}
			}			
		} else {
			if (clef == ClefType.Both) {
				return this.NotesDeck;
			} else {
				if (clef == ClefType.Treble) {
					foreach (var note in this.NotesDeck) {
						// Middle C (MIDI 60) without a clef letter passes both this treble test
						// and the bass test below.
						if ((NotationFunctions.GetMidiNoteFromString(note) >= 60 && !note.Contains("b"))
						  || note.Contains("t")) {
							for (var i = 0; i < this.Reps; i++ )
								deck.Add (note);
						}
					}
				} 

				if (clef == ClefType.Bass) {
					foreach (var note in this.NotesDeck) {
						if ((NotationFunctions.GetMidiNoteFromString(note) <= 60 && !note.Contains("t"))
						   || note.Contains("b")) {
							for (var i = 0; i < this.Reps; i++ )
								deck.Add(note);
						}
					}
				}
			}
		}
		
		return deck.ToArray();
	}
	
	public int NotesCountByAccidentalWithReps (AccidentalType? accidentalFilter)
	{
		return this.NotesCountByAccidental (accidentalFilter) * this.Reps;
	}
	
	public int NotesCountByAccidental (AccidentalType? accidentalFilter)
	{
		var count = 0;
		foreach (AccidentalType accidental in Enum.GetValues(typeof(AccidentalType))) {
			if (!accidentalFilter.HasValue || accidentalFilter.Value == accidental) {			
				count += this.TrebleNoteClusters [accidental].GetSelectedNotes ().Count;
				count += this.BassNoteClusters [accidental].GetSelectedNotes ().Count;
			}
		}
		
		return count;
	}
	
	public int NotesCount (ClefType clefs)
	{
		return this.GetFilteredNotesDeck (clefs).Length;
	}
	
	public string LevelURL {
		get {
			return "http://www.levelcards.example/l/?" + this.LevelCode;
		} set {			
			// Accepts https by rewriting it to http and rejects any other prefix with
			// FormatException. It then keeps the text between the first and second '?' as the
			// level code.
			string url = value;
								
			Debug.Log("Decoding: " + value);
			url = url.Replace("https://", "http://");	
			
			if (!url.StartsWith("http://www.levelcards.example/l/?"))
				throw new FormatException();
			
			this.LevelCode = url.Split(new char[] {'?'})[1];
		}
	}
	
	/// <summary>
	/// Of the extra pairs this getter prepends, the LevelCodeCanonical setter reads back only t.
	/// Its switch skips the theme pairs, so this property's setter can pass the full string
	/// straight through.
	/// </summary>
	public string LevelCode {
		get {
			var clusterCodeString = this.LevelCodeCanonical;
			
			// title should always come first, it makes the URL pretty

			if (this.LevelName != string.Empty)
				clusterCodeString = "t=" + WWW.EscapeURL(this.LevelName) + "&" + clusterCodeString;

			
			if (Singleton<LevelEditorManager>.Instance.ActiveSpecialMode == LevelEditorManager.SpecialMode.Supersonics)				
				clusterCodeString = "theme=supersonics&key=9lsb2vyfr5fsurse&" + clusterCodeString;
						
			return clusterCodeString;
		} set {
			this.LevelCodeCanonical = value;
		}
	}
	
	public string LevelCodeCanonical {
		get {
			if (!this.IsCustom)
				return "Level" + this.LevelNum;
			
			// Each accidental with any selected note adds its bass-then-treble cluster codes under
			// its lower-case initial. For example, "v=1&n=6-3&r=2" means naturals selected in both
			// clefs with two reps. Accidentals with nothing selected are left out.
			var clusterCodeString = "v=1";	
			foreach (AccidentalType accidental in Enum.GetValues(typeof(AccidentalType))) {
				var trebleClusterCodeOnly = this.TrebleNoteClusters [accidental].ClusterCode;
				var bassClusterCodeOnly = this.BassNoteClusters [accidental].ClusterCode;
				
				if (trebleClusterCodeOnly != "0" || bassClusterCodeOnly != "0")
					clusterCodeString += "&" 
							+ accidental.ToString ().Substring (0, 1).ToLower () 
							+ "=" + bassClusterCodeOnly 
							+ "-" + trebleClusterCodeOnly;
			}
			
			
			
			if (this.Reps > 1) {
				clusterCodeString += "&r=" + this.Reps;
			}					
			
			return clusterCodeString;
		} set {
			// Clearing first means any key missing from the code keeps its default: the name "My
			// Level Card", Reps 1 and no selected notes.
			this.ClearNotes ();
			string[] pairs = value.Split (new char[]{'&'});
				
			foreach (var pair in pairs) {
				if (pair != string.Empty) {
					// A pair without '=' throws IndexOutOfRangeException at parts[1].
					string[] parts = pair.Split (new char[]{'='});
					string key = parts [0];
					string data = parts [1];
					
					switch (key) {										
					case "v":
						// version
						if (data != "1")
							throw new ArgumentOutOfRangeException ();									
						break;
					case "r":
						// If data is not a number, TryParse leaves Reps at 0.
						int.TryParse (data, out this.Reps);												
						break;
					case "n":
						// natural notes
						this.ApplyClusterCode (AccidentalType.Natural, data);
						break;
					case "s":
						//sharp notes
						this.ApplyClusterCode (AccidentalType.Sharp, data);
						break;
					case "f":
						//flat notes
						this.ApplyClusterCode (AccidentalType.Flat, data);
						break;
					case "t":
						this.LevelName = WWW.UnEscapeURL(data);
						break;
					}
				}
			}
		}
	}
	
	public void ClearNotes ()
	{
		this.LevelName = "My Level Card";
		this.Reps = 1;
		
		foreach (AccidentalType accidental in Enum.GetValues(typeof(AccidentalType))) {
			this.TrebleNoteClusters [accidental].ClearNotes ();
			this.BassNoteClusters [accidental].ClearNotes ();
		}				
	}
	
	public void ApplyClusterCode (AccidentalType accidental, string code)
	{
		// Expects "bass-treble"; a code without '-' throws at pair[1].
		string[] pair = code.Split (new char[]{'-'});
		this.BassNoteClusters [accidental].ClusterCode = pair [0];
		this.TrebleNoteClusters [accidental].ClusterCode = pair [1];
	}

	/// <summary>
	/// Custom levels (LevelNum 0) get an empty string. Built-ins get, for example, "5" for Both, or
	/// "5T" or "5B" with the clef's initial.
	/// </summary>
	public string GetPerClefLevelNum (ClefType clefs)
	{
		if (this.LevelNum == 0)			
			return string.Empty;			
		else if (clefs == ClefType.Both)
			return this.LevelNum.ToString();
		else 
			return this.LevelNum.ToString () + clefs.ToString().Substring(0, 1);
	}
	
	/// <summary>
	/// Custom levels fall back to the default card name when unnamed. Built-ins are upper-cased,
	/// with " - Treble" or " - Bass" appended for a single clef.
	/// </summary>
	public string GetPerClefLevelName (ClefType clefs)
	{
		if (this.LevelNum == 0) {
			if (this.LevelName == string.Empty)
				return "My Level Card";
			else
				return this.LevelName;
		} else if (clefs == ClefType.Both)
			return this.LevelName.ToUpper();
		else
			return this.LevelName.ToUpper () + " - " + clefs.ToString();
	}

	public string GetPerClefLevelDescription (ClefType clefs)
	{
		// if level num, use easier manifest naming convention
		if (this.LevelNum == 0) {
			// These counts include Reps. Five selected notes with one sharp give "5 notes (1
			// sharp)" at Reps 1, and "10 notes (2 sharps)" at Reps 2.
			var numSharps = this.NotesCountByAccidentalWithReps(AccidentalType.Sharp);
			var numFlats = this.NotesCountByAccidentalWithReps(AccidentalType.Flat);
			
			var accidentalsString = string.Empty;
			if (numSharps > 0)
				accidentalsString += string.Format("{0} sharp{1}",
					numSharps,
					(numSharps == 1) ? string.Empty : "s");
			if (numSharps > 0 && numFlats > 0)
				accidentalsString += ", ";
			if (numFlats > 0)
				accidentalsString += string.Format("{0} flat{1}",
					numFlats,
					(numFlats == 1) ? string.Empty : "s");
			if (accidentalsString != string.Empty)
				accidentalsString = " (" + accidentalsString + ")";
				
			return string.Format("{0} notes{1}", this.NotesCountByAccidentalWithReps (null),
				accidentalsString);
		} else {
			switch (clefs) {
			case ClefType.Both:
				return this.Description;
			case ClefType.Treble:
				return this.TrebleOnlyDescription;
			case ClefType.Bass:
				return this.BassOnlyDescription;
			default:
				return this.Description;
			}
		}
	}
	
	/// <summary>
	/// Custom levels are keyed by their canonical code, which leaves out the title and ignores the
	/// clef, so renaming a card keeps its score.
	/// </summary>
	public string GetLevelIdForHighScore (ClefType clefs)
	{
		if (this.LevelNum == 0) {
			return this.LevelCodeCanonical;		
		} else {
			return this.GetPerClefLevelNum (clefs);
		}
	}
	
	public float GetHighScore (ClefType clefs)
	{		
		// Returns float.MaxValue when nothing is stored, which GetNumStars treats as unplayed and
		// rates 0 stars.
		return PlayerPrefs.GetFloat ("default-hs-" + this.GetLevelIdForHighScore (clefs), float.MaxValue);
	}
	
	public void SetHighScore (ClefType clefs, float newValue)
	{	
		PlayerPrefs.SetFloat ("default-hs-" + GetLevelIdForHighScore (clefs), newValue);
	}

	public int GetNumStars (float finalTime, ClefType clefs)
	{			
		// unplayed
		if (finalTime == float.MaxValue)		
			return 0;
				
		// Checks from 6 stars down and returns the first goal met. With a 20-note deck the goals
		// for 6 down to 3 stars are 20, 30, 40 and 50, so a time of 45 gives 3 stars; anything
		// slower than every goal still gets 1.
		for (var i = 6; i >= 1; i--) {
			if (NotationFunctions.RoundToNearestMillisecond (finalTime) <= this.CalcGoalTime(i, clefs))
				return i;
		}
		return 1;
	}
	
	public float CalcGoalTime (int stars, ClefType clefs)
	{
		// A stars value outside 1 to 6 leaves the per-note time at 0, giving a goal of
		// Mathf.Round(0.25), which is 0.
		var timePerIteration = 0f;
		switch (stars) {
		case 1:
			return 0f;
		case 2:			
			timePerIteration = LevelConfigs.STAR2_AVG_TIME;
			break;
		case 3:			
			timePerIteration = LevelConfigs.STAR3_AVG_TIME;
			break;
		case 4:			
			timePerIteration = LevelConfigs.STAR4_AVG_TIME;
			break;
		case 5:			
			timePerIteration = LevelConfigs.STAR5_AVG_TIME;
			break;
		case 6:			
			timePerIteration = LevelConfigs.STAR6_AVG_TIME;
			break;
		}
		
		// For example, 7 notes at 3.5 for 2 stars gives 24.5 + 0.25 = 24.75, rounded to 25.
		return Mathf.Round(timePerIteration * this.NotesCount (clefs) + 0.25f);
	}
	
	public bool IsValid ()
	{
		// Counts selected cluster notes without Reps, so a level needs at least two selected notes
		// whatever Reps is.
		return NotesCountByAccidental (null) >= 2;
	}
}
