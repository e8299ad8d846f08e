/*
 * Describes one visual theme loaded from serialized data and applies it to the scene. InitTheme
 * caches scene objects by path and must run before the other methods. ActivateTheme shows the
 * background, tints the staves, replaces the note objects with copies of this theme's prefabs and
 * records the theme name in PlayerPrefs. DeactivateTheme hides the background and destroys the
 * copies it made. IsAvailable decides whether the theme may be shown, using the secret unlock
 * flag, the seasonal setting and an optional date window.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Theme {
	public string themeName;
	public string staffColour;
	public string backgroundPrefab;
	public string[] noteObjectPrefabs;
	public bool secret;

	/// <summary>
	/// A monthStart of 0 marks the theme as not seasonal; otherwise these four fields give an
	/// inclusive start and end date within the current year.
	/// </summary>
	public int monthStart;
	public int dayStart;
	public int monthEnd;
	public int dayEnd;

	// private stuff
	bool active;
	GameObject backgroundObj;
	AbstractNoteObject[] noteObjects;
	GameObject grandStaffTreble;
	GameObject grandStaffBass;
	GameObject ledgerLinesT;
	GameObject ledgerLinesB;
	GameObject noteObjectsParent;

	GameObject btnThemeSwitch;

	public void InitTheme () {
		backgroundObj = GameObject.Find ("BackgroundContainer/" + backgroundPrefab);
		grandStaffTreble = GameObject.Find ("GrandStaff-Game/GrandStaff-Treble");
		grandStaffBass = GameObject.Find ("GrandStaff-Game/GrandStaff-Bass");
		ledgerLinesT = grandStaffTreble.transform.Find ("ledger_lines").gameObject;
		ledgerLinesB = grandStaffBass.transform.Find ("ledger_lines").gameObject;
		noteObjectsParent = GameObject.Find ("note_objects");
		btnThemeSwitch = GameObject.Find ("Button - Theme/Content");

		// Cleared so that DeactivateTheme skips destruction until ActivateTheme has filled the
		// array.
		noteObjects = null;
	}

	public void ActivateTheme (ClefType clefSelection) {
		backgroundObj.SetActive (true);
		ApplyClefSelection (clefSelection);

		// clean up everything
		foreach (AbstractNoteObject obj in btnThemeSwitch.GetComponentsInChildren<AbstractNoteObject>()) {
				GameObject.Destroy (obj.gameObject);
		}
		foreach (AbstractNoteObject obj in noteObjectsParent.GetComponentsInChildren<AbstractNoteObject>()) {
			GameObject.Destroy (obj.gameObject);
		}

		// Fewer prefabs get more copies each: 1 prefab gives 3 objects, 2 give 4, 3 give 6, and 4
		// or more give one per prefab; zero prefabs give an empty array.
		int count = 1;
		if (noteObjectPrefabs.Length == 1) {
			count = 3;
		}
		if (noteObjectPrefabs.Length == 2 || noteObjectPrefabs.Length == 3) {
			count = 2;
		}
			
		noteObjects = new AbstractNoteObject[noteObjectPrefabs.Length * count];

		for (int i = 0; i < noteObjectPrefabs.Length; i++) {
			AbstractNoteObject prototype = LoadNoteObject (i);
			for (int c = 0; c < count; c++) {
				// The copies of prefab i fill one unbroken block; with count 2, prefab 1 fills
				// slots 2 and 3.
				noteObjects [i*count + c] = InstantiateNoteObject (prototype);
			}

			// load one noteobject into the theme button
			if (i == 0) {
				AbstractNoteObject theme = GameObject.Instantiate (prototype);
				theme.transform.SetParent (btnThemeSwitch.transform, false);
				theme.transform.localPosition = new Vector3 (0, 7, -100);
			}
		}
		PlayerPrefs.SetString ("current-theme", themeName);
		active = true;
	}

	public AbstractNoteObject LoadNoteObject(int index) {
		return Resources.Load ("NoteObjects/" + noteObjectPrefabs[index], typeof(AbstractNoteObject)) as AbstractNoteObject;
	}

	public void DeactivateTheme () {
		backgroundObj.SetActive (false);
		if (noteObjects != null) {
			foreach (AbstractNoteObject obj in noteObjects) {
				GameObject.Destroy (obj.gameObject);
			}
		}
		noteObjects = null;
		active = false;
	}

	AbstractNoteObject InstantiateNoteObject (AbstractNoteObject prototype) {
		AbstractNoteObject objInstantiated = GameObject.Instantiate (prototype);
		objInstantiated.transform.SetParent (noteObjectsParent.transform, false);
		objInstantiated.transform.localPosition = new Vector3 (0, 1400, 0);
		return objInstantiated;
	}


	public Color StaffColor {
		get { return NotationFunctions.HexToColor (staffColour); }
	}

	public void ApplyClefSelection (ClefType clefSelection) {
		Color staffColor = this.StaffColor;

		// set the ledger lines
		Color ledgerColor = new Color (staffColor.r, staffColor.g, staffColor.b, 1.0f);
		// The staff that is not selected keeps its hue but drops to a quarter of the staff
		// colour's alpha; ledger lines always stay fully opaque.
		Color greyLedgerColor = new Color (staffColor.r, staffColor.g, staffColor.b, 0.25f * staffColor.a);
		foreach (UITexture renderer in ledgerLinesT.GetComponentsInChildren<UITexture> ()) {
			renderer.color = ledgerColor;
		}
		foreach (UITexture renderer in ledgerLinesB.GetComponentsInChildren<UITexture> ()) {
			renderer.color = ledgerColor;
		}
		
		// set the x% opac when only one staff visible
		if (clefSelection == ClefType.Bass) {
			grandStaffTreble.GetComponent<UITexture> ().color = greyLedgerColor;
		} else {
			grandStaffTreble.GetComponent<UITexture> ().color = staffColor;
		}
		if (clefSelection == ClefType.Treble) {
			grandStaffBass.GetComponent<UITexture> ().color = greyLedgerColor;
		} else {
			grandStaffBass.GetComponent<UITexture> ().color = staffColor;
		}
	}

	public bool IsSeasonal {
		get { return (this.monthStart != 0); }
	}

	public bool IsAvailable {
		get {
			// Secret themes ignore the seasonal setting and the dates and depend only on their
			// unlock flag.
			if (this.secret) { return IsUnlocked; }
			if (!this.IsSeasonal) { return true; }

			bool seasonalEnabled = SettingsRepo.Instance.SeasonalThemes;
			if (!seasonalEnabled) { return false; }


			// Example: a window from 12/1 to 12/31 is available on any day of December in the
			// current year, both ends included.
			DateTime now = DateTime.Today;
			DateTime start = new DateTime (now.Year, this.monthStart, this.dayStart);
			DateTime end = new DateTime (now.Year, this.monthEnd, this.dayEnd);
			if (now >= start && now <= end) { return true; }
			return false;
		}
	}

	public bool IsUnlocked {
		// The name is lowercased, so names that differ only in case share one unlock flag.
		get { return PlayerPrefs.GetInt ("theme-unlocked-" + this.themeName.ToLower(), 0) == 1; }
		set { PlayerPrefs.SetInt ("theme-unlocked-" + this.themeName.ToLower(), value ? 1 : 0); }
	}
}
