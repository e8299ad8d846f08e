/*
 * One note head in the level editor that the player taps or drags over to switch its NoteChoice on
 * or off. A tap flips the state and records it as the drag value, so dragging across other notes
 * then sets them all to that same state. NoteChoice must be assigned before Start.
 */
using UnityEngine;

public class NoteToggleWidget : MonoBehaviour {
	public static Color grey = new Color(0, 0, 0, 0.08f);
	public static Color transparent = new Color (0, 0, 0, 0);

	public NoteClusterWidget NoteClusterWidget {
		get;
		set;
	}

	public NoteChoice NoteChoice {
		get;
		set;
	}

	public bool Active {
		get { return NoteChoice.active; }
		set {
			// Returning on an unchanged value stops a drag over notes already in that state from
			// replaying the click or refreshing the ledgers and the QR code.
			if (NoteChoice.active == value){
				return;
			}
			OuterGameLoop.Instance.PlayMenuClick ();
			NoteChoice.active = value;
			NoteClusterWidget.UpdateLedgers ();
			LevelEditorManager.Instance.UpdateQRCodeDelayed ();
		}
	}
	private AccidentalType _accidental;
	public AccidentalType Accidental {
		get {
			return _accidental;
		}
		set {
			_accidental = value;
			AccidentalLabel.text = NotationFunctions.AccidentalTypeToSymbol (_accidental);
		}
	}

	private UILabel AccidentalLabel;

	private UITexture noteHead;

	public bool hideInactive = false;
	private Color inactiveColor {
		get {
			return hideInactive ? transparent : grey;
		}
	}

	// Use this for initialization
	public void Awake() {
		noteHead = gameObject.GetComponentInChildren<UITexture>();
		AccidentalLabel = gameObject.transform.Find("Accidental").GetComponent<UILabel>();
	}

	public void Start() {
		UpdateActive();
	}

	public void ToggleActive() {
		Active = !Active;
		LevelEditorManager.Instance.DraggingActiveValue = Active;
		UpdateActive();
	}

	public void DragOver() {
		Active = LevelEditorManager.Instance.DraggingActiveValue;
		UpdateActive();
	}
	
	public void UpdateActive() {
		noteHead.color = Active ? Color.black : inactiveColor ; 
		AccidentalLabel.color = Active ? Color.black : inactiveColor;
	
	}
}
