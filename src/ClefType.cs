/// <summary>
/// The clefs a level is drilled in. The order matters: LevelSelectionWindow indexes its buttons by
/// the value, and "current-clef" is saved as the number.
/// </summary>
public enum ClefType {
	Both,
	Treble,
	Bass
}
