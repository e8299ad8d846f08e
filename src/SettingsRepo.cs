/*
 * Exposes each player setting as a bool stored in PlayerPrefs as 1 or 0 under its own key, with a
 * default returned while the key has never been written.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class SettingsRepo : Singleton<SettingsRepo> {
	protected SettingsRepo () {}

	public bool SoundEffects {
		get { return PlayerPrefs.GetInt ("setting-sound", 1) == 1; }
		set { PlayerPrefs.SetInt ("setting-sound", value ? 1 : 0); }
	}

	public bool Hints {
		get { return PlayerPrefs.GetInt ("setting-hints", 1) == 1; }
		set { PlayerPrefs.SetInt ("setting-hints", value ? 1 : 0); }
	}

	public bool LessAnimation {
		get { return PlayerPrefs.GetInt ("setting-lessanimation", 0) == 1; }
		set { PlayerPrefs.SetInt ("setting-lessanimation", value ? 1 : 0); }
	}

	public bool WrongAnswerPenalties {
		// The default comes from the remote setting DefaultSettingWrongAnswerPenalties, falling
		// back to true, and applies only until the player sets a value.
		get { return PlayerPrefs.GetInt ("setting-wronganswerpenalties", RemoteSettings.GetBool("DefaultSettingWrongAnswerPenalties", true) ? 1 : 0) == 1; }  
		set { PlayerPrefs.SetInt ("setting-wronganswerpenalties", value ? 1 : 0); }
	}

	public bool SeasonalThemes {
		get { return PlayerPrefs.GetInt ("setting-seasonalthemes", 1) == 1; }
		set { PlayerPrefs.SetInt ("setting-seasonalthemes", value ? 1 : 0); }
	}
}
