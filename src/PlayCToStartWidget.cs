using UnityEngine;
using System.Collections;

public class PlayCToStartWidget : MonoBehaviour {
		
	private GameObject smartphone;
	private GameObject piano;
	private MeshRenderer middleC;
	private UILabel playCText;
	private GameObject SkipCalibration;
	private bool animate;

	void Awake(){
		
		Debug.Log ("PlayC.Awake()");

		// Grab necessary objects
		smartphone = GameObject.Find ("Smartphone");
		piano = GameObject.Find ("piano");
		middleC = GameObject.Find ("MiddleCKeyHighlight").GetComponent<MeshRenderer>();
		playCText = GameObject.Find ("PlayCToStartText").GetComponent<UILabel> ();
		SkipCalibration = GameObject.Find ("SkipCalibration");

		// Parked offscreen at once so the widget is never seen before Show.
		Hide (true);

	}

	void Start() {
		
		Debug.Log ("PlayC.Start()");

			
			
	}
	
	
	

	public void Show() {

		Debug.Log ("PlayC.Show()");

		// Remove the UI panel clipping so calibration doesn't get cut off
		gameObject.GetComponent<UIPanel>().enabled = true;

		// Initialize positions directly before showing any objects
		smartphone.transform.localPosition = new Vector3(0, 1, 0);
		// Brings the widget back onscreen from its x -2000 hidden position.
		gameObject.transform.localPosition = new Vector3(0, -100, 0);
		piano.transform.localScale = Vector3.one;
		SkipCalibration.SetActive (true);

	}

	public void ShowReady() {
	

		// Smartphone bouncy in
		iTweenExtensions.MoveTo (smartphone, new Vector3 (0, 0, 0), 0.8f, 0, EaseType.easeOutBounce);

		// Let it pulse
		animate = true;
		// The loop runs until Hide clears animate; each call to ShowReady starts another loop.
		StartCoroutine (ToggleMiddleC ());
	
	}
		

	// Hide the label
	public void Hide(bool instant) {

		Debug.Log ("PlayC.Hide()");

		// Stop any ongoing text flashing
		animate = false;

		// Remove instant access
		SkipCalibration.SetActive (false);

		// Fly away
		if (instant) {
			gameObject.transform.localPosition = new Vector3(-2000, 0, 0); 
		} else {
			iTweenExtensions.MoveTo (gameObject, new Vector3 (-2000, 0, 0), 0.3f, 0, EaseType.easeOutCubic);
		}
		
	}



	// Flashes middle C text
	private IEnumerator ToggleMiddleC() {
		// animate is checked once per cycle, so after Hide the loop can flash once more, for up to
		// 0.8s.
		while (animate) {

			// Flash on
			middleC.enabled = true;
			// The bracketed hex codes are NGUI colour markup; [FFFFFF] turns the rest of the text
			// back to white.
			playCText.text = "Play [FFCC00]Middle C [FFFFFF]on Your Instrument to Start!";
			

			// 0.5s on, then 0.3s off: one flash cycle lasts 0.8s.
			yield return new WaitForSeconds(0.5f);

			// Flash off
			middleC.enabled = false;
			playCText.text = "Play [9999DD]Middle C [FFFFFF]on Your Instrument to Start!";



			yield return new WaitForSeconds(0.3f);

		}
	}

}
