using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 	Displays a big wrong message in the middle of the screen,
///  	floats upward, and fades away.
/// </summary>
public class PenaltyLabel : MonoBehaviour {

	public float animationTime = 1.0f;
	public float holdTime = 1.0f;

	private TimerToggleButton TimerToggleButton;

	void Awake () {
		TimerToggleButton = GameObject.Find ("TimerAndHighScore").GetComponent<TimerToggleButton>();
	}

	public void PlayAnimation() {
		
		// Timer enabled?
		if (!TimerToggleButton.Visible) {
			// No penalty label is shown while the timer is hidden.
			return;
		}
		
		// Show the label
		transform.localPosition = Vector3.zero;
		GetComponent<UILabel>().enabled = true;
		// Moves from the centre to y -50 over animationTime.
		iTweenExtensions.MoveTo(gameObject, new Vector3(0, -50, 0), animationTime, 0, EaseType.linear);
		// An earlier penalty's hide is dropped, so this label gets its full time.
		StopAllCoroutines();
		StartCoroutine(HideAfterHold());
	}

	IEnumerator HideAfterHold() {
		// The label hides after the move plus the hold: with the defaults, 1 + 1 = 2 seconds.
		yield return new WaitForSeconds(animationTime + holdTime);
		Hide();
	}

	public void Hide() {
		GetComponent<UILabel>().enabled = false;
	}
}
