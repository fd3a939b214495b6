/*
 * Start screen shown before a level. On wake it reads the current level, defaulting to 1 and
 * saving it. It picks the chapter sprite, shows that level's description and builds the background
 * from a texture chosen by level range. Start applies the saved mute settings, and input is
 * accepted a quarter second later. A tap that raycasts onto the go button hides it and runs
 * startLevel, which plays the mission sound, shows the activity indicator and loads the
 * levelLoader scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class levelStartScreen : MonoBehaviour {
	//libary references
	public tk2dSprite bg;
	public GameObject startGraphic;
	public GameObject goButton;
	public tk2dSprite chapter;
	public AudioSource audioSrc;
	public AudioClip startMissionAudio;
	
	public GameObject[] textDesc;
	
	private int curLvl;
	private bool allowContinue;
	public bool startingLvl = false;
	public Camera mainCamera;

	
	void Awake()
	{
		Handheld.StopActivityIndicator();
		 
		if(PlayerPrefs.HasKey("currentLevel"))
			curLvl				= PlayerPrefs.GetInt("currentLevel");
		else
		{
			curLvl				= 1;
			PlayerPrefs.SetInt("currentLevel", 1);
		}
		
		// Levels come in threes. Remainder 1 keeps the default chapter sprite, 2 gives chapter2
		// and 0 gives chapter3: level 5 gives chapter2, level 6 gives chapter3.
		var curArea				= curLvl%3;
		if(curArea == 2)
		    chapter.SetSprite("chapter2");
        else if(curArea == 0)
		    chapter.SetSprite("chapter3");
		
		
		//text
		textDesc[curLvl-1].SetActive(true);
		
		Texture2D tempBgTex = null;
		
		// Each background covers three levels: 1 to 3 take the last branch, 4 to 6 the one above
		// it, and anything above 18 the first.
		if(curLvl > 18)
			tempBgTex	= Resources.Load("src/GUI/adventureBook_Northvale", typeof(Texture2D)) as Texture2D;
		else if(curLvl > 15)
			tempBgTex	= Resources.Load("src/GUI/adventureBook_BaelTheInsane", typeof(Texture2D)) as Texture2D;
		else if(curLvl > 12)
			tempBgTex	= Resources.Load("src/GUI/adventureBook_acid", typeof(Texture2D)) as Texture2D;
		else if(curLvl > 9)
			tempBgTex	= Resources.Load("src/GUI/adventureBook_Rivercrest", typeof(Texture2D)) as Texture2D;
		else if(curLvl > 6)
			tempBgTex	= Resources.Load("src/GUI/adventureBook_woods", typeof(Texture2D)) as Texture2D;
		else if(curLvl > 3)
			tempBgTex	= Resources.Load("src/GUI/adventureBook_Monovis", typeof(Texture2D)) as Texture2D;
		else
			tempBgTex	= Resources.Load("src/GUI/adventureBook_Isle", typeof(Texture2D)) as Texture2D;
		
		var tempSpriteNames = new string[]					{"adventureBook"};
		var tempRects		= new Rect[]					{new Rect( 0,0,tempBgTex.width,tempBgTex.height)};
		var tempPos		 	= new Vector2[] 				{new Vector2(tempRects[0].width/2, tempRects[0].height/2)}; 
		
		// The whole texture becomes one sprite at one pixel per unit, anchored at its centre.
		var tempSprites	 	= tk2dSpriteCollectionData.CreateFromTexture(tempBgTex, tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), tempSpriteNames, tempRects, tempPos);
		this.bg.SetSprite(tempSprites,0);  //by default 1x scale of settings
	}

	void Start () {
		//start sound for mission start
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

		StartCoroutine(doDelay());
	}
	
	public IEnumerator doDelay()
	{
		yield return new WaitForSeconds(0.25f);
		allowContinue = true;
	}
	
	void OnEnable(){ FingerGestures.OnFingerTap += FingerGestures_OnFingerTap; }
	void OnDisable(){ FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap; }
	public void FingerGestures_OnFingerTap( int fingerIndex, Vector2 fingerPos )
	{	var obj = this.PickObject(fingerPos);
		if(allowContinue && obj && obj == goButton)
		{
			goButton.SetActive(false);
			
			StartCoroutine(startLevel());
		}
	}
	
	
	public IEnumerator startLevel()
	{
		// The flag makes any later call do nothing once loading has begun.
		if(startingLvl == false)
		{
			startingLvl = true;
			
			if(startMissionAudio)	audioSrc.PlayOneShot(startMissionAudio, 1.0f);
	
			yield return new WaitForSeconds(0.75f);
			
			Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
			Handheld.StartActivityIndicator();
	
			// Waits one frame after starting the indicator before the scene load.
			yield return new WaitForSeconds(0);
			
			Application.LoadLevel("levelLoader");
		}
	}

	
		
	public GameObject PickObject(Vector2 screenPos)
	{
		var ray				= mainCamera.ScreenPointToRay( screenPos );
		var hit				= new RaycastHit();
				
		// The assigned camera is tried first, and Camera.main is tried only if that ray hits
		// nothing. The result is null when neither ray hits a collider.
		var obj				= Physics.Raycast( ray, out hit ) ? hit.collider.gameObject : null;
		if(!obj)
		{
			ray				= Camera.main.ScreenPointToRay( screenPos );

			obj				= Physics.Raycast( ray, out hit ) ? hit.collider.gameObject : null;
		}
				
		return obj;
	}

	
	
	
	
	


}
