/*
 * A singleton popup that announces a newly unlocked or seasonal theme. LoadTheme must run before
 * the window is made visible, because the Visible setter calls Showcase on the note that LoadTheme
 * creates. Hide stores the current year under a per-theme PlayerPrefs key and returns to the
 * previous view.
 */
using UnityEngine;
using System;

public class NewThemeWindow : Singleton<NewThemeWindow>, IView {

	//Singleton Setup
	protected NewThemeWindow () {}

	public AudioClip clipNewTheme;

	private GameObject NoteObjectContainer;
	private UILabel lblThemeName;

	private Theme newTheme;
	private UILabel titleLabel;

	private AbstractNoteObject note;

	private void Awake ()
	{
		NoteObjectContainer = GameObject.Find (gameObject.name + "/NoteObjectContainer");
		lblThemeName = GameObject.Find (gameObject.name + "/ThemeName").GetComponent<UILabel>();
		titleLabel = gameObject.transform.Find("TitleBanner/TitleLabel").GetComponent<UILabel>();
	}

	private void Start() {
		// The window hides itself on its first frame, after Awake has already cached its children.
		NewThemeWindow.Instance.gameObject.SetActive(false);
	}

	public bool Visible {
		get {
			return gameObject.activeSelf;
		}
		set {
			gameObject.SetActive(value);
			if (value) {
				note.Showcase();
			}
		}
	}

	public void LoadTheme(Theme theme) {
		newTheme = theme;
		lblThemeName.text = theme.themeName.ToUpper();
		titleLabel.text = theme.IsSeasonal ? "SEASONAL THEME!" : "THEME UNLOCKED!";

		// Destroys the previous theme's note before adding the new one, so only one note sits in
		// the container. The copy is parented with its local values kept and then centred.
		NGUITools.DestroyChildren(NoteObjectContainer.transform);
		note = Instantiate (theme.LoadNoteObject(0));
		note.transform.SetParent(NoteObjectContainer.transform, false);
		note.transform.localPosition = new Vector3 (0, 0, 0);

		OuterGameLoop.Instance.fxAudio.PlayOneShot (clipNewTheme);
	}

	public void Hide() {
		int year = DateTime.Today.Year;
		PlayerPrefs.SetInt("theme-announced-" + newTheme.themeName.ToLower(), year);
		OuterGameLoop.Instance.fxAudio.PlayOneShot (OuterGameLoop.Instance.clipMenuClick);
		ViewManager.Instance.CurrentView = ViewManager.Instance.PrevView;
	}
}
