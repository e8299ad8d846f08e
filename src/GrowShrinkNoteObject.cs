/*
 * Swaps the base class's sideways flight for scaling: entry grows the note from zero at its target
 * over baseTime with an elastic ease, and exit shrinks it to zero in 0.4 seconds.
 */
using UnityEngine;

public class GrowShrinkNoteObject : FlyInOutNoteObject {



	//
	//	Enter/show logic
	//
	public override void EnterScene(Vector3 targetPosition) {

		// Halting running tweens first keeps an unfinished exit shrink from competing with this
		// grow.
		iTween.Stop (gameObject, true);
		transform.localScale = Vector3.zero;
		transform.localPosition = new Vector3(targetPosition.x, targetPosition.y, targetPosition.z);

		iTween.ScaleTo (gameObject, iTween.Hash ("x", 1, "y", 1, "z", 1, 
		                                      "easeType", "easeOutElastic", 
		                                      "islocal", true, 
		                                      "time", this.baseTime));

	}


	//
	//	Exit/hide logic
	//
	public override void ExitScene() {

		iTween.ScaleTo (gameObject, iTween.Hash ("x", 0, "y", 0, "z", 0, 
		                                       "easeType", "easeOutExpo", 
		                                       "islocal", true, 
		                                       "time", 0.4f));

	}



}
