/*
 * A singleton that shows or hides a set of sprites and labels together. ToggleTimer flips the
 * flag, plays an activate or deactivate sound and sends an analytics event, while setting Visible
 * applies a value without sound.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class TimerToggleButton : Singleton<TimerToggleButton> {

	public UISprite[] SpritesToHide;
	public UILabel[] LabelsToHide;

	protected TimerToggleButton () {}

	bool _visible = true;

	public bool Visible {
		get { return _visible; }
		set {
			_visible = value;
			UpdateVisibility ();
		}
	}

	void Awake () {
		TimerToggleButton.Instance.Init ();
	}

	void Start () {
	}

	public void ToggleTimer () {
		_visible = !_visible;
		if (_visible) {
			OuterGameLoop.Instance.fxAudio.PlayOneShot (OuterGameLoop.Instance.clipActivateSelection);
		} else {
			OuterGameLoop.Instance.fxAudio.PlayOneShot (OuterGameLoop.Instance.clipDeactivateSelection);
		}
		Analytics.CustomEvent ("ToggleTimer");
		UpdateVisibility ();
	}

	/// <summary>
	/// Sets the enabled flag of each listed sprite and label to the current visibility; their
	/// GameObjects stay active.
	/// </summary>
	public void UpdateVisibility () {
		Debug.Log ("UpdateVisibility " + _visible);
		foreach (var sprite in SpritesToHide) {
			sprite.enabled = _visible;
		}

		foreach (var label in LabelsToHide) {
			label.enabled = _visible;
		}
	}

	public void OnClick () {
		Debug.Log (this.name + " Game Object Clicked!");
	}

}
