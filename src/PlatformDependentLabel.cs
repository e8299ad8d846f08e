/*
 * Sets the required UILabel's text to androidLabel once, in Start, after fetching the component.
 */
using UnityEngine;


[RequireComponent(typeof(UILabel))]
public class PlatformDependentLabel : MonoBehaviour {

	public string androidLabel;
	public string iosLabel;

	private UILabel label;

	// Use this for initialization
	void Start () {
		label = GetComponent<UILabel>();

		label.text = androidLabel;
	}
}
