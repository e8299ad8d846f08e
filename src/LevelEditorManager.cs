/*
 * Runs the level designer screen. Awake binds six note-cluster widgets (treble and bass, one per
 * accidental) to the clusters of one LevelConfig. Every edit then goes through Refresh or
 * UpdateQRCode, which clear the card and ask the encode controller for a new QR texture; the
 * texture comes back later through QREncodeFinished. To share, SendLevelCard passes a parental
 * gate and opens the ShareMenu, whose choice leads to CaptureLevelCardImage and a coroutine that
 * renders the card into a texture for the gallery or a share view. To load, a camera scan or a
 * photo pick yields a string that ApplyLevelURL turns into the config, a theme unlock or a special
 * mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;
using System.Linq;
using PartaGames.Android;
using Analytics = UnityEngine.Analytics;

/// <summary>
/// Scene-bound singleton view. Visible shows or hides the designer window, and the public methods
/// below are entry points for buttons and native dialog callbacks.
/// </summary>
public class LevelEditorManager : Singleton<LevelEditorManager>, IView {

	/// <summary>
	/// Awake fills these references with GameObject.Find. A missing object leaves its field null,
	/// and for fields read through GetComponent, Awake throws instead.
	/// </summary>
	private GameObject GrandStaffGame;
    private GameObject LevelDesignerWindow;
    private UILabel RepsButtonLabel;
    private UILabel ScanToPlayLabel;

	/// <summary>
	/// The encoder is found and subscribed in Awake, but the decoder only exists after
	/// ScanLevelCodePermissionsChecked first instantiates the scanner prefab.
	/// </summary>
	private QRCodeEncodeController QREncodeController;
	private QRCodeDecodeController QRDecodeController;
	/// <summary>
	/// Stays null until the first camera scan, and that null check is what decides whether the
	/// scanner prefab still has to be created.
	/// </summary>
	private GameObject DeviceCamera;
	private GameObject QRScannerGUI;
	/// <summary>
	/// Last texture delivered by QREncodeFinished; in Supersonics mode the capture coroutine saves
	/// it to the gallery as a second image next to the card.
	/// </summary>
	private Texture2D QRCodeTexture;
	private GameObject BackgroundContainer;
    private GameObject LevelCard;
    private GameObject LevelCardBackground;
    private UITexture LevelCardQRCodeUITexture;
    private LevelStarsContainer Stars;
    private GameObject ButtonsPanel;
    private UISprite WhiteBackground;
    private UIInput LevelNameInput;
    /// <summary>
    /// The welcome dialog callbacks compare the pressed button against the literal "Later", so
    /// changing this text changes which choice ends the tutorial.
    /// </summary>
    private static string[] WELCOME_DIALOG_OPTIONS = new string[] { "Next", "Later" };

    public NoteToggleWidget NoteToggleWidgetSpacePrototype;
    public NoteToggleWidget NoteToggleWidgetLinePrototype;
    public bool DraggingActiveValue;
	/// <summary>
	/// Awake adds exactly the Natural, Sharp and Flat keys and then indexes these dictionaries with
	/// every AccidentalType value, so any further enum value would throw KeyNotFoundException
	/// there.
	/// </summary>
	public Dictionary<AccidentalType, NoteClusterWidget> TrebleWidgets;
	public Dictionary<AccidentalType, NoteClusterWidget> BassWidgets;
    /// <summary>
    /// The single level being edited. Awake hands each widget this config's cluster for its clef
    /// and accidental, and Refresh, ActivateLevel and ApplyLevelURL all read or write it.
    /// </summary>
    public LevelConfig CustomLevelConfig;
    /// <summary>
    /// Set by outside code to suppress the welcome tutorial for one opening; ShowEditor resets it
    /// to false whenever it does not show the tutorial.
    /// </summary>
    public bool SkipTutorialOverride;

    // Delays QR code updates slightly to prevent thrashing when making lots of changes in a short time (e.g. drag selecting notes)
    public float UpdateCountdown;
	private const string PHOTO_LIBRARY_NAME = "Photo Gallery";

    /// <summary>
    /// CaptureLevelCardImage records one of these for the coroutine: PhotoLibrary saves to the
    /// gallery, Email builds a mail composer, and Message, Facebook and Other share through a
    /// generic share sheet.
    /// </summary>
    public enum ShareMethod { PhotoLibrary, Message, Email, Facebook, Other }

    /// <summary>
    /// Only ApplyLevelURL sets Supersonics, and nothing in this class sets it back to None.
    /// </summary>
    public enum SpecialMode { None, Supersonics }

    public SpecialMode ActiveSpecialMode = SpecialMode.None;

    private GameObject SupersonicsIcon;

    /// <summary>
    /// Written by CaptureLevelCardImage and read by the capture coroutine only after a frame wait,
    /// so the choice has to be stored rather than passed straight through.
    /// </summary>
    private ShareMethod _currentShareMethod = ShareMethod.Other;

    /// <summary>
    /// Protected so other code cannot create instances with new.
    /// </summary>
    protected LevelEditorManager() {}

    /// <summary>
    /// Resolves every scene reference, subscribes to the QR encoder, builds the empty config, wires
    /// the widgets to it and restores the last activated level code. Start relies on all of this
    /// having run.
    /// </summary>
    private void Awake()
    {
		GrandStaffGame = GameObject.Find("GrandStaff-Game");
        LevelDesignerWindow = GameObject.Find("Window-LevelDesigner");

		RepsButtonLabel = GameObject.Find("Button-Reps/RepsLabel").GetComponent<UILabel>();
        ScanToPlayLabel = GameObject.Find("LevelCardBackground/ScanToPlay").GetComponent<UILabel>();

        QREncodeController = GameObject.Find("QRCodeEncodeController").GetComponent<QRCodeEncodeController>();
        // Subscribing here means every later Encode call, including the one from the first
        // Refresh, reports to QREncodeFinished.
        QREncodeController.onQREncodeFinished += QREncodeFinished;

        LevelCard = GameObject.Find("Window-LevelDesigner/LevelCard");
        LevelCardBackground = GameObject.Find("Window-LevelDesigner/LevelCardBackground");
        LevelCardQRCodeUITexture = GameObject.Find("Window-LevelDesigner/LevelCard/QRCode").GetComponent<UITexture>();
        Stars = LevelCard.transform.Find("LevelBox").GetComponent<LevelStarsContainer>();
        ButtonsPanel = GameObject.Find("Window-LevelDesigner/ButtonsPanel");
        WhiteBackground = GameObject.Find("Window-LevelDesigner/WhiteBackground").GetComponent<UISprite>();
        LevelNameInput = GameObject.Find("LevelCardNameBox/LevelCardName").GetComponent<UIInput>();
        // Losing focus also submits the name, so typing a title and tapping elsewhere is enough to
        // commit it.
        LevelNameInput.submitOnUnselect = true;

        QRScannerGUI = GameObject.Find("QRScannerGUI");

        BackgroundContainer = GameObject.Find("BackgroundContainer");

        NoteToggleWidgetSpacePrototype = (NoteToggleWidget)Resources.Load("LevelEditor/NoteToggleWidgetSpace", typeof(NoteToggleWidget));
        NoteToggleWidgetLinePrototype = (NoteToggleWidget)Resources.Load("LevelEditor/NoteToggleWidgetLine", typeof(NoteToggleWidget));

        // Level number 0 matches the SelectLevel(0, ClefType.Both) call in ActivateLevel.
        CustomLevelConfig = new LevelConfig();
        CustomLevelConfig.LevelNum = 0;

        TrebleWidgets = new Dictionary<AccidentalType, NoteClusterWidget>();
        TrebleWidgets.Add(AccidentalType.Natural, GameObject.Find("TrebleNaturals").GetComponent<NoteClusterWidget>());
        TrebleWidgets.Add(AccidentalType.Sharp, GameObject.Find("TrebleSharps").GetComponent<NoteClusterWidget>());
        TrebleWidgets.Add(AccidentalType.Flat, GameObject.Find("TrebleFlats").GetComponent<NoteClusterWidget>());

        BassWidgets = new Dictionary<AccidentalType, NoteClusterWidget>();
        BassWidgets.Add(AccidentalType.Natural, GameObject.Find("BassNaturals").GetComponent<NoteClusterWidget>());
        BassWidgets.Add(AccidentalType.Sharp, GameObject.Find("BassSharps").GetComponent<NoteClusterWidget>());
        BassWidgets.Add(AccidentalType.Flat, GameObject.Find("BassFlats").GetComponent<NoteClusterWidget>());

        // Gives each of the six widgets the config cluster for its clef and accidental, so
        // toggling notes on a widget acts on CustomLevelConfig.
        foreach (AccidentalType accidental in System.Enum.GetValues(typeof(AccidentalType)))
        {
            TrebleWidgets[accidental].NoteCluster = CustomLevelConfig.TrebleNoteClusters[accidental];
            BassWidgets[accidental].NoteCluster = CustomLevelConfig.BassNoteClusters[accidental];
        }

        // ActivateLevel stores this key, so reopening the app restores the last level that was
        // played rather than an empty card.
        CustomLevelConfig.LevelCode = PlayerPrefs.GetString("current-levelcode", string.Empty);

        SupersonicsIcon = GameObject.Find("LevelCard/SupersonicsIcon");
        // Hidden until a Supersonics mode link is applied in ApplyLevelURL.
        SupersonicsIcon.SetActive(false);
    }

    private void Start()
	{
		// These objects are hidden only now, after Awake, because GameObject.Find does not locate
		// inactive objects.
		LevelDesignerWindow.SetActive(false);
        QRScannerGUI.SetActive(false);
		// The ShareMenu reports the user's choice through this event, and
		// SendLevelCardDialogResult routes it to saving, the clipboard or sharing.
		Singleton<ShareMenu>.Instance.DialogClosed += SendLevelCardDialogResult;

        // Adjust the proportion of the level card reserved for the App logo
        float logoRatio = RemoteSettings.GetFloat("QRCodeNoteRushLogoRatio", 0.15f);
        QREncodeController.e_EmbedLogoRatio = logoRatio;
        // A remote ratio of 0 (anything below 0.001) also clears the logo texture, so the QR code
        // is encoded with no logo; the default of 0.15 keeps it.
        if (logoRatio < 0.001f) {
            QREncodeController.e_QRLogoTex = null;
        }
    }
	
	/// <summary>
	/// Debounce for UpdateQRCodeDelayed. With a countdown of 0.2 and frames of about 0.016 s, the
	/// countdown crosses zero on roughly the thirteenth frame and UpdateQRCode runs once; any call
	/// in between resets it to 0.2.
	/// </summary>
	private void Update()
	{
		if (UpdateCountdown > 0f)
		{
            UpdateCountdown -= Time.deltaTime;
			if (UpdateCountdown <= 0f)
			{
				UpdateQRCode();
			}
		}
	}

	/// <summary>
	/// Setting true activates the window and runs ShowEditor (counter, analytics, Refresh, possible
	/// tutorial). Setting false also closes the share menu so it cannot stay over another view.
	/// </summary>
	public bool Visible { 
        get { return LevelDesignerWindow.activeSelf; }
        set { 
            LevelDesignerWindow.SetActive(value);
            if (value) {
                ShowEditor();
            }
            else {
                Singleton<ShareMenu>.Instance.Visible = false;
            }
        }
    }

    /// <summary>
    /// True from a successful camera start until StopScan. BackButtonPressed uses it so that the
    /// back action first closes the scanner.
    /// </summary>
    private bool _cameraActive = false;
    public bool CameraActive {
        get { return _cameraActive; }
    }
	
	// ----------------- Editor Window -----------------------------

	public void ShowEditor()
    {
        // The count from before this opening is used both for analytics and for the tutorial
        // check, while the stored value already includes this opening.
        int editorCountPrevious = PlayerPrefs.GetInt("counter-showLevelDesigner", 0);
        PlayerPrefs.SetInt("counter-showLevelDesigner", editorCountPrevious + 1);

        if (!Debug.isDebugBuild)
        {
            Analytics.Analytics.CustomEvent("ShowLevelDesigner", new Dictionary<string, object>()
            {
                {"counter-showLevelDesigner", editorCountPrevious},
                {"flag-dismissedLevelDesignerWelcome", PlayerPrefs.GetInt("flag-dismissedLevelDesignerWelcome", 0)}
            });
        }

        Refresh();

        // The welcome appears only while it has not been dismissed and on the first six openings
        // (stored counts 0 to 5). For example, the seventh opening reads 6 and skips it.
        if (PlayerPrefs.GetInt("flag-dismissedLevelDesignerWelcome", 0) == 0 && editorCountPrevious < 6 && !SkipTutorialOverride)
        {
            ShowLevelDesignerWelcome();
        }
        else
        {
            // The override lasts one opening, so it is cleared whenever the tutorial is not shown.
            SkipTutorialOverride = false;
        }
    }

    /// <summary>
    /// Sets the config's LevelCode back to the value ActivateLevel last stored, then returns to
    /// level selection with the game staff visible again.
    /// </summary>
    public void CloseEditor() {
		Singleton<OuterGameLoop>.Instance.PlayMenuClick();
        CustomLevelConfig.LevelCode = PlayerPrefs.GetString("current-levelcode", string.Empty);
		GrandStaffGame.SetActive(true);
        Singleton<ViewManager>.Instance.CurrentView = Singleton<LevelSelectionWindow>.Instance;
    }
	/// <summary>
	/// Plays the designed level only when the config is valid. Otherwise it shows an alert, which
	/// asks for at least two notes, and leaves the editor open.
	/// </summary>
	public void ActivateLevel()
	{
		if (!CustomLevelConfig.IsValid())
		{
			Singleton<OuterGameLoop>.Instance.PlayDeactivateSelection();
			NPBinding.UI.ShowAlertDialogWithSingleButton(
				"Please Choose More Notes",
				"Please select at least 2 notes to drill.",
				"OK", null);
		}
		else
		{
            if (!Debug.isDebugBuild)
            {
                Analytics.Analytics.CustomEvent("LevelDesignerActivateLevel", new Dictionary<string, object>() {
                    {"levelCode", CustomLevelConfig.LevelCodeCanonical},
                    {"numNotes", CustomLevelConfig.NotesCountByAccidental(null)},
                    {"numNaturals", CustomLevelConfig.NotesCountByAccidental(AccidentalType.Natural)},
                    {"numSharps", CustomLevelConfig.NotesCountByAccidental(AccidentalType.Sharp)},
                    {"numFlats", CustomLevelConfig.NotesCountByAccidental(AccidentalType.Flat)},
                    {"reps", CustomLevelConfig.Reps}
                });
            }

            Debug.Log("numNotes " + CustomLevelConfig.NotesCountByAccidental(null));
            Debug.Log("numNaturals " + CustomLevelConfig.NotesCountByAccidental(AccidentalType.Natural));
            Debug.Log("numSharps " + CustomLevelConfig.NotesCountByAccidental(AccidentalType.Sharp));
            Debug.Log("numFlats " + CustomLevelConfig.NotesCountByAccidental(AccidentalType.Flat));

            // The code is stored before the level starts so that Awake on the next launch and
            // CloseEditor can restore it.
            PlayerPrefs.SetString("current-levelcode", CustomLevelConfig.LevelCode);
			LevelDesignerWindow.SetActive(false);
			GrandStaffGame.SetActive(true);
			Singleton<OuterGameLoop>.Instance.SelectLevel(0, ClefType.Both);
		}
	}
	/// <summary>
	/// Called for rapid edits such as drag selection. Only the first call in a burst (countdown
	/// already at or below 0) blanks the stars and QR image; later calls just push the re-encode
	/// back.
	/// </summary>
	public void UpdateQRCodeDelayed()
	{
		if (UpdateCountdown <= 0f)
        {
            Stars.UpdateDisplay(null, ClefType.Both);
            LevelCardQRCodeUITexture.mainTexture = Texture2D.whiteTexture;
        }
		// Restarting the countdown on every call means a burst of edits ending at time t encodes
		// once, about 0.2 s after t.
		UpdateCountdown = 0.2f;
	}
	/// <summary>
	/// Blanks the score stars and shows a white QR image right away, then starts encoding.
	/// QREncodeFinished puts back both the stars and the new texture.
	/// </summary>
	public void UpdateQRCode()
	{
        Stars.UpdateDisplay(null, ClefType.Both);
        LevelCardQRCodeUITexture.mainTexture = Texture2D.whiteTexture;
        UpdateQRCodeThreadJob();
    }

    /// <summary>
    /// The encoded texture is not returned here; it arrives through the onQREncodeFinished
    /// subscription made in Awake.
    /// </summary>
    private void UpdateQRCodeThreadJob()
    {
        string levelUrl = CustomLevelConfig.LevelURL;
        QREncodeController.Encode(levelUrl);
    }

	/// <summary>
	/// Only gallery saves ask for the external storage permission. If it is missing, the grant
	/// dialog's result resumes the flow in CaptureLevelCardImagePermissionsChecked.
	/// </summary>
	public void CaptureLevelCardImage(ShareMethod destination) {
        _currentShareMethod = destination;

        if (destination == ShareMethod.PhotoLibrary && !PermissionGranterUnity.IsPermissionGranted("android.permission.WRITE_EXTERNAL_STORAGE")) {
            PermissionGranterUnity.GrantPermission("android.permission.WRITE_EXTERNAL_STORAGE", CaptureLevelCardImagePermissionsChecked);
            return;
        }
        // Needs no permission or already has it, so the permission step is skipped by passing a
        // granted result.
        CaptureLevelCardImagePermissionsChecked(string.Empty, true);
	}

    /// <summary>
    /// Starts the capture coroutine when permission was granted; a refusal is only logged, and no
    /// dialog tells the user.
    /// </summary>
    public void CaptureLevelCardImagePermissionsChecked(string permission, bool result) {
        if (result) {
            StartCoroutine(CaptureLevelCardImageCoroutine());
        }
        else {
            Debug.Log("Permission failed - " + permission);
        }
    }

    /// <summary>
    /// Renders the level card off screen into a texture, then either saves it or hands it to a
    /// share view. Before the render it hides the editor-only UI and shows the card-only UI, and it
    /// undoes both afterwards.
    /// </summary>
    public IEnumerator CaptureLevelCardImageCoroutine() {
        Debug.Log("CaptureLevelCardImageCoroutine()");

        // With a multiplier of 2, the output texture is 1500 by 2384 pixels while the render
        // target below is 1500 by 2668; only the card rectangle found by BoundsToCameraRect is
        // copied into the texture.
        int resolutionMultiplier = 2;
        int resWidth = 750 * resolutionMultiplier;
        int resHeight = 1192 * resolutionMultiplier;

        Camera rtcamera = GameObject.Find("Camera").GetComponent<Camera>();
        RenderTexture rt = new RenderTexture(750*resolutionMultiplier, 1334*resolutionMultiplier, 24);
        rtcamera.targetTexture = rt;
        Texture2D tex = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);

        // adjust camera rectangle
        UIRoot uiRoot = GameObject.Find("UI Root").GetComponent<UIRoot>();
        // Turns off width fitting and rescales the UI at once, so the layout matches the render
        // target instead of the device screen.
        uiRoot.fitWidth = false;
        uiRoot.UpdateScale(true);

        // Hides the buttons, clears the score stars (a null config), and shows the white backing
        // and scan prompt that exist only on the exported card.
        ButtonsPanel.SetActive(false);
        Stars.UpdateDisplay(null, ClefType.Both);  // Removes score so it doesn't show up in the card
        WhiteBackground.enabled = true;
        ScanToPlayLabel.enabled = true;

        // Waiting to the end of the frame lets the UI changes above take effect before the camera
        // renders.
        yield return new WaitForEndOfFrame();
        // Renders into the render texture explicitly and makes it active, because ReadPixels reads
        // from the active render texture.
        rtcamera.Render();
        RenderTexture.active = rt;
        Rect r = BoundsToCameraRect(LevelCardBackground, rtcamera);

        tex.ReadPixels(r, 0, 0);
        // The camera's target is cleared before the render texture is destroyed, so the camera
        // goes back to drawing to the screen.
        rtcamera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        bool justQRCode = (ActiveSpecialMode == SpecialMode.Supersonics);

        // Encode texture into PNG
        switch (_currentShareMethod) {
            case ShareMethod.PhotoLibrary:
                // In the editor, PNG files are written instead. The Screenshots folder one level
                // above Assets must already exist, because WriteAllBytes does not create
                // directories.
                if (Application.isEditor) {
                    var bytes1 = tex.EncodeToPNG();
                    System.IO.File.WriteAllBytes(
                        Application.dataPath + "/../Screenshots/levelcard-" + System.DateTime.Now.ToString("yy-MM-dd_HH-mm-ss") + ".png",
                        bytes1);
                    if (justQRCode) {
                        var bytes2 = QRCodeTexture.EncodeToPNG();
                        System.IO.File.WriteAllBytes(
                            Application.dataPath + "/../Screenshots/levelcard-" + System.DateTime.Now.ToString("yy-MM-dd_HH-mm-ss") + "-qr.png",
                            bytes2);

                    }
                    Debug.Log("Saved to: " + Application.dataPath + "/../Screenshots/");
                }
                else {
                    // Native Binding to image library
                    Debug.Log("NPBinding.MediaLibrary.SaveImageToGallery()");
                    NPBinding.MediaLibrary.SaveImageToGallery(tex, SaveComplete);
                    if (justQRCode) {
                        // In Supersonics mode the bare QR texture is saved as a second image. Each
                        // save reports separately to SaveComplete, so two result dialogs can
                        // appear.
                        NPBinding.MediaLibrary.SaveImageToGallery(QRCodeTexture, SaveComplete);
                    }
                }
                break;
            case ShareMethod.Message:
            case ShareMethod.Email:
            case ShareMethod.Facebook:
            case ShareMethod.Other:
                // The message includes the level URL, so a recipient can open the level from the
                // link without scanning the attached image.
                string shareMessage = "Practise reading the notes on this Level Card by scanning it into Note Rush, or just tap the following link! " + CustomLevelConfig.LevelURL;
                IShareView shareView;
                // Only Email gets a mail composer, with the level name in its subject; Message,
                // Facebook and Other all fall to the default share sheet.
                switch (_currentShareMethod) {
                    case ShareMethod.Email:
                        MailShareComposer mailshare = new MailShareComposer();
                        mailshare.Subject = "Note Rush Level Card: " + CustomLevelConfig.LevelName;
                        mailshare.Body = shareMessage;
                        mailshare.AttachImage(tex);
                        shareView = mailshare;
                        break;
                    default:
                        ShareSheet sheet = new ShareSheet();
                        sheet.Text = shareMessage;
                        sheet.AttachImage(tex);
                        shareView = sheet;
                        break;
                }
                // Anchors the share popover at the last touch, on devices that present it as a
                // popover.
                NPBinding.UI.SetPopoverPointAtLastTouchPosition();
                NPBinding.Sharing.ShowView(shareView, SendComplete);

                break;
        }
        // The share and save calls take the captured texture up front, so it is released and the
        // editor UI restored straight away, even while a native dialog is still open.
        Destroy(tex);
        ButtonsPanel.SetActive(true);
        Stars.UpdateDisplay(CustomLevelConfig, ClefType.Both);  // Restores score
        WhiteBackground.enabled = false;
        ScanToPlayLabel.enabled = false;

        // restore camera scaling
        uiRoot.fitWidth = true;

        yield return null;
    }

    /// <summary>
    /// Converts a widget's bounds into a pixel rectangle in the rendering camera. For example, a
    /// top-left corner at (100, 900) and a bottom-right at (700, 100) give Rect(100, 100, 600,
    /// 800), with x and y taken from the left and bottom edges.
    /// </summary>
    public Rect BoundsToCameraRect(GameObject go, Camera renderingCamera) {
        // Calculate bounds of the go instance (including children widgets in the case of QRCode)
        Bounds widgetBounds = NGUIMath.CalculateAbsoluteWidgetBounds(go.transform);
        // Need to take into account that the editor camera object is not at the origin, which throws things off
        Vector3 adjustedCenter = transform.InverseTransformPoint(widgetBounds.center);
        Debug.Log("bounds: " + widgetBounds);
        Debug.Log("center: " + adjustedCenter);

        // Transform local coordinates to Unity world coordinates then into pixel coordinates
        Vector3 topLeftPix = renderingCamera.WorldToScreenPoint(transform.TransformPoint(adjustedCenter + new Vector3(-widgetBounds.extents.x, widgetBounds.extents.y, 0f)));
        Vector3 bottomRightPix = renderingCamera.WorldToScreenPoint(transform.TransformPoint(adjustedCenter + new Vector3(widgetBounds.extents.x, -widgetBounds.extents.y, 0f)));

        Debug.Log("BoundsToScreenRect: " + topLeftPix + ", " + bottomRightPix);

        // Rect coordinates are from topleft otherwise we would just return an NGUIMath.BoundsToScreenRect(bounds) rect
        return new Rect(topLeftPix.x, bottomRightPix.y, bottomRightPix.x - topLeftPix.x, topLeftPix.y - bottomRightPix.y);
    }

    /// <summary>
    /// Once true, SendLevelCard opens the share menu without the passcode prompt for the rest of
    /// this run; debug builds always set it.
    /// </summary>
    private bool unlockForSession = false;

    /// <summary>
    /// Shows a parental gate before the share menu. The user has to type a random three-digit code
    /// that is shown spelled out as words.
    /// </summary>
    public void SendLevelCard()
    {
		Singleton<OuterGameLoop>.Instance.PlayMenuClick();
        if (Debug.isDebugBuild)
        {
            unlockForSession = true;
        }

        if (!unlockForSession)
        {
            // Random.Range with int arguments excludes its maximum, so the code is 100 to 998. For
            // example, 472 gives "four seven two" from 472/100=4, (472/10)%10=7 and 472%10=2.
            parentalGatePasscode = Random.Range(100, 999);
            string[] wordList = new string[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };
            string code = wordList[parentalGatePasscode / 100] + " " + wordList[(parentalGatePasscode / 10) % 10] + " " + wordList[parentalGatePasscode % 10];

            // SendLevelCardParentalGateResult tells the buttons apart by their text, so these
            // labels must match the strings compared there.
            NPBinding.UI.ShowSingleFieldPromptDialogWithPlainText("Parent/Teacher Access Only", "To prevent children accessing sharing features without permission, please enter the following digits to continue (no spaces):\n\n" + code,
                string.Empty,
                new string[] { "Continue", "Unlock for Session", "Cancel" },
                SendLevelCardParentalGateResult);
        }
        else
        {
            Singleton<ShareMenu>.Instance.Visible = true;
        }
    }

    /// <summary>
    /// Kept between the prompt and its callback; each call to SendLevelCard overwrites it.
    /// </summary>
    int parentalGatePasscode;

    /// <summary>
    /// Any button but Cancel checks the input as an exact string match: "472" passes, while "4 7 2"
    /// or " 472" fail. Unlock for Session only takes effect when the code is correct.
    /// </summary>
    public void SendLevelCardParentalGateResult(string button, string textInput)
    {
        if (button != "Cancel")
        {
            if (textInput == parentalGatePasscode.ToString())
            {
                Singleton<ShareMenu>.Instance.Visible = true;
                if (button == "Unlock for Session")
                {
                    unlockForSession = true;
                }
            }
            else
            {
                NPBinding.UI.ShowAlertDialogWithSingleButton(
                    "Incorrect Code",
                    "Sorry, incorrect code entered.",
                    "OK", null);
            }
        }
    }

    /// <summary>
    /// Routes the ShareMenu choice. Photo Library and Email go through image capture, Clipboard
    /// copies only the URL, Other opens the share sheet, and None does nothing.
    /// </summary>
    public void SendLevelCardDialogResult(ShareMenu.ShareOption choice)
    {
		Singleton<OuterGameLoop>.Instance.PlayMenuClick();
        switch (choice)
        {
            case ShareMenu.ShareOption.PhotoLibrary:
                SaveLevelCard();
                break;
            case ShareMenu.ShareOption.Clipboard:
                UniPasteBoard.SetClipBoardString(CustomLevelConfig.LevelURL);
                NPBinding.UI.ShowAlertDialogWithSingleButton(
                "Level Card Link Copied to Clipboard",
                "Switch to another app and paste the link. Tapping the link will launch Note Rush and restore the Level Card.",
                "OK", null);
                break;
            case ShareMenu.ShareOption.Email:
                CaptureLevelCardImage(ShareMethod.Email);
                break;
            case ShareMenu.ShareOption.Other:
                SendLevelCardOther();
                break;
            case ShareMenu.ShareOption.None:
                // They cancelled so do nothing
                break;
        }
    }

    /// <summary>
    /// The capture coroutine only starts here and finishes after a frame, so the analytics event is
    /// sent before any share view appears.
    /// </summary>
    public void SendLevelCardOther() {
        CaptureLevelCardImage(ShareMethod.Other);
        if (!Debug.isDebugBuild)
        {
            Analytics.Analytics.CustomEvent("SendLevelCardClicked", new Dictionary<string, object>());
        }
    }

	/// <summary>
	/// Asks for a gallery save through the storage permission check. The result dialog comes later
	/// from SaveComplete.
	/// </summary>
	public void SaveLevelCard()
	{
        Singleton<OuterGameLoop>.Instance.PlayMenuClick();
        CaptureLevelCardImage(ShareMethod.PhotoLibrary);
		if (!Debug.isDebugBuild)
		{
			Analytics.Analytics.CustomEvent("SaveLevelCardClicked", new Dictionary<string, object>());
		}
        Debug.Log("Saving Level Card: " + CustomLevelConfig.LevelURL);
	}

	// ------------- Image Capture Callbacks -----------------

	public void SaveComplete (bool success)
	{
		if (success)
		{
			Singleton<OuterGameLoop>.Instance.PlayActivateSelection();
			NPBinding.UI.ShowAlertDialogWithSingleButton(
				"Saved to Photo Gallery",
				"The Level Card has been saved to your Photo Gallery.",
				"OK", null);

			if (!Debug.isDebugBuild)
			{
				Analytics.Analytics.CustomEvent("SaveLevelCardSuccess", new Dictionary<string, object>());
			}
		}
		else
		{
			Singleton<OuterGameLoop>.Instance.PlayDeactivateSelection();
			NPBinding.UI.ShowAlertDialogWithSingleButton(
				"Save Failed",
				"There was an unknown problem saving the Level Card to your Photo Gallery. Please check permission settings.",
				"OK", null);
		}
	}
	
	/// <summary>
	/// Share completion callback; the result is only logged and drives no state.
	/// </summary>
	public void SendComplete (eShareResult result)
	{
		Debug.Log("SendComplete");
	}

	// ------------- QR Scanner Callbacks -----------------
	
	public void ScanLevelCode() {
		Singleton<OuterGameLoop>.Instance.PlayMenuClick();
        // Check permissions for camera
        if (!PermissionGranterUnity.IsPermissionGranted("android.permission.CAMERA")) {
            PermissionGranterUnity.GrantPermission("android.permission.CAMERA", ScanLevelCodePermissionsChecked);
            return;
        }
        ScanLevelCodePermissionsChecked(string.Empty, true);

	}

    /// <summary>
    /// On the first grant this instantiates the scanner prefab and subscribes to its decoder. Later
    /// scans reuse both, so the decoder subscription is made only once.
    /// </summary>
    public void ScanLevelCodePermissionsChecked(string permission, bool result) {
        if (result) {
            if (DeviceCamera == null)
            {
                Instantiate(Resources.Load("QRCodeScanner"));
                QRDecodeController = GameObject.Find("QRCodeDecodeController").GetComponent<QRCodeDecodeController>();
                QRDecodeController.onQRScanFinished += QRScanFinished;
                DeviceCamera = GameObject.Find("DeviceCamera");
            }

            // The game staff, background and designer window are hidden while the camera feed
            // shows; StopScan restores all three.
            GrandStaffGame.SetActive(false);
            DeviceCamera.SetActive(true); // DeviceCamera is actually expensive to create so never destroy it
            QRDecodeController.StartWork();

            QRScannerGUI.SetActive(true);
            BackgroundContainer.SetActive(false);
            LevelDesignerWindow.SetActive(false);

            _cameraActive = true;

            if (!Debug.isDebugBuild)
            {
                Analytics.Analytics.CustomEvent("ScanLevelCodeClicked", new Dictionary<string, object>());
            }
        }
        else {
            // On denial the editor stays as it was, and the alert points the user to system
            // settings.
            NPBinding.UI.ShowAlertDialogWithSingleButton(
                "Camera Permission Denied",
                "Note Rush needs permission to access the camera in order to scan Level Cards. Please check permissions in the Settings app.",
                "OK", null);

        }
    }

    /// <summary>
    /// Undoes the scan setup and reopens the designer window. It relies on a scan having started
    /// before, because the decoder and camera are null until then.
    /// </summary>
    public void StopScan()
	{
		Singleton<OuterGameLoop>.Instance.PlayMenuClick();
        QRDecodeController.StopWork();
		DeviceCamera.SetActive(false);
		
		QRScannerGUI.SetActive(false);
		GrandStaffGame.SetActive(true);
		BackgroundContainer.SetActive(true);
        LevelDesignerWindow.SetActive(true);
        _cameraActive = false;

    }
    
    // ------------- Photo Library Callbacks -----------------

    public void ScanFromImage()
    {
        const string warningText = "This function allows you to open Level Cards that have been previously saved to your photo library.";
        if (PlayerPrefs.GetInt("counter-scanfromimage", 0) == 0) {
            NPBinding.UI.ShowAlertDialogWithMultipleButtons("Open from Photo Gallery", warningText, new string[] { "Got it!", "Cancel" }, ScanFromImage2);
        }
        else {
            ScanFromImage2(string.Empty);
        }
    }

    /// <summary>
    /// Continues after the explanation dialog, or directly. Cancel returns before the counter is
    /// increased, so the explanation shows again next time.
    /// </summary>
    public void ScanFromImage2(string buttonPressed)
    {
        if (buttonPressed == "Cancel") {
            return;
        }
        // auto-dismiss this in the future if they've seen it a few times already
        PlayerPrefs.SetInt("counter-scanfromimage", PlayerPrefs.GetInt("counter-scanfromimage", 0) + 1);

        if (!Debug.isDebugBuild)
        {
            Analytics.Analytics.CustomEvent("ScanFromImage", new Dictionary<string, object>()
            {
                {"counter-scanfromimage", PlayerPrefs.GetInt("counter-scanfromimage", 0)}
            });
        }

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.MediaLibrary.SetAllowsImageEditing(false);
        // Opens the album picker, and the chosen image arrives in PickImageFinished.
        NPBinding.MediaLibrary.PickImage(eImageSource.ALBUM, 1f, PickImageFinished);
        Singleton<OuterGameLoop>.Instance.PlayMenuClick();
    }

    /// <summary>
    /// Clearing is confirmed first; only the "Clear" button in ClearLevelDialogResult empties the
    /// notes.
    /// </summary>
    public void ClearLevel()
	{
		Singleton<OuterGameLoop>.Instance.PlayMenuClick();
        NPBinding.UI.ShowAlertDialogWithMultipleButtons("Clear Notes?", "Are you sure you want to clear all note selections?",
            new string[] { "Cancel", "Clear" }, ClearLevelDialogResult);
	}

    /// <summary>
    /// Any choice but "Clear" leaves the notes alone. After clearing, Refresh updates the widgets
    /// and re-encodes the card.
    /// </summary>
    public void ClearLevelDialogResult(string choice)
    {
        if (choice == "Clear")
        {
            Singleton<OuterGameLoop>.Instance.PlayExit();
            CustomLevelConfig.ClearNotes();
            Refresh();
        }
	}

    /// <summary>
    /// Cycles the repetitions 1, 2, 3, 5, 8 and back to 1. A value outside the cycle moves to the
    /// next step: 4 becomes 5, 6 becomes 8, and 9 becomes 1.
    /// </summary>
    public void CycleRepsMultiplier()
    {
		Singleton<OuterGameLoop>.Instance.PlayMenuClick();
		int currentReps = CustomLevelConfig.Reps;

        if (currentReps < 3)
        {
            currentReps++;
        }
        else if (currentReps < 5)
        {
            currentReps = 5;
        }
        else if (currentReps < 8)
        {
            currentReps = 8;
        }
        else
        {
            currentReps = 1;
        }
        CustomLevelConfig.Reps = currentReps;
        Refresh();
    }

	// ------------- Main Updaters -----------------

	public void Refresh()
	{
        foreach (var widget in TrebleWidgets.Values)
        {
            widget.UpdateActive(false);
        }
        foreach (var widget in BassWidgets.Values)
        {
            widget.UpdateActive(false);
        }

        RepsButtonLabel.text = CustomLevelConfig.Reps.ToString();
        LevelNameInput.value = CustomLevelConfig.LevelName;
        UpdateQRCode();
	}

	// Callback function for QREncodeController
	void QREncodeFinished(Texture2D tex){
		if (tex == null){
			return;
		}

        if (Application.isEditor) {
			var bytes = tex.EncodeToPNG();
			// Editor-only debug copy of each encoded QR; this also needs the Screenshots folder to
			// exist.
			System.IO.File.WriteAllBytes(Application.dataPath + "/../Screenshots/qrcode-" + System.DateTime.Now.ToString("MM-dd_HH-mm-ss") + ".png", bytes);
		}
	
		QRCodeTexture = tex; // Needed for renderToScreenshot two-texture capture
		LevelCardQRCodeUITexture.mainTexture = tex;
		// The stars are drawn only once the new QR is in place, to match the config it encodes.
		Stars.UpdateDisplay(CustomLevelConfig, ClefType.Both);

}

	// Callback function for QRDecodeController
	void QRScanFinished(string resultStr)
	{
		StopScan();
        ApplyLevelURL(resultStr, "ScanLevelCodeCamera");
	}

    /// <summary>
    /// Only SELECTED and FAILED are handled; any other reason does nothing.
    /// </summary>
    private void PickImageFinished(ePickImageFinishReason _reason, Texture2D _image)
    {
        Debug.Log("Reason = " + _reason);
        Debug.Log("Texture = " + _image);

        switch (_reason)
        {
            case ePickImageFinishReason.SELECTED:
                {
                    // If the decode yields null, the first Replace call in ApplyLevelURL throws
                    // and the general catch there shows the unknown-error dialog.
                    string url = QRCodeDecodeController.DecodeByStaticPic(_image);
                    Debug.Log("url = " + url);

                    ApplyLevelURL(url, "ScanLevelCodeImage");
                }
                break;

            case ePickImageFinishReason.FAILED:
                Singleton<OuterGameLoop>.Instance.PlayDeactivateSelection();
                break;
        }
    }

    /// <summary>
    /// Interprets a scanned or picked string. Returns true when a level was loaded or a theme
    /// unlocked, and false for an expired theme card, the Supersonics mode link or any error, which
    /// also plays the deactivate sound.
    /// </summary>
    public bool ApplyLevelURL(string url, string source) {
        try
        {
            // Back compatibility with level cards saved back when we were http-only
            url = url.Replace("https://", "http://");

            // Support for short url redirect
            url = url.Replace("http://www.card-link.example", "http://www.level-cards.example");

            // Theme links are matched by prefix after the normalization above, so https and
            // short-link forms match too. A link with this prefix that matches none of the three
            // falls through to normal level parsing.
            if (url.StartsWith("http://www.level-cards.example/t/?"))
            {
                if (url.StartsWith("http://www.level-cards.example/t/?t=pianosafari&key=59f1d3e7-bae5-4ae1-818a-24b5bfedfe8a"))
                {
                    // A remote flag can disable this card without an update; the alert then
                    // replaces the unlock.
                    if (RemoteSettings.GetBool("theme-disable-59f1d3e7-bae5-4ae1-818a-24b5bfedfe8a", false))
                    {
                        NPBinding.UI.ShowAlertDialogWithSingleButton("Theme Card Expired!", "Sorry, the Theme Card you scanned is no longer valid.", "OK", null);
                        return false;
                    }
                    // Moves to the home screen before unlocking, so the editor is left after a
                    // theme card scan.
                    Singleton<ViewManager>.Instance.CurrentView = Singleton<HomeScreen>.Instance;
                    Singleton<OuterGameLoop>.Instance.UnlockThemeByName("Piano Safari", false);
                    if (!Debug.isDebugBuild)
                    {
                        Analytics.Analytics.CustomEvent("UnlockThemeViaScan", new Dictionary<string, object>()
                        {
                            {"themeName", "Piano Safari"}
                        });
                    }
                    return true;
                }
                else if (url.StartsWith("http://www.level-cards.example/t/?t=dinosaurs&key=2758301e-81e3-4e15-933b-91c5001567c8"))
                {
                    if (RemoteSettings.GetBool("theme-disable-2758301e-81e3-4e15-933b-91c5001567c8", false))
                    {
                        NPBinding.UI.ShowAlertDialogWithSingleButton("Theme Card Expired!", "Sorry, the Theme Card you scanned is no longer valid.", "OK", null);
                        return false;
                    }
                    Singleton<ViewManager>.Instance.CurrentView = Singleton<HomeScreen>.Instance;
                    Singleton<OuterGameLoop>.Instance.UnlockThemeByName("Dinosaurs", false);
                    if (!Debug.isDebugBuild)
                    {
                        Analytics.Analytics.CustomEvent("UnlockThemeViaScan", new Dictionary<string, object>()
                        {
                            {"themeName", "Dinosaurs"}
                        });
                    }
                    return true;
                }
                else if (url.StartsWith("http://www.level-cards.example/t/?mode=create&name=supersonics&key=robh7k0vrllm1bkx-iweyigei1366agyq"))
                {
                    // Turns on a session-only mode that embeds a tag in cards made from now on.
                    // The config is not changed; Refresh re-encodes the card, and false is
                    // returned because no level was loaded.
                    ActiveSpecialMode = SpecialMode.Supersonics;
                    SupersonicsIcon.SetActive(true);
                    Refresh();
                    NPBinding.UI.ShowAlertDialogWithSingleButton("Supersonics Mode Enabled", "Level Cards made in this mode will have a special 'Supersonics' tag embedded in them which will unlock the Supersonics theme when scanned.\n\nTo exit Supersonics mode simply force quit Note Rush and re-launch.", "OK", null);
                    return false;
                }
            }

            
            // The config parses the URL here. An ArgumentOutOfRangeException shows the
            // update-required alert, a FormatException the invalid-code alert, and any other
            // exception the unknown-error alert.
            CustomLevelConfig.LevelURL = url;
            Refresh();

            if (!Debug.isDebugBuild)
            {
                Analytics.Analytics.CustomEvent(source + "Success", new Dictionary<string, object>()
                {
                    {"numNotes", CustomLevelConfig.NotesCountByAccidental(null)},
                    {"numNaturals", CustomLevelConfig.NotesCountByAccidental(AccidentalType.Natural)},
                    {"numSharps", CustomLevelConfig.NotesCountByAccidental(AccidentalType.Sharp)},
                    {"numFlats", CustomLevelConfig.NotesCountByAccidental(AccidentalType.Flat)},
                    {"reps", CustomLevelConfig.Reps}
                });
            }
            // Supersonics theme QR code unlock
            if (url.Contains("theme=supersonics&key=9lsb2vyfr5fsurse"))
            {
                if (RemoteSettings.GetBool("theme-disable-9lsb2vyfr5fsurse", false))
                {
                    // Do the regular card scan handler
                }
                else if (Singleton<OuterGameLoop>.Instance.UnlockThemeByName("Supersonics", true))
                {
                    if (!Debug.isDebugBuild)
                    {
                        Analytics.Analytics.CustomEvent("UnlockThemeViaScan", new Dictionary<string, object>()
                        {
                            {"themeName", "Supersonics"}
                        });
                    }
                    return true;
                }
            }
            Singleton<OuterGameLoop>.Instance.PlayActivateSelection();
            return true;
        }
        catch (System.ArgumentOutOfRangeException)
        {
            NPBinding.UI.ShowAlertDialogWithSingleButton("Update Required!", "Sorry, the provided Level Card requires a newer version of Note Rush - please update!", "OK", null);
        }
        catch (System.FormatException)
        {
            NPBinding.UI.ShowAlertDialogWithSingleButton("No Valid Code Found!", "Sorry, the code provided doesn't appear to be a valid Note Rush Level Card. Please try again.", "OK", null);
        }
        catch (System.Exception)
        {
            NPBinding.UI.ShowAlertDialogWithSingleButton("Invalid Code!", "An unknown error occurred while attempting to read the code provided. Please send a copy of the code to feedback@level-cards.example so we can try to resolve the problem.", "OK", null);
        }
        // Reached only from one of the catch blocks above.
        Singleton<OuterGameLoop>.Instance.PlayDeactivateSelection();
        return false;
    }

    /// <summary>
    /// Commits the typed name and re-encodes at once, without the debounce, since a name change is
    /// a single event.
    /// </summary>
    public void EditLevelName()
    {
        CustomLevelConfig.LevelName = LevelNameInput.value;
        UpdateQRCode();
    }

    /// <summary>
    /// Back first closes the camera, then the share menu, and only then leaves the editor.
    /// </summary>
    public void BackButtonPressed() {
        if (CameraActive) {
            StopScan();
        }
        else if (Singleton<ShareMenu>.Instance.Visible) {
            Singleton<ShareMenu>.Instance.Hide();
        }
        else {
            CloseEditor();
        }

    }

    // Tutorial Dialogs

    public void ShowLevelDesignerWelcome() {
        StartCoroutine(ShowLevelDesignerWelcome1());
    }

    public IEnumerator ShowLevelDesignerWelcome1() {
        // The 0.4 s pause lets the editor open before the first dialog appears.
        yield return new WaitForSeconds(0.4f);
        string msg1 = "Create your own Level Card by tapping and dragging on the notes to make them black. Tap again to turn them off.\n\nThen tap the checkmark button to play!";
        NPBinding.UI.ShowAlertDialogWithMultipleButtons("Welcome to Level Designer!",
            msg1,
            WELCOME_DIALOG_OPTIONS,
            ShowLevelDesignerWelcome2);
        if (!Debug.isDebugBuild)
        {
            Analytics.Analytics.CustomEvent("LevelDesignerWelcome", new Dictionary<string, object>()
            {
                {"step", "Step 0"},
            });
        }
    }
    public void ShowLevelDesignerWelcome2(string buttonPressed) {

        if (!Debug.isDebugBuild)
        {
            Analytics.Analytics.CustomEvent("LevelDesignerWelcome", new Dictionary<string, object>()
            {
                {"step", "Step 1"},
                {"action", buttonPressed}
            });
        }

        if (buttonPressed == "Later") {
            return;
        }
        string msg2 = "Use the Share button to save your Level Card for later or send it to others.\n\nDon't forget to give it a name first! Just tap on the title.";
        NPBinding.UI.ShowAlertDialogWithMultipleButtons("Share Your Creations", msg2, WELCOME_DIALOG_OPTIONS, ShowLevelDesignerWelcome3);
    }
    public void ShowLevelDesignerWelcome3(string buttonPressed)
    {

        if (!Debug.isDebugBuild)
        {
            Analytics.Analytics.CustomEvent("LevelDesignerWelcome", new Dictionary<string, object>()
            {
                {"step", "Step 2"},
                {"action", buttonPressed}
            });
        }

        if (buttonPressed == "Later") {
            return;
        }
        string msg3 = "'Scan' a Level Card off another device's screen or from a print-out using your device's camera.\n\nOr tap 'Open' to load Level Cards you've previously saved to your Photo Gallery.";
        NPBinding.UI.ShowAlertDialogWithSingleButton("Scan or Open", msg3, "Got it!", ShowLevelDesignerWelcome4);
    }
    public void ShowLevelDesignerWelcome4(string buttonPressed) {

        if (!Debug.isDebugBuild)
        {
            Analytics.Analytics.CustomEvent("LevelDesignerWelcome", new Dictionary<string, object>()
            {
                {"step", "Step 3"},
                {"action", buttonPressed}
            });
        }

        // Only reaching the last step sets the flag, which stops ShowEditor from showing the
        // tutorial again.
        PlayerPrefs.SetInt("flag-dismissedLevelDesignerWelcome", 1);
    }
    }
