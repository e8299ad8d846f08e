/*
 * Fills this object's label with the build number and the remote config version.
 */
using UnityEngine;

public class BuildNoLabel : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		GetComponent<UILabel> ().text = "Build " + OuterGameLoop.buildno + ", Config " + RemoteSettings.GetInt ("ActiveConfigVersion", 0);
	}
}
