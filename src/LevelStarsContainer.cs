/*
 * Lights up to three star sprites for a level's best score on a given clef. A null config, or a
 * high score of float.MaxValue, shows no stars whatever GetNumStars returns.
 */
using UnityEngine;

public class LevelStarsContainer : MonoBehaviour {

	private UISprite star1;
	private UISprite star2;
	private UISprite star3;

	void Awake() {
		star1 = gameObject.transform.Find("Star1/Sprite").GetComponent<UISprite>();
		star2 = gameObject.transform.Find("Star2/Sprite").GetComponent<UISprite>();
		star3 = gameObject.transform.Find("Star3/Sprite").GetComponent<UISprite>();
	}

	public void UpdateDisplay(LevelConfig config, ClefType clefs) {
		int starsToShow = 0;
		if (config != null) {
			float highscore = config.GetHighScore(clefs);
			starsToShow = config.GetNumStars(highscore, clefs);
			if (highscore == float.MaxValue) {
				starsToShow = 0;
			}
		}

		// For example, two stars turn on Star1 and Star2 and turn off Star3.
		star1.enabled = (starsToShow >= 1);
		star2.enabled = (starsToShow >= 2);
		star3.enabled = (starsToShow >= 3);
	}
}
