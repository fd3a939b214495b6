/*
 * Runs the start menu: main buttons, trait-card selection, trait unlocking with gems, and the jump
 * into a new or continued run. Touch input comes from the FingerGestures events hooked in
 * OnEnable. Taps go through PickObject and dispatch by object name or tag. Drags move a card and,
 * on release, set one of several flags that onAnimComplete reads when iTween's move finishes.
 * Progress and settings are read from and written to PlayerPrefs. disableFingerTap and dragObject
 * are shared across the handlers and the iTween completion callbacks, and those callbacks clear
 * them to reopen input.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class startMenu : MonoBehaviour
{
	/// <summary>
	/// Debug switch: when on, a tap on empty space steps toLvl, and startNewGame starts at that
	/// level instead of 1.
	/// </summary>
	public bool isDebug = false;
	public Camera UICamera;
	
	public Transform twitterBtn;
	public Transform leftBottomAnchor;
	
	/// <summary>
	/// The filled and _empty arrays are parallel. Index i in positiveTraits and
	/// positiveTraits_empty is the same trait slot, so unlocking hides the empty card and shows the
	/// filled one at the same index. The negative pair works the same way.
	/// </summary>
	public GameObject[] positiveTraits;
	public GameObject[] positiveTraits_empty;
	public GameObject[] negativeTraits;
	public GameObject[] negativeTraits_empty;
	
	/// <summary>
	/// Its active state at the moment a drag ends decides whether the dropped card is accepted;
	/// accepting a card deactivates it again.
	/// </summary>
	public GameObject traitCardCorrect;
	public GameObject traitCardIncorrect;
	
	public GameObject posCardPlace;
	public GameObject negCardPlace;
	
	public GameObject gemUnlockPlace;
	public GameObject gemLockPlace;
	public GameObject newPosTrait;
	public GameObject newNegTrait;
	
	/// <summary>
	/// Local positions the picked cards had before dragging, kept so resetTraitComplete and the
	/// unlock animation can put them back.
	/// </summary>
	private Vector3 positiveTraitLoc;
	private Vector3 negativeTraitLoc;
	private Vector3 lockedTraitLoc;
	
	public GameObject posTraitCardsParent;
	public GameObject negTraitCardsParent;
	public GameObject traitCardsParent;
	
	/// <summary>
	/// Drop targets: an accepted card is reparented under one of these and tweened to its world
	/// position.
	/// </summary>
	public Transform posTraitPos;
	public Transform negTraitPos;
	public Transform lockedTraitPos;
	
	public GameObject posTraitHide;
	public GameObject negTraitHide;
	public GameObject lockedTraitHide;
	
	public TextMesh gemCountTxt;
	
	public GameObject mainMenu;
	public GameObject traitMenu;
	
	public GameObject menuParent;
	
	public tk2dSprite btnContinue;
	
	/// <summary>
	/// Blocks tap dispatch while a zoom or menu slide is in progress; the iTween completion
	/// callbacks clear it again.
	/// </summary>
	private bool disableFingerTap = false;

	
	public GameObject traitBanner1;
	public GameObject traitBanner2;
	public GameObject traitBannerShieldObj;
	
	public GameObject cardHolders;
	public GameObject traitAcceptSection;
	
	public GameObject traitUnlockFX;
	
	public AudioSource audioSrc;	
	public AudioClip menuSelectionAudio;
	public AudioClip cardDragAudio;
	public AudioClip cardRejectionAudio;
	public AudioClip cardLocked1Audio;
	public AudioClip cardLocked2Audio;
	public AudioClip startNewGameBtnAudio;
	public AudioClip unlockTraitAudio;
	public AudioClip cardSelectedZoomAudio;
	
	//ipad details
	private bool isThinnerDisplay = false;
	/// <summary>
	/// True while a card is zoomed to full size. The next tap by finger 0 shrinks it back to
	/// scaledObjStartPos, whatever it lands on.
	/// </summary>
	private bool isScaledUp = false;
	
	
	
	private GameObject scaledObj;
	private Vector3 scaledObjStartPos;
	
	/// <summary>
	/// -1 means no drag. Only one finger can drag a card at a time.
	/// </summary>
	private int dragFingerIndex = -1;
	private GameObject dragObject;
	private Vector3 dragObjOffset;
	private Vector3 dragObjStartPos;
	
	/// <summary>
	/// Index of the chosen or unlocked card in its array; -1 means nothing is chosen.
	/// </summary>
	private int positiveSelectionIndex = -1;
	private int negativeSelectionIndex = -1;
	private int lockedSelectionIndex = -1;
	/// <summary>
	/// Debug-only level counter, cycled 1..22 by testThisLevel and used as the starting level by
	/// startNewGame.
	/// </summary>
	private int toLvl = 0;
	
	/// <summary>
	/// One-shot flags set in FingerGestures_OnFingerDragEnd and consumed in the same priority order
	/// by onAnimComplete.
	/// </summary>
	private bool isPositiveUnlockedCard = false;
	private bool gotoNegativeTraits = false;	
	private bool finishTraits = false;
	private bool gotoUnlockTrait = false;
	
	
	public virtual void Awake()
	{
		// Stops any activity indicator still running from the scene load that brought the game
		// here.
		Handheld.StopActivityIndicator();
		
		// Compares how far height and width are from a 2048x1536 reference. A 1536x2048 screen
		// gives 1 - 1 = 0 and keeps the default layout. A 1080x1920 screen gives 0.9375 - 0.703 =
		// 0.23 > 0.05, so the Twitter button moves to x = 92 and the narrower card spacing is used
		// later.
		if (Mathf.Abs(Screen.height / 2048f - Screen.width / 1536f) > 0.05f)
		{
			twitterBtn.localPosition = new Vector3(92, twitterBtn.localPosition.y, twitterBtn.localPosition.z);
			isThinnerDisplay = true;
		}
	}

	// Use this for initialization
	public virtual void Start ()
	{
		// Ends any Everyplay recording or face-cam session that was left running from gameplay.
		if (Everyplay.IsSupported())
        {
            Everyplay.StopRecording();
            Everyplay.FaceCamStopSession();
        }
		
		PlayerPrefs.DeleteKey("isCredits");
		
		//version update / reset
		bool isNewVersion = true;
		// isNewVersion ends up true only when the stored version string differs from the one
		// hard-coded below. In that case every unlocked trait key from index 1 up is deleted in
		// the loops further down.
		if (isNewVersion)
		{
			// Seeds a placeholder so GetString below always compares against a stored value.
			if(!PlayerPrefs.HasKey("currentVersion"))
				PlayerPrefs.SetString("currentVersion", "0");
			
			if (PlayerPrefs.GetString("currentVersion") != "0.7.8.2")
				PlayerPrefs.SetString("currentVersion", "0.7.8.2");
			else
				isNewVersion = false;
		}
		
		if (!PlayerPrefs.HasKey("isTablet"))
		{
			// Pixels divided by dots per inch give the physical size in inches. For example,
			// 1536x2048 at 264 dpi gives 5.82 x 7.76 in, a diagonal of 9.7, so the device is
			// stored as a tablet. The result is computed once and then cached in PlayerPrefs.
			float screenWidth = Screen.width / Screen.dpi;
			float screenHeight = Screen.height / Screen.dpi;
 
			double size = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
			if (size < 6) //6 inches is the split between phone/tablet
				PlayerPrefs.SetInt("isTablet", 0);
			else
				PlayerPrefs.SetInt("isTablet", 1);
		}
		
		// The mute settings only pause the music manager or zero the global listener volume;
		// nothing here turns them back on.
		if (PlayerPrefs.HasKey("muteMusic"))
			if (PlayerPrefs.GetInt("muteMusic") == 1)
				SoundManager.Pause();
		
		if (PlayerPrefs.HasKey("muteFX"))
			if (PlayerPrefs.GetInt("muteFX") == 1)
				AudioListener.volume = 0;
		
		//check if continue should be enabled
		if (!PlayerPrefs.HasKey("currentLevelHolder") && !PlayerPrefs.HasKey("currentLevel") || (!PlayerPrefs.HasKey("currentLevelHolder") && (PlayerPrefs.HasKey("currentLevel")) && PlayerPrefs.GetInt("currentLevel") > 21) || (PlayerPrefs.HasKey("currentLevelHolder") && (PlayerPrefs.GetInt("currentLevelHolder") > 21)))
		{
			// Continue is disabled when there is no saved level at all, or when the relevant level
			// is above 21. The relevant level is currentLevelHolder if it exists, otherwise
			// currentLevel. For example, currentLevel 22 with no holder disables it, while
			// currentLevel 22 with holder 5 keeps it enabled.
			btnContinue.spriteId = btnContinue.GetSpriteIdByName("Logo_Continue_disabled");
			btnContinue.collider.enabled = false;
		}
		
		// Starts at 1, so slot 0 is never hidden, never locked and never cleared on a version
		// change. A locked slot shows its _empty card instead.
		for (int i = 1; i < positiveTraits.Length; i++)
		{
			if (isNewVersion)
				PlayerPrefs.DeleteKey("posTrait" + i);
			
			if(!PlayerPrefs.HasKey("posTrait" + i))
			{
				positiveTraits[i].SetActive(false);
				positiveTraits_empty[i].SetActive(true);
			}
			else
				positiveTraits[i].SetActive(true);
		}
		
		for (int i = 1; i < negativeTraits.Length; i++)
		{
			if (isNewVersion)
				PlayerPrefs.DeleteKey("negTrait" + i);
			
			if(!PlayerPrefs.HasKey("negTrait" + i))
			{
				negativeTraits[i].SetActive(false);
				negativeTraits_empty[i].SetActive(true);
			}
			else
				negativeTraits[i].SetActive(true);
		}
		
		// The "new trait" markers stay on until startNewGame deletes these keys.
		if (PlayerPrefs.HasKey("newPosTrait"))
			newPosTrait.SetActive(true);
		
		if (PlayerPrefs.HasKey("newNegTrait"))
			newNegTrait.SetActive(true);
		
		// Must run after the trait loops, because it can override newPosTrait's visibility based
		// on the gem count.
		updateUnlockTraitSlot();
	}
	
	public virtual void updateUnlockTraitSlot ()
	{
		// The slot opens when at least one trait gem is stored, or when the debug level counter is
		// non-zero. GetInt returns 0 for a missing key, so with only toLvl set the label shows "0"
		// until testThisLevel overwrites it.
		if ((PlayerPrefs.HasKey("traitGem") && (PlayerPrefs.GetInt("traitGem") > 0)) || (toLvl > 0))
		{
			newPosTrait.SetActive(true);	
			
			gemUnlockPlace.SetActive(true);
			gemLockPlace.SetActive(false);
			gemCountTxt.text = PlayerPrefs.GetInt("traitGem").ToString();
		}
		else
		{
			//no trait gems
			newPosTrait.SetActive(false);
			
			gemUnlockPlace.SetActive(false);
			gemLockPlace.SetActive(true);			
		}
	}
	
	public virtual void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so handlers only fire while this component is
		// enabled and are never added twice.
		FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;
		FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;
	}

	public virtual void OnDisable()
	{
		FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;
		FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;
	}
	
	public virtual void zoomBackAnimComplete()
	{
		// Completion target of the zoom-out tween: re-enables picking on the card and reopens tap
		// dispatch.
		scaledObj.collider.enabled = true;
		disableFingerTap = false;
		dragObject = null;
	}
	
	
	#region - information Functions -
	//the tap event
	public virtual void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		// Only the first finger triggers menu actions.
		if (fingerIndex != 0)
			return;
		
		if (isScaledUp)
		{
			// 0.25 is the resting card scale; drags use 0.3 and the zoom uses 1.
			iTween.ScaleTo(scaledObj, new Vector3(0.25f,0.25f,0.25f), 0.5f);
		
			iTween.MoveTo(scaledObj, iTween.Hash(
				"time", 0.5f,
				"position", scaledObjStartPos,
				"oncomplete", "zoomBackAnimComplete",
    			"oncompletetarget", gameObject,
				"transition", "easeInOutSine"
			));
			
			isScaledUp = false;
		}
		else if (!disableFingerTap)
		{
			// Menu buttons are matched by object name and cards by tag, so renaming or retagging
			// objects in the scene breaks the dispatch.
			GameObject pickedObj = PickObject(fingerPos);
			
			if (pickedObj)
	        {
				if (pickedObj.transform.name == "btn_NewGame")
				{
					newGame();
					
					if (menuSelectionAudio != null)
						audioSrc.PlayOneShot(menuSelectionAudio, 1f);
				}
				else if (pickedObj.transform.name == "btn_Continue")
				{
					// Plays no selection sound here; continueGame plays its own.
					StartCoroutine(continueGame());
				}
				else if (pickedObj.transform.name == "btn_Tutorial")
				{
					if (menuSelectionAudio != null)
						audioSrc.PlayOneShot(menuSelectionAudio, 1f);
					
					tutorial();
				}
				else if (pickedObj.transform.name == "btn_Settings")
				{
					if (menuSelectionAudio != null)
						audioSrc.PlayOneShot(menuSelectionAudio, 1f);
					
					settings();
				}
				else if (pickedObj.transform.name == "btn_GameCenter")
				{
					if (menuSelectionAudio != null)
						audioSrc.PlayOneShot(menuSelectionAudio, 1f);
					
					gameCenter();
				}
				else if (pickedObj.transform.name == "btn_Credits")
				{
					if (menuSelectionAudio != null)
						audioSrc.PlayOneShot(menuSelectionAudio, 1f);
					
					StartCoroutine(credits());
				}
				else if (pickedObj.transform.name == "btn_Twitter")
				{
					twitterPressed();
				}
				else if (pickedObj.transform.name == "btn_TwitterSolrenia")
				{
					twitterSolreniaPressed();
				}
				else if (pickedObj.transform.name == "btn_TwitterWelvalio")
				{
					twitterWelvalioPressed();
				}
				else if (pickedObj.tag == "posTraitCard")
				{
					// Disables the card's collider so the raycast cannot pick it while it is
					// enlarged. zoomBackAnimComplete restores it.
					disableFingerTap = true;
					
					isScaledUp = true;
					scaledObj = pickedObj;
					scaledObjStartPos = pickedObj.transform.position;
					pickedObj.collider.enabled = false;
					
					iTween.ScaleTo(pickedObj.gameObject, new Vector3(1, 1, 1), 0.5f);
					// Zooms to the card's grandparent position, pulled 5 units toward the camera
					// so it draws over the other cards.
					iTween.MoveTo(scaledObj, pickedObj.transform.parent.parent.position + new Vector3(0f,0f,-5f), 0.5f);
				}
				else if (pickedObj.tag == "negTraitCard")
				{
					disableFingerTap = true;
					
					isScaledUp = true;
					scaledObj = pickedObj;
					scaledObjStartPos = pickedObj.transform.position;
					pickedObj.collider.enabled = false;
					
					iTween.ScaleTo(pickedObj.gameObject, new Vector3(1, 1, 1), 0.5f);
					// Negative cards sit one page to the side, so the zoom target is shifted by
					// 1536 on x to line up with that page.
					iTween.MoveTo(scaledObj, pickedObj.transform.parent.parent.position + new Vector3(1536f, 0f, -5f), 0.5f);
				}
				else if (pickedObj.tag == "lockedTraitCard")
				{
					disableFingerTap = true;
					
					isScaledUp = true;
					scaledObj = pickedObj;
					scaledObjStartPos = pickedObj.transform.position;
					pickedObj.collider.enabled = false;
					
					iTween.ScaleTo(pickedObj.gameObject, new Vector3(1, 1, 1), 0.5f);
					
					// Locked cards are nested one level deeper, so their page anchor is the
					// great-grandparent, and only cards under posLockedTraitCards stay at offset
					// 0.
					if (pickedObj.transform.parent.name == "posLockedTraitCards")
						iTween.MoveTo(scaledObj, pickedObj.transform.parent.parent.parent.position + new Vector3(0f,0f,-5f), 0.5f);
					else
						iTween.MoveTo(scaledObj, pickedObj.transform.parent.parent.parent.position + new Vector3(1536f, 0f, -5f), 0.5f);
				}
				else if (pickedObj.transform.name == "Btn_Back")
				{
					if (menuSelectionAudio != null)
						audioSrc.PlayOneShot(menuSelectionAudio, 1f);
					
					resetTraits();
				}
				else if (pickedObj.transform.name == "NewCharGoBtn")
				{
					if (startNewGameBtnAudio != null)
						audioSrc.PlayOneShot(startNewGameBtnAudio, 1f);
					
					StartCoroutine(startNewGame());
				}
			}
			else
			{
				// A tap that hits nothing steps the debug level counter.
				if (isDebug)
					testThisLevel();
			}
		}
	}
	
	//drag events
	public virtual void FingerGestures_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		// A drag that starts while taps are blocked is treated as a tap, which dismisses a zoomed
		// card instead of dragging.
		if (disableFingerTap)
			FingerGestures_OnFingerTap(fingerIndex, fingerPos);
		else
		{
			GameObject cardObj = PickObject(startPos);
			
			if (cardObj && (dragObject == null))
			{
				if (cardObj.tag == "posTraitCard" || cardObj.tag == "negTraitCard" || cardObj.tag == "lockedTraitCard")
				{		
					// Both checks are needed: dragObject stays set until the release animation
					// finishes, so a new drag cannot grab a card mid-return.
					if (dragFingerIndex < 0)
					{
						if (cardDragAudio != null)
							audioSrc.PlayOneShot(cardDragAudio, 1f);
						
						dragFingerIndex = fingerIndex;
						dragObject = cardObj;
						// Only x and y of the grab offset are set, so the card keeps the
						// finger-to-card offset in the plane while its z follows GetWorldPos.
						dragObjOffset.x = cardObj.transform.position.x - GetWorldPos(fingerPos).x;
						dragObjOffset.y = cardObj.transform.position.y - GetWorldPos(fingerPos).y;
						
						// Stored as a local position, because the reject path tweens back with
						// islocal and the accept paths save it into the *TraitLoc fields.
						dragObjStartPos = cardObj.transform.localPosition;
						
						iTween.ScaleTo(cardObj, new Vector3(0.3f, 0.3f, 0.3f), 0.25f);
					}
				}
			}
		}
	}
	
	public virtual void FingerGestures_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (fingerIndex == dragFingerIndex && dragObject)
		{
			// Moves the card directly each move event without tweening.
			dragObject.transform.position = dragObjOffset + GetWorldPos(fingerPos);	
		}
	}
	
	public virtual void testThisLevel()
	{
		if (isDebug)
		{
			updateUnlockTraitSlot();
			// Cycles 1..22. At 22 the next call wraps to 1. updateUnlockTraitSlot runs before the
			// increment, so on the first call it still sees toLvl = 0.
			toLvl++;
			
			if (toLvl > 22)
				toLvl = 1;
			
			gemCountTxt.text = toLvl.ToString();
		}
	}
	
	public virtual void FingerGestures_OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
	{
		if (fingerIndex == dragFingerIndex)
		{
			// Frees the drag slot immediately, but dragObject stays set until onAnimComplete so
			// the card can still be tweened.
			dragFingerIndex = -1;
			
			// Returns the card to resting scale whether it is accepted or rejected.
			iTween.ScaleTo(dragObject, new Vector3(0.25f, 0.25f, 0.25f), 0.25f);
			
			// Each of the four loops searches one array. The array containing the dragged card
			// decides the drop target and which onAnimComplete flag is raised.
			if (traitCardCorrect.activeSelf)
			{
				for (int i = 0; i < positiveTraits.Length; i++)
				if (dragObject == positiveTraits[i])
				{
					positiveSelectionIndex = i;
					// The pre-drag local position is stored so resetTraitComplete can put the card
					// back under its original parent.
					positiveTraitLoc = dragObjStartPos;
					positiveTraits[i].collider.enabled = false;
					positiveTraits[i].transform.parent = posTraitPos;
					
					iTween.MoveTo(dragObject, iTween.Hash(
						"time", 0.25f,
						"position", posTraitPos.position,
						"oncomplete", "onAnimComplete",
	    				"oncompletetarget", gameObject,
						"transition", "easeInOutSine"
					));
					
					traitCardCorrect.SetActive(false);
					
					// A positive pick advances to the negative page; a negative pick sets
					// finishTraits instead.
					gotoNegativeTraits = true;
					
					if (cardLocked1Audio != null)
						audioSrc.PlayOneShot(cardLocked1Audio, 1f);
				}
				
				for (int i = 0; i < negativeTraits.Length; i++)
				if (dragObject == negativeTraits[i])
				{
					negativeSelectionIndex = i;
					negativeTraitLoc = dragObjStartPos;
					negativeTraits[i].collider.enabled = false;
					negativeTraits[i].transform.parent = negTraitPos;
					
					iTween.MoveTo(dragObject, iTween.Hash(
						"time", 0.25f,
						"position", negTraitPos.position,
						"oncomplete", "onAnimComplete",
	    				"oncompletetarget", gameObject,
						"transition", "easeInOutSine"
					));
					
					traitCardCorrect.SetActive(false);
					
					finishTraits = true;
					
					if (cardLocked2Audio != null)
						audioSrc.PlayOneShot(cardLocked2Audio, 1f);
				}
				
				for (int i = 0; i < positiveTraits_empty.Length; i++)
				if (dragObject == positiveTraits_empty[i])
				{
					// For a locked card the index points into both the _empty array and the
					// matching filled array, and isPositiveUnlockedCard records which pair.
					lockedSelectionIndex = i;
					isPositiveUnlockedCard = true;
					lockedTraitLoc = dragObjStartPos;
					positiveTraits_empty[i].collider.enabled = false;
					positiveTraits_empty[i].transform.parent = lockedTraitPos;
					
					// Set before the tween starts, so onAnimComplete sees it when the move
					// completes.
					gotoUnlockTrait = true;
					
					iTween.MoveTo(dragObject, iTween.Hash(
						"time", 0.25f,
						"position", lockedTraitPos.position,
						"oncomplete", "onAnimComplete",
	    				"oncompletetarget", gameObject,
						"transition", "easeInOutSine"
					));
					
					traitCardCorrect.SetActive(false);
					
					if (cardLocked1Audio != null)
						audioSrc.PlayOneShot(cardLocked1Audio, 1f);
				}
				
				for (int i = 0; i < negativeTraits_empty.Length; i++)
				if (dragObject == negativeTraits_empty[i])
				{
					lockedSelectionIndex = i;
					isPositiveUnlockedCard = false;
					lockedTraitLoc = dragObjStartPos;
					negativeTraits_empty[i].collider.enabled = false;
					negativeTraits_empty[i].transform.parent = lockedTraitPos;
					
					gotoUnlockTrait = true;
					
					iTween.MoveTo(dragObject, iTween.Hash(
						"time", 0.25f,
						"position", lockedTraitPos.position,
						"oncomplete", "onAnimComplete",
	    				"oncompletetarget", gameObject,
						"transition", "easeInOutSine"
					));
					
					traitCardCorrect.SetActive(false);
					
					if (cardLocked1Audio != null)
						audioSrc.PlayOneShot(cardLocked1Audio, 1f);
				}
			}
			else
			{
				//return card
				if (cardRejectionAudio != null)
					audioSrc.PlayOneShot(cardRejectionAudio, 1f);
				
				// A release while traitCardCorrect is inactive sends the card back to its local
				// start. No flag is set, so onAnimComplete only clears the drag state.
				iTween.MoveTo(dragObject, iTween.Hash(
					"time", 0.25f,
					"position", dragObjStartPos,
					"islocal", true,
					"oncomplete", "onAnimComplete",
    				"oncompletetarget", gameObject,
					"transition", "easeInOutSine"
				));
			}
		}
		

	}
	
	public virtual IEnumerator  onAnimComplete ()
	{
		// The flags are checked in priority order and the first true one is consumed, so only one
		// branch runs per completed move.
		if (gotoNegativeTraits)
		{
			disableFingerTap = true;
			
			posTraitHide.SetActive(true);
			negTraitHide.SetActive(false);
			
			// Slides the whole card strip one page left. Taps stay blocked until onTraitMenuAnim
			// reopens them.
			iTween.MoveTo(traitCardsParent, iTween.Hash(
				"time", 1f,
				"islocal", true,
				"x", -1536,
				"oncomplete", "onTraitMenuAnim",
    			"oncompletetarget", gameObject,
				"transition", "easeInOutSine"
			));
			
			gotoNegativeTraits = false;
			dragObject = null;
			
		}
		else if (finishTraits)
		{
			finishTraits = false;
			posTraitHide.SetActive(false);
			
			// Final step: the accept panel slides in to x = 0, while the banners, cards and gem
			// slots slide out. The two chosen cards then spread apart and grow inside cardHolders.
			iTween.MoveTo(traitAcceptSection, iTween.Hash(
				"time", 1f,
				"islocal", true,
				"x", 0,
				"transition", "easeInOutSine"
			));
			
			iTween.MoveTo(traitBannerShieldObj, iTween.Hash(
				"time", 1f,
				"islocal", true,
				"x", -1536,
				"transition", "easeInOutSine"
			));
			
			iTween.MoveTo(traitBanner2, iTween.Hash(
				"time", 1f,
				"islocal", true,
				"x", -1536,
				"oncomplete", "onFinalTraitAnim",
    			"oncompletetarget", gameObject,
				"transition", "easeInOutSine"
			));
			
			iTween.MoveTo(traitCardsParent, iTween.Hash(
				"time", 1f,
				"islocal", true,
				"x", -1536f*2,
				"transition", "easeInOutSine"
			));
			
			iTween.MoveTo(gemUnlockPlace, iTween.Hash(
				"time", 1f,
				"islocal", true,
				"x", -1536f*2,
				"transition", "easeInOutSine"
			));
			
			iTween.MoveTo(gemLockPlace, iTween.Hash(
				"time", 1f,
				"islocal", true,
				"x", -1536f*2,
				"transition", "easeInOutSine"
			));

			// Narrower displays, as flagged in Awake, spread the chosen cards to ±150 instead of
			// ±180.
			if (!isThinnerDisplay)
			{
				iTween.MoveTo(posCardPlace, iTween.Hash(
					"time", 0.5f,
					"islocal", true,
					"x", -180,
					"transition", "easeInOutSine"
				));
			
				iTween.MoveTo(negCardPlace, iTween.Hash(
					"time", 0.5f,
					"islocal", true,
					"x", 180,
					"transition", "easeInOutSine"
				));
			}
			else
			{
				iTween.MoveTo(posCardPlace, iTween.Hash(
					"time", 0.5f,
					"islocal", true,
					"x", -150,
					"transition", "easeInOutSine"
				));
			
				iTween.MoveTo(negCardPlace, iTween.Hash(
					"time", 0.5f,
					"islocal", true,
					"x", 150,
					"transition", "easeInOutSine"
				));
			}
			
			iTween.MoveTo(cardHolders, iTween.Hash(
				"time", 0.5f,
				"islocal", true,
				"y", 150,
				"transition", "easeInOutSine"
			));
			
			// Doubling the holders' scale enlarges the two chosen cards, which were reparented
			// under the drop targets.
			iTween.ScaleTo(cardHolders, iTween.Hash(
				"time", 0.5f,
				"islocal", true,
				"scale", new Vector3(2, 2, 2),
				"easetype", "easeInOutSine"
			));
			
			// The short delay lines the zoom sound up with the start of the scale tween.
			yield return new WaitForSeconds(0.1f);
			
			if (cardSelectedZoomAudio != null)
				audioSrc.PlayOneShot(cardSelectedZoomAudio, 1f);
		}
		else if (gotoUnlockTrait)
		{
			gotoUnlockTrait = false;
			
			if (unlockTraitAudio != null)
				audioSrc.PlayOneShot(unlockTraitAudio, 1f);
			
			if (isPositiveUnlockedCard)
			{
				//Unlock card
				PlayerPrefs.SetInt("posTrait" + lockedSelectionIndex, 1);
				// Each unlock spends one gem. GetInt yields 0 for a missing key, so a missing key
				// would store -1.
				PlayerPrefs.SetInt("traitGem", PlayerPrefs.GetInt("traitGem") -1);
				
				if (traitUnlockFX)
				{
					GameObject tmp = (GameObject)Instantiate(traitUnlockFX, lockedTraitPos.position, traitUnlockFX.transform.rotation);
					Destroy(tmp, 6);
				}
					
				// The filled card takes the empty card's place and grows from 0.3 scale, so it
				// appears to flip in place.
				positiveTraits[lockedSelectionIndex].transform.position = positiveTraits_empty[lockedSelectionIndex].transform.position;
				positiveTraits_empty[lockedSelectionIndex].SetActive(false);
				positiveTraits[lockedSelectionIndex].SetActive(true);
				
				iTween.ScaleFrom(positiveTraits[lockedSelectionIndex], new Vector3(0.3f, 0.3f, 0.3f), 0.5f);
				
				// The card stays in the unlock spot for two seconds before the gem slot refreshes
				// and the card tweens back to its grid position.
				yield return new WaitForSeconds(2f);
				
				updateUnlockTraitSlot();
				
				// Only x and y are tweened, back to the empty card's pre-drag local position, so
				// the card settles where the empty one was.
				iTween.MoveTo(positiveTraits[lockedSelectionIndex], iTween.Hash(
					"time", 0.5f,
					"islocal", true,
					"x", lockedTraitLoc.x,
					"y", lockedTraitLoc.y,
					"transition", "easeInOutSine"
				));
			}
			else
			{
				//Unlock card
				PlayerPrefs.SetInt("negTrait" + lockedSelectionIndex, 1);
				PlayerPrefs.SetInt("traitGem", PlayerPrefs.GetInt("traitGem") -1);
				
				if (traitUnlockFX)
				{
					GameObject tmp = (GameObject)Instantiate(traitUnlockFX, lockedTraitPos.position, traitUnlockFX.transform.rotation);
					Destroy(tmp, 6);
				}
				
				negativeTraits[lockedSelectionIndex].transform.position = negativeTraits_empty[lockedSelectionIndex].transform.position;
				negativeTraits_empty[lockedSelectionIndex].SetActive(false);
				negativeTraits[lockedSelectionIndex].SetActive(true);
				
				iTween.ScaleFrom(negativeTraits[lockedSelectionIndex], new Vector3(0.3f, 0.3f, 0.3f), 0.5f);
				
				yield return new WaitForSeconds(2f);
				
				updateUnlockTraitSlot();
				
				iTween.MoveTo(negativeTraits[lockedSelectionIndex], iTween.Hash(
					"time", 0.5f,
					"islocal", true,
					"x", lockedTraitLoc.x,
					"y", lockedTraitLoc.y,
					"transition", "easeInOutSine"
				));
			}
			
			// Clearing the index and reopening input ends the unlock.
			lockedSelectionIndex = -1;
			
			disableFingerTap = false;
			dragObject = null;
		}
		else
		{
			if (dragObject)
			{
				// The fallback branch resets the card's sprite draw order when a drag completes
				// without acceptance.
				dragObject.GetComponent<SpriteRenderer>().sortingOrder = 0;
			}
			
			dragObject = null;
		}
		
		// Cleared on every path so the next drag can begin.
		dragObject = null;
	}

	public virtual void onFinalTraitAnim ()
	{
		// Runs when banner 2 finishes sliding out, hiding the elements that are now off-screen.
		traitBanner2.SetActive(false);
		traitBannerShieldObj.SetActive(false);
		negTraitCardsParent.SetActive(false);
	}
	
	public virtual IEnumerator  onTraitMenuAnim ()
	{
		// Runs when the strip has reached the negative page: hides the positive cards, swaps
		// banner 1 for banner 2 and pops it from 1.4 to 1.2 scale.
		posTraitCardsParent.SetActive(false);
		traitBanner1.SetActive(false);
		
		traitBanner2.SetActive(true);
		iTween.ScaleTo(traitBanner2, iTween.Hash(
			"time", 0.15f,
			"scale", new Vector3(1.4f, 1.4f, 1.4f),
			"easetype", "easeInOutCubic"
		));
		
		yield return new WaitForSeconds(0.15f);
		
		iTween.ScaleTo(traitBanner2, iTween.Hash(
			"time", 0.15f,
			"scale", new Vector3(1.2f, 1.2f, 1.2f),
			"easetype", "easeInOutCubic"
		));
		
		// Re-enables taps only after the banner pop, so the negative cards cannot be used before
		// it ends.
		disableFingerTap = false;
	}
	
	public virtual void resetTraits ()
	{
		// Blocks input for the slide back to the main menu. resetTraitComplete reopens it.
		disableFingerTap = true;
		
		iTween.MoveTo(menuParent, iTween.Hash(
			"time", 1f,
			"islocal", true,
			"x", 0f,
			"oncomplete", "resetTraitComplete",
    		"oncompletetarget", gameObject,
			"transition", "easeInOutSine"
		));
	}
	
	public virtual void resetTraitComplete ()
	{
		// Undoes everything the selection steps changed, so a later newGame starts from the same
		// layout.
		cardHolders.transform.localScale = new Vector3(1, 1, 1);
		
		if (positiveSelectionIndex > -1)
		{
			positiveTraits[positiveSelectionIndex].collider.enabled = true;
			positiveTraits[positiveSelectionIndex].transform.parent = posTraitCardsParent.transform;
			positiveTraits[positiveSelectionIndex].transform.localPosition = positiveTraitLoc;
			positiveTraits[positiveSelectionIndex].GetComponent<SpriteRenderer>().sortingOrder = 0;
		}
		
		if (negativeSelectionIndex > -1)
		{
			negativeTraits[negativeSelectionIndex].collider.enabled = true;
			negativeTraits[negativeSelectionIndex].transform.parent = negTraitCardsParent.transform;
			negativeTraits[negativeSelectionIndex].transform.localPosition = negativeTraitLoc;	
			negativeTraits[negativeSelectionIndex].GetComponent<SpriteRenderer>().sortingOrder = 0;
		}
		
		positiveSelectionIndex = -1;
		negativeSelectionIndex = -1;
		
		
		// Zero x on these objects is the layout before any trait step, matching the offsets the
		// tweens in onAnimComplete move them away from.
		traitBanner2.transform.localPosition = new Vector3(0, traitBanner2.transform.localPosition.y, traitBanner2.transform.localPosition.z);
		traitBannerShieldObj.transform.localPosition = new Vector3(0, traitBannerShieldObj.transform.localPosition.y, traitBannerShieldObj.transform.localPosition.z);
		traitCardsParent.transform.localPosition = new Vector3(0, traitCardsParent.transform.localPosition.y, traitCardsParent.transform.localPosition.z);
		
		gemUnlockPlace.transform.localPosition = new Vector3(0, gemUnlockPlace.transform.localPosition.y, gemUnlockPlace.transform.localPosition.z);
		gemLockPlace.transform.localPosition = new Vector3(0, gemLockPlace.transform.localPosition.y, gemLockPlace.transform.localPosition.z);
		
		// ±360 is the card spread before the final zoom, which narrows it to ±180 or ±150.
		posCardPlace.transform.localPosition = new Vector3(-360, posCardPlace.transform.localPosition.y, posCardPlace.transform.localPosition.z);
		negCardPlace.transform.localPosition = new Vector3(360, negCardPlace.transform.localPosition.y, negCardPlace.transform.localPosition.z);
	
		traitAcceptSection.transform.localPosition = new Vector3(1536, traitAcceptSection.transform.localPosition.y, traitAcceptSection.transform.localPosition.z);
		
		posTraitHide.SetActive(false);
		negTraitHide.SetActive(true);
		
		posTraitCardsParent.SetActive(true);
		negTraitCardsParent.SetActive(true);
		
		traitBanner1.SetActive(true);
		traitBanner2.SetActive(false);
		traitBannerShieldObj.SetActive(true);
		
		// Restores the holders' y, which the final step tweened to 150.
		cardHolders.transform.localPosition = new Vector3(cardHolders.transform.localPosition.x, 434.04f, cardHolders.transform.localPosition.z);
		
		dragObject = null;
		disableFingerTap = false;
	}

	public virtual void newGame ()
	{
		// Slides the main menu one page left to reveal the trait menu; waitForTraitMenu reopens
		// taps when the slide ends.
		disableFingerTap = true;
		
		posTraitHide.SetActive(false);
		
		iTween.MoveTo(menuParent, iTween.Hash(
			"time", 1f,
			"islocal", true,
			"x", -1536,
			"oncomplete", "waitForTraitMenu",
    		"oncompletetarget", gameObject,
			"transition", "easeInOutSine"
		));
	}
	
	public virtual IEnumerator  waitForTraitMenu ()
	{
		// Taps reopen at the start of the banner pop, before it finishes.
		disableFingerTap = false;
		
		iTween.ScaleTo(traitBanner1, iTween.Hash(
			"time", 0.15f,
			"scale", new Vector3(1.4f, 1.4f, 1.4f),
			"easetype", "easeInOutCubic"
		));
		
		yield return new WaitForSeconds(0.15f);
		
		iTween.ScaleTo(traitBanner1, iTween.Hash(
			"time", 0.15f,
			"scale", new Vector3(1.2f, 1.2f, 1.2f),
			"easetype", "easeInOutCubic"
		));
	}
	
	public virtual IEnumerator  startNewGame ()
	{
		// Wipes every per-run key: equipment, durability, purchases, status effects and level.
		// Unlocked traits and trait gems are kept.
		PlayerPrefs.DeleteKey("continueGame");
		PlayerPrefs.DeleteKey("newPosTrait");
		PlayerPrefs.DeleteKey("newNegTrait");
		
		PlayerPrefs.DeleteKey("skill1");
		PlayerPrefs.DeleteKey("skill2");
		PlayerPrefs.DeleteKey("skill3");
		
		PlayerPrefs.DeleteKey("gold");
		
		PlayerPrefs.DeleteKey("belt");
		PlayerPrefs.DeleteKey("chest");
		PlayerPrefs.DeleteKey("hands");
		PlayerPrefs.DeleteKey("head");
		PlayerPrefs.DeleteKey("feet");
		PlayerPrefs.DeleteKey("pants");
		PlayerPrefs.DeleteKey("weapon");
		
		PlayerPrefs.DeleteKey("skill1_durability");
		PlayerPrefs.DeleteKey("skill2_durability");
		PlayerPrefs.DeleteKey("skill3_durability");
		
		PlayerPrefs.DeleteKey("belt_durability");
		PlayerPrefs.DeleteKey("chest_durability");
		PlayerPrefs.DeleteKey("hands_durability");
		PlayerPrefs.DeleteKey("head_durability");
		PlayerPrefs.DeleteKey("feet_durability");
		PlayerPrefs.DeleteKey("pants_durability");
		PlayerPrefs.DeleteKey("weapon_durability");
		
		PlayerPrefs.DeleteKey("maxhealthbought");
		PlayerPrefs.DeleteKey("maxmanabought");
		
		PlayerPrefs.DeleteKey("currentLevel");
		
		PlayerPrefs.DeleteKey("health");
		PlayerPrefs.DeleteKey("mana");
		
		PlayerPrefs.DeleteKey("isRoom");
		
		PlayerPrefs.DeleteKey("hasExtraMoves");
		PlayerPrefs.DeleteKey("hasBleeding");
		PlayerPrefs.DeleteKey("hasBlocking");
		PlayerPrefs.DeleteKey("hasBurning");
		PlayerPrefs.DeleteKey("hasCombatAdvantage");
		PlayerPrefs.DeleteKey("hasPoison");
		PlayerPrefs.DeleteKey("hasSkipTurn");
		PlayerPrefs.DeleteKey("hasStunned");
		PlayerPrefs.DeleteKey("hasNoMoves");
		
		// Saves the chosen array indices; -1 is written when no card of that kind was picked.
		PlayerPrefs.SetInt("posTrait", positiveSelectionIndex);
		PlayerPrefs.SetInt("negTrait", negativeSelectionIndex);
		
		yield return new WaitForSeconds(1f);
		
		// currentLevel is written after the one-second wait, with either the debug level or level
		// 1.
		if (isDebug && toLvl > 0)
			PlayerPrefs.SetInt("currentLevel", toLvl);
		else
			PlayerPrefs.SetInt("currentLevel", 1);
		
		// Yielding once after starting the indicator gives it a frame to appear before the scene
		// load begins.
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
		yield return new WaitForSeconds(0);
		
		Application.LoadLevel ("levelLoading_Loader");
	}
	
	public virtual IEnumerator  continueGame ()
	{
		// Marks a resumed run only when a saved room state exists.
		if (PlayerPrefs.HasKey("isRoom"))
			PlayerPrefs.SetInt("continueGame", 1);
		
		// Level 22 together with a holder entry means the saved level and stats are stored in the
		// *Holder keys. Those values are copied back before loading. For example, holder 7 makes
		// currentLevel 7.
		if  ((PlayerPrefs.GetInt("currentLevel") == 22) && PlayerPrefs.HasKey("currentLevelHolder"))
		{
			PlayerPrefs.SetInt("currentLevel", PlayerPrefs.GetInt("currentLevelHolder"));
			
			if (PlayerPrefs.HasKey("healthHolder"))
				PlayerPrefs.SetInt("health", PlayerPrefs.GetInt("healthHolder"));
			
			if (PlayerPrefs.HasKey("manaHolder"))
				PlayerPrefs.SetInt("mana", PlayerPrefs.GetInt("manaHolder"));
			
			
			if (PlayerPrefs.HasKey("belt_durabilityHolder"))
				PlayerPrefs.SetInt("belt_durability", PlayerPrefs.GetInt("belt_durabilityHolder"));
			
			if (PlayerPrefs.HasKey("chest_durabilityHolder"))
				PlayerPrefs.SetInt("chest_durability", PlayerPrefs.GetInt("chest_durabilityHolder"));
			
			if (PlayerPrefs.HasKey("hands_durabilityHolder"))
				PlayerPrefs.SetInt("hands_durability", PlayerPrefs.GetInt("hands_durabilityHolder"));
			
			if (PlayerPrefs.HasKey("head_durabilityHolder"))
				PlayerPrefs.SetInt("head_durability", PlayerPrefs.GetInt("head_durabilityHolder"));
			
			if (PlayerPrefs.HasKey("feet_durabilityHolder"))
				PlayerPrefs.SetInt("feet_durability", PlayerPrefs.GetInt("feet_durabilityHolder"));
			
			if (PlayerPrefs.HasKey("pants_durabilityHolder"))
				PlayerPrefs.SetInt("pants_durability", PlayerPrefs.GetInt("pants_durabilityHolder"));
			
			if (PlayerPrefs.HasKey("weapon_durabilityHolder"))
				PlayerPrefs.SetInt("weapon_durability", PlayerPrefs.GetInt("weapon_durabilityHolder"));
			
			if (PlayerPrefs.HasKey("skill1_durabilityHolder"))
				PlayerPrefs.SetInt("skill1_durability", PlayerPrefs.GetInt("skill1_durabilityHolder"));
			
			if (PlayerPrefs.HasKey("skill2_durabilityHolder"))
				PlayerPrefs.SetInt("skill2_durability", PlayerPrefs.GetInt("skill2_durabilityHolder"));
			
			if (PlayerPrefs.HasKey("skill3_durabilityHolder"))
				PlayerPrefs.SetInt("skill3_durability", PlayerPrefs.GetInt("skill3_durabilityHolder"));
		}
		
		if (startNewGameBtnAudio != null)
			audioSrc.PlayOneShot(startNewGameBtnAudio, 1f);
		
		// Gives the button sound time to play before the activity indicator and scene load.
		yield return new WaitForSeconds(0.6f);
		
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
		yield return new WaitForSeconds(0);
		
		Application.LoadLevel ("LevelLoader");
	}
	
	public virtual void tutorial ()
	{
		// Only logs; no screen change happens.
		print ("Tutorial");
	}
	
	public virtual void settings ()
	{
		print ("Settings");
	}
	
	public virtual void gameCenter ()
	{
		// Opens a store page through a market: URI.
		Application.OpenURL ("market://details?id=com.Veldefen.CardDungeon/");
	}
	
	public virtual IEnumerator  credits ()
	{
		// Clears the continue flag before the credits scene is loaded.
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
		
		PlayerPrefs.DeleteKey("continueGame");
		
		yield return new WaitForSeconds(0.6f);
		
		Application.LoadLevel("CreditsLoader");
	}
	
	public virtual void twitterPressed ()
	{
		// Records the level time before and after the app-scheme call; if one second or less has
		// passed, the web profile is opened as well.
		float startTime = Time.timeSinceLevelLoad;
		
		//	Open Twitter App
		Application.OpenURL ("twitter:///user?screen_name=sample_composer");
		
		if (Time.timeSinceLevelLoad - startTime <= 1)
		{
			//	Open in a web browser if the app isn't installed
			Application.OpenURL ("http://www.twitter.com/sample_composer");
		}
	}
	
	public virtual void twitterSolreniaPressed ()
	{
		// Same app-then-web sequence as twitterPressed, for a different profile.
		float startTime = Time.timeSinceLevelLoad;
		
		//	Open Twitter App
		Application.OpenURL ("twitter:///user?screen_name=sample_designer");
		
		if (Time.timeSinceLevelLoad - startTime <= 1)
		{
			//	Open in a web browser if the app isn't installed
			Application.OpenURL ("http://www.twitter.com/sample_designer");
		}
	}
	
	public virtual void twitterWelvalioPressed ()
	{
		// Same app-then-web sequence as twitterPressed, for a third profile.
		float startTime = Time.timeSinceLevelLoad;
		
		//	Open Twitter App
		Application.OpenURL ("twitter:///user?screen_name=sample_artist");
		
		if (Time.timeSinceLevelLoad - startTime <= 1)
		{
			//	Open in a web browser if the app isn't installed
			Application.OpenURL ("http://www.twitter.com/sample_artist");
		}
	}
	
	#endregion
	
	#region - helper Functions -
	//returns any object that is found under the screen position, through a raycast
	public virtual GameObject PickObject(Vector2  screenPos) 
	{
		// The UI camera is tried first, so UI colliders win over scene objects under the same
		// point.
		Ray ray = UICamera.ScreenPointToRay(screenPos);
		RaycastHit hit = new RaycastHit();
		
		if (Physics.Raycast(ray, out hit))
		{
			return hit.collider.gameObject;
		}
		else
		{
			// Falls back to the main camera. It returns null when neither ray hits, which the tap
			// handler treats as empty space.
			ray = Camera.main.ScreenPointToRay(screenPos);
			return Physics.Raycast(ray, out hit) ? hit.collider.gameObject: null;
		}
	}
	
	//converts the position of a 2d screen touch to a 3d world point
	public virtual Vector3 GetWorldPos(Vector2  screenPos)
	{
	  // Converts the touch into a world point at a fixed depth of 1.009 in front of UICamera, so
	  // every dragged card lands at that depth.
	  return UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 1.009f));    //NOTE: This only works when the Camera is positioned at (0,0,0), that's why usually i create an extra camera that is only used for UI purposes and is positioned at (0,0,0),
	}	
	#endregion
}
