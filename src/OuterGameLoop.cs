using UnityEngine;
using System.Collections;
using ZXing;
using System.Collections.Generic;
using VoxelBusters.NativePlugins.UI;
using UnityEngine.Analytics;

public class OuterGameLoop : Singleton<OuterGameLoop> {

	public const int  buildno                          =   155;      // MAKE SURE TO UPDATE KEYSTORE (KEY) CN
		
	private bool _loading = true;
	private CoreGameLoop CoreGameLoop;

	// Audio
	public AudioSource fxAudio;
	public AudioClip clipMenuClick;
	public AudioClip clipActivateSelection;
	public AudioClip clipDeactivateSelection;
	public AudioClip clipExit;

	private static ThemeRepository themeRepo;
	private int currentThemeIdx = 0;
	private static LevelConfigs levelConfigs;

	// Items threaded between themes on click
	private GameObject backgroundContainer;
	private GameObject backgroundObj;

	// Level selection UI
	private UILabel LevelSelectionUILabel;
	private UISprite LevelSelectionUISprite;

	// Dynamic level texts
	private GameObject LevelInfo;
	private UILabel LevelName;
	private UILabel LevelDescription;

	// Level Selection Window
	private GameObject DarkenLayer;
	private LevelSelectionWindow LevelSelectionWindow;

	// Super stealth secret
	private int secretCounter = 0;

	// Try It Now!
	private string[] TRY_IT_NOW_OR_LATER = new string[2] { "Try it Now!", "Later" };
	private const string TRY_IT_NOW = "Try it Now!";

	// Flags to make sure 'Analytics.CustomEvent' only called once per session
	private bool flagSwitchedThemesThisSession = false;
	private bool flagShowedLevelSelectionWindowThisSession = false;


	
	protected OuterGameLoop() {
	}
	
	void Awake() {        
		iPhoneSpeaker.ForceToSpeaker ();
		CoreGameLoop = Singleton<CoreGameLoop>.Instance;
		
		// Set up audio util
		fxAudio = GetComponent<AudioSource>();
		
		// Get background anchor obj
		backgroundContainer = GameObject.Find("BackgroundContainer");
		
		// Level Selection Window
		LevelSelectionWindow = Singleton<LevelSelectionWindow>.Instance;
		
		// Level change UI
		LevelSelectionUILabel = GameObject.Find("Button - Level/Content/LevelLabel").GetComponentInChildren<UILabel>();
		LevelSelectionUISprite = GameObject.Find("Button - Level/Content/LevelSprite").GetComponentInChildren<UISprite>();
		LevelInfo = GameObject.Find("HomeScreen/LevelInfo");
		LevelName = GameObject.Find("HomeScreen/LevelInfo/LevelName").GetComponent<UILabel>();
		LevelDescription = GameObject.Find ("HomeScreen/LevelInfo/LevelDescription").GetComponent<UILabel>();
	}

