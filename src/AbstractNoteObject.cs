/*
 * Base for note objects: subclasses supply the enter, exit and showcase animations, and the base
 * adds hiding by deactivation and a blink coroutine timed from baseTime.
 */
using UnityEngine;
using System.Collections;

public abstract class AbstractNoteObject : MonoBehaviour {

	public readonly float baseTime = 0.8f;
	
	public abstract void EnterScene (Vector3 targetPosition);

	public void Hide() {
		gameObject.SetActive(false);
	}

	public abstract void ExitScene ();

	public abstract void Showcase ();
	
	private bool _fadedOut = false;
	public bool FadedOut {
		get {
			return _fadedOut;
		}
		set {
			UpdateFadedOut();
			_fadedOut = value;
		}
	}

	public void UpdateFadedOut() {

	}

	public IEnumerator Blink() {
		float duration = baseTime;
		float blinkTime = 0.1f;
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
		UITexture[] tex = gameObject.GetComponentsInChildren<UITexture>();
		// Each pass adds 0.1 × (1 / 0.8) = 0.125, so the loop runs eight times over about 0.8 s;
		// an even number of toggles leaves each renderer and texture as it started.
		for (float i = 0; i < 1.0f; i += blinkTime * (1/duration)) {
			foreach (Renderer renderer in renderers) {
				renderer.enabled = !renderer.enabled;
			}
			foreach (UITexture texture in tex) {
				texture.enabled = !texture.enabled;
			}
			yield return new WaitForSeconds(blinkTime);
		}
	}
}
