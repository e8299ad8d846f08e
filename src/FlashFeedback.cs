/*
 * Shows a brief scaled flash whose size reflects how quickly a note was played, then shrinks it
 * away. ShowFeedback sets the size and starts ExitScene, which holds, tweens down to scale3 and
 * ends in ExitComplete; a start timestamp lets a newer flash cancel the exit steps of an older
 * one.
 */
using System;
using System.Collections;
using UnityEngine;

public class FlashFeedback : MonoBehaviour
{
    public float timeIn = 0.2f;
    public float timeStill = 0.5f;
    public float timeOut = 0.2f;
    public float scale1 = 0.45f;
    public float scale2 = 0.3f;
    public float scale3 = 0.0f;
    public bool HideIfLessAnimation = true;

    private DateTime startTime;

    public void ShowFeedback(float timeOnNote)
    {
        if(HideIfLessAnimation && Singleton<SettingsRepo>.Instance.LessAnimation)
            return;
	startTime = DateTime.Now;
	iTween.Stop(this.gameObject, true);
	
	// Faster notes get a bigger flash: at or below the three-star average 0.45, at or below the
	// two-star average 0.3, otherwise 0.15.
	if (timeOnNote <= LevelConfigs.STAR3_AVG_TIME)
	    scale2 = 0.45f;
	else if (timeOnNote <= LevelConfigs.STAR2_AVG_TIME)
            scale2 = 0.3f;
	else
	    scale2 = 0.15f;

	this.transform.localScale = new Vector3(scale2, scale2, scale2);
	
	StartCoroutine(ExitScene());
	
    }
    
    public IEnumerator ExitScene()
    {
	DateTime myStartTime = startTime;
	
	yield return new WaitForSeconds(this.timeStill);
	
	if (myStartTime != startTime)
	    yield break;
	
	iTween.ScaleTo(gameObject, iTween.Hash("x",scale3,"y",scale3,"z",scale3,"easeType","easeInExpo","islocal",true,"time", timeOut));
	
	yield return new WaitForSeconds(this.timeOut);
	
	if (myStartTime != startTime)
	    yield break;
	
	ExitComplete();
    }
    
    public void ExitComplete()
    {
	iTween.Stop(this.gameObject, true);
	transform.localScale = Vector3.zero;
    }
}
