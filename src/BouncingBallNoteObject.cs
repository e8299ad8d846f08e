/*
 * Animates a note made of a ball and its shadow: it drops in with a bounce, flies off to the left
 * on exit, and slowly spins and pulses when showcased. Awake takes child 0 as the ball and child 1
 * as the shadow, so the prefab's child order matters.
 */
using UnityEngine;

public class BouncingBallNoteObject : FlyInOutNoteObject {

	private GameObject ball;
	private GameObject shadow;

	void Awake() {
		ball = transform.GetChild(0).gameObject;
		shadow = transform.GetChild(1).gameObject;
	}

	public override void EnterScene (Vector3 targetPosition) {
		ball.transform.localPosition = new Vector3(0, 200, 0);
		shadow.transform.localPosition = new Vector3(-50, -5, 0);
		transform.localPosition = targetPosition;
		// Stopping the tweens on this object and its children first keeps a still-running exit or
		// showcase tween from fighting the new ones.
		iTween.Stop(gameObject, true);
		// The ball falls from local y 200 to 0 in 0.9 × 0.8 = 0.72 s, while the shadow slides from
		// x -50 to -1 on the same bounce curve.
		iTween.MoveTo (ball, iTween.Hash ("y", 0, "easeType", "easeOutBounce", "islocal", true, "time", baseTime*0.9f));
		iTween.MoveTo (shadow, iTween.Hash ("x", -1f, "easeType", "easeOutBounce", "islocal", true, "time", baseTime*0.9f));
		
		iTween.RotateBy (ball, iTween.Hash ("z", Random.Range(-1.0f, 1.0f), "x", Random.Range(-1.0f, 1.0f), "time", baseTime*1.125f, "easeType", "easeOutQuad"));
	}
	
	public override void ExitScene () {
		iTween.RotateBy (ball, iTween.Hash ("z", 5f, "time", baseTime, "easeType", "easeOutExpo"));
		iTween.MoveTo (ball, iTween.Hash ("y", ball.transform.localPosition.y + Random.Range(-200f, 400f), "x", -700f, "easeType", "easeOutExpo", "islocal", true, "time", baseTime));
		iTween.MoveTo (shadow, iTween.Hash ("x", -700f, "easeType", "easeOutExpo", "islocal", true, "time", baseTime));
	}

	public override void Showcase () {
		// Stops the tweens on the parent and its children, so this object needs a parent.
		iTween.Stop(gameObject.transform.parent.gameObject, true);
		iTween.RotateBy (ball, iTween.Hash ("x", 1, "y", 5, "z", 3, "easeType", "linear", "time", 60f, "looptype", "loop"));
		
		iTween.ScaleBy (gameObject, iTween.Hash ("x", 1.1f, "y", 1.1f, "z", 1.1f, "easeType", "easeInOutQuad", "time", baseTime*1.125f, "looptype", "pingPong"));
	}
}
