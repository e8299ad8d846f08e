/*
 * Ties a shared darkening sprite to this component's enabled state: Awake finds the overlay once,
 * then enabling or disabling this object shows or hides it.
 */
using UnityEngine;

public class DarkenWhenActive : MonoBehaviour
{
    private UISprite DarkenOverlay;

    private void Awake()
    {
	GameObject obj = GameObject.Find("DarkenOverlay");
	if (obj != null)
	{  
	    DarkenOverlay = obj.GetComponentsInChildren<UISprite>()[0];
	}
    }
    
    // Use this for initialization
    void Start () {
	
	
    }
    
    void OnEnable()
    {
	if (DarkenOverlay) DarkenOverlay.enabled = true;
    }
    
    void OnDisable()
    {
    	if (DarkenOverlay) DarkenOverlay.enabled = false;
    }
}
