/*
 * Shows a note with a spin. Start records its resting rotation, and entry restores it, grows the
 * note from zero at its target and turns it two full turns about y. Exit shrinks it while turning
 * once more.
 */
using UnityEngine;

public class SpinNoteObject : FlyInOutNoteObject {

	/// <summary>
	/// This is captured once in Start, so each entry begins from the same facing wherever an
	/// earlier spin stopped.
	/// </summary>
	private Quaternion initialRotation;



	void Start() {

		// Keep track of initial rotation
		initialRotation = transform.localRotation;

	}

	//
	//	Enter/show logic
	//
	public override void EnterScene(Vector3 targetPosition) {

		iTween.Stop (gameObject, true);
		transform.localScale = Vector3.zero;

		transform.localPosition = new Vector3(targetPosition.x, targetPosition.y, targetPosition.z);
		transform.localRotation = this.initialRotation;
		
		// 0.4 × 1.6 gives 0.64 seconds, shorter than the 1.12-second spin below, so the note
		// reaches full size while still turning.
		iTween.ScaleTo(gameObject, iTween.Hash("x", 1, "y", 1, "z", 1, 
		                                      "easeType", "easeOutExpo", 
		                                      "islocal", true, 
		                                      "time", 0.4f*1.6f));
		
		iTween.RotateBy(gameObject, iTween.Hash("y", 2, "time", 1.12f, "easeType", "easeOutExpo"));
		
	}


	//
	//	Exit/hide logic
	//
	public override void ExitScene() {

		iTween.ScaleTo (gameObject, iTween.Hash ("x", 0, "y", 0, "z", 0, 
		                                       "easeType", "easeOutExpo", 
		                                       "time", 0.4f));

		iTween.RotateBy(gameObject, iTween.Hash("y", 1, "time", 0.4f, "easeType", "easeOutQuad"));

	}

	//
	//	Showcase logic; called only in the Home Screen context
	//
	public override void Showcase() {

		// Instead of an animator clip, the note turns once every 10 seconds without end while its
		// parent pulses in scale.
		iTween.RotateBy(gameObject, iTween.Hash(
			"y", 1,
			"easeType", "linear",
			"time", 10f,
			"looptype", "loop"));

		iTween.ScaleBy (gameObject.transform.parent.gameObject, iTween.Hash (
			"x", 1.1f, 
			"y", 1.1f, 
			"z", 1.1f, 
			"easeType", "easeInOutQuad", 
			"time", 0.9f,
			"looptype", "pingPong"));
	}

}
