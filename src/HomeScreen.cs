/*
 * Home screen view whose Visible setter activates the object and slides the app title in with a
 * bounce, or out upward; hiding also closes the settings menu.
 */
using UnityEngine;

public class HomeScreen : Singleton<HomeScreen>, IView
{
    private GameObject AppTitle;

    protected HomeScreen() {} // guarantee this will be always a singleton only - can't use the constructor!
    
    public void Awake()
    {
	AppTitle = GameObject.Find("MainPanels/AppTitle");
    }

    public void Start()
    {
	// Places the title off-screen so the show animation in Visible slides it down into view.
	AppTitle.transform.localPosition = new Vector3(0, 800, 0);
	this.Visible = true;
    }
    	
    public bool Visible
    {
    	get
    	{
	    return this.gameObject.activeSelf;
    	}
    	set
    	{
		    this.gameObject.SetActive(value);
		    if (value)
		    {
				AppTitle.MoveTo (new Vector3 (0, 281, 0), 1f, 0f, EaseType.easeOutBounce);
			}
		    else
		    {
				AppTitle.MoveTo (new Vector3 (0, 800, 0), 0.3f, 0f, EaseType.easeInCubic);
			}
		    if (!value) Singleton<SettingsMenu>.Instance.HideSettingsMenu();
	    }
    }
}
