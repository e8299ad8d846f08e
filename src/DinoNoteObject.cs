/*
 * A note object that starts 300 units to the right of its target, slides onto it and calls Idle
 * when it lands, then slides out to x -600 in half the time. The child Animator, if there is one,
 * plays matching enter and exit states.
 */
using UnityEngine;

public class DinoNoteObject : FlyInOutNoteObject {

	void Awake() {
		ani = GetComponentInChildren<Animator>();
	}

	public override void EnterScene (Vector3 targetPosition) {
		if (ani != null) {
			ani.Play ("enter");
		}
		iTween.Stop(gameObject, true);
		transform.localPosition = new Vector3 (targetPosition.x + 300, targetPosition.y, targetPosition.z);
		iTween.MoveTo (gameObject, iTween.Hash ("x", targetPosition.x, "easeType", "easeOutCirc", "islocal", true, "time", baseTime, "oncomplete", "Idle"));
	}

	public override void ExitScene () {
		if (ani != null) {
			ani.Play ("exit");
		}
		iTween.MoveTo (gameObject, iTween.Hash ("x", -600f, "easeType", "easeInQuad", "islocal", true, "time", baseTime/2));
	}
}