	// Use this for initialization
	void Start () {

		fxAudio.mute = !Singleton<SettingsRepo> .Instance.SoundEffects;
		themeRepo = GetComponent<ConfigController> ().GetConfigData<ThemeRepository> ("themesettings");
		levelConfigs = GetComponent<ConfigController> ().GetConfigData<LevelConfigs> ("levelconfigs");

		LevelSelectionWindow.Init (levelConfigs);
		GameObject.Find ("SettingsMenu").GetComponent<UIPanel>().enabled = true;

		// Reset state of any moved objects
		GameObject.Find ("DarkenOverlay").transform.localPosition = Vector3.zero;
		GameObject.Find ("WindowsContainer").transform.localPosition = Vector3.zero;

		// Initialize each theme externally
		foreach(Theme theme in themeRepo.themes) {
			theme.InitTheme();
		}
		
		// First deactivate them all to reset positions around environment
		foreach(Theme theme in themeRepo.themes) {
			theme.DeactivateTheme();
		}

		// Set current level, and in turn level and theme selections
		SelectLevel(PlayerPrefs.GetInt("current-level", 1), (ClefType)PlayerPrefs.GetInt ("current-clef", 0));

		// Check for a new unlocked theme
		Theme selectedTheme;
		string themeToShow = themeRepo.CheckNewThemeAvailable ();
		if (themeToShow != string.Empty) {

			selectedTheme = themeRepo.GetThemeByName(themeToShow);
			if (selectedTheme != null) {
				Singleton<NewThemeWindow>.Instance.LoadTheme(selectedTheme);
				Singleton<ViewManager>.Instance.CurrentView = Singleton<NewThemeWindow>.Instance;
			}

		} else {
			themeToShow = PlayerPrefs.GetString ("current-theme", "Ladybugs");
			selectedTheme = themeRepo.GetThemeByName(themeToShow);
		}

		// Use default if none found
		if (selectedTheme == null) {
			selectedTheme = themeRepo.themes[0];
		}
		
		// Set our current theme to match selection, activating if it's unlocked
		currentThemeIdx = System.Array.IndexOf(themeRepo.themes, selectedTheme);
		if (selectedTheme.IsAvailable) {
			selectedTheme.ActivateTheme(CurrentClefs);
		} else {
			SwitchTheme();
		}

		// Welcome
		StartCoroutine (ShowWelcomeDialog (PlayerPrefs.GetInt ("currentver", 0)));
		PlayerPrefs.SetInt ("currentver", OuterGameLoop.buildno);

		_loading = false;
	}

	private IEnumerator ShowWelcomeDialog(int prevbuildno) {

		yield return new WaitForSeconds (0.4f);

		if (prevbuildno == 0) {

			NPBinding.UI.ShowAlertDialogWithSingleButton(
				"Welcome to Note Rush!", 
				"Note Rush helps you master note reading by showing you notes on the staff one by one and listening as you play them on your instrument!\n\n" +
				"Change levels and themes with the buttons at the bottom, and hit the big Play button to begin!",
					"Let's Go!", null);

		} else if (prevbuildno < 150) {

			NPBinding.UI.ShowAlertDialogWithSingleButton ("New: Wrong Note Penalties!",
			                                              "Do you know anyone who just guesses at notes until one is accepted as correct? ;)\n\n" +
			                                              	"A top requested feature, wrong answers now incur a 5-second penalty. Guessing just became a bad strategy!\n\n" +
															"Don't want this feature? No problem, just turn it off by tapping the settings cog and deselecting 'Penalize Incorrect Guesses'. " +
															"This may be necessary in noisy environments.",
			                                              "Got it!", null);

		}
		else if (prevbuildno < 139) {
						
			// Tell the kids about the lvl designer !
			NPBinding.UI.ShowAlertDialogWithMultipleButtons("New: Level Designer!",
		                                                "Choose which specific notes you want to test, including sharps and flats!\n\n" +
			                                            "Find 'Level Designer' by tapping the change level button (bottom-left of the home screen).",
		                                                TRY_IT_NOW_OR_LATER,
		                                                new AlertDialogCompletion(TryLevelDesignerResponse));

		} else if (buildno < RemoteSettings.GetInt("UpdateBuildNo", 0)) {

			// Prevent this from showing multiple times in a day
			if (PlayerPrefs.GetInt("last-update-alert", 0) != System.DateTime.Today.Year * 1000 + System.DateTime.Today.DayOfYear) {
				PlayerPrefs.SetInt("last-update-alert", System.DateTime.Today.Year * 1000 + System.DateTime.Today.DayOfYear);

				NPBinding.UI.ShowAlertDialogWithSingleButton(RemoteSettings.GetString("UpdateTitle", "Update Available!"),
				                                              RemoteSettings.GetString("UpdateMessage", "An updated version of Note Rush is available! Update now for the latest improvements."),
				                                              "OK", null);
			}

		}


	}

