/*
 * Results window shown after a level. LoadResults computes the final time with penalties, updates
 * the stored high score and fills labels and stars. It then either reveals the results at once or
 * leaves them behind a tap-to-reveal button when the timer is hidden. RevealResults plays the star
 * animation and, for a new high score, AnimateHighScore. The window also decides whether to show
 * the rating widget, keeps completion counters in PlayerPrefs and routes taps on the level and
 * time boxes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.UI;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;

public class LevelCompleteWindow : Singleton<LevelCompleteWindow>, IView
{
    public AudioClip clipHighScore;
    public AudioClip clipActionReveal;

    private UILabel lblLevelNum;
    private UISprite LevelSprite;
    private UILabel lblLevelName;
    private UILabel lblLevelDescription;
    private UILabel lblFinalTime;
    private UILabel lblFinalTimeShadow;
    private UILabel lblFinalTimeMilliseconds;
    private UILabel lblFinalTimeMillisecondsShadow;
    private UILabel lblHighScore;
    private UISprite timeIcon;
    private UISprite highScoreIcon;
    private GameObject StarsContainer;
    private UISprite star1;
    private UISprite star2;
    private UISprite star3;
    private UILabel goal2;
    private UILabel goal3;
    private UILabel goal2b;
    private UILabel goal3b;
    private GameObject ResultTime;
    private GameObject btnTapToRevealResults;
    private GameObject btnRateApp;
    private GameObject AppTitle;

    /// <summary>
    /// Kept for LevelInfoBoxTapped, which needs the level number to choose which view to return to.
    /// </summary>
    private LevelConfig _levelConfig;

    private float timeElapsed;
    private float penaltyTime;
    private float finalTime; // time + penalties
    private float avgTime;
    private int penalties;    

    /// <summary>
    /// Star count from the level config; values above 3 are clamped to 3 for the animation clip
    /// name and the details dialog.
    /// </summary>
    private int stars;
    private bool isNewHighScore;
    private Animation ani;

    protected LevelCompleteWindow() {} // guarantee this will be always a singleton only - can't use the constructor!
    // Properties
    public bool Visible
    {
	get
	{
	    return this.gameObject.activeSelf;
	}
	set
	{
	    this.gameObject.SetActive(value);
	}
    }

    private void Awake()
    {
	lblLevelNum = GameObject.Find("Result-LevelInfo/LevelLabel").GetComponent<UILabel>();
	LevelSprite = GameObject.Find("Result-LevelInfo/LevelSprite").GetComponent<UISprite>();
        lblLevelName = GameObject.Find("Result-LevelInfo/LevelName").GetComponent<UILabel>();
        lblLevelDescription = GameObject.Find("Result-LevelInfo/LevelDescription").GetComponent<UILabel>();
	lblFinalTime = GameObject.Find("Result-Time/Label").GetComponent<UILabel>();
	lblFinalTimeShadow = GameObject.Find("Result-Time/Shadow").GetComponent<UILabel>();
	lblFinalTimeMilliseconds = GameObject.Find("Result-Time/MillisecondsLabel").GetComponent<UILabel>();
	lblFinalTimeMillisecondsShadow = GameObject.Find("Result-Time/MillisecondsShadow").GetComponent<UILabel>();
	lblHighScore = GameObject.Find("Result-Time/HighScoreLabel").GetComponent<UILabel>();
	timeIcon = GameObject.Find("Result-Time/TimeIcon").GetComponent<UISprite>();
	highScoreIcon = GameObject.Find("Result-Time/HighScoreIcon").GetComponent<UISprite>();
	StarsContainer = GameObject.Find("Window-Completed/Stars");
        star1 = GameObject.Find("Window-Completed/Stars/Star_slot_01/Star_01").GetComponent<UISprite>();
        star2 = GameObject.Find("Window-Completed/Stars/Star_slot_02/Star_02").GetComponent<UISprite>();
        star3 = GameObject.Find("Window-Completed/Stars/Star_slot_03/Star_03").GetComponent<UISprite>();
	goal2 = GameObject.Find("Window-Completed/Stars/Star_slot_02/GoalLabel_02").GetComponent<UILabel>();
	goal3 = GameObject.Find("Window-Completed/Stars/Star_slot_03/GoalLabel_03").GetComponent<UILabel>();
	goal2b = GameObject.Find("Window-Completed/Stars/Star_slot_02/GoalLabel_02/GoalLabel_02b").GetComponent<UILabel>();
	goal3b = GameObject.Find("Window-Completed/Stars/Star_slot_03/GoalLabel_03/GoalLabel_03b").GetComponent<UILabel>();
	ResultTime = gameObject.transform.Find("Window-Completed/Result-Time").gameObject;
	btnTapToRevealResults = gameObject.transform.Find("Window-Completed/Button-TapToRevealResults").gameObject;
	btnRateApp = gameObject.transform.Find("Window-Completed/RateAppWidget").gameObject;
	AppTitle = gameObject.transform.Find("Window-Completed/AppTitle").gameObject;
	ani = GameObject.Find("Window-Completed").GetComponent<Animation>();
    }
    
    private void Start()
    {
        Singleton<LevelCompleteWindow>.Instance.Visible = false;
	
    }

    public void LoadResults(LevelConfig levelConfig, ClefType clefs, float timeElapsed, int penalties, float avgTime, bool skips)
    {
	// Clears the UI selection so no button from the previous screen keeps focus.
	EventSystem.current.SetSelectedGameObject(null);
	// When the timer is hidden, the stars and time stay hidden and only the tap-to-reveal button
	// is shown.
	StarsContainer.SetActive(Singleton<TimerToggleButton>.Instance.Visible);
	ResultTime.SetActive(Singleton<TimerToggleButton>.Instance.Visible);
	btnTapToRevealResults.SetActive(!Singleton<TimerToggleButton>.Instance.Visible);

	this.timeElapsed = timeElapsed;
	this.penalties = penalties;
	// Example: 3 penalties add 15 seconds, so 42.5 seconds elapsed gives a final time of 57.5.
	this.penaltyTime = penalties * 5f; // 5 seconds per penalty
	this.avgTime = avgTime;
	this.finalTime = timeElapsed + this.penaltyTime;
	
	Debug.Log("ShowResults: " + this.finalTime);

	_levelConfig = levelConfig;
	
	float highScore = levelConfig.GetHighScore(clefs);
	// float.MaxValue means no high score has been recorded for these clefs, so there is nothing to
	// show.
	lblHighScore.enabled = (highScore != float.MaxValue);
	timeIcon.enabled = this.finalTime >= highScore || highScore == float.MaxValue; // do not show the icon if this is a new high score
	highScoreIcon.enabled = false;
	
	btnRateApp.SetActive(false);
	AppTitle.SetActive(true);

	isNewHighScore = false;
	// A first completion also saves its time, but with no previous score it is not announced as a
	// new high score.
	if (this.finalTime < highScore)
	{
	    levelConfig.SetHighScore(clefs, this.finalTime);
	    if (highScore != float.MaxValue)
	    {
		lblHighScore.text = "NEW HIGH SCORE!!";
		lblHighScore.applyGradient = true;
		lblHighScore.color = Color.white;
		lblHighScore.effectColor = lblFinalTimeShadow.color;
		lblHighScore.enabled = false; // will get turned back on by AnimateHighScore
		isNewHighScore = true;
	    }
	}
	else
	{
	    lblHighScore.text = "High Score: " + NotationFunctions.FormatTime(highScore, 2);
	    lblHighScore.applyGradient = false;
	    lblHighScore.color = lblFinalTimeShadow.color;
	    lblHighScore.effectColor = Color.white;
	}
	
	string levelNum = levelConfig.GetPerClefLevelNum(clefs);
	lblLevelNum.text = levelNum;
	// Shows the sprite only when there is no level number text.
	LevelSprite.enabled = (levelNum == String.Empty);
	lblLevelName.text = levelConfig.GetPerClefLevelName(clefs);
	lblLevelDescription.text = levelConfig.GetPerClefLevelDescription(clefs);

	// Expects the formatted time to contain a '.', or the index 1 lookups throw; a string such as
	// 57.50 splits into 57 and .50 on separate labels.
	string resultTime = NotationFunctions.FormatTime(this.finalTime, 2);
	
	lblFinalTime.text = resultTime.Split ('.')[0];
	lblFinalTimeShadow.text = resultTime.Split ('.')[0];
	lblFinalTimeMilliseconds.text = "." + resultTime.Split ('.')[1];
	lblFinalTimeMillisecondsShadow.text = "." + resultTime.Split ('.')[1];
	
	// Star sprites fill cumulatively, and only the goal for the next star is shown: 1 star shows
	// the two-star goal, 2 stars the three-star goal, 3 stars neither.
	this.stars = levelConfig.GetNumStars(this.finalTime, clefs);
	star1.enabled = (this.stars >= 1);
	star2.enabled = (this.stars >= 2);
	star3.enabled = (this.stars >= 3);
	goal2.enabled = goal2b.enabled = (this.stars == 1);
	goal3.enabled = goal3b.enabled = (this.stars == 2);
	goal2.text = NotationFunctions.FormatTimeBBCode(levelConfig.CalcGoalTime(2, clefs));
	goal3.text = NotationFunctions.FormatTimeBBCode(levelConfig.CalcGoalTime(3, clefs));

	// Otherwise the results stay hidden until RevealResults is called separately.
	if (Singleton<TimerToggleButton>.Instance.Visible)
	    RevealResults();

	// Counts every completion, whatever the stars.
	PlayerPrefs.SetInt("counter-levelcomplete", PlayerPrefs.GetInt("counter-levelcomplete", 0) + 1);
	
	// The app title is hidden when the rating widget takes its place.
	if (ShowRatingWidgetIfEligible(this.stars))
	{
	    AppTitle.SetActive(false);
	}
    }

    public void RevealResults()
    {
	StarsContainer.SetActive(true);
	ResultTime.SetActive(true);
	btnTapToRevealResults.SetActive(false);

	// Picks a clip by star count, e.g. 2 stars plays CompleteWindow2Stars; counts above 3 use the
	// 3-star clip.
	ani.clip = ani.GetClip("CompleteWindow" + Mathf.Min(this.stars, 3).ToString() + "Stars");
	ani.Play();
	
	if (isNewHighScore)
	    StartCoroutine(AnimateHighScore());	    
    }

    public bool ShowRatingWidgetIfEligible(int stars)
    {
	// Outside debug builds, players whose last detection-accuracy survey answer was poor, in any
	// letter case, are never prompted.
	if (PlayerPrefs.GetString("SurveyDetectionAccuracyLastResponse", string.Empty).ToLower() == "poor" && !Debug.isDebugBuild)
	    return false;
	// Debug builds pass every star and chance check, so the widget always shows there.
	if(stars >= 2 || Debug.isDebugBuild)
	{
	    // The two- and three-star counters rise whether or not the prompt then shows.
	    PlayerPrefs.SetInt("counter-levelcomplete-stars2plus", PlayerPrefs.GetInt("counter-levelcomplete-stars2plus", 0) + 1);
	    if (stars >= 3 || Debug.isDebugBuild)
	    {
		PlayerPrefs.SetInt("counter-levelcomplete-stars3plus", PlayerPrefs.GetInt("counter-levelcomplete-stars3plus", 0) + 1);
	    }

	    Debug.Log("PromptForRatingInterval = " + RemoteSettings.GetInt("PromptForRatingInterval", 10));
            // Because && binds tighter than ||, outside debug builds both the rating library's own
            // check and the random draw must pass. Integer Random.Range excludes its upper bound,
            // so an interval of 10 draws 1 to 9, a one-in-nine chance.
            if (UniRate.Instance.ShouldPromptForRating() && UnityEngine.Random.Range(1, RemoteSettings.GetInt("PromptForRatingInterval", 10)) == 1 || Debug.isDebugBuild)
            {
	        StartCoroutine(ShowAction());
                if (!Debug.isDebugBuild)
	            UnityEngine.Analytics.Analytics.CustomEvent("ShowRatingWidget");
	        return true;
            }
	}
	return false;
    }

    public void LevelInfoBoxTapped()
    {
	// Relies on _levelConfig having been set by an earlier LoadResults call; without it this
	// throws.
	this.Visible = false;
	if (_levelConfig.LevelNum == 0 /* custom level */)
	    Singleton<ViewManager>.Instance.CurrentView = Singleton<LevelEditorManager>.Instance;
	else
	    Singleton<ViewManager>.Instance.CurrentView = Singleton<LevelSelectionWindow>.Instance;
    }

    public void TimeBoxTapped()
    {
	// Reports the breakdown from the last LoadResults; the penalty and star wording switch between
	// singular and plural, e.g. 1 penalty or 2 penalties.
	NPBinding.UI.ShowAlertDialogWithSingleButton(	"Results", 
							string.Format("Time Elapsed: {0}\n" +
								    "Penalty Time: {1}sec ({2})\n" +
								    "Final Time: {3}\n\n" +
								    "Average Time Per Note:\n" + 
								    "{4}sec ({5} Star{6})", 
								    NotationFunctions.FormatTime(this.timeElapsed, 2),
								    this.penaltyTime,
								    this.penalties + (this.penalties == 1 ? " penalty" : " penalties"),
								    NotationFunctions.FormatTime(this.finalTime, 2),
								    NotationFunctions.RoundToNearestMillisecond(this.avgTime), 
								    Mathf.Min(this.stars, 3),
								    this.stars == 1 ? string.Empty : "s"),
							"OK",
								null);
    }

    private IEnumerator AnimateHighScore()
    {
	// Delays one second after RevealResults before the label and icon pop in with the sound.
	yield return new WaitForSeconds(1.0f);

        Singleton<OuterGameLoop>.Instance.fxAudio.PlayOneShot(this.clipHighScore);
	lblHighScore.enabled = true;
	// The label and icon both start at 2.5 times size and spring back to 1 in x and y over 1.7
	// seconds.
	lblHighScore.transform.localScale = Vector3.one * 2.5f;
	iTween.ScaleTo(lblHighScore.gameObject, iTween.Hash("x",1,"y",1,"easeType","easeOutElastic","islocal",true,"time", 1.7f));
	
	highScoreIcon.enabled = true;
	highScoreIcon.transform.localScale = Vector3.one * 2.5f;
	iTween.ScaleTo(highScoreIcon.gameObject, iTween.Hash("x",1,"y",1,"easeType","easeOutElastic","islocal",true,"time", 1.7f));
    }

    private IEnumerator ShowAction()
    {
	// set initial invisility and delayed to wait for HighScore animation if applicable
	btnRateApp.SetActive(true);
	// Stops any tween still running from a previous call before zeroing the scale, so the widget
	// starts invisible.
	iTween.Stop(btnRateApp);
	btnRateApp.transform.localScale = Vector3.zero;

        // After the pause the reveal sound plays and the widget scales from zero to full size over
        // 1.7 seconds.
        yield return new WaitForSeconds(2.0f);
        Singleton<OuterGameLoop>.Instance.fxAudio.PlayOneShot(this.clipActionReveal);
        iTween.ScaleTo(btnRateApp.gameObject, iTween.Hash("x",1,"y",1,"easeType","easeOutElastic","islocal",true,"time", 1.7f));
    }
}
