/*
 * Animates a note like a drifting balloon. Entry starts it at zero scale, 200 left of and 50 below
 * its target, then runs scale, move and rotate tweens together over baseTime. Exit shrinks it
 * while it rises, drifts to x 200 and tilts.
 */
using UnityEngine;

public class HotAirBalloonNoteObject : FlyInOutNoteObject {



	//
	//	Enter/show logic
	//
	public override void EnterScene(Vector3 targetPosition) {

		iTween.Stop (gameObject, true);
		transform.localScale = Vector3.zero;

		iTween.ScaleTo (gameObject, iTween.Hash ("x", 1, "y", 1, "z", 1, 
		                                       "easeType", "easeOutCubic", 
		                                       "islocal", true, 
		                                       "time", this.baseTime));

		// For a target of (100, 40, z), the note starts at (-100, -10, z) and eases up and right
		// to (100, 40).
		transform.localPosition = new Vector3 (targetPosition.x-200, targetPosition.y-50, targetPosition.z);
		
		iTween.MoveTo (gameObject, iTween.Hash ("x", targetPosition.x, "y", targetPosition.y, 
		                                      "easeType", "easeOutCubic", 
		                                      "islocal", true, 
		                                      "time", this.baseTime));

		// Turning z back to 0 undoes the -50 degree tilt that a previous exit leaves on the note.
		iTween.RotateTo (gameObject, iTween.Hash ("z", 0, 
		                                         "easeType", "easeOutCubic", 
		                                         "islocal", true, 
		                                         "time", this.baseTime));

		gameObject.SetActive(true);

	}


	//
	//	Exit/hide logic
	//
	public override void ExitScene() {
		
		// The shrink takes 0.48 seconds, so when baseTime is longer the note is gone before its
		// drift and tilt finish.
		iTween.ScaleTo (gameObject, iTween.Hash ("x", 0f, "y", 0f, "z", 0f, 
		                                       "easeType", "easeInQuad", 
		                                       "islocal", true, 
		                                       "time", 0.48f));

		// The y target is read once, when exit begins, so the note rises 50 from wherever it stood
		// then.
		iTween.MoveTo (gameObject, iTween.Hash ("x", 200f, "y", transform.localPosition.y + 50, 
		                                      "easeType", "easeInQuad", 
		                                      "islocal", true, 
		                                      "time", this.baseTime));

		iTween.RotateTo (gameObject, iTween.Hash ("z", -50f, 
		                                        "easeType", "easeInQuad", 
		                                        "islocal", true, 
		                                        "time", this.baseTime));

	}

	public void Hide() {
	}



}
