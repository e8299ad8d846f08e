/*
 * Drives the settings panel. Each Toggle method flips one stored flag in SettingsRepo, recolours
 * the buttons to match, plays a feedback sound and sends an analytics event with the new on/off
 * value. Awake finds the buttons, the audio owner and the panel by their scene names, paints the
 * starting button states and hides the panel. The sound and seasonal toggles also call
 * ApplySettings, because they change live audio muting and may force a theme switch.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class SettingsMenu : Singleton<SettingsMenu> {
	protected SettingsMenu () {}

	UIButton btnHints;
	UIButton btnLessAnimation;
	UIButton btnWrongAnswerPenalties;
	UIButton btnSound;
	UIButton btnSeasonal;

	OuterGameLoop _outerGameLoop;
	GameObject SettingsGroup;

	/// <summary>
	/// Starts true so that the HideSettingsMenu call in Awake gets past its guard and actually
	/// deactivates the panel.
	/// </summary>
	bool visible = true;
	/// <summary>
	/// While true, the Play* helpers return at once, so the setup in Awake makes no clicks; it is
	/// cleared at the end of Awake.
	/// </summary>
	private bool _loading = true;

	void Awake () {
		btnHints = GameObject.Find ("Button - Hints").GetComponent<UIButton> ();
		btnLessAnimation = GameObject.Find ("Button - LessAnimation").GetComponent<UIButton> ();
		btnWrongAnswerPenalties = GameObject.Find ("Button - WrongAnswerPenalties").GetComponent<UIButton>();
		btnSound = GameObject.Find ("Button - Sound").GetComponent<UIButton> ();
		btnSeasonal = GameObject.Find ("Button - Seasonal").GetComponent<UIButton> ();

		_outerGameLoop = GameObject.Find ("OuterGameLoop").GetComponent<OuterGameLoop> ();
		SettingsGroup = GameObject.Find ("SettingsGroup");

		UpdateButtonStates ();
		SettingsMenu.Instance.HideSettingsMenu ();
		_loading = false;

	}

	public void ToggleSettingsMenu() {
		visible = !visible;
		PlaySoundClick ();
		UpdateSettingsMenuVisible();
	}

	/// <summary>
	/// Unlike ToggleSettingsMenu, calling this again changes nothing: when the panel is already
	/// hidden it returns before playing a click.
	/// </summary>
	public void HideSettingsMenu() {
		if (!visible) {
			return;
		}
		visible = false;
		PlaySoundClick ();
		UpdateSettingsMenuVisible ();
	}

	public void ToggleHints() {
		SettingsRepo.Instance.Hints = !SettingsRepo.Instance.Hints;
		UpdateButtonStates ();
		PlaySoundSelectOption (SettingsRepo.Instance.Hints);

		var hintsDict = new Dictionary<string, object>();
		hintsDict.Add("hints", SettingsRepo.Instance.Hints ? "on" : "off");
		Analytics.CustomEvent("ToggleHints", hintsDict);
	}

	public void ToggleLessAnimation() {
		SettingsRepo.Instance.LessAnimation = !SettingsRepo.Instance.LessAnimation;
		UpdateButtonStates ();
		// The feedback is inverted: turning LessAnimation on plays the deactivate clip, matching
		// its button turning grey in UpdateButtonStates.
		PlaySoundSelectOption (!SettingsRepo.Instance.LessAnimation);

		var lessAnimation = new Dictionary<string, object>();
		lessAnimation.Add("lessanimation", SettingsRepo.Instance.LessAnimation ? "on" : "off");
		Analytics.CustomEvent("ToggleLessAnimation", lessAnimation);
	}

	public void ToggleWrongAnswerPenalties() {
		SettingsRepo.Instance.WrongAnswerPenalties = !SettingsRepo.Instance.WrongAnswerPenalties;
		UpdateButtonStates ();
		PlaySoundSelectOption (SettingsRepo.Instance.WrongAnswerPenalties);

		var wrongAnswerDict = new Dictionary<string, object> ();
		wrongAnswerDict.Add ("wronganswerpenalties", SettingsRepo.Instance.WrongAnswerPenalties ? "on" : "off");
		Analytics.CustomEvent ("WrongAnswerPenalties", wrongAnswerDict);
	}

	public void ToggleSound() {
		SettingsRepo.Instance.SoundEffects = !SettingsRepo.Instance.SoundEffects;
		UpdateButtonStates ();
		PlaySoundSelectOption (SettingsRepo.Instance.SoundEffects);
		// ApplySettings reads the stored value, so it must come after the assignment above to mute
		// or unmute the live audio.
		ApplySettings ();

		var soundDict = new Dictionary<string, object>();
		soundDict.Add("sound", SettingsRepo.Instance.SoundEffects ? "on" : "off");
		Analytics.CustomEvent("ToggleSound", soundDict);
	}


	public void ToggleSeasonal() {
		SettingsRepo.Instance.SeasonalThemes = !SettingsRepo.Instance.SeasonalThemes;
		UpdateButtonStates ();
		PlaySoundSelectOption (SettingsRepo.Instance.SeasonalThemes);
		// May switch away from the current theme if that theme is seasonal and has just become
		// unavailable.
		ApplySettings ();

		var seasonalDict = new Dictionary<string, object>();
		seasonalDict.Add ("seasonalthemes", SettingsRepo.Instance.SeasonalThemes ? "on" : "off");
		Analytics.CustomEvent ("ToggleSeasonal", seasonalDict);
	}

	public void UpdateSettingsMenuVisible() {
		SettingsGroup.SetActive (visible);
	}

	public void UpdateButtonStates () {
		// Half grey at 40% alpha marks a disabled option; enabled options are drawn plain white.
		Color INACTIVE = new Color (0.5f, 0.5f, 0.5f, 0.4f);

		btnHints.gameObject.GetComponent<UISprite> ().color = (SettingsRepo.Instance.Hints) ? Color.white : INACTIVE;
		// The test is inverted: this button shows white while LessAnimation is off, that is, while
		// full animation is on.
		btnLessAnimation.gameObject.GetComponent<UISprite> ().color = (!SettingsRepo.Instance.LessAnimation) ? Color.white : INACTIVE;
		btnWrongAnswerPenalties.gameObject.GetComponent<UISprite> ().color = (SettingsRepo.Instance.WrongAnswerPenalties) ? Color.white : INACTIVE;
		btnSound.gameObject.GetComponent<UISprite> ().color = (SettingsRepo.Instance.SoundEffects) ? Color.white : INACTIVE;
		btnSeasonal.gameObject.GetComponent<UISprite> ().color = (SettingsRepo.Instance.SeasonalThemes) ? Color.white : INACTIVE;

	}

	/// <summary>
	/// Pushes the stored settings into running state; only the sound and seasonal toggles call it.
	/// </summary>
	private void ApplySettings () {
		// mute sound effects
		_outerGameLoop.fxAudio.mute = !SettingsRepo.Instance.SoundEffects;

		// if we've disabled seasonal themes and we're using one, switch it
		if (!SettingsRepo.Instance.SeasonalThemes &&
		    !_outerGameLoop.CurrentTheme.IsAvailable) {
			_outerGameLoop.SwitchTheme ();
		}
	}

	private void PlaySoundClick () {
		if (_loading) { return; }
		_outerGameLoop.fxAudio.PlayOneShot (_outerGameLoop.clipMenuClick);
	}

	/// <summary>
	/// Plays the activate clip for true and the deactivate clip for false; callers pass whichever
	/// value should sound like switching on.
	/// </summary>
	private void PlaySoundSelectOption (bool activated) { 
		if (_loading) { return; }
		if (activated) {
			_outerGameLoop.fxAudio.PlayOneShot (_outerGameLoop.clipActivateSelection);
		} else {
			_outerGameLoop.fxAudio.PlayOneShot (_outerGameLoop.clipDeactivateSelection);
		}
	}

}
