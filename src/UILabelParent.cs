/*
 * Enables or disables this component together with every UILabel, UISprite and Collider beneath
 * it, so text, graphics and click handling switch on and off together.
 */
using UnityEngine;

public class UILabelParent : MonoBehaviour {

	public bool childrenEnabled {
		set {
			enabled = value;
			foreach (UILabel label in GetComponentsInChildren <UILabel>()) {
				label.enabled = value;
			}
			foreach (UISprite label in GetComponentsInChildren <UISprite>()) {
				label.enabled = value;
			}
			foreach (Collider label in GetComponentsInChildren <Collider>()) {
				label.enabled = value;
			}
		}

		get {
			return this.enabled;
		}
	}

	void Start () {

	}

}