	void TryLevelDesignerResponse (string result) {
		
		if (result == TRY_IT_NOW) {
			Singleton<ViewManager>.Instance.CurrentView = Singleton<LevelEditorManager>.Instance;
		}
		
	}

	
	// Update is called once per frame
	void Update () {
		
		if(Input.GetKeyUp(KeyCode.Escape)) {
			// QUIT APP ON ORIGINAL SCREEN
			if(Singleton<LevelEditorManager>.Instance.Visible || Singleton<LevelEditorManager>.Instance.CameraActive) {
				
				Singleton<LevelEditorManager>.Instance.BackButtonPressed();
				
			} else if(LevelSelectionWindow.Visible) {
				
				HideLevelSelectionWindow();
				
			} else if(CoreGameLoop.IsWaitingForC || CoreGameLoop.IsPlayingGame) {
				
				CoreGameLoop.PauseSession();
				
			} else if(Singleton<LevelCompleteWindow>.Instance.isActiveAndEnabled) {
				
				CoreGameLoop.GoBackToMenu();
				
			} else {
				#if UNITY_EDITOR
				#else
				// Quit implicity saves settings
				Application.Quit();
				#endif
			}
		}
	}
		
	public void PlayMenuClick() {
		fxAudio.PlayOneShot (clipMenuClick);
	}
	
	public void PlayActivateSelection() {
		fxAudio.PlayOneShot (clipActivateSelection);
	}
	
	public void PlayDeactivateSelection() {
		fxAudio.PlayOneShot (clipDeactivateSelection);
	}
	
	public void PlayExit() {
		fxAudio.PlayOneShot (clipExit);
	}





	public void SwitchTheme() {
		
		PlayMenuClick();

		PlayerPrefs.SetInt ("counter-switchtheme", PlayerPrefs.GetInt ("counter-switchtheme", 0) + 1);
		if (!Debug.isDebugBuild && !flagSwitchedThemesThisSession) {
			flagSwitchedThemesThisSession = true;
			Analytics.CustomEvent ("SwitchTheme", new Dictionary<string, object> {
				{ "counter-switchtheme", PlayerPrefs.GetInt("counter-switchtheme", 0) }
			});
		}

		// Deactivate the current theme
		themeRepo.themes[currentThemeIdx].DeactivateTheme();
		
		//
		//	Cycle to the next currently-available theme
		//
		Theme nextTheme;
		do {

			currentThemeIdx = (currentThemeIdx + 1 < themeRepo.themes.Length) ? 
				currentThemeIdx + 1 : 0;

			// Skip unavailable themes
			nextTheme = themeRepo.themes[currentThemeIdx];

		} while (!nextTheme.IsAvailable);
		
		// Activate the next theme with the current clef option
		nextTheme.ActivateTheme(
			(ClefType)PlayerPrefs.GetInt ("current-clef", 0));

		// Reset super stealth secret counter
		secretCounter = 0;
		
	}


	public void SecretThemeButton() {

		// Count taps towards the super stealth secret
		secretCounter++;
		if (secretCounter >= 5) {
			ActivateSecretTheme();
		}

	}


	public void ActivateSecretTheme() {

		// Process for theme activation
		if (CurrentTheme.themeName == "Soccer") {
			UnlockThemeByName("Basketball", true);
		}
		
	}
	
	
	public bool UnlockThemeByName(string themeName, bool quietIfAlreadyUnlocked) {
		

		Theme unlockedTheme = themeRepo.GetThemeByName (themeName);
		
		if(unlockedTheme == null) {
			return false;
		}

		if (quietIfAlreadyUnlocked && unlockedTheme.IsUnlocked) {
			return false;
		}

		// Switch current theme to new theme
		themeRepo.themes[currentThemeIdx].DeactivateTheme();
		currentThemeIdx = System.Array.IndexOf (themeRepo.themes, unlockedTheme);
		unlockedTheme.ActivateTheme (CurrentClefs);
		unlockedTheme.IsUnlocked = true;

		PlayerPrefs.SetInt ("counter-theme" + themeName.ToLower ().Replace (" ", string.Empty), 
		                    PlayerPrefs.GetInt ("counter-theme" + themeName.ToLower ().Replace (" ", string.Empty), 0) + 1);

		// Show new theme window
		Singleton<NewThemeWindow>.Instance.LoadTheme(unlockedTheme);
		Singleton<ViewManager>.Instance.CurrentView = Singleton<NewThemeWindow>.Instance;


		if (!Debug.isDebugBuild) {
			Analytics.CustomEvent ("UnlockTheme", new Dictionary<string, object> {
				{ "themeName", themeName }
			});
		}

		return true;
	}
	
	
	
