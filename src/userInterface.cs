/*
 * Runs the touch interface of a card game and the camera that orbits the player token. Taps go
 * through PickObject to hand-card selection, card zoom, loot placement, or by parent group and
 * object name to playerScript and lootInvGUIs handlers. Single-finger drags either pull a hand
 * card up to select it or page the options slider. Update slides the three hand cards toward slots
 * computed from centerScreenAnchor, and zooms cardToScale only while no hand card moves. Other
 * gestures set ideal yaw, pitch, distance and pan, which LateUpdate eases toward; isShake pauses
 * most of this while a camera shake runs.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class userInterface : MonoBehaviour
{
    public GameObject tapObject;
    /// <summary>
    /// The three hand cards; index 0, 1 and 2 are read directly throughout, so the array needs at
    /// least three entries.
    /// </summary>
    public pCard[] card;
    public GameObject placeCardBtn;
    public TextMesh placeCardBtnText;
    /// <summary>
    /// The hand card being dragged, set in FingerGestures_OnFingerDragBegin and read by the drag
    /// move and drag end handlers.
    /// </summary>
    private pCard dragObject;
    /// <summary>
    /// Resting world position of each hand card, filled from the card parents in Start; Update uses
    /// its y as the slot height, and a drag start overwrites the entry with the card's current
    /// position.
    /// </summary>
    private Vector3[] dragLoc;
    private Vector2 dragPos;
    private Vector2 sliderDragStartPos;
    /// <summary>
    /// Index of the dragged card in card and dragLoc, kept across drag events.
    /// </summary>
    private int dragIndex;
    /// <summary>
    /// True from the start of a hand-card drag until it ends or cards are dealt; it blocks new
    /// drags, one-finger camera rotation and panning.
    /// </summary>
    private bool isCardSelected;
    public int requiredTapCount = 1;
    /// <summary>
    /// Half the slot spacing: the slots sit at -2*halfDist, 0 and +2*halfDist from xOffset, so the
    /// default of 125 puts cards 250 units apart.
    /// </summary>
    public float halfDist = 125;
    /// <summary>
    /// Horizontal centre of the hand, recomputed each frame as the anchor x minus 40.
    /// </summary>
    private float xOffset;
    public GameObject centerScreenAnchor;
    public Camera UICamera;
    /// <summary>
    /// Card being zoomed in or out; null when no zoom is active, and it is only cleared once the
    /// zoom-out has finished.
    /// </summary>
    private pCard cardToScale;
    /// <summary>
    /// True while cardToScale should grow toward the zoom pose; setting it false makes Update
    /// shrink the card back.
    /// </summary>
    private bool doScaleUp;
    private playerScript pScript;
    private cardScript cScript;
    private lootInvGUIs lootScript;
    /// <summary>
    /// Z of the hand cards taken in Start, restored whenever a card settles into its slot.
    /// </summary>
    private float uiCardZPos;
    public GameObject redCardSelector;
    public GameObject greenCardSelector;
    public GameObject lootCardGUI;
    public GameObject invCardGUI;
    public GameObject lootCardObj;
    public GameObject invCardObj;
    public GameObject optionMenuSliderContent;
    public TextMesh optionMenuSliderPages;
    public GameObject tapNowhereObj;
    public AudioClip activateCardAudio;
    public AudioClip deactivateCardAudio;
    public AudioClip zoomCardAudio;
    public AudioClip unZoomCardAudio;
    
    
    public Camera mainCam;
    private Transform target;

    public float initialDistance = 10;
    public float minDistance = 1;
    public float maxDistance = 20;
    public float yawSensitivity = 80;
    public float pitchSensitivity = 80;
    public bool clampPitchAngle = true;
    public float minPitch = -20;
    public float maxPitch = 80;

    public bool allowPinchZoom = true;
    public float pinchZoomSensitivity = 2;
    public bool smoothMotion = true;
    public float smoothZoomSpeed = 3;
    public float smoothOrbitSpeed = 4;

    
    public bool allowPanning;	
    public bool invertPanningDirections;
    public float panningSensitivity = 1.0f;
    public Transform panningPlane;
    public bool smoothPanning = true;
    public float smoothPanningSpeed = 8;
    private float lastPanTime;	// last time panning stopped (in seconds)    
    
    public float distance = 10.0f;
    public float yaw = 0.0f;
    public float pitch = 0.0f;
    public float idealDistance;
    public float idealYaw;
    public float idealPitch;
    public Vector3 idealPanOffset = Vector3.zero;	
    public Vector3 panOffset = Vector3.zero;			
    private Vector3 cardOriginPos;
    private Vector3 cardOriginScale;
    
    /// <summary>
    /// Finger that owns the current drag; -1 means no drag, so move and end events from other
    /// fingers are ignored.
    /// </summary>
    private int dragFingerIndex = -1;
    /// <summary>
    /// Options slider content while a slider drag is running, otherwise null.
    /// </summary>
    private GameObject dragObj;
    /// <summary>
    /// World x of the slider at drag start; the finger's screen x offset is added to it on each
    /// move.
    /// </summary>
    private float dragObjStartWorldX;
    /// <summary>
    /// Local x of the page the slider rests on; drag end moves it by a whole page of 1150 when the
    /// drag went far enough.
    /// </summary>
    private float dragObjStartPosX;
    
    /// <summary>
    /// Starts true; Start sets it false only when the stored preference "isTablet" exists and is 0,
    /// which also halves panning sensitivity and enables one-finger camera rotation.
    /// </summary>
    private bool isTablet = true;
    
    /// <summary>
    /// True while doShake runs; pinch, rotation, two-finger drag and camera positioning are skipped
    /// meanwhile, so the shake tween is not overwritten.
    /// </summary>
    public bool isShake = false;
    
    /// <summary>
	/// Gets the distance.
	/// </summary>
	/// <returns>The distance.</returns>
	public float getDistance()
	{
		return distance;		
	}
	
	/// <summary>
	/// Gets the ideal distance.
	/// </summary>
	/// <returns>The ideal distance.</returns>
	public float getIdealDistance()
	{ 
		return idealDistance; 
	} 
	
	/// <summary>
	/// Sets the ideal distance.
	/// </summary>
	/// <param name="v">Value.</param>
	public void setIdealDistance( float v )	
	{
		// Clamps to the zoom range, e.g. 25 becomes 20 and 0.5 becomes 1 with the default limits.
		idealDistance = Mathf.Clamp( v, minDistance, maxDistance ); 
	}
	
	/// <summary>
	/// Gets the yaw.
	/// </summary>
	/// <returns>The yaw.</returns>
	public float getYaw()
	{
		return yaw;		
	}
	
	/// <summary>
	/// Gets the ideal yaw.
	/// </summary>
	/// <returns>The ideal yaw.</returns>
	public float getIdealYaw()
	{
		return idealYaw;		
	}
	
	/// <summary>
	/// Sets the ideal yaw.
	/// </summary>
	/// <param name="v">Value.</param>
	public void setIdealYaw( float v )
	{
		idealYaw = v;	
	}
	
	/// <summary>
	/// Gets the pitch.
	/// </summary>
	/// <returns>The pitch.</returns>
	public float getPitch()	
	{		
		return pitch;		
	}
	
	/// <summary>
	/// Gets the ideal pitch.
	/// </summary>
	/// <returns>The ideal pitch.</returns>
	public float getIdealPitch()
	{
		return idealPitch;
	}			
	
	/// <summary>
	/// Sets the ideal pitch.
	/// </summary>
	/// <param name="v">Value.</param>
	public void setIdealPitch( float v )	
	{
		// The clamp applies only when clampPitchAngle is set; otherwise any angle is kept.
		idealPitch = (clampPitchAngle) ? ClampAngle( v, minPitch, maxPitch ) : v;
	}
	
	/// <summary>
	/// Gets the ideal pan offset.
	/// </summary>
	/// <returns>The ideal pan offset.</returns>
	public Vector3 getIdealPanOffset()
	{ 
		return idealPanOffset; 
	}	
	
	/// <summary>
	/// Sets the ideal pan offset.
	/// </summary>
	/// <param name="v">Value.</param>
	public void setIdealPanOffset( Vector3 v )	
	{
		// The y component is dropped, so panning never moves the camera up or down in world space.
		v.y = 0;
		idealPanOffset = v;
	}
	
	/// <summary>
	/// Gets the pan offset.
	/// </summary>
	/// <returns>The pan offset.</returns>
	public Vector3 getPanOffset()
	{
		return panOffset;
	}  
	
	/// <summary>
	/// Hides the device activity indicator as soon as this object wakes.
	/// </summary>
	public void Awake()	{	Handheld.StopActivityIndicator();	}
	
	/// <summary>
	/// Moves the red marker onto the given card and centres it there; the green one is hidden
	/// first, so at most one marker shows.
	/// </summary>
	public void setRedCardSelector(GameObject go)
	{
		greenCardSelector.SetActive(false);
		redCardSelector.transform.parent = go.transform;
		redCardSelector.transform.localPosition = Vector3.zero;
		redCardSelector.SetActive(true);
	}
	public void setGreenCardSelector(GameObject go)
	{
		redCardSelector.SetActive(false);
		greenCardSelector.transform.parent = go.transform;
		greenCardSelector.transform.localPosition = Vector3.zero;
		greenCardSelector.SetActive(true);
	}
	public void deactivateCardSelector()
	{
		redCardSelector.SetActive(false);
		greenCardSelector.SetActive(false);
	}
	
	/// <summary>
	/// Caches the sibling components and reads card[0]; card needs three entries with obj objects
	/// that have parents, and panningPlane falls back to the main camera transform when unset.
	/// </summary>
	public void Start () {
		pScript = GetComponent<playerScript>();
		cScript = GetComponent<cardScript>();
		lootScript = GetComponent<lootInvGUIs>();
		uiCardZPos = card[0].obj.transform.position.z;
		
		if(PlayerPrefs.HasKey("isTablet") && PlayerPrefs.GetInt("isTablet") == 0)
		{
			isTablet = false;
			panningSensitivity = 0.5f;
		}
		
		if(!panningPlane)	panningPlane = mainCam.transform;
		// init distance and angles
		Vector3 euler = transform.eulerAngles;		
		// Turning smoothing off makes the first Apply jump straight to the ideal values; Apply
		// turns it back on afterwards.
		smoothMotion = false;
		distance = initialDistance;
		setIdealDistance( distance );		
		// Yaw and pitch start from this object's own euler angles, not from the camera's.
		yaw = euler.y;
		setIdealYaw( yaw );
		pitch = euler.x;
		setIdealPitch( pitch );
		
		dragLoc = new Vector3[3];
		dragLoc[0] = card[0].obj.transform.parent.transform.position;
		dragLoc[1] = card[1].obj.transform.parent.transform.position;
		dragLoc[2] = card[2].obj.transform.parent.transform.position;
	}

	/// <summary>
	/// Every handler subscribed here is removed in OnDisable, so a disabled component gets no
	/// gesture events.
	/// </summary>
	public void OnEnable() {
		FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;
		FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;
		FingerGestures.OnDragMove += FingerGestures_OnDragMove;
		FingerGestures.OnPinchMove += FingerGestures_OnPinchMove;
		FingerGestures.OnRotationMove += FingerGestures_OnRotationMove;
		FingerGestures.OnTwoFingerDragMove += FingerGestures_OnTwoFingerDragMove;
		FingerGestures.OnTwoFingerDragEnd += FingerGestures_OnTwoFingerDragEnd;
	}

	public void OnDisable() {
		FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;
		FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;
		FingerGestures.OnDragMove -= FingerGestures_OnDragMove;
		FingerGestures.OnPinchMove -= FingerGestures_OnPinchMove;
		FingerGestures.OnRotationMove -= FingerGestures_OnRotationMove;
		FingerGestures.OnTwoFingerDragMove -= FingerGestures_OnTwoFingerDragMove;
		FingerGestures.OnTwoFingerDragEnd -= FingerGestures_OnTwoFingerDragEnd;
	}
    
    /// <summary>
    /// Clears the "showingTutorial" preference a quarter second later rather than at once, on the
    /// next frame of the coroutine's wait.
    /// </summary>
    public IEnumerator resetShowTutorial () {
    	yield return new WaitForSeconds(0.25f);
    	PlayerPrefs.SetInt("showingTutorial", 0);
    }

    /// <summary>
    /// Routes a tap. On the player's turn it first closes any zoom, then handles loot placement,
    /// zooming the selected card, or selecting a hand card, and last dispatches by marker group or
    /// object name. Off the player's turn only the Options object reacts.
    /// </summary>
    public void FingerGestures_OnFingerTap ( int fingerIndex, Vector2 fingerPos ) {
    	if(PlayerPrefs.GetInt("showingTutorial") != 0)	StartCoroutine(resetShowTutorial());
        if(pScript.isPlayersTurn){
			GameObject obj = PickObject(fingerPos);
			
			// A tap while zoomed only starts the zoom-out; Update does the animation and the tap
			// does nothing else.
			if(doScaleUp){
				doScaleUp = false;
				if(obj && obj.GetComponent<AIcard>() && obj.GetComponent<AIcard>().equipIcon){
					GameObject item = obj.GetComponent<AIcard>().equipIcon;
					iTween.ScaleTo(item, iTween.Hash("time", 0.2f, "scale", new Vector3(2, 2, 2), "easetype", "linear"));
				}
				if(unZoomCardAudio)	pScript.PlaySoundInterface(unZoomCardAudio);
			}
		    
		    else if(obj){
			    // While the place-card button shows, tapping a hand card hands its slot to
			    // cardBtnPressed. Blessed cards are passed over only while the button text equals
			    // the compared label.
			    if(placeCardBtn.activeSelf){
				    if(
			    		(obj == card[0].obj) ||
			    		(obj == card[1].obj) ||
			    		(obj == card[2].obj)
			    	  ){
				    	int cardIndex = 0;
				    	for(int c=0; c<3; c++)	if(obj == card[c].obj)	cardIndex = c;
				    	if(!cScript.uiCard[cardIndex].isBlessed || placeCardBtnText.text != "祝福"){
				    		// Input is locked here and resumeCardZoom gives the turn back three
				    		// seconds later through Invoke.
				    		pScript.isPlayersTurn = false;
				    		StartCoroutine(lootScript.cardBtnPressed(cardIndex));
				    		if(!pScript.doBlessing_card){
				    			if(zoomCardAudio)	pScript.PlaySoundInterface(zoomCardAudio);
				    			if(cScript.uiLootCard.card.cardType == cardType.Skill)	card[cardIndex].doBounce = true;
				    		}
				    		else{
					    		pScript.doBlessing_card = false;
				    			// ScaleFrom pops the card from 0.56 back to its current scale over
				    			// half a second.
				    			iTween.ScaleFrom(card[cardIndex].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
				    		}
				    		Invoke("resumeCardZoom", 3.0f);
				    	}
				    }
			    }
			    else if(pScript.currentCard != -1   &&   obj == card[pScript.currentCard].obj){
			    
			    	if(pScript.isExtraMoveTurn)	return;
			    	deactivateCardSelector();
			    	
			    	for(int d=0; d<3; d++){
			    		if(obj == card[d].obj && !doScaleUp   &&   cardToScale == null){
					    	doScaleUp = true;
					    	if(zoomCardAudio)	pScript.PlaySoundInterface(zoomCardAudio);
					    	cardToScale = card[d];
					    	cardOriginPos = card[d].obj.transform.position;
					    	// Hand cards return to z -4 after a zoom rather than to their earlier
					    	// z.
					    	cardOriginPos.z = -4;
					    	cardOriginScale = card[d].obj.transform.localScale;
							break;
						}
					}
			    }
			    else{
				    // Tapping anything other than the selected card sends all three cards back to
				    // their slots.
				    if(pScript.currentCard == -1   ||   obj != card[pScript.currentCard].obj){
				    	card[0].doUpdatePos = true;
				    	card[1].doUpdatePos = true;
				    	card[2].doUpdatePos = true;
					}
				    for(int a=0; a<3; a++){
				    	if(obj == card[a].obj){
				    		// During an extra-move turn a tapped hand card only pops and the whole
				    		// tap ends here, so no dispatch follows.
				    		if(pScript.isExtraMoveTurn){
				    			iTween.ScaleFrom(obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
				    			return;
				    		}
				    		
				    		// Potion cards get the green marker, all other cards the red one.
				    		if(GetComponent<cardScript>().uiCard[a].card.skillType == skillType.Potion)	setGreenCardSelector(obj);
				    		else																		setRedCardSelector(obj);
	
				    		
				    		// While the player token has extra moves the card only pops and is not
				    		// made current.
				    		if(pScript.playerToken.GetComponent<charStatus>().hasExtraMoves > 0){
								iTween.ScaleFrom(card[a].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
							}
							else{
					    		if(activateCardAudio)	pScript.PlaySoundInterface(activateCardAudio);
						    	pScript.currentCard = a;
						    	pScript.setEnemyInfoCard(false);
			    				StartCoroutine(pScript.setMarkers(false));
				    			break;
				    		}
				    	}
					}
				}
				
			    // Runs after the card branches above, so it is skipped only when this tap started
			    // a zoom; parent-group matches come before name matches.
			    if(!doScaleUp){		//normal clicking
			    	if(		obj.transform.parent == pScript.moveMarkerGroup	)	StartCoroutine(pScript.moveMarkerClicked( obj.transform.position ));
			    	else if(obj.transform.parent == pScript.selfMarkerGroup	){	StartCoroutine(pScript.selfMarkerClicked( obj.transform.position)); iTween.ScaleFrom(card[pScript.currentCard].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f); }
			    	else if(obj.transform.parent == pScript.enemyMarkerGroup){	StartCoroutine(pScript.enemyMarkerClicked( obj.transform.position)); iTween.ScaleFrom(card[pScript.currentCard].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f); }
			    	else if(obj.transform.parent == pScript.pickupMarkerGroup	)	StartCoroutine(pScript.pickupMarkerClicked( obj.transform.position));
			    	else if(obj.transform.parent == pScript.doorMarkerGroup	)	StartCoroutine(pScript.doorMarkerClicked( obj.transform.position));
			    	
			    	else if(obj.transform.parent == pScript.doorGroup		)	StartCoroutine(pScript.doorMarkerClicked( obj.transform.position));
			    	
			    	else if(obj.transform.name == "lootBtn"		)	StartCoroutine(lootScript.lootPressed());
			    	else if(obj.transform.name == "lootDiscardBtn")	lootScript.lootClosedPressed();
			    	else if(obj.transform.name == "lootCloseBtn")	lootScript.lootClosedPressed();
			    	else if(obj.transform.name == "HealthTakeBtn")	lootScript.shopHealthPressed();
			    	else if(obj.transform.name == "ManaTakeBtn")	lootScript.shopManaPressed();
			    	else if(obj.transform.name == "shopCloseBtn")	lootScript.shopClosedPressed();
			    	else if(obj.transform.name == "btnMuteMusic")	lootScript.muteMusicPressed();
			    	else if(obj.transform.name == "btnMuteFX")	lootScript.muteFXPressed();
			    	else if(obj.transform.name == "btnRestart")	lootScript.restartPressed();
			    	else if(obj.transform.name == "_card1Btn"){	StartCoroutine(lootScript.cardBtnPressed(0));
			    		if(!pScript.doBlessing_card){
					    	if(cScript.uiLootCard.card.cardType == cardType.Skill)	card[0].doBounce = true;
					    }
					    else{
					    	pScript.doBlessing_card = false;
			    			iTween.ScaleFrom(card[0].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
			    		}
			    	}
			    	else if(obj.transform.name == "_card2Btn"){	StartCoroutine(lootScript.cardBtnPressed(1));
			    		if(!pScript.doBlessing_card){
					    	if(cScript.uiLootCard.card.cardType == cardType.Skill)	card[1].doBounce = true;
					    }
					    else{
					    	pScript.doBlessing_card = false;
			    			iTween.ScaleFrom(card[1].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
			    		}
			    	}
			    	else if(obj.transform.name == "_card3Btn"){	StartCoroutine(lootScript.cardBtnPressed(2));
			    		if(!pScript.doBlessing_card){
					    	if(cScript.uiLootCard.card.cardType == cardType.Skill)	card[2].doBounce = true;
					    }
					    else{
					    	pScript.doBlessing_card = false;
			    			iTween.ScaleFrom(card[2].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
			    		}
			    	}
			    	else if(obj.transform.name == "bg_char")	lootScript.mainInvPressed();
			    	else if(obj.transform.name == "btnRecord")	StartCoroutine(lootScript.optionsRecordPressed());
			    	else if(obj.transform.name == "btnFaceCam")	lootScript.optionsRecordFaceCameraPressed();
			    	
			    	else if(obj.transform.name == "invBtn")	lootScript.invPressed();
			    	else if(obj.transform.name == "btnBelt")	lootScript.btnBeltPressed();
			    	else if(obj.transform.name == "btnChest")	lootScript.btnChestPressed();
			    	else if(obj.transform.name == "btnFeet")	lootScript.btnFeetPressed();
			    	else if(obj.transform.name == "btnHands")	lootScript.btnHandsPressed();
			    	else if(obj.transform.name == "btnHead")	lootScript.btnHeadPressed();
			    	else if(obj.transform.name == "btnPants")	lootScript.btnPantsPressed();
			    	else if(obj.transform.name == "btnWeapon")	lootScript.btnWeaponPressed();
			    	else if(obj.transform.name == "btnPosTrait")	lootScript.btnPosTraitPressed();
			    	else if(obj.transform.name == "btnNegTrait")	lootScript.btnNegTraitPressed();
			    	
			    	else if(obj.transform.name == "Options")	StartCoroutine(lootScript.optionsPressed());
			    	else if(obj.transform.name == "btnRest")	StartCoroutine(pScript.restClicked());
		    		else if(obj.transform.name == "optionsBtn")	lootScript.optionsClosePressed();
		    		
		    		else if(obj.transform.name == "darkBackGround")	lootScript.backgroundPressed();
		    		
		    		else if(obj.transform.name == "enemyCard(Clone)"	||
					   obj.name == "EquipmentCard"	||
					   obj.name == "lootCard"	||
					   obj.name == "HealthShopCard"	||
					   obj.name == "ManaShopCard"	||
					   obj.name == "charInfoCard"			)	{	//scale the card
						
						// Starts a zoom only when no other card is zooming or still shrinking
						// back; a wrapper pCard is made so non-hand cards share the hand-card zoom
						// path.
						if(cardToScale == null){
					    	doScaleUp = true;
					    	cardToScale = new pCard();
					    	cardToScale.obj = obj;
					    	cardOriginPos = obj.transform.position;
					    	cardOriginScale = obj.transform.localScale;
					    	
					    	if(obj.GetComponent<AIcard>() && obj.GetComponent<AIcard>().equipIcon){
								GameObject item = obj.GetComponent<AIcard>().equipIcon;
								iTween.ScaleTo(item, iTween.Hash("time", 0.2f, "scale", new Vector3(1, 1, 1), "easetype", "linear"));
							}
					    	if(zoomCardAudio)	pScript.PlaySoundInterface(zoomCardAudio);
					    }
		    		}
		    		
					else if(obj.transform.name == "eInfoCloseBtn")		lootScript.eInfoClosePressed();
					else if(obj.transform.name == "eInfo2CloseBtn")		lootScript.eInfoClosePressed();
					
					else if(obj.transform.name == "ShadowPlain"){
						// A tap marker is spawned only inside the 0 to 30 range on x and z and on
						// revealed tiles. The map check rounds its position to the nearest cell, and
						// the marker is destroyed after 3 seconds.
						Vector3 tapPos = getTapPos(fingerPos);
						if(!(tapPos.x < 0) &&
							!(tapPos.x > 30) &&
							!(tapPos.z < 0) &&
							!(tapPos.z > 30) &&
							randomLvl.map[Mathf.RoundToInt(tapPos.x), Mathf.RoundToInt(tapPos.z)].isRevealed)
						{		Destroy(Instantiate(tapNowhereObj, tapPos, tapNowhereObj.transform.rotation), 3);	}
					}
			    
			    	// Enemy info opens only while no card is selected; the tapped enemy needs a
			    	// charStatus component.
			    	if(pScript.currentCard == -1   &&   obj.transform.parent && obj.transform.parent.name == "EnemyGroup")	lootScript.eInfoPressed(obj.GetComponent<charStatus>().charInfoCard);
			    }
			}
		}else{
			GameObject obj2 = PickObject(fingerPos);
			// Options can still be opened when it is not the player's turn, but only while the
			// options button is not already showing.
			if(obj2 && obj2.transform.name == "Options" && !pScript.optionsBtn.activeSelf)	StartCoroutine(lootScript.optionsPressed());
		}
	}

	/// <summary>
	/// A drag starts only on the player's own turn, outside extra-move turns, with no zoom running
	/// and no card already held; dragObj is cleared first so a stale slider is never moved.
	/// </summary>
	public void FingerGestures_OnFingerDragBegin( int fingerIndex, Vector2 fingerPos, Vector2 startPos ) {
		dragObj = null;
		
		if(pScript.isPlayersTurn && !pScript.isExtraMoveTurn && cardToScale == null && !isCardSelected){
			
			GameObject obj = PickObject(startPos);
		    if(obj && obj.name == "OptionSliderCollider")
		    {
		    	// The slider may be grabbed only while it rests on one of its five pages, 1150
		    	// local units apart from 0 to -4600, so a drag never starts mid-tween.
		    	if(Mathf.RoundToInt(optionMenuSliderContent.transform.localPosition.x) == 0 ||
		    		Mathf.RoundToInt(optionMenuSliderContent.transform.localPosition.x) == -1150 ||
		    		Mathf.RoundToInt(optionMenuSliderContent.transform.localPosition.x) == -2300 ||
		    		Mathf.RoundToInt(optionMenuSliderContent.transform.localPosition.x) == -3450 ||
		    		Mathf.RoundToInt(optionMenuSliderContent.transform.localPosition.x) == -4600)
		    	{
			    	dragObj = optionMenuSliderContent;
					sliderDragStartPos = startPos;
					dragObjStartWorldX = dragObj.transform.position.x;
					dragObjStartPosX = dragObj.transform.localPosition.x;
					dragFingerIndex = fingerIndex;
				}
		    }
			else{
				for(int a=0; a<3; a++){
					if(obj == card[a].obj){
						isCardSelected = true;
						dragLoc[a] = obj.transform.position;
						dragObject = card[a];
						dragPos = startPos;
						dragIndex = a;
						dragFingerIndex = fingerIndex;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves either the options slider or the held card; events from a finger other than the one
	/// that began the drag are ignored.
	/// </summary>
	public void FingerGestures_OnFingerDragMove( int fingerIndex, Vector2 fingerPos, Vector2 delta ) {
		if(pScript.isPlayersTurn && !pScript.isExtraMoveTurn && fingerIndex == dragFingerIndex){
			if(dragObj && dragObj.name == "OptionsContent")
			{
				// The slider follows the finger horizontally in world units and is then clamped to
				// -4600 to 0 in local space, so it cannot leave the page range.
				float newX = dragObjStartWorldX + fingerPos.x - sliderDragStartPos.x;
	            Vector3 pos = dragObj.transform.position;
	            pos.x = newX;
	            dragObj.transform.position = pos;
	            
	            float newX2 = Mathf.Clamp(dragObj.transform.localPosition.x, -4600, 0);
	            Vector3 pos2 = dragObj.transform.localPosition;
	            pos2.x = newX2;
	            dragObj.transform.localPosition = pos2;
			}
			else
			{
		        // The card follows the finger vertically from its drag-start height, then is
		        // clamped to 0 to 40 local units above its parent.
		        float newY = dragLoc[dragIndex].y + fingerPos.y - dragPos.y;
		        Vector3 pos2 = dragObject.obj.transform.position;
		        pos2.y = newY;
		        dragObject.obj.transform.position = pos2;
		        
		        float newY2 = Mathf.Clamp(dragObject.obj.transform.localPosition.y, 0, 40);
		        Vector3 pos3 = dragObject.obj.transform.localPosition;
		        pos3.y = newY2;
		        dragObject.obj.transform.localPosition = pos3;
	    	}
		}
	}

	/// <summary>
	/// Ends a drag: the slider snaps to a page, or the card is selected when raised more than 19
	/// local units and deselected otherwise.
	/// </summary>
	public void FingerGestures_OnFingerDragEnd( int fingerIndex, Vector2 fingerPos ) {
		if(pScript.isPlayersTurn && !pScript.isExtraMoveTurn && fingerIndex == dragFingerIndex){
			dragFingerIndex = -1;
			if(dragObj && dragObj.name == "OptionsContent")
			{
				// More than 150 units of travel flips one page. Example: from -2300 released at
				// -2100, which is above -2150, the target becomes -1150. The clamp keeps the
				// target inside 0 to -4600.
				if(dragObj.transform.localPosition.x > (dragObjStartPosX+150)){	dragObjStartPosX += 1150;	}
				else if(dragObj.transform.localPosition.x < (dragObjStartPosX-150)){	dragObjStartPosX -= 1150;	}
	            
	            if(dragObjStartPosX == -1150)	optionMenuSliderPages.text = ". <color=white>.</color> . . .";
	            else if(dragObjStartPosX == -2300)	optionMenuSliderPages.text = ". . <color=white>.</color> . .";
	            else if(dragObjStartPosX == -3450)	optionMenuSliderPages.text = ". . . <color=white>.</color> .";
	            else if(dragObjStartPosX == -4600)	optionMenuSliderPages.text = ". . . . <color=white>.</color>";
	            else	optionMenuSliderPages.text = "<color=white>.</color> . . . .";
	            
	            // Tween time is the remaining distance over 1140, e.g. from -2100 to -1150 gives
	            // 950 / 1140, about 0.83 seconds.
	            if(dragObj.transform.position.x != dragObjStartPosX)
					iTween.MoveTo(dragObj, iTween.Hash("time", Mathf.Abs(Mathf.Abs(dragObjStartPosX) - Mathf.Abs(dragObj.transform.localPosition.x))/1140, "x", dragObjStartPosX, "easeType", "easeOutExpo", "islocal", true));
			}
			else
			{
				isCardSelected = false;
				dragLoc[dragIndex].y = 1182;
				
				
				// 19 is about half the 40-unit drag range, so a card pulled past halfway counts as
				// chosen.
				if(dragObject.obj.transform.localPosition.y > 19){
					for(int a=0; a<3; a++){
						if(dragObject == card[a]){
				    		if(activateCardAudio)	pScript.PlaySoundInterface(activateCardAudio);
							if(GetComponent<cardScript>().uiCard[a].card.skillType == skillType.Potion)	setGreenCardSelector(dragObject.obj);
				    		else																		setRedCardSelector(dragObject.obj);
				    		
					    	pScript.currentCard = a;
					    	pScript.setEnemyInfoCard(false);
		    				StartCoroutine(pScript.setMarkers(false));
							// All three cards are sent to their slots, so the chosen card rises by
							// 40 and the others drop back.
							card[0].doUpdatePos = true;
	    					card[1].doUpdatePos = true;
	    					card[2].doUpdatePos = true;
							break;
						}
					}
				}else{
			    	if(deactivateCardAudio)	pScript.PlaySoundInterface(deactivateCardAudio);
					pScript.currentCard = -1;
					deactivateCardSelector();
			    	pScript.setEnemyInfoCard(true);
			    	dragObject.doUpdatePos = true;
		    		StartCoroutine(pScript.setMarkers(false));
				}
			}
	    }
	}
	
	/// <summary>
	/// Rays go through the UI camera first and through the main camera only on a miss, so UI
	/// objects win over world objects under the same point; null when neither ray hits.
	/// </summary>
	public GameObject PickObject( Vector2 screenPos )
	{
		Ray ray = UICamera.ScreenPointToRay(screenPos);
		RaycastHit info;
		
		GameObject hitObj;
		if(Physics.Raycast(ray, out info)){
			hitObj = info.collider.gameObject;
		}else{
			ray = Camera.main.ScreenPointToRay(screenPos);
			hitObj = (Physics.Raycast(ray, out info)) ? info.collider.gameObject : null;
		}
		return hitObj;
	}
	
	/// <summary>
	/// Returns the world point under the screen position with y set to -0.01, or the origin when
	/// nothing is hit.
	/// </summary>
	public Vector3 getTapPos( Vector2 screenPos )
	{
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		RaycastHit info;
		
		Vector3 hit;
		if(Physics.Raycast(ray, out info)){
			hit = info.point;
			hit.y = -0.01f;
		}else{
			hit = new Vector3(0,0,0);
		}
		return hit;
	}
	
	public Vector3 GetWorldPos( Vector2 screenPos )
	{
		// Uses the z distance between this object and the UI camera as the depth, so the result
		// lies on this object's z plane.
		return UICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, Mathf.Abs(transform.position.z - UICamera.transform.position.z)));
	}
	
	public void resetDiscardCounter()
	{
		card[0].discardCount = 1;
		card[1].discardCount = 1;
		card[2].discardCount = 1;
	}
    
	/// <summary>
	/// Drops each card 1000 units below its rest height at its slot x, resets curLoc to its index,
	/// deals a new hand, then sets doUpdatePos half a second apart so the cards slide up one after
	/// another.
	/// </summary>
	public IEnumerator dealCards()
	{
		resetDiscardCounter();
		
		int a;
		for(a=0; a<3; a++){
			Vector3 startPos = card[a].obj.transform.position;
			startPos.y = dragLoc[a].y - 1000;
			card[a].obj.transform.position = startPos;
			card[a].curLoc = a;
		}
		
		xOffset = centerScreenAnchor.transform.position.x - 40;

		Vector3 pos0 = card[0].obj.transform.position;
		pos0.x = -2*halfDist + xOffset;
		card[0].obj.transform.position = pos0;
		Vector3 pos1 = card[1].obj.transform.position;
		pos1.x = 0 + xOffset;
		card[1].obj.transform.position = pos1;
		Vector3 pos2 = card[2].obj.transform.position;
		pos2.x = 2*halfDist + xOffset;
		card[2].obj.transform.position = pos2;
		cScript.dealNewHand();
		isCardSelected = false;
		
		for(a=0; a<3; a++){
			card[a].doUpdatePos = true;
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// Deals into one slot; the card starts 1000 units low and Update slides it into place.
	/// </summary>
	public IEnumerator dealCard(int cardIndex)
	{
		resetDiscardCounter();
		
		Vector3 startPos = card[cardIndex].obj.transform.position;
		startPos.y = dragLoc[dragIndex].y - 1000;
		card[cardIndex].obj.transform.position = startPos;
		
		xOffset = centerScreenAnchor.transform.position.x - 40;
		
		cScript.dealNewCard(cardIndex);
		isCardSelected = false;
		card[cardIndex].doUpdatePos = true;
		yield return new WaitForSeconds(0.5f);
	}
	
	/// <summary>
	/// Unlike dealCard the card is not dropped below the screen; only its local z is set before the
	/// loot card is placed in the slot.
	/// </summary>
	public IEnumerator dealLootSetCard(int cardIndex)
	{
		resetDiscardCounter();
		
		Vector3 localPos = card[cardIndex].obj.transform.localPosition;
		localPos.z = -3.01f;
		card[cardIndex].obj.transform.localPosition = localPos;
		
		xOffset = centerScreenAnchor.transform.position.x - 40;
		
		cScript.setCardFromLoot(cardIndex);
		isCardSelected = false;
		card[cardIndex].doUpdatePos = true;
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Clears the current card, shows the enemy info card again, hides both markers and sends all
	/// three cards back to their slots.
	/// </summary>
	public void resetNoCardsSelected()
	{
		pScript.currentCard = -1;
		pScript.setEnemyInfoCard(true);
		
		deactivateCardSelector();
		card[0].doUpdatePos = true;
		card[1].doUpdatePos = true;
		card[2].doUpdatePos = true;
	}

	/// <summary>
	/// Eases each hand card toward its slot (or runs its spin or bounce), and only when no card
	/// moved this frame does it step the zoom of cardToScale.
	/// </summary>
	public void Update () {
		xOffset = centerScreenAnchor.transform.position.x - 40;
		
		bool cardsMoving = false;
		Vector3 newPos;
		for(int a=0; a<3; a++){
			if(card[a].doUpdatePos){
				cardsMoving = true;
				// Slot x comes from curLoc. Example: anchor x 500 gives xOffset 460, so with
				// halfDist 125 the slots are at 210, 460 and 710.
				newPos = new Vector3(0, dragLoc[a].y, card[a].obj.transform.position.z);
				if(card[a].curLoc == 0){
					newPos.x = -2*halfDist + xOffset;
				}else if(card[a].curLoc == 1){
					newPos.x = 0 + xOffset;
				}else{
					newPos.x = 2*halfDist + xOffset;
				}
				// The selected card rests 40 units higher, matching the top of the drag range.
				if(pScript.currentCard == a)	newPos.y += 40;
				
				// A factor of deltaTime times 10 closes about a sixth of the gap per frame at 60
				// frames per second.
				card[a].obj.transform.position = Vector3.Lerp(card[a].obj.transform.position, newPos, Time.deltaTime * 10);
				// The lerp never quite reaches its target, so once the card is within 0.1 on both
				// axes it is snapped into place. Its z is restored and the flag is cleared, so a
				// zoom may run from the next frame on.
				if(	(card[a].obj.transform.position.x - newPos.x) < 0.1f &&
					(card[a].obj.transform.position.x - newPos.x) > -0.1f &&
					(card[a].obj.transform.position.y - newPos.y) < 0.1f &&
					(card[a].obj.transform.position.y - newPos.y) > -0.1f		)	{	card[a].obj.transform.position = newPos;
																					Vector3 zPos = card[a].obj.transform.position;
																					zPos.z = uiCardZPos;
																					card[a].obj.transform.position = zPos;
																					card[a].doUpdatePos = false;	}
			}
			else if(card[a].doSpin){
				Vector3 rot = card[a].obj.transform.rotation.eulerAngles;
				// Turns 360 degrees per second and stops once the angle passes 359, resetting y to
				// 0.
				rot.y += 360*Time.deltaTime;
				if(rot.y > 359){
					rot.y = 0;
					card[a].doSpin = false;
				}
				card[a].obj.transform.eulerAngles = rot;
			}
			else if(card[a].doBounce){
				// A bounce first eases up 50 units above the slot, then drops 350 below it at
				// twice the speed; when it reaches the bottom, doBounceUp is set back to true for
				// the next bounce.
				if(card[a].doBounceUp){
					newPos = new Vector3(0, dragLoc[a].y + 50, card[a].obj.transform.position.z);
					if(card[a].curLoc == 0){
						newPos.x = -2*halfDist + xOffset;
					}else if(card[a].curLoc == 1){
						newPos.x = 0 + xOffset;
					}else{
						newPos.x = 2*halfDist + xOffset;
					}
					card[a].obj.transform.position = Vector3.Lerp(card[a].obj.transform.position, newPos, Time.deltaTime * 10);
					if(card[a].obj.transform.position.y > (newPos.y-1)){
						float yValUp = newPos.y;
						Vector3 upPos = card[a].obj.transform.position;
						upPos.y = yValUp;
						card[a].obj.transform.position = upPos;
						card[a].doBounceUp = false;
					}
				}
				else{
					newPos = new Vector3(0, dragLoc[a].y - 350, card[a].obj.transform.position.z);
					if(card[a].curLoc == 0){
						newPos.x = -2*halfDist + xOffset;
					}else if(card[a].curLoc == 1){
						newPos.x = 0 + xOffset;
					}else{
						newPos.x = 2*halfDist + xOffset;
					}
					
					card[a].obj.transform.position = Vector3.Lerp(card[a].obj.transform.position, newPos, Time.deltaTime * 20);
					if(card[a].obj.transform.position.y < (newPos.y+1)){
						float yValDown = newPos.y;
						Vector3 downPos = card[a].obj.transform.position;
						downPos.y = yValDown;
						card[a].obj.transform.position = downPos;
						card[a].doBounceUp = true;
						card[a].doBounce = false;
					}
				}
			}
		}
		
		// Zoom waits for the hand to settle, because both animations write the same transforms.
		if(!cardsMoving && cardToScale != null){
			if(doScaleUp){
			
				// Tablets zoom to scale 1 at the anchor; other devices zoom to 1.5 and 164 units
				// below the anchor. The snap fires once scale x is within 0.02 of the target.
				if(isTablet){
					cardToScale.obj.transform.localScale = Vector3.Lerp(cardToScale.obj.transform.localScale, new Vector3(1, 1, 1), Time.deltaTime * 20);
					// Each frame the start z is pulled 0.5 nearer before lerping, which brings the
					// card forward quickly.
					cardToScale.obj.transform.position = Vector3.Lerp(new Vector3(cardToScale.obj.transform.position.x, 
												   								cardToScale.obj.transform.position.y, 
												   								cardToScale.obj.transform.position.z-0.5f), 
												   		new Vector3(centerScreenAnchor.transform.position.x, 
												   								centerScreenAnchor.transform.position.y, 
												   								cardOriginPos.z-0.05f), 
												   								Time.deltaTime * 20);
					if(cardToScale.obj.transform.localScale.x > 0.98f){
						cardToScale.obj.transform.localScale = new Vector3(1, 1, 1);
						cardToScale.obj.transform.position = new Vector3(centerScreenAnchor.transform.position.x, 
												   								centerScreenAnchor.transform.position.y, 
												   								cardOriginPos.z-0.5f);
					}
				}
				else{
					cardToScale.obj.transform.localScale = Vector3.Lerp(cardToScale.obj.transform.localScale, new Vector3(1.5f, 1.5f, 1.5f), Time.deltaTime * 20);
					cardToScale.obj.transform.position = Vector3.Lerp(new Vector3(cardToScale.obj.transform.position.x, 
												   								cardToScale.obj.transform.position.y, 
												   								cardToScale.obj.transform.position.z-0.5f), 
												   		new Vector3(centerScreenAnchor.transform.position.x, 
												   								centerScreenAnchor.transform.position.y - 164, 
												   								cardOriginPos.z-0.05f), 
												   								Time.deltaTime * 20);
					if(cardToScale.obj.transform.localScale.x > 1.48f){
						cardToScale.obj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
						cardToScale.obj.transform.position = new Vector3(centerScreenAnchor.transform.position.x, 
												   								centerScreenAnchor.transform.position.y - 164, 
												   								cardOriginPos.z-0.5f);
					}
				}
			}else{
				cardToScale.obj.transform.localScale = Vector3.Lerp(cardToScale.obj.transform.localScale, cardOriginScale, Time.deltaTime * 20);
				cardToScale.obj.transform.position = Vector3.Lerp(cardToScale.obj.transform.position, cardOriginPos, Time.deltaTime * 20);
				
				// The shrink snaps home once scale x is within 0.02 of the original. A hand card
				// gets its marker back, chosen from pScript.currentCard, and only then is
				// cardToScale cleared so a new zoom may start.
				if(cardToScale.obj.transform.localScale.x < cardOriginScale.x+0.02f){
					cardToScale.obj.transform.localScale = cardOriginScale;
					cardToScale.obj.transform.position = cardOriginPos;
					if(cardToScale.obj == card[0].obj || cardToScale.obj == card[1].obj || cardToScale.obj == card[2].obj){
						if(GetComponent<cardScript>().uiCard[pScript.currentCard].card.skillType == skillType.Potion)	setGreenCardSelector(cardToScale.obj);
			    		else																						setRedCardSelector(cardToScale.obj);
					}
					cardToScale = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Invoked three seconds after a loot card is placed into a hand slot, giving input back to the
	/// player.
	/// </summary>
	public void resumeCardZoom()
	{
		pScript.isPlayersTurn = true;
	}
    
    /// <summary>
	/// Handles the FingerGestures_OnDragMove event.
	/// </summary>
	/// <param name="fingerPos">Finger position.</param>
	/// <param name="delta">Delta.</param> 
	public void FingerGestures_OnDragMove( Vector2 fingerPos, Vector2 delta )
	{
		// Any drag while a card is zoomed starts the zoom-out instead of moving the camera.
		if(cardToScale != null){
			doScaleUp = false;
		}
		else{
			// Camera rotation is suppressed for 0.25 seconds after panning, while a card is held,
			// and while any loot, inventory, options, shop or enemy info panel is open.
			if( ( Time.time - lastPanTime ) < 0.25f || isCardSelected || lootScript.lootGUI.activeSelf || lootScript.invGUI.activeSelf || lootScript.optionsGUI.activeSelf || lootScript.shopGUI.activeSelf || lootScript.eInfoGUI.activeSelf)	return;
			
			if(!isTablet && target){
				// The yaw direction flips between the top and bottom half of the screen. Example:
				// delta.x 10 with sensitivity 80 changes yaw by -16 degrees in the top half and
				// +16 in the bottom half.
				if(fingerPos.y > Screen.height/2)	setIdealYaw( getIdealYaw() + delta.x * yawSensitivity * -0.02f);
				else								setIdealYaw( getIdealYaw() - delta.x * yawSensitivity * -0.02f );
				setIdealPitch( getIdealPitch() - delta.y * pitchSensitivity * -0.02f );
			}
		}
	} 
	
	/// <summary>
	/// Handles the FingerGestures_OnPinchMove event.
	/// </summary>
	/// <param name="fingerPos1">Finger pos1.</param>
	/// <param name="fingerPos2">Finger pos2.</param>
	/// <param name="delta">Delta.</param>  
	public void FingerGestures_OnPinchMove( Vector2 fingerPos1, Vector2 fingerPos2, float delta )
	{
		if(isShake)	return;
		if(cardToScale != null){
			doScaleUp = false;
		}
		else{
			// Zooming in lowers the distance. Example: ideal 10, delta 2 and sensitivity 2 give 6,
			// still clamped to 1 to 20.
			if( allowPinchZoom )
				setIdealDistance( getIdealDistance() - delta * pinchZoomSensitivity );
		}
	}
	
	/// <summary>
	/// Handles the FingerGestures_OnRotationMove event.
	/// </summary>
	/// <param name="fingerPos1">Finger pos1.</param>
	/// <param name="fingerPos2">Finger pos2.</param>
	/// <param name="rotationAngleDelta">Rotation angle delta.</param> 	
	public void FingerGestures_OnRotationMove( Vector2 fingerPos1, Vector2 fingerPos2, float rotationAngleDelta )
	{
		// Each degree of twist moves yaw by 8 and pitch by -8 with the default sensitivities of
		// 80.
		if(target && !isShake){
			setIdealYaw( getIdealYaw() + rotationAngleDelta * yawSensitivity * 0.1f );
			setIdealPitch( getIdealPitch() - rotationAngleDelta * pitchSensitivity * 0.1f );
		}
	}
	
	/// <summary>
	/// Handles the FingerGestures_OnTwoFingerDragMove event.
	/// </summary>
	/// <param name="fingerPos">Finger position.</param>
	/// <param name="delta">Delta.</param> 
	public void FingerGestures_OnTwoFingerDragMove( Vector2 fingerPos, Vector2 delta )
	{
		if(isShake)	return;
		if(cardToScale != null){
			doScaleUp = false;
		}
		else{
			if( allowPanning && !isCardSelected){
				// Example: delta (10, 0) at sensitivity 1 gives 0.2 units opposite the plane's
				// right axis; y is then removed in setIdealPanOffset.
				Vector3 panMovement = ( panningSensitivity * -0.02f) * ( panningPlane.right * delta.x + panningPlane.up * delta.y );
				
				if( invertPanningDirections )
					setIdealPanOffset( getIdealPanOffset() - panMovement );
				else
					setIdealPanOffset( getIdealPanOffset() + panMovement );
				
				// Recorded so that a one-finger drag right after panning does not rotate the
				// camera.
				lastPanTime = Time.time;
			}
		}
	}
	
	public void FingerGestures_OnTwoFingerDragEnd( Vector2 fingerPos )
	{
		if(cardToScale != null){
			doScaleUp = false;
		}
		else{
			// Lifting the fingers zeroes the ideal pan, so the camera eases back over the player
			// token.
			if( allowPanning )
				setIdealPanOffset( new Vector3(0,0,0) );
		}
	}
	
	/// <summary>
	/// Strength 1 to 5 picks the shake size and length; any other value shakes nothing but still
	/// holds isShake for one second.
	/// </summary>
	public IEnumerator doShake(int a)
	{
		float shakeTime = 1.0f;
		isShake = true;
		if(a == 1){
			iTween.ShakePosition(Camera.main.gameObject, new Vector3(0.2f, 0.2f, 0.2f), 0.2f);
			shakeTime = 0.2f;
		}
		else if(a == 2){
			iTween.ShakePosition(Camera.main.gameObject, new Vector3(0.4f, 0.4f, 0.4f), 0.4f);
			shakeTime = 0.4f;
		}
		else if(a == 3){
			iTween.ShakePosition(Camera.main.gameObject, new Vector3(0.5f, 0.5f, 0.5f), 0.5f);
			shakeTime = 0.5f;
		}
		else if(a == 4){
			iTween.ShakePosition(Camera.main.gameObject, new Vector3(0.7f, 0.7f, 0.7f), 0.7f);
			shakeTime = 0.7f;
		}
		else if(a == 5){
			iTween.ShakePosition(Camera.main.gameObject, new Vector3(0.2f, 0.2f, 0.2f), 1.5f);
			shakeTime = 1.5f;
		}
		yield return new WaitForSeconds(shakeTime);
		isShake = false;
	}

	
	/// <summary>
	/// Eases distance, yaw, pitch and pan toward their ideals, then places mainCam on an orbit
	/// around target. Example: target (10, 0, 10), no pan, distance 10, pitch 0 and yaw 0 give a
	/// camera at (10, 0, 0) looking along +z.
	/// </summary>
	public void Apply()
    {
		if( target ){
		
			if( smoothMotion ){
				distance = Mathf.Lerp( distance, getIdealDistance(), Time.deltaTime * smoothZoomSpeed );
				yaw = Mathf.Lerp( yaw, getIdealYaw(), Time.deltaTime * smoothOrbitSpeed );
				pitch = Mathf.Lerp( pitch, getIdealPitch(), Time.deltaTime * smoothOrbitSpeed );
			}else{
				distance = getIdealDistance();
				yaw = getIdealYaw();
				pitch = getIdealPitch();
				 // After the first direct snap, smoothing stays on for later frames.
				 smoothMotion = true;
			}
			
			if( smoothPanning )	panOffset = Vector3.Lerp( panOffset, idealPanOffset, Time.deltaTime * smoothPanningSpeed );
			else				panOffset = idealPanOffset;
			
			mainCam.transform.rotation = Quaternion.Euler( pitch, yaw, 0 );
			
			// Position is left alone during a shake so the iTween shake on the main camera shows;
			// rotation is still set.
			if( !isShake )	mainCam.transform.position = target.position + panOffset - distance * mainCam.transform.forward;
		}
	}

	/// <summary>
	/// Target follows the player token whenever one exists; without one Apply does nothing.
	/// </summary>
	public void LateUpdate() {
		if(GetComponent<playerScript>().playerToken)	target = GetComponent<playerScript>().playerToken.transform;
        Apply();
    }

	/// <summary>
	/// Wraps the angle by at most one turn, then clamps. Example: 370 becomes 10 and stays 10
	/// within -20 to 80; -400 becomes -40 and clamps to -20.
	/// </summary>
	public static float ClampAngle( float angle, float min, float max ){
		
		if( angle < -360f )	angle += 360f;
		if( angle > 360f )	angle -= 360f;
		
		return Mathf.Clamp( angle, min, max );
	}
    
    /// <summary>
	/// Resets the pan offset back to 0.
	/// </summary>
	public void ResetPanning()
	{
		setIdealPanOffset( Vector3.zero );
	}
}
