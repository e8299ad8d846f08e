/*
 * Picks and shows one of three microphone messages. Awake hides all three. ShowMessage hides them
 * again, then always shows the Android label on Android. On other platforms it shows the conflict
 * label when microphone authorization is already granted and the permission label when it is not,
 * and finally activates the object.
 */
using UnityEngine;

public class MicPermissionMessage : MonoBehaviour {

	private UILabel PermissionMessageIos;
	private UILabel PermissionMessageAndroid;
	private UILabel ConflictMessageIos;

	void Awake() {
		Debug.Log("in Awake");
		PermissionMessageIos = transform.Find("PermissionMsgIos").GetComponent<UILabel>();
		PermissionMessageAndroid = transform.Find("PermissionMsgAndroid").GetComponent<UILabel>();
		ConflictMessageIos = transform.Find("ConflictMsgIos").GetComponent<UILabel>();
		HideAll();
	}
	
	private void HideAll() {
		PermissionMessageIos.enabled = false;
		PermissionMessageAndroid.enabled = false;
		ConflictMessageIos.enabled = false;
	}
	
	public void ShowMessage()
	{
		Debug.Log("in ShowMessage");
		HideAll();
		if (Application.platform == RuntimePlatform.Android) {
			Debug.Log("Show Android");
			PermissionMessageAndroid.enabled = true;
		} else if (Application.HasUserAuthorization(UserAuthorization.Microphone)) {
			Debug.Log("Show iOS Conflict issue");
			ConflictMessageIos.enabled = true;
		} else {
			Debug.Log("Show iOS Permission issue");
			PermissionMessageIos.enabled = true;
		}
		
		gameObject.SetActive(true);
	}
	
	public void HideMessage()
	{
		gameObject.SetActive(false);
	}
}
