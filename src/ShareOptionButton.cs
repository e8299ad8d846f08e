/*
 * Passes the share option set on this button to the share menu when clicked.
 */
using UnityEngine;

public class ShareOptionButton : MonoBehaviour {

	public ShareMenu.ShareOption option;

	void Start () {
	
	}

	void OnClick () {
		ShareMenu.Instance.ButtonClicked (option);
	}

}
