/// <summary>
/// A note's accidental. Every value gets its own note cluster and widget, and the first letters
/// n, s and f are the keys of the level code.
/// </summary>
public enum AccidentalType {
	Natural,
	Sharp,
	Flat
}
