/*
 * A hideable share dialog: choosing an option or dismissing the dialog raises DialogClosed with
 * the choice, ShareOption.None on dismissal, and then deactivates the dialog's GameObject.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class ShareMenu : Singleton<ShareMenu>, IView {

	public delegate void DialogClosedHandler(ShareOption selection);

	public enum ShareOption {
		None,
		PhotoLibrary,
		Clipboard,
		Email,
		Other
	}

	protected ShareMenu () { }

	public event DialogClosedHandler DialogClosed;

	void Start () {
		ShareMenu.Instance.Init ();
		Visible = false;
	}

	public bool Visible {
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive (value); }
	}

	public void ButtonClicked (ShareOption option) {
		// Subscribers run before the dialog hides, so they still see Visible as true.
		DialogClosed (option);
		Visible = false;
	}

	public void Hide () {
		DialogClosed (ShareOption.None);
		Visible = false;
	}



}
