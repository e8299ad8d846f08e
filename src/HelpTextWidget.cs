/*
 * Pops up a two-line help banner during play and offers detection tips when tapped. Texts come
 * from remote settings with built-in fallbacks. CurrentMessage remembers which message is shown so
 * the wrong-notes tip is not re-shown while it is already up, and hiding resets to the default
 * message. Tapping opens a native dialog whose More Tips button opens a web page.
 */
using UnityEngine;
using UnityEngine.Analytics;
using VoxelBusters.NativePlugins.Demo;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins.UI;

public class HelpTextWidget : UILabelParent
{
    private UILabel HeadingLabel;
    private UILabel SubheadingLabel;
    private HelpTextMessage CurrentMessage;

    
    private void Awake()
    {
	// Both labels must exist at these child paths; Find returns null otherwise and GetComponent
	// would then throw.
	HeadingLabel = transform.Find("HelpTextLabel").GetComponent<UILabel>();
	SubheadingLabel = transform.Find("HelpTextLabel/SubheadingLabel").GetComponent<UILabel>();
    }

    public void ShowHelpText()
    {
	// Starts at 70% size and springs up to full size over 1.4 seconds with an elastic ease.
	gameObject.transform.localScale = Vector3.one * 0.7f;
	this.childrenEnabled = true;
	iTween.ScaleTo(gameObject, iTween.Hash("x",1,"y",1,"z",1,"easeType","easeOutElastic","islocal",true,"time", 1.4f));
    }

    public void HideHelpText()
    {
	this.childrenEnabled = false;
	ResetText();
    }

    private void ResetText()
    {
	CurrentMessage = HelpTextMessage.Default;
	HeadingLabel.text = RemoteSettings.GetString("HelpTextDefaultHeading", "Play the note shown on your instrument!");
	SubheadingLabel.text = RemoteSettings.GetString("HelpTextDefaultSubheading", "Not working? Try holding the note until recognized.");
    }

    public void ShowWrongNotesTipText()
    {
	// Returns early so repeated wrong notes do not restart the pop-in animation.
	if (CurrentMessage == HelpTextMessage.WrongNotes)
	    return;
	CurrentMessage = HelpTextMessage.WrongNotes;
	HeadingLabel.text = RemoteSettings.GetString("HelpTextWrongNotesHeading", "Ignore Wrong Notes?");
	SubheadingLabel.text = RemoteSettings.GetString("HelpTextWrongNotesSubheading", "Wrong note penalties can be turned off. Just tap the Settings Cog on the Home Screen.");
	ShowHelpText();
    }

    void OnClick()
    {
        UnityEngine.Analytics.Analytics.CustomEvent("HelpNoteDetectionMoreTips", new System.Collections.Generic.Dictionary<string, object>());

	NPBinding.UI.ShowAlertDialogWithMultipleButtons("Note Detection Tips", 
						    "Having trouble with note detection? Try the following:\n\n" +
						    "- Hold each note until it's detected.\n" +
						    "- Reduce background noise.\n" +
						    "- Move your device, turn it upside-down, or place on a different surface to change what the microphone hears.\n" +
						    "- Too many wrong notes being detected? Turn off wrong note penalties in Settings.\n\n" + 
						    "More tips at www.support-site.example/troubleshooting",
							new string[]{"More Tips", "OK"}, 
		 AlertDialogCompletion);
    }

    private void AlertDialogCompletion(string _buttonPressed)
    {
		// Matches by button label, so this string must stay identical to the one passed in
		// OnClick.
		if (_buttonPressed == "More Tips")
		{
			Application.OpenURL("https://www.support-site.example/troubleshooting?src=moretips");
		}
    }

    private enum HelpTextMessage {
	Default,
	WrongNotes
    }
}
