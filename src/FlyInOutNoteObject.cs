using UnityEngine;

public class FlyInOutNoteObject : AbstractNoteObject
{

	//
	//	Flies in from the left/right, with animation if able.
	//
	protected Animator ani;

	// Use this for initialization
	void Awake ()
	{

		// Find the animator
		ani = GetComponentInChildren<Animator> ();
		if (ani != null) {
			Debug.Log("Got ani "+gameObject.name);
		}
	}


	//
	//	Enter/show logic
	//
	public override void EnterScene(Vector3 targetPosition) {

		// Play the enter (rotate) animation, if there is one
		if (ani != null) {
			ani.Play("enter");
		}

		// Fly in from the right
		iTween.Stop (gameObject, true);
		// Starts 300 units right of the target on the same y and z, so the MoveTo below only has
		// to animate x.
		transform.localPosition = new Vector3(targetPosition.x + 300, targetPosition.y, targetPosition.z);
		iTween.MoveTo (gameObject, iTween.Hash ("x", targetPosition.x, 
		                                      "easeType", "easeOutCirc", 
		                                      "islocal", true, 
		                                      "time", this.baseTime, 
		                                      "oncomplete", "Idle"));

	}
	
	/// <summary>
	/// iTween calls this by name through "oncomplete" when the enter move ends, so renaming it
	/// silently stops the idle animation.
	/// </summary>
	public void Idle() {

		// Play the idle (scale) animation, if there is one
		if (ani != null) {
			ani.SetTrigger("EnterIdle");
		}

	}


	//
	//	Exit/hide logic
	//
	public override void ExitScene() {

		// Play the exit (scale) animation, if there is one
		if (ani != null) {
			ani.Play("exit");
		}

		// Stops running tweens, children included, so an unfinished enter move cannot fight the
		// exit move.
		iTween.Stop (gameObject, true);
		iTween.MoveTo (gameObject, iTween.Hash ("x", -600f, 
		                                      "easeType", "easeInQuad", 
		                                      "islocal", true, 
		                                      "time", 0.4f));

	}


	//
	//	Showcase logic; called only in the Home Screen context
	//
	public override void Showcase() {

		// Stops tweens on the parent because SpinNoteObject's showcase pulse scales the parent,
		// not this object.
		iTween.Stop (gameObject.transform.parent.gameObject, true);
		
		if (ani != null) {
			ani.Play("showcase");
			Debug.Log("Play showcase");
		} else {

			// With no Animator, the ping-pong scale to 1.1 loops until something stops it.
			iTween.ScaleTo (gameObject, iTween.Hash (
				"x", 1.1f, 
				"y", 1.1f, 
				"z", 1.1f, 
				"easeType", "easeInOutQuad", 
				"time", 0.6f,
				"looptype", "pingPong"));
			Debug.Log("No ani: scale instead");
		}
		
	}


}
