/*
 * Shows one entry in the level list: its number label, name, description and stars, highlighted
 * when the entry matches the level now being played. Awake finds its labels by a path built from
 * levelNum, so the scene object must be named LevelSelectionWidget plus that number, and levelNum
 * must be set before Awake.
 */
using UnityEngine;

public class LevelSelectionWidget : MonoBehaviour {
	public int levelNum;

	private UILabel LevelLabel;
	private UILabel LevelName;
	private UILabel LevelDescription;
	private LevelStarsContainer Stars;

	private Color NormalColor = NotationFunctions.HexToColor("5C88D6FF");
	private Color SelectedColor = NotationFunctions.HexToColor("F7B142FF");

	void Awake () {
		LevelLabel = GameObject.Find("LevelSelectionWidget"+levelNum+"/LevelBox/LevelLabel").GetComponent<UILabel>();
		LevelName = GameObject.Find("LevelSelectionWidget"+levelNum+"/LevelName").GetComponent<UILabel>();
		LevelDescription = GameObject.Find("LevelSelectionWidget"+levelNum+"/LevelDescription").GetComponent<UILabel>();
		Stars = gameObject.transform.Find("LevelBox").GetComponent<LevelStarsContainer>();
	}

	public void SelectLevel() {
		LevelSelectionWindow.Instance.SelectLevel(levelNum);
	}

	public void UpdateDisplay (LevelConfigs levelConfigs, ClefType clefs, LevelConfig currentConfig, ClefType currentClefs) {

		LevelConfig levelConfig;

		// Level 0 is the level designer slot, backed by the custom config and not by levelConfigs;
		// level n reads entry n-1.
		if (levelNum == 0) {
			levelConfig = LevelEditorManager.Instance.CustomLevelConfig;
			LevelName.text = "LEVEL DESIGNER";
			LevelDescription.text = "Choose Your Own Notes!";
		} else {
			levelConfig = levelConfigs.levels[levelNum-1];
			LevelName.text = levelConfig.GetPerClefLevelName(clefs);
			LevelDescription.text = levelConfig.GetPerClefLevelDescription(clefs);
		}

		// The designer slot ignores the clef. For example, if level 3 is current on Treble, its
		// entry lights up on the Treble tab but not on Bass.
		bool isSelected = (levelNum == currentConfig.LevelNum) && (levelNum == 0 || (clefs == currentClefs));

		LevelLabel.color = isSelected ? SelectedColor : NormalColor;
		LevelName.color = isSelected ? SelectedColor : NormalColor;
		LevelDescription.color = isSelected ? SelectedColor : NormalColor;

		LevelLabel.text = levelConfig.GetPerClefLevelNum(clefs);

		Stars.UpdateDisplay(levelConfig, clefs);
	}

}