	public Theme CurrentTheme {
		get {
			return themeRepo.themes[currentThemeIdx];
		}
	}
	
	public ClefType CurrentClefs {
		get {
			return (ClefType)PlayerPrefs.GetInt ("current-clef", 0);
		}
	}
	
	

	
	//
	//	Level Selection callbacks
	//	
	public void btnShowLevelSelectionWindow() {

		PlayerPrefs.SetInt ("counter-showLevelSelection", PlayerPrefs.GetInt("counter-showLevelSelection", 0) + 1);
		if (!Debug.isDebugBuild && !flagShowedLevelSelectionWindowThisSession) {
			flagShowedLevelSelectionWindowThisSession = true;
			Analytics.CustomEvent ("ShowLevelSelectionWindow", new Dictionary<string, object> {
				{ "counter-showLevelSelection", PlayerPrefs.GetInt("counter-showLevelSelection", 0) }
			});
		}

		ChangeCurrentLevel(true);
	}
	public void btnChangeCurrentLevel() {
		
		PlayerPrefs.SetInt ("counter-changeCurrentLevel", PlayerPrefs.GetInt("counter-changeCurrentLevel", 0) + 1);
		if (!Debug.isDebugBuild) {
			Analytics.CustomEvent ("ChangeCurrentLevel", new Dictionary<string, object> {
				{ "counter-changeCurrentLevel", PlayerPrefs.GetInt("counter-changeCurrentLevel", 0) }
			});
		}
		ChangeCurrentLevel(false);
	}
	
	public void ChangeCurrentLevel(bool alwaysShowLevelSelectionWindow) {
		PlayMenuClick();
		
		if(CoreGameLoop.levelConfig.IsCustom && !alwaysShowLevelSelectionWindow) {
			Singleton<ViewManager>.Instance.CurrentView = Singleton<LevelEditorManager>.Instance;
		} else { 
			Singleton<ViewManager>.Instance.CurrentView = Singleton<LevelSelectionWindow>.Instance;
		}

		// Reset super stealth secret counter
		secretCounter = 0;

	}
	
	public void HideLevelSelectionWindow() {
		
		if(!_loading) {
			PlayMenuClick();
		}
		
		Singleton<ViewManager>.Instance.CurrentView = Singleton<HomeScreen>.Instance;
		
	}
	
	public void SelectLevel(int level, ClefType clefSelection) {

		if(!_loading) {
			PlayActivateSelection();
		}
		
		// Switch to the custom config if 'level' = 0
		if (level == 0) {
			CoreGameLoop.levelConfig = Singleton<LevelEditorManager>.Instance.CustomLevelConfig;
		} else {
			CoreGameLoop.levelConfig = levelConfigs.levels[level - 1];
		}

		
		// Set clef selection; update current theme
		PlayerPrefs.SetInt("current-clef", (int)clefSelection);
		themeRepo.themes[currentThemeIdx].ApplyClefSelection(clefSelection);
		
		HideLevelSelectionWindow();
		UpdateLevelLabel();
		
		// Save this selection in level count
		PlayerPrefs.SetInt("current-level", level);

		
	}



	public void UpdateLevelLabel() {
		
		LevelConfig config = Singleton<CoreGameLoop> .Instance.levelConfig;
		
		LevelInfo.SetActive(config.IsCustom);
		LevelSelectionUILabel.text = config.GetPerClefLevelNum(CurrentClefs);

		LevelSelectionUILabel.enabled = !config.IsCustom;
		LevelSelectionUISprite.enabled = config.IsCustom;
		LevelName.text = config.GetPerClefLevelName(CurrentClefs);
		LevelDescription.text = config.GetPerClefLevelDescription(CurrentClefs);

		if (PlayerPrefs.GetInt ("counter-showLevelSelection", 0) <= 3 && config.LevelNum == 1) {
			LevelInfo.SetActive (true);
			LevelName.text = "LEVEL CHANGE BUTTON";
			LevelDescription.text = "Tap to choose which notes to drill.";
		}
		
	}
}
