/*
 * World map between levels. reload reads the current level and places the go button in its region.
 * It opens paths and marks regions done for the progress so far. When a region has just been
 * finished, it sets playAnim and plays a sound. Start applies the mute settings, moves tombLoc by
 * the saved tombLevel and starts doDelay, which highlights the current region either at once or
 * after animating the newly opened path. A tap on the go button loads the between-level loader,
 * and a tap on another collider plays a miss sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class loadLevel : MonoBehaviour {
	//libary references
	public GameObject[] pathMask;
	public GameObject[] loc;
	public GameObject[] locDone;
	public GameObject goButton;
	public Transform tombLoc;
	public GameObject[] highlight;
	private int playAnim = -1;
	public AudioSource audioSrc;
	public AudioClip doMissionAudio;
	public AudioClip closeUpAreaAudio;
	public AudioClip missedClickAreaAudio;
	
	private int curLvl;
	private bool allowContinue;
	
	public Camera mainCamera;
	
	void Awake()
	{
		Handheld.StopActivityIndicator();
		reload();
	}

	void Start () {
		if(PlayerPrefs.HasKey("muteMusic") && PlayerPrefs.GetInt("muteMusic") == 1)
	    {
		    //bool ran through both to set the actual bool pause status
	    	SoundManager.UnPause();
		    SoundManager.Pause();
	    }
	   
	   if(PlayerPrefs.HasKey("muteFX") && PlayerPrefs.GetInt("muteFX") == 1)
	    {
			AudioListener.volume = 0;
	    }
	   
		// A missing or negative tombLevel counts as 0, which matches no branch below, so tombLoc
		// keeps its position.
		var tombLevel				= 0;
		if(PlayerPrefs.HasKey("tombLevel") && PlayerPrefs.GetInt("tombLevel") > -1)
			 tombLevel				= PlayerPrefs.GetInt("tombLevel");
			
		
		// The whole else-if chain runs only when tombLevel is at least curLvl, and each branch
		// covers three levels.
		if(tombLevel >= curLvl)
		if(tombLevel > 18)					tombLoc.localPosition= new Vector3(-372,612,0); //19
		else if(tombLevel > 15)				tombLoc.localPosition= new Vector3(452,644,0);
		else if(tombLevel > 12)				tombLoc.localPosition= new Vector3(282,295,0);
		else if(tombLevel > 9)				tombLoc.localPosition= new Vector3(-377,-335,0);
		else if(tombLevel > 6)				tombLoc.localPosition= new Vector3(252,-205,0);
		else if(tombLevel > 3)				tombLoc.localPosition= new Vector3(450,-774,0);
		else if(tombLevel > 0)				tombLoc.localPosition= new Vector3(-382,-798,0);
		
		
		
		
		StartCoroutine(doDelay());
	}
	
	public void reload()
	{
		// When the key is missing, curLvl stays 0 although 1 is saved. (0-1)/3 truncates to 0 in
		// C#, so region 0 is still used later.
		if(PlayerPrefs.HasKey("currentLevel"))
			curLvl				= PlayerPrefs.GetInt("currentLevel");
		else
			PlayerPrefs.SetInt("currentLevel", 1);
		
		// Each position matches a three-level region: levels 1 to 3 use the last branch and levels
		// above 18 use the first.
		if(curLvl > 18) goButton.transform.localPosition = new Vector3(-313,815,0);
		else if(curLvl > 15) goButton.transform.localPosition = new Vector3(473,717,0);
		else if(curLvl > 12) goButton.transform.localPosition = new Vector3(189,365,0);
		else if(curLvl > 9) goButton.transform.localPosition = new Vector3(-372,-251,0);
		else if(curLvl > 6) goButton.transform.localPosition = new Vector3(245,-81,0);
		else if(curLvl > 3) goButton.transform.localPosition = new Vector3(378,-711,0);
		else goButton.transform.localPosition = new Vector3(-375,-711,0);

		// At level 2, region 0's animation also starts here on wake.
		if(curLvl == 2)			loc[0].animation.Play();
		// At 4, 7, 10, 13, 16 and 19 a region has just been finished: playAnim is the index of
		// that region, whose path to the next region doDelay animates before opening it.
		if(curLvl == 4){		playAnim = 0;	if(closeUpAreaAudio)	audioSrc.PlayOneShot(closeUpAreaAudio, 1.0f);	}
		else if(curLvl == 7){	playAnim = 1;	if(closeUpAreaAudio)	audioSrc.PlayOneShot(closeUpAreaAudio, 1.0f);	}
		else if(curLvl == 10){	playAnim = 2;	if(closeUpAreaAudio)	audioSrc.PlayOneShot(closeUpAreaAudio, 1.0f);	}
		else if(curLvl == 13){	playAnim = 3;	if(closeUpAreaAudio)	audioSrc.PlayOneShot(closeUpAreaAudio, 1.0f);	}
		else if(curLvl == 16){	playAnim = 4;	if(closeUpAreaAudio)	audioSrc.PlayOneShot(closeUpAreaAudio, 1.0f);	}
		else if(curLvl == 19){	playAnim = 5;	if(closeUpAreaAudio)	audioSrc.PlayOneShot(closeUpAreaAudio, 1.0f);	}
		// A path stays masked until the level after it opens. At curLvl 4, pathMask[0] is still
		// active so doDelay can animate it; from level 5 on it is hidden at load.
		if(curLvl > 4)			pathMask[0].SetActive(false);
		if(curLvl > 7)			pathMask[1].SetActive(false);
		if(curLvl > 10)			pathMask[2].SetActive(false);
		if(curLvl > 13)			pathMask[3].SetActive(false);
		if(curLvl > 16)			pathMask[4].SetActive(false);
		if(curLvl > 19)			pathMask[5].SetActive(false);
		
		if(curLvl > 3)
		{
			// Marks every region before the current level's as done.
			for(var i = 0; i < (curLvl-1)/3;i++)
			{
				// (curLvl-1)/3 counts the finished regions: level 10 gives 3, so loc 0 to 2 are
				// swapped for their done versions.
				loc[i].SetActive(false);
				locDone[i].SetActive(true);
			}
		}
	}
	
	public IEnumerator doDelay()
	{
		// Inside a region, or before the first level, its area is highlighted at once.
		if(playAnim < 0){
			// The region index is (curLvl-1)/3, so levels 1 to 3 give 0 and levels 4 to 6 give 1.
			loc[(curLvl-1)/3].animation.Play();
			highlight[(curLvl-1)/3].SetActive(true);
		}
		
		yield return new WaitForSeconds(1);
		// After one second the opened path animates and taps are allowed. Two seconds later the
		// next region animates and is highlighted: at curLvl 4 this is path 0, then region 1.
		if(playAnim > -1)		pathMask[playAnim].animation.Play();
		allowContinue = true;
		yield return new WaitForSeconds(2);
		if(playAnim > -1){
			loc[playAnim+1].animation.Play();
			highlight[playAnim+1].SetActive(true);
		}
	}
	
	void OnEnable(){ FingerGestures.OnFingerTap += FingerGestures_OnFingerTap; }
	void OnDisable(){ FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap; }
	public void FingerGestures_OnFingerTap( int fingerIndex, Vector2 fingerPos )
	{	var obj = this.PickObject(fingerPos);
		if(allowContinue && obj) {
			if(obj == goButton){
				goButton.SetActive(false);
			
				StartCoroutine(startLevel());
			}
			else if(missedClickAreaAudio)	audioSrc.PlayOneShot(missedClickAreaAudio, 1.0f);
		}
	}
	
	
	public IEnumerator startLevel()
	{
		if(doMissionAudio)	audioSrc.PlayOneShot(doMissionAudio, 1.0f);
		// Clearing the flag makes any taps during the wait do nothing.
		allowContinue = false;

		yield return new WaitForSeconds(1.3f);
			
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();

		yield return new WaitForSeconds(0);
			
		// This loads the between-level loader, not the levelLoader scene used by the start screen.
		Application.LoadLevel("BetweenLevelLoading_Loader");
	}

	
		
	public GameObject PickObject(Vector2 screenPos)
	{
		var ray				= mainCamera.ScreenPointToRay( screenPos );
		var hit				= new RaycastHit();
				
		// The assigned camera is tried first and Camera.main only as a fallback, and the result is
		// null if neither hits.
		var obj				= Physics.Raycast( ray, out hit ) ? hit.collider.gameObject : null;
		if(!obj)
		{
			ray				= Camera.main.ScreenPointToRay( screenPos );

			obj				= Physics.Raycast( ray, out hit ) ? hit.collider.gameObject : null;
		}
				
		return obj;
	}

	
	
	
	
	


}
