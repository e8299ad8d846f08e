/*
 * Models one clef-and-accidental range of selectable notes. NoteCluster makes a NoteChoice for
 * every scale index from its start note to its end note inclusive, tracks which choices are
 * active, and packs that on/off pattern into a short hex code and back. NoteChoice turns its scale
 * index, clef and accidental into the note string used in decks.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

public class NoteCluster
{
	public ClefType Clef;
	public AccidentalType Accidental;
	public string StartingNoteString;
	public string EndingNoteString;	
	public List<NoteChoice> NoteChoices;
	private int StartingNoteScaleIndex;
	private int EndingNoteScaleIndex;
	
	public NoteCluster (ClefType Clef, AccidentalType Accidental, string StartingNoteString,
		string EndingNoteString)
	{
		this.Clef = Clef;
		this.Accidental = Accidental;
		this.StartingNoteString = StartingNoteString;
		this.EndingNoteString = EndingNoteString;
		// Choices are stored in scale-index order, so a note's list position is its scale index
		// minus StartingNoteScaleIndex. GetNoteChoice and the ClusterCode setter rely on this
		// offset, and a note outside the range fails with an index error.
		this.StartingNoteScaleIndex = NotationFunctions.GetScaleIndexFromString (StartingNoteString);
		this.EndingNoteScaleIndex = NotationFunctions.GetScaleIndexFromString (EndingNoteString);
		this.NoteChoices = new List<NoteChoice> ();
		for (var i = this.StartingNoteScaleIndex; i <= this.EndingNoteScaleIndex; i++) {
			this.NoteChoices.Add (new NoteChoice (i, this.Clef, this.Accidental));
		}
	}
	
	public NoteChoice GetNoteChoice (string note)
	{
		return this.NoteChoices [NotationFunctions.GetScaleIndexFromString (note) - this.StartingNoteScaleIndex];
	}
	
	/// <summary>
	/// Uses one bit per choice, lowest note first, and reverses treble strings so the lowest note
	/// becomes the least significant bit. For example, choices reading on, on, off give "110",
	/// which is 6 ("6") for bass and, reversed to "011", 3 ("3") for treble.
	/// </summary>
	public string ClusterCode {
		get {
			var code = string.Empty;
			foreach (var choice in this.NoteChoices)
				code += (choice.active ? "1" : "0");
			
			if (this.Clef == ClefType.Treble)
				code = new string (code.ToCharArray ().Reverse ().ToArray ());			
			
			return Convert.ToInt32 (code, 2).ToString ("X"); // convert to hex			
		} set {
			string code = Convert.ToString (Convert.ToInt64 (value, 16), 2);
			// Padding to 18 digits restores the leading zeros that the numeric conversion drops,
			// so each character lines up with its choice's offset from the starting note.
			code = code.PadLeft (18, '0');
			
			if (this.Clef == ClefType.Treble)
				code = new string (code.ToCharArray ().Reverse ().ToArray ());
			
			char[] cl = code.ToCharArray ();
			foreach (var choice in this.NoteChoices)			
				choice.active = cl [choice.ScaleIndex - this.StartingNoteScaleIndex] == '1';
		}
	}
	
	public List<string> GetSelectedNotes ()
	{
		var notes = new List<string> ();
		foreach (var choice in this.NoteChoices) {
			if (choice.active)
				notes.Add (choice.NoteString);
		}
		
		return notes;
	}
	
	public void ClearNotes ()
	{
		foreach (var choice in this.NoteChoices)
			choice.active = false;
	}
}

public class NoteChoice
{
	private int _scaleIndex;
	private ClefType _clef;
	private AccidentalType _accidental;
	public bool active;
	
	public NoteChoice (int scaleIndex, ClefType clef, AccidentalType accidental)
	{
		this._scaleIndex = scaleIndex;
		this._clef = clef;
		this._accidental = accidental;
	}
	
	public int ScaleIndex {
		get {
			return this._scaleIndex;
		}
	}
	
	public string NoteString {
		get {
			var noteString = NotationFunctions.GetNoteStringFromScaleIndex (this._scaleIndex);
			// Appends the clef's initial in lower case ("t" or "b"), which LevelConfig's deck
			// filter checks with Contains.
			noteString += this._clef.ToString ().Substring (0, 1).ToLower ();
			noteString += NotationFunctions.AccidentalTypeToSymbol (this._accidental);
			
			return noteString;
		}
	}
	
	public bool IsLineNote {
		get {
			return NotationFunctions.IsLineNote (this.ScaleIndex);
		}
	}
	
}
