/*
 * A singleton window that lists the levels under three clef tabs. Choosing a tab recolors the tab
 * buttons, redraws every level widget for that clef and stores the clef. A level click then passes
 * the level number plus that stored clef to OuterGameLoop. Showing the window first reselects the
 * clef being played, so the widgets are up to date when it appears.
 */
using UnityEngine;

public class LevelSelectionWindow : Singleton<LevelSelectionWindow>, IView {
	public ClefType SelectedClefType = ClefType.Both;
	
	//Singleton Setup
	protected LevelSelectionWindow () {} 
	
	LevelSelectionWidget[] widgets;
	UISprite[] btnClefs;
	LevelConfigs levelConfigs;

	void Awake () {
		// SelectClef indexes this array by the clef cast to int, so the slot order must match
		// ClefType's values: Both, Treble and Bass as 0, 1 and 2.
		btnClefs = new UISprite[3];
		btnClefs[0] = GameObject.Find("btnClefBoth").GetComponentInChildren<UISprite>();
		btnClefs[1] = GameObject.Find("btnClefTreble").GetComponentInChildren<UISprite>();
		btnClefs[2] = GameObject.Find("btnClefBass").GetComponentInChildren<UISprite>();

		widgets = FindObjectsOfType(typeof(LevelSelectionWidget)) as LevelSelectionWidget[];
	}

	public void Init(LevelConfigs levelConfigs) {
		this.levelConfigs = levelConfigs;

		Visible = false;
	}
	//IView Members
	public bool Visible {
		get { return gameObject.activeSelf; }
		set { 
			if (value) {
				SelectClef(OuterGameLoop.Instance.CurrentClefs);
			}
			gameObject.SetActive(value); 
		}
	}

	public void SelectLevel(int levelNum) {
		OuterGameLoop.Instance.SelectLevel(levelNum, this.SelectedClefType);
	}

	public void SelectClef(ClefType clefSelection) {
		for (int i = 0; i < 3; i++) {
			if ((int)clefSelection != i) btnClefs[i].spriteName = "Button_BG_round_01" ;
		}
		btnClefs[(int)clefSelection].spriteName = "Button_BG_round_01_yellow" ;
		    
		UpdateWidgetsDisplay(clefSelection);
		SelectedClefType = clefSelection;
	}

	public void SelectClefBoth() {
		OuterGameLoop.Instance.PlayMenuClick ();
		SelectClef(ClefType.Both);
	}

	public void SelectClefTreble() {
		OuterGameLoop.Instance.PlayMenuClick ();
		SelectClef(ClefType.Treble);
	}

	public void SelectClefBass() {
		OuterGameLoop.Instance.PlayMenuClick ();
		SelectClef(ClefType.Bass);
	}

	private void UpdateWidgetsDisplay(ClefType newClefs) {
		// FindObjectsOfType skips inactive objects, so the search in Awake can come back empty.
		// The search is retried here until widgets are found.
		if (widgets == null || widgets.Length == 0) {
			widgets = FindObjectsOfType(typeof(LevelSelectionWidget)) as LevelSelectionWidget[];
		}

		foreach (LevelSelectionWidget widget in widgets) {
			widget.UpdateDisplay(levelConfigs, newClefs, CoreGameLoop.Instance.levelConfig, OuterGameLoop.Instance.CurrentClefs);
		}
	}

	public void OpenCustomNoteSelector() {
		OuterGameLoop.Instance.PlayMenuClick();
		ViewManager.Instance.CurrentView = LevelEditorManager.Instance;
	}

}
