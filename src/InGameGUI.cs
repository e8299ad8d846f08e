using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InGameGUI : Singleton<InGameGUI>, IView
{
    protected InGameGUI() {} // guarantee this will be always a singleton only - can't use the constructor!
    
    private void Start()
    {
	// Initialises before hiding, since the view starts inactive and only the view manager shows
	// it.
	Singleton<InGameGUI>.Instance.Init();
	gameObject.SetActive(false);
	transform.localPosition = Vector3.zero;
    }
    	
    public bool Visible
    {
    	get
    	{
			return this.gameObject.activeSelf;
    	}
    	set
    	{
		    // Clears the notes before deactivating, while the game loop can still reach them.
		    if (!value) Singleton<CoreGameLoop>.Instance.hideNotes();
		    this.gameObject.SetActive(value);
		}
    }
}
