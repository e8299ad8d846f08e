/*
 * Static helpers for note strings, staff positions, pitch, time text, colours, bit packing and
 * device info. Note strings hold a letter, a one-digit octave, an optional clef character and an
 * optional accidental at index 3, for example A4t♯. Scale indexes count diatonic steps, with C0 at
 * 7.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public static class NotationFunctions {

	public const string NATURAL_SYMBOL = "";
	public const string SHARP_SYMBOL = "♯";
	public const string FLAT_SYMBOL = "♭";

	public const string SHARP_NOTEHEDZ_SYMBOL = "ì";
	public const string FLAT_NOTEHEDZ_SYMBOL = "í";

	private const float spaceBetweenNotes = 27.75f;
	private const float notePositionC3 = -307f;
	private const float notePositionC5 = 194f;

	private const float trebleNotePositionC5 = 27.75f;
	private const float bassNotePositionC3 = -27.75f;

	/** Returns the position on the staff the note should be. 
	 * Y position equals the number of scale steps from C3 (bass) 
	 * or C5 (treble) times the spacing plus the position of that note.
	 * 
	 * noteScaleIndex - scale index of the note
	 * clef - b for bass or t for treble
	 */
	public static Vector3 CalculateNotePosition (int noteScaleIndex, char clef) {
		Vector3 newPosition;
		// Any clef other than 'b' is placed on the treble staff. For example, bass E3 has index
		// 30, two steps above C3 at 28, so y = -307 + 2 × 27.75 = -251.5.
		if (clef == 'b') {
			int numSemitonesFromC3 = noteScaleIndex - NotationFunctions.GetScaleIndexFromString("C3");

			newPosition = new Vector3(0, notePositionC3 + (numSemitonesFromC3 * spaceBetweenNotes), -100);
			Debug.Log("Semitones from C3: " + numSemitonesFromC3 + " position.y: " + newPosition.y);

		} else {
			int numSemitonesFromC5 = noteScaleIndex - NotationFunctions.GetScaleIndexFromString("C5");

			newPosition = new Vector3(0, notePositionC5 + (numSemitonesFromC5 * spaceBetweenNotes), -100);
			Debug.Log("Semitones from C5: " + numSemitonesFromC5 + " position.y: " + newPosition.y);
		}

		return newPosition;
	}

	public static Vector3 CalculateNotePositionEditor (int noteScaleIndex, ClefType clef) {
		Vector3 newPosition;

		float xPosition = 0;
		// Line notes stay at x 0 and space notes shift right by 85, so neighbouring steps sit in
		// two columns.
		if (NotationFunctions.IsLineNote(noteScaleIndex)) {
			xPosition = 0;
		} else {
			xPosition = 85;
		}

		if (clef == ClefType.Bass) {
			int numSemitonesFromC3 = noteScaleIndex - NotationFunctions.GetScaleIndexFromString("C3");
			
			newPosition = new Vector3(xPosition, bassNotePositionC3 + (numSemitonesFromC3 * spaceBetweenNotes), -100);
		} else {
			int numSemitonesFromC5 = noteScaleIndex - NotationFunctions.GetScaleIndexFromString("C5");
			
			newPosition = new Vector3(xPosition, trebleNotePositionC5 + (numSemitonesFromC5 * spaceBetweenNotes), -100);
		}
		
		return newPosition;
	}


	public static int GetScaleIndexFromString (string note) {
		// A and B come out negative relative to C and wrap to 5 and 6. For example, A4 gives
		// letter 5 and octave 4 + 1 = 5, so the index is 5 × 7 + 5 = 40. Only the first two
		// characters are read, so the octave must be one digit.
		int noteLetterIndex = note.ToUpper()[0] - 'C';
		int octave = note[1] - '0' + 1;
		
		if (noteLetterIndex < 0)
			noteLetterIndex += 7;
		
		int scaleIndex = octave * 7 + noteLetterIndex;
		
		return scaleIndex;
	}

	public static string GetNoteStringFromScaleIndex(int scaleIndex) {
		// The inverse of GetScaleIndexFromString: 40 gives octave 4 and offset 5, which maps to 5
		// - 7 = -2 from C, the letter A, so the result is A4.
		int octave = (scaleIndex / 7) - 1;
		int noteLetterOffset = scaleIndex % 7;
		if (noteLetterOffset >= 5) noteLetterOffset -= 7;

		char noteLetter = (char)('C' + noteLetterOffset);
		return noteLetter + octave.ToString();

	}

	/// <summary>
	/// Semitones above C for C, D, E, F, G, A and B.
	/// </summary>
	static int[] midiNoteOffsets = { 0, 2, 4, 5, 7, 9, 11 };
	
	// Converts a note string (such as A4) to a MIDI note.
	public static int GetMidiNoteFromString (string note) {
		int noteLetterIndex = note.ToUpper()[0] - 'C';
		int octave = note[1] - '0' + 1;   // returns 5 for "A4"
		
		if (noteLetterIndex < 0)
			noteLetterIndex += 7;
		
		// For example, A4 gives 5 × 12 + 9 = 69; a sharp at index 3 makes it 70, and a flat makes
		// it 68.
		int midiNote = octave * 12 + midiNoteOffsets[noteLetterIndex];
		
		if (note.Length >= 4) {
			switch (note.Substring(3,1)) {
			case SHARP_SYMBOL :
				midiNote++;
				break;
			case FLAT_SYMBOL :
				midiNote--;
				break;
			default:
				break;
			}
		}
		
		return midiNote;
	}

	public static string NoteStringToHintString(string note) {
		string hintString = note.Substring(0,1);
		if (note.Length >= 4) {
			// [b] is an NGUI bold tag placed before the accidental, so A4t♯ becomes A[b]♯.
			hintString += "[b]" + note.Substring(3,1);
		}
		return hintString;
	}

	public static bool IsLineNote (int scaleIndex) {
		// Odd indexes are line notes: E4 is 37 and lies on the bottom treble line, while C5 at 42
		// is a space.
		return (scaleIndex%2 != 0);
	}

	/**
	 * Will convert a time in a float (seconds.seconds) to a 
	 * string with minutes and seconds and decimal places. */
	public static string FormatTime(float theTime, int numDecimalPlacesToShow) {
		// Rounded first, so that 59.5 s with no places carries into the minutes as 1:00.
		theTime = (float)System.Math.Round((decimal)theTime, numDecimalPlacesToShow, System.MidpointRounding.AwayFromZero);
		if (numDecimalPlacesToShow == 0) {
			return string.Format("{0:0}:{1:00}", (int)(theTime / 60), theTime % 60);
		}
		// The pad builds one zero per place. For example, 2 places gives {1:00.00}, so 75.256 s
		// formats as 1:15.26.
		return string.Format("{0:0}:{1:00." + string.Empty.PadLeft(numDecimalPlacesToShow, '0') + "}", (int)(theTime / 60), theTime % 60);
	}

	/**
	 * Will convert a time in a float (seconds.seconds) to a 
	 * string with minutes and seconds and decimal places in a 
	 * format that works with BBCode rendering - ie small tenths digit */
	public static string FormatTimeBBCode(float theTime) {
		if (theTime % 1 == 0) {
			return string.Format("{0:0}:{1:00}", (int)(theTime / 60), theTime % 60);

		}
		// Fractional times keep the tenths after a literal [sup], which the format copies between
		// the whole seconds and the decimal point, so the tenths render in superscript.
		return string.Format(" {0:0}:{1:00[sup].0}", (int)(theTime / 60), theTime % 60);
	} 

	public static float RoundToNearestMillisecond(this float floatTime) {
		// Rounds to two places, so 1.236 becomes 1.24.
		return floatTime.RoundToDecimalPlaces (2);
	}

	public static float RoundToDecimalPlaces(this float floatTime, int decimalPlaces) {
		float inverseDecimalPlaces = Mathf.Pow (10, decimalPlaces);
		return Mathf.Round (floatTime * inverseDecimalPlaces) / inverseDecimalPlaces;
	}

	public static Color HexToColor(string hex) {
		// Expects eight hex digits in RR GG BB AA order. For example, FF000080 gives red at alpha
		// 128/255 after the Color32 to Color conversion.
		byte r = byte.Parse(hex.Substring(0,2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), NumberStyles.HexNumber);
		byte a = byte.Parse(hex.Substring(6,2), NumberStyles.HexNumber);
		return new Color32(r, g, b, a);
	}
	
	internal static float GetFreqFromMidiNotePrecise( float midiNotePrecise ) {
		// Equal temperament with MIDI 69 at 440 Hz, so 81 gives 880 Hz; fractional values give
		// pitches between semitones.
		return 440f * Mathf.Pow(2, (midiNotePrecise - 69f) / 12f);
	}

	public static AccidentalType GetAccidentalTypeFromNoteString(string note) {
		
		if (note.Length < 4) {
			return AccidentalType.Natural;
		}
		
		switch (note.Substring(3,1)) {
		case SHARP_SYMBOL :
			return AccidentalType.Sharp;
		case FLAT_SYMBOL :
			return AccidentalType.Flat;
		default :
			return AccidentalType.Natural;
		}
	}

	public static char GetClefFromNote(string note) {
		char clef = ' ';
		if (note.Length >= 3) {
			clef = note[2];
		} else {
			// Without a clef character, notes below index 35, which is C4, count as bass, so C4
			// and above are treble.
			clef = GetScaleIndexFromString(note) < 35 ? 'b' : 't';
		}
		return clef;
	}

	public static string AccidentalTypeToSymbol(AccidentalType accidental) {
		switch (accidental) {
		case AccidentalType.Natural: return NATURAL_SYMBOL;
		case AccidentalType.Sharp: return SHARP_SYMBOL;
		case AccidentalType.Flat: return FLAT_SYMBOL;
		default: return "?";
		}
	}

	public static string AccidentalTypeToNoteHedzSymbol(AccidentalType accidental) {
		switch (accidental) {
		case AccidentalType.Natural: return NATURAL_SYMBOL;
		case AccidentalType.Sharp: return SHARP_NOTEHEDZ_SYMBOL;
		case AccidentalType.Flat: return FLAT_NOTEHEDZ_SYMBOL;
		default: return "?";
		}
	}

	public static System.Collections.Generic.IEnumerable<byte> ToBytes(this System.Collections.BitArray bits) {
	    // Rounds the byte count up, so 10 bits need 2 bytes. BitArray.CopyTo packs bit 0 into the
	    // lowest bit of the first byte.
	    int numBytes = bits.Count / 8;
	    if (bits.Count % 8 != 0) numBytes++;
	    
	    byte[] bytes = new byte[numBytes];
	    bits.CopyTo(bytes, 0);
	    
	    foreach(var b in bytes)
	        yield return b;
	}

	
	public static System.Collections.BitArray ToBitArray(this System.Collections.Generic.IEnumerable<byte> bytes) {
	    // Expects the first four bytes to hold the bit count in BitConverter's machine byte order,
	    // followed by the packed bits. Setting Length trims the padding bits of the last byte.
	    // ToBytes writes no such prefix, so callers must add it.
	    int length = System.BitConverter.ToInt32(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Take(bytes, 4)), 0);
	    return new System.Collections.BitArray(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Skip(bytes, 4))) { Length = length };
	}

	public static string deviceFamily(){
		string model = SystemInfo.deviceModel;
		string brand;
		// Known prefixes are checked first, in this order, then chromebook anywhere in the name.
		// Otherwise the first word of the model is returned.
		if (model.ToLower().StartsWith("amazon")){
			brand = "Kindle Fire";			
		} else if (model.ToLower().StartsWith("iphone")){
			brand = "iPhone";
		} else if (model.ToLower().StartsWith("ipad")){
			brand = "iPad";
		} else if (model.ToLower().StartsWith("ipod")){
			brand = "iPod";
		} else if (model.ToLower().StartsWith("lge")){
			brand = "LG";
		} else if (model.ToLower().StartsWith("google pixel")){
			brand = "Google Pixel";
		} else if (model.ToLower().Contains("chromebook")){
			brand = "Chromebook";
		} else {
			brand = model.Split(' ')[0];
		}		
		return brand;
	} 

	public static string getOsVersion(){
		return SystemInfo.operatingSystem;		
	}

	public static int getSdkInt(){
		// Works only on Android, where it reads Build.VERSION.SDK_INT through JNI. The using block
		// disposes the Java class handle.
		using (var version = new AndroidJavaClass("android.os.Build$VERSION")) {
			return version.GetStatic<int>("SDK_INT");
		}
	} 

}
