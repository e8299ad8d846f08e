/*
 * Makes its label fully visible while the parent's event trigger is pressed, then fades it to
 * transparent over half a second on release.
 */
using UnityEngine;

public class ShowWhileParentPressed : MonoBehaviour {

	UILabel label;
	TweenAlpha tween;

	void Awake () {
		label = GetComponent<UILabel> ();
		tween = GetComponent<TweenAlpha> ();
	}

	void Start () {
		UIEventTrigger trigger = transform.parent.GetComponent<UIEventTrigger> ();
		EventDelegate.Add (trigger.onPress, OnPress);
		EventDelegate.Add (trigger.onRelease, OnRelease);
	}

	void OnPress () {
		// Stops any fade still running so that it cannot overwrite the full alpha set on the next
		// line.
		tween.enabled = false;
		label.alpha = 1.0f;
	}

	void OnRelease () {
		TweenAlpha.Begin (gameObject, 0.5f, 0.0f, 0.0f);
	}

}
