/*
 * Deactivates its GameObject on Awake in non-debug builds, so debug-only objects are hidden.
 */
using UnityEngine;

public class DisableWhenNotDebug : MonoBehaviour {

	void Awake () {
		if (! Debug.isDebugBuild) {
			gameObject.SetActive (false);
		}
	}

}
