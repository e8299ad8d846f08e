/*
 * Sets the required UISprite's sprite name to androidSpriteName once, in Start, fetching the
 * component there.
 */
using UnityEngine;


[RequireComponent(typeof(UISprite))]
public class PlatformDependentSprite : MonoBehaviour {

	public string androidSpriteName;
	public string iosSpriteName;

	private UISprite sprite;

	// Use this for initialization
	void Start () {
		sprite = GetComponent<UISprite>();

		sprite.spriteName = androidSpriteName;
	}
}
