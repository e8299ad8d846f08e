/*
 * Draws one column of the level editor: a toggle for each note choice of a NoteCluster, plus four
 * line ledgers and four space ledgers for its clef. Assigning NoteCluster rebuilds the toggles and
 * the ledger lookups, so it must happen before UpdateLedgers or UpdateActive. Each toggle calls
 * back into UpdateLedgers when it changes, to darken just the ledgers the active notes need.
 */
using UnityEngine;
using System.Collections.Generic;

public class NoteClusterWidget : MonoBehaviour {

	public AccidentalType Accidental;

	public List<NoteToggleWidget> NoteToggleWidgets;

	private List<UITexture> ledgerLineLines;
	private List<UITexture> ledgerLineSpaces;


	private Transform NotesParent;

	private NoteCluster _noteCluster;

	public bool hideInactive = false;

	public void Awake() {
		NotesParent = gameObject.transform.Find("notes");
		NoteToggleWidgets = new List<NoteToggleWidget>();
	}

	public NoteCluster NoteCluster {
		get { return _noteCluster; }
		set {
			_noteCluster = value;
			NoteToggleWidgets.Clear();
			NGUITools.DestroyChildren(NotesParent);
			foreach (NoteChoice noteChoice in _noteCluster.NoteChoices) {
				NoteToggleWidget toggleWidget = Instantiate(noteChoice.IsLineNote ? 
				                                            LevelEditorManager.Instance.NoteToggleWidgetLinePrototype : 
				                                            LevelEditorManager.Instance.NoteToggleWidgetSpacePrototype);
				NoteToggleWidgets.Add(toggleWidget);
				// The back-link lets the toggle's Active setter refresh this widget's ledgers.
				toggleWidget.NoteClusterWidget = this;
				toggleWidget.NoteChoice = noteChoice;
				toggleWidget.Accidental = Accidental;

				toggleWidget.transform.SetParent(NotesParent, true);
				toggleWidget.transform.localScale = Vector3.one;
				toggleWidget.transform.localPosition = NotationFunctions.CalculateNotePositionEditor(noteChoice.ScaleIndex, _noteCluster.Clef);
			}

			ledgerLineLines = new List<UITexture>();
			ledgerLineSpaces = new List<UITexture>();
			for (int i = 0; i < 4; i++) {
				// Ledger names use the clef's first letter in lower case, for example
				// ledger_line_t1 to ledger_line_t4 for Treble. Slot 0 is the outer low ledger, 1
				// the inner low, 2 the inner high and 3 the outer high, as the thresholds in
				// UpdateLedgers show.
				ledgerLineLines.Add(gameObject.transform.Find("ledger_lines_lines/ledger_line_" + _noteCluster.Clef.ToString().ToLower().Substring(0,1) + (i+1)).GetComponent<UITexture>());
			}
			for (int i = 0; i < 4; i++) {
				ledgerLineSpaces.Add(gameObject.transform.Find("ledger_lines_spaces/ledger_line_" + _noteCluster.Clef.ToString().ToLower().Substring(0,1) + (i+1)).GetComponent<UITexture>());
			}

		}
	}

	public void UpdateActive(bool hideInactive) {
		this.hideInactive = hideInactive;
		foreach (NoteToggleWidget noteToggle in NoteToggleWidgets) {
			noteToggle.hideInactive = hideInactive;
			noteToggle.UpdateActive();
		}

		UpdateLedgers ();
	}

	public void UpdateLedgers() {
		// These defaults make every comparison below false when nothing is active, so all ledgers
		// fade.
		int highLineNote = 0;
		int highSpaceNote = 0;
		int lowLineNote = int.MaxValue;
		int lowSpaceNote = int.MaxValue;
		
		// The low value is the first active note and the high value is the last, so NoteChoices
		// must run in ascending ScaleIndex order.
		foreach (NoteChoice noteChoice in _noteCluster.NoteChoices) {
			if (noteChoice.active) {
				if (noteChoice.IsLineNote) {
					Debug.Log (noteChoice.NoteString + " is a Line Note");
					highLineNote = noteChoice.ScaleIndex;
					if (lowLineNote == int.MaxValue) {
						lowLineNote = noteChoice.ScaleIndex;
					}
				} else {
					highSpaceNote = noteChoice.ScaleIndex;
					if (lowSpaceNote == int.MaxValue) {
						lowSpaceNote = noteChoice.ScaleIndex;
					}
				}
			}
		}
		
		if (_noteCluster.Clef == ClefType.Treble) {
			// For example, if the lowest active treble line note is C4 at 35, only the inner low
			// line ledger darkens, while A3 at 33 darkens both. A5 at 47 and C6 at 49 do the same
			// above the staff.
			UpdateLedgerLine (ledgerLineLines [0], lowLineNote <= 33);
			UpdateLedgerLine (ledgerLineLines [1], lowLineNote <= 35);
			UpdateLedgerLine (ledgerLineLines [2], highLineNote >= 47);
			UpdateLedgerLine (ledgerLineLines [3], highLineNote >= 49);
			UpdateLedgerLine (ledgerLineSpaces [0], lowSpaceNote <= 33);
			UpdateLedgerLine (ledgerLineSpaces [1], lowSpaceNote <= 35);
			UpdateLedgerLine (ledgerLineSpaces [2], highSpaceNote >= 47);
			UpdateLedgerLine (ledgerLineSpaces [3], highSpaceNote >= 49);
		} else if (_noteCluster.Clef == ClefType.Bass) {
			// The bass thresholds sit 12 steps lower: C2 at 21 and E2 at 23 below the staff, C4 at
			// 35 and E4 at 37 above it.
			UpdateLedgerLine (ledgerLineLines [0], lowLineNote <= 21);
			UpdateLedgerLine (ledgerLineLines [1], lowLineNote <= 23);
			UpdateLedgerLine (ledgerLineLines [2], highLineNote >= 35);
			UpdateLedgerLine (ledgerLineLines [3], highLineNote >= 37);
			UpdateLedgerLine (ledgerLineSpaces [0], lowSpaceNote <= 21);
			UpdateLedgerLine (ledgerLineSpaces [1], lowSpaceNote <= 23);
			UpdateLedgerLine (ledgerLineSpaces [2], highSpaceNote >= 35);
			UpdateLedgerLine (ledgerLineSpaces [3], highSpaceNote >= 37);
		}
	}

	private void UpdateLedgerLine(UITexture ledgerLine, bool active) {
		// Needed ledgers turn black and draw at depth 2, above the faded ones at depth 1.
		ledgerLine.color = active ? Color.black : NotationFunctions.HexToColor("C7C0A5FF"); 
		ledgerLine.depth = active ? 2 : 1;
	}
}
