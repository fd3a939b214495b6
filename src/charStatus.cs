/*
 * Tracks one character's health, mana and timed conditions, and shows them through number text,
 * token textures, condition tags, floating text and speech bubbles. Awake finds the level's
 * setupLvl and fills health and mana. Start creates the arrays that applyTag, tagDelay and
 * doFountain use, so those must not run before Start. Turn code calls startTurn, doConditionDamage
 * and endTurn. These count the condition durations down, and checkTags then removes the tag of any
 * condition that has run out. Health and mana changes go through the push methods, which clamp the
 * value, and through doFountain, which queues a floating number shown once per second.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class charStatus : MonoBehaviour
{
	
	/// <summary>
	/// Read by doRegens for the per-turn health and mana regeneration, so it must be assigned
	/// before regeneration runs.
	/// </summary>
	public itemAttribute characterAttributes = null;
	[HideInInspector]
	public itemAttribute last_characterAttributes = null;
	
	public int health;
	/// <summary>
	/// Displayed health, which FixedUpdate steps one point toward health. setHealth sets both at
	/// once so the text jumps.
	/// </summary>
	int tmpHealth;
	public int maxHealth = 40;
	public int mana;
	int tmpMana;
	public int maxMana = 40;
	
	public TextMesh healthText = null;
	public GameObject healthToken = null;
	public TextMesh manaText = null;
	public GameObject manaToken = null;
	
	/// <summary>
	/// Start sets the GameObject tag with the same name from this value, with Good as the fallback.
	/// endTurn sets it back once a conversion has run out.
	/// </summary>
	public AllegianceType allegiance = AllegianceType.Evil;
	[HideInInspector]
	public GameObject[] spawnMinion;
	[HideInInspector]
	public bool isMinion = false;
	public cardInfo charInfoCard = null;
	
	/// <summary>
	/// Each has* counter is the number of turns left, and zero means the condition is off. The set*
	/// methods replace the counter rather than add to it.
	/// </summary>
	[HideInInspector]
	public int hasExtraMoves = 0;
	[HideInInspector]
	public int hasBleeding = 0;
	[HideInInspector]
	public int hasBlocking = 0;
	[HideInInspector]
	public int hasBurning = 0;
	[HideInInspector]
	public int hasCombatAdvantage = 0;
	[HideInInspector]
	public int hasPoison = 0;
	[HideInInspector]
	public int hasSkipTurn = 0;
	[HideInInspector]
	public int hasStunned = 0;
	[HideInInspector]
	public int hasNoMoves = 0;
	[HideInInspector]
	public int hasConverted = 0;
	
	/// <summary>
	/// Counted down by one in each endTurn until it reaches zero.
	/// </summary>
	public int onTrap = 0;
	[HideInInspector]
	public int lastSkillSlotCasted = 0;
	/// <summary>
	/// Number of blocks left. startTurn clears blocking once this drops below one, and clears this
	/// once blocking ends.
	/// </summary>
	[HideInInspector]
	public int remainingBlockCount = 0;
	
	public Transform[] conditionTagLocations = null;
	/// <summary>
	/// The three on-screen offsets for condition tags, indexed the same way as conditionTag.
	/// </summary>
	Vector3[] conditionTagLoc = null;
	/// <summary>
	/// Three slots for spawned condition tag objects, so no more than three condition tags are
	/// shown at once.
	/// </summary>
	GameObject[] conditionTag = null;
	public Transform extraMovesLocation = null;
	Vector3 extraMovesMarkerLoc;
	
	Transform myTrans = null;
	GameObject tFountain = null;
	/// <summary>
	/// Queue of floating-text amounts, with matching type codes and tag objects in the two arrays
	/// below. A zero amount marks a free slot.
	/// </summary>
	int[] fountainArray = null;
	int[] fountainTypeArray = null;
	GameObject[] fountainTagArray = null;
	bool fountainDelayed = false;
	bool fountainPaused = false;
	[HideInInspector]
	public GameObject convertHaloPfx = null;
	[HideInInspector]
	public setupLvl setupScript = null;
	Transform playerToken = null;
	[HideInInspector]
	public bool doWait = false;
	[HideInInspector]
	public bool isDying = false;
	
	/// <summary>
	/// Once it is above zero, startTurn sets isMoleShark and counts it down to -1.
	/// </summary>
	[HideInInspector]
	public int moleSharkTimer = 0;
	bool isMoleShark = false;
	
	public	string[] speechBubble;
	public  Transform leftSpeechBubbleLoc = null;
	public  Transform rightSpeechBubbleLoc = null;
	Vector3 leftSpeechBubble;
	Vector3 rightSpeechBubble;
	
	GameObject extraMoveObj;
	
	/// <summary>
	/// True while a tagDelay chain is placing new tags, so applyTag does not start a second chain.
	/// </summary>
	[HideInInspector]
	public 	bool doingTagDelay = false;
	GameObject tmpTagBleed = null;
	GameObject tmpTagPoison = null;
	GameObject tmpTagBurn = null;
	[HideInInspector]
	public 	GameObject currentSpeechBubble = null;
	[HideInInspector]
	public 	bool fountainDone = true;
	
	
	//COMMON CODE TO ALL CHARACTERS
	public  void Awake()
	{
		// Found first because setHealth and setMana below call the push methods, which read
		// texture fields from it. healthText and manaText must also be assigned already.
		setupScript = GameObject.Find("Code").GetComponent(typeof(setupLvl)) as setupLvl;
		
		setHealth(maxHealth);
		setMana(maxMana);
	}
	
	
	public  void  Start ()
	{
		myTrans = this.transform;
		
		tFountain = Resources.Load("textFountain") as GameObject;
		fountainArray = new int[10];
		fountainTypeArray = new int[10];
		fountainTagArray = new GameObject[10];
		
		// Fewer than three location transforms makes the code fall back to built-in offsets.
		// Otherwise the first three local positions are used, with z forced to -0.025.
		conditionTagLoc = new Vector3[3];
		if(conditionTagLocations.Length < 3)
		{
			conditionTagLoc[0] = new Vector3(0.18f,0.57f,-0.025f);
			conditionTagLoc[1] = new Vector3(-0.16f,0.89f,-0.025f);
			conditionTagLoc[2] = new Vector3(-0.24f,0.48f,-0.025f);
		}
		else
		{
			conditionTagLoc[0] = new Vector3(conditionTagLocations[0].localPosition.x,conditionTagLocations[0].localPosition.y,-0.025f);
			conditionTagLoc[1] = new Vector3(conditionTagLocations[1].localPosition.x,conditionTagLocations[1].localPosition.y,-0.025f);
			conditionTagLoc[2] = new Vector3(conditionTagLocations[2].localPosition.x,conditionTagLocations[2].localPosition.y,-0.025f);
		}
		conditionTag = new GameObject[3];
		
		if(extraMovesLocation)
			extraMovesMarkerLoc = extraMovesLocation.localPosition;
		else
			extraMovesMarkerLoc = new Vector3(0,1.38f,-0.025f);
		if(leftSpeechBubbleLoc)
			leftSpeechBubble = leftSpeechBubbleLoc.localPosition;
		else
			leftSpeechBubble = new Vector3(-0.5f,1.38f,-0.025f);
		if(rightSpeechBubbleLoc)
			rightSpeechBubble = rightSpeechBubbleLoc.localPosition;
		else
			rightSpeechBubble = new Vector3(0.5f,1.38f,-0.025f);		
		
		// Allocated here with three empty slots. Nothing in this class fills it.
		spawnMinion = new GameObject[3];
		
		if(allegiance == AllegianceType.Evil)
			gameObject.tag = "Evil";
		else if(allegiance == AllegianceType.Skittish)
			gameObject.tag = "Skittish";
		else if(allegiance == AllegianceType.Merchant)
			gameObject.tag = "Merchant";
		else if(allegiance == AllegianceType.Swedish)
			gameObject.tag = "Swedish";
		else if(allegiance == AllegianceType.MoleShark)
			gameObject.tag = "MoleShark";
		else
			gameObject.tag = "Good";
		
		// The player's token transform. Later comparisons of myTrans against it decide whether
		// this character is the player.
		playerToken = ((playerScript)setupScript.gameObject.GetComponent(typeof(playerScript))).playerToken.transform;
	}
	
	
	public  void  Update (){}
	
	
	public  void  FixedUpdate (){
		
		// Moves the shown number one step per fixed update. For example, health falling from 40 to
		// 30 counts the text down 39, 38 and so on to 30 over ten steps.
		if(tmpHealth != health){
			if(tmpHealth > health)
				tmpHealth--;
			else
				tmpHealth++;
			
			healthText.text = tmpHealth.ToString();
		}
		
		if(tmpMana != mana){
			if(tmpMana > mana)
				tmpMana--;
			else
				tmpMana++;
			
			manaText.text = tmpMana.ToString();
		}
	}
	
	
	public  void  getBlessing (){
		setHealth(maxHealth);
		setMana(maxMana);
	}
	
	
	public  void  getCurse (){
		// Uses integer halves, so 7 health loses 3 and 1 health loses 0. A loss of 0 shows no
		// floating text.
		subHealth(health / 2, 0);
		subMana(mana / 2);
	}
	
	
	public  void  doRegens ()
	{
		// Mana always gains 2 plus the attribute bonus. The push calls clamp both values to their
		// maximums, and no floating text is shown.
		health = health + characterAttributes.healthRegen;
		pushHealth();
		
		mana = mana + 2 + characterAttributes.manaRegen;
		pushMana();
	}
	
	/// <summary>
	/// Queues a zero amount, so the type code alone picks the text. For example, -10 shows "miss"
	/// and -60 shows "critical".
	/// </summary>
	public 	void  castMiss (int c)
	{	doFountain (0, c);	}
	
	public 	void  buyHealth ()
	{
		maxHealth += 10;
		// The saved total grows by 10 per purchase and starts at 10 when the key is missing or not
		// positive. Both bars are then refilled to their maximums.
		if(PlayerPrefs.HasKey("maxhealthbought") && PlayerPrefs.GetInt("maxhealthbought") > 0)
			PlayerPrefs.SetInt("maxhealthbought",PlayerPrefs.GetInt("maxhealthbought") + 10);
		else
			PlayerPrefs.SetInt("maxhealthbought",10);
		
		setHealth(maxHealth);
		setMana(maxMana);
	}	
	
	public 	void  buyMana ()
	{
		maxMana += 10;
		if(PlayerPrefs.HasKey("maxmanabought") && PlayerPrefs.GetInt("maxmanabought") > 0)
			PlayerPrefs.SetInt("maxmanabought",PlayerPrefs.GetInt("maxmanabought") + 10);
		else
			PlayerPrefs.SetInt("maxmanabought",10);
		
		setHealth(maxHealth);
		setMana(maxMana);
	}
	
	
	/// <summary>
	/// type goes to doFountain. Values 1, 2 and 3 pulse the bleed, poison or burn tag. Negative
	/// codes choose special text or colours in showFountain.
	/// </summary>
	public  void  subHealth (int h, int type)
	{		
		health -= h;
		pushHealth();		
		
		if(h != 0) doFountain (-h,type);		
	}
	
	
	public  void  addHealth (int h, int type)
	{		
		health += h;
		pushHealth();
		
		if(h != 0) doFountain (h,type);
	}
	
	
	public  void  setHealth (int h){
		health = h;
		tmpHealth = h;
		healthText.text = health.ToString();
		pushHealth();
	}
	
	
	public  void  subHealth (int h){
	   
		health -= h;
		pushHealth();	
		
		if(h != 0) doFountain (-h,0);
	}
	
	
	public  void  addHealth (int h){
	   
		health += h;
		pushHealth();
		if(h != 0) doFountain (h,0);		
	}
	
	
	public  void  pushHealth (){
		// Clamps health to the range 0 to maxHealth before picking the token texture. With
		// maxHealth 40, health of 27 or more is Full, 14 to 26 is Half and 13 or less is Empty.
		if(health > maxHealth)
			health = maxHealth;
		if(health < 0)
			health = 0;
		if(healthToken){
			if(health > maxHealth * 0.66f)
				healthToken.renderer.material.mainTexture = setupScript.healthTexture_Full;
			else if(health > maxHealth * 0.33f)
				healthToken.renderer.material.mainTexture = setupScript.healthTexture_Half;
			else
				healthToken.renderer.material.mainTexture = setupScript.healthTexture_Empty;
		}else
			print (gameObject + " doesn't have HealthToken setup.");
	}
	
	
	public  void  setMana (int m){
		mana = m;
		tmpMana = m;
		manaText.text = mana.ToString();
		pushMana();
	}
	
	
	public  void  subMana (int m){
	   
		mana -= m;
		pushMana();
		
		// Type -1 makes showFountain draw the loss in blue.
		if(m != 0) doFountain (-m,-1);
	}
	
	
	public  void  addMana (int m){
		mana += m;
		pushMana();
		
		// Type -2 makes showFountain draw the gain in cyan with a plus sign.
		if(m != 0) doFountain (m,-2);
	}
	
	
	public  void  pushMana (){
		if(mana > maxMana)
			mana = maxMana;
		if(mana < 0)
			mana = 0;
		if(manaToken){
			if(mana > maxMana * 0.66f)
				manaToken.renderer.material.mainTexture = setupScript.manaTexture_Full;
			else if(mana > maxMana * 0.33f)
				manaToken.renderer.material.mainTexture = setupScript.manaTexture_Half;
			else
				manaToken.renderer.material.mainTexture = setupScript.manaTexture_Empty;
		}else
			print (gameObject + " doesn't have ManaToken setup.");
	}
	
	
	public  void  stopMoves (){hasExtraMoves = 0;}
	
	
	public  void  addMoves (int m, bool onSelf)
	{
		// Zero becomes one move. When the negTrait preference is 4, extra moves are ignored. Only
		// the player gets the on-screen marker.
		if(m == 0) m = 1;
		if(PlayerPrefs.GetInt("negTrait") != 4)
		{
			hasExtraMoves = m;
			if(myTrans == playerToken) applyExtraMoves(m);
		}
	}
	
	
	public  void  stopBleeding (){hasBleeding = 0;}
	
	
	public  void  setBleeding (int m, bool onSelf)
	{		
		if(m == 0) m = 5;
		// Defaults to 5 turns. A non-player character that bleeds from its own action gets one
		// extra turn, so 0 becomes 6.
		if(onSelf && myTrans != playerToken) m ++;
		hasBleeding = m;
		applyTag(1);	
	}	
	
	public  void  stopBlocking ()
	{
		hasBlocking = 0;
		remainingBlockCount = 0;
	}
	
	
	public  void  setBlocking (int m, bool onSelf)
	{		
		if(m == 0) m = 1;		
		remainingBlockCount = m;
		
		// Blocking lasts 4 turns, whatever m is. Used on yourself it lasts 3 for the player and 4
		// for others, while m only sets how many blocks there are.
		hasBlocking = 4;
		if(onSelf) hasBlocking --;
		if(onSelf && myTrans != playerToken) hasBlocking ++;
		
		applyTag(2);		
	}
	
	
	public  void  stopBurning ()
	{	hasBurning = 0;	}
	
	
	public  void  setBurning (int m, bool onSelf)
	{
		if(m == 0) m = 2;
		if(onSelf && myTrans != playerToken) m ++;
		
		hasBurning = m;
		applyTag(3);
	}
	
	
	public  void  stopCombatAdvantage ()
	{	hasCombatAdvantage = 0;	}
	
	
	public  void  setCombatAdvantage (int m, bool onSelf)
	{
		if(m == 0) m = 1;
		
		if(onSelf) m --;
		if(onSelf && myTrans != playerToken) m ++;
		
		// Stored one higher than the adjusted m. With m of 1, the player on itself gets 1, another
		// character on itself gets 2, and a target gets 2.
		hasCombatAdvantage = m + 1;
		applyTag(4);
	}
	
	
	public  void  stopPoison ()
	{	hasPoison = 0;	}
	
	
	public  void  setPoison (int m, bool onSelf)	
	{
		if(m == 0) m = 3;
		if(onSelf && myTrans != playerToken) m ++;
		
		hasPoison = m;
		applyTag(5);
	}
	
	
	public  void  stopSkipTurn ()
	{	hasSkipTurn = 0;	}
	
	
	public  void  setSkipTurn (int m, bool onSelf)	
	{
		if(m == 0) m = 3;
		
		hasSkipTurn = m;
		applyTag(6);
	}
	
	
	public  void  stopStun ()
	{	hasStunned = 0;	}
	
	
	public  void  setStun (int m, bool onSelf)	
	{
		if(m == 0) m = 1;
		
		// With m of 1, stun on a target is 1, on the player itself 2, and on a non-player itself
		// 3. The player's stun ticks in startTurn and other characters' stun ticks in endTurn.
		if(onSelf) m ++;		
		
		if(onSelf && myTrans != playerToken) m ++;
		
		hasStunned = m;
		applyTag(7);
	}
	
	
	public  void  stopNoMoves ()
	{	hasNoMoves = 0;	}
	
	
	public  void  setNoMoves (int m, bool onSelf)	
	{
		if(m == 0) m = 3;
		
		hasNoMoves = m;
		applyTag(8);
	}
	
	
	public  void  setOnTrap (int a)
	{	onTrap = a;	}
	
	
	/// <summary>
	/// Creates the marker only the first time and parents it to the character. It shows m - 1,
	/// while updateExtraMoves shows its count as given and does nothing if no marker exists yet.
	/// </summary>
	public  void  applyExtraMoves (int m)
	{
		if(extraMoveObj == null)
		{
			extraMoveObj = setupScript.Marker_ExtraMoves;
			extraMoveObj = Instantiate(extraMoveObj,myTrans.position + extraMovesMarkerLoc,extraMoveObj.transform.rotation) as GameObject;
			extraMoveObj.transform.parent = myTrans;
		}
		
		StartCoroutine(((moveMarker)extraMoveObj.GetComponent(typeof(moveMarker))).setCount(m - 1));		
		iTween.ScaleFrom(extraMoveObj, new Vector3(1.5f,1.5f,1.5f), .5f);
	}
	
	
	public  void  updateExtraMoves (int m)
	{
		if(extraMoveObj)
		{
			StartCoroutine(((moveMarker)extraMoveObj.GetComponent(typeof(moveMarker))).setCount(m));
			iTween.ScaleFrom(extraMoveObj, new Vector3(1.5f,1.5f,1.5f), .5f);
		}
	}
	
	
	public  void  applyTag (int a)
	{
		bool tagExists = false;
		
		int x = 0;
		// An existing tag is found by its instance name. Unity names a spawned copy after its
		// prefab with "(Clone)", so a condition that is set again only has its counter changed.
		for(x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
		{
			if(conditionTag[x])
			{
				if(a == 1 && conditionTag[x].name == "tag_Bleed(Clone)"){tagExists = true;break;}
				if(a == 2 && conditionTag[x].name == "tag_Block(Clone)"){tagExists = true;break;}
				if(a == 3 && conditionTag[x].name == "tag_Burn(Clone)"){tagExists = true;break;}
				if(a == 4 && conditionTag[x].name == "tag_CombatAdvantage(Clone)"){tagExists = true;break;}
				if(a == 5 && conditionTag[x].name == "tag_Poison(Clone)"){tagExists = true;break;}
				if(a == 6 && conditionTag[x].name == "tag_SkipTurn(Clone)"){tagExists = true;break;}
				if(a == 7 && conditionTag[x].name == "tag_Stun(Clone)"){tagExists = true;break;}
				if(a == 8 && conditionTag[x].name == "tag_NoMove(Clone)"){tagExists = true;break;}
			}
		}
		
		if(!tagExists)
		{
			// Takes the first empty slot. When all three are taken the condition still runs but
			// shows no tag.
			for(x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
			{

				if(!conditionTag[x])
				{
					if(myTrans == playerToken && !PlayerPrefs.HasKey("tutorial_conditions"))
						((playerScript)setupScript.gameObject.GetComponent(typeof(playerScript))).checkTutorial("tutorial_conditions");
					
					// New tags are parked at y 1001, off screen. tagDelay later picks out tags
					// above 1000 and moves them into place.
					if(a == 1)
						conditionTag[x] = Instantiate(setupScript.Tag_Bleed,new Vector3(0,1001,0),setupScript.Tag_Bleed.transform.rotation) as GameObject;
					else if(a == 2)
						conditionTag[x] = Instantiate(setupScript.Tag_Block,new Vector3(0,1001,0),setupScript.Tag_Block.transform.rotation) as GameObject;
					else if(a == 3)
						conditionTag[x] = Instantiate(setupScript.Tag_Burn,new Vector3(0,1001,0),setupScript.Tag_Burn.transform.rotation) as GameObject;
					else if(a == 4)
						conditionTag[x] = Instantiate(setupScript.Tag_CombatAdvantage,new Vector3(0,1001,0),setupScript.Tag_CombatAdvantage.transform.rotation) as GameObject;
					else if(a == 5)
						conditionTag[x] = Instantiate(setupScript.Tag_Poison,new Vector3(0,1001,0),setupScript.Tag_Poison.transform.rotation) as GameObject;
					else if(a == 6)
						conditionTag[x] = Instantiate(setupScript.Tag_SkipTurn,new Vector3(0,1001,0),setupScript.Tag_SkipTurn.transform.rotation) as GameObject;
					else if(a == 7)
						conditionTag[x] = Instantiate(setupScript.Tag_Stun,new Vector3(0,1001,0),setupScript.Tag_Stun.transform.rotation) as GameObject;
					else if(a == 8)
						conditionTag[x] = Instantiate(setupScript.Tag_NoMoves,new Vector3(0,1001,0),setupScript.Tag_NoMoves.transform.rotation) as GameObject;
					
					conditionTag[x].transform.parent = myTrans;
					
					// A chain is started only while the character is alive. The flag is set either
					// way, so later tags wait for the running chain.
					if(!doingTagDelay && health > 0)
						StartCoroutine(tagDelay(false));
					doingTagDelay = true;
					break;
				}
			}
		}
	}
	
	
	public  IEnumerator tagDelay (bool a)
	{
		// A fresh call is ignored while a chain is already running, but a continuation always
		// proceeds.
		if(a || !doingTagDelay)
		{
			doingTagDelay = true;
			// Places only the first parked tag in slot order, at its slot offset from the
			// character. After 0.25 s it starts a new instance to place the next one, so several
			// tags appear one at a time.
			for(int x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
			{
				if(conditionTag[x])
				{
					if(conditionTag[x].transform.position.y > 1000)
					{
						conditionTag[x].transform.position = myTrans.position + conditionTagLoc[x];
						conditionTag[x].animation.Play ("TagSpawn");
						if(health > 0)
						{
							yield return new WaitForSeconds (0.25f);	
							continueTagDelay();
						}
						break;
					}
				}
			}
			// Reached only after the continuation has run up to its own first wait, because
			// StartCoroutine runs a coroutine at once until its first yield.
			doingTagDelay = false;
		}		
	}
	
	
	public  void  continueTagDelay ()
	{
		StartCoroutine(tagDelay(true));
	}
	
	
	public  bool  doConditionDamage ()
	{
		if(health > 0)
		{
			// Records the current bleed, poison and burn tag objects so the fountain entries
			// queued below can pulse the matching tag.
			tmpTagBleed = null;
			tmpTagPoison = null;
			tmpTagBurn = null;
			
			for(int a = 0; a < conditionTag.GetUpperBound(0) + 1; a++)
			{
				if(conditionTag[a] && conditionTag[a].name == "tag_Bleed(Clone)") tmpTagBleed = conditionTag[a];
				else if(conditionTag[a] && conditionTag[a].name == "tag_Poison(Clone)") tmpTagPoison = conditionTag[a];
				else if(conditionTag[a] && conditionTag[a].name == "tag_Burn(Clone)") tmpTagBurn = conditionTag[a];
			}
			
			// Damage is fixed per condition: bleed 1, poison 2, burn 3. Each one queues its own
			// floating number, so burning and bleeding show -1 and then -3, one second apart.
			if(hasBleeding != 0) 	subHealth(1,1);
			if(hasPoison != 0)		subHealth(2,2);
			if(hasBurning != 0)		subHealth(3,3);
		}
		
		return true;
	}
	
	
	public  void  endTurn ()
	{
		//I LIVE, DURATION TICKS, AM I WELL YET?
		if(hasExtraMoves > 0) hasExtraMoves--;
		if(hasBleeding > 0) hasBleeding--;
		if(hasBurning > 0) hasBurning--;
		if(hasPoison > 0) hasPoison--;
		// The player's stun counts down in startTurn instead, so here only other characters lose a
		// stun turn.
		if(hasStunned > 0 && myTrans != playerToken) hasStunned--;
		if(hasBlocking > 0) hasBlocking--;
		if(hasCombatAdvantage > 0) hasCombatAdvantage--;
		
		//NOT TOO BAD
		if(hasConverted > 0) hasConverted--;
		//THIS WAS CLOSE //BETRAYED!
		else
		{
			// Runs only when hasConverted was already zero at the start of this call. So a counter
			// of 2 reaches 0 after two endTurns, and the tag is restored and the AI target cleared
			// on the third.
			if(convertHaloPfx)
				Destroy(convertHaloPfx,0);
			
			if(allegiance == AllegianceType.Evil && myTrans.tag != "Evil")
			{
				myTrans.tag = "Evil";
				((AIbase)myTrans.gameObject.GetComponent(typeof(AIbase))).target = null;
			}	
			else if(allegiance == AllegianceType.Good && myTrans.tag != "Good")
			{
				myTrans.tag = "Good";
				((AIbase)myTrans.gameObject.GetComponent(typeof(AIbase))).target = null;
			}
			else if(allegiance == AllegianceType.MoleShark && myTrans.tag != "MoleShark")
			{
				myTrans.tag = "MoleShark";
				((AIbase)myTrans.gameObject.GetComponent(typeof(AIbase))).target = null;
			}
			else if(allegiance == AllegianceType.Skittish && myTrans.tag != "Skittish")
			{
				myTrans.tag = "Skittish";
				((AIbase)myTrans.gameObject.GetComponent(typeof(AIbase))).target = null;
			}
			else if(allegiance == AllegianceType.Swedish && myTrans.tag != "Swedish")
			{
				myTrans.tag = "Swedish";
				((AIbase)myTrans.gameObject.GetComponent(typeof(AIbase))).target = null;
			}
		}
		
		if(onTrap > 0) onTrap--;
		
		// With skip set, startTurn does not show a bubble or count down skip-turn, no-moves or
		// player stun. It still tidies blocking, counts the mole timer and removes expired tags.
		StartCoroutine(startTurn(true,false));//skip = true, doBubble = false
	}
	
	
	public  void  doSpeechBubble ()
	{
		StartCoroutine (doSpeechBubble(string.Empty,0));
	}
	
	
	public  void  doSpeechBubble (string name)
	{
		StartCoroutine (doSpeechBubble(name,0));
	}
	
	
	public  void  doSpeechBubble (float wait)
	{
		StartCoroutine (doSpeechBubble(string.Empty,wait));
	}
	
	
	public  IEnumerator doSpeechBubble (string name, float wait)
	{
		yield return new WaitForSeconds(wait);
		
		int chanceMultiplier = 0;
		if(myTrans == playerToken) chanceMultiplier = 15;
		
		// Random.Range with int bounds leaves out the upper bound. So an unnamed bubble without a
		// wait shows 1 time in 3 for other characters and 1 time in 18 for the player. The next if
		// is the only body of this one.
		if(wait > 0.01f || Random.Range(0,3 + chanceMultiplier) == 0 || name != string.Empty)
		if(currentSpeechBubble == null && PlayerPrefs.HasKey("tutorial_degradeCards"))
		{	//WAIT IS 0 MEANS ONLY SHOW SOME TIMES, IF WAIT 0.1 ALWAYS SHOW
			if(name == string.Empty)
				name = speechBubble[Random.Range(0,speechBubble.Length)];
			
			// Loads the bubble prefab by name from the bubbles folder and spawns it at y 100
			// before speechBubbleScript.startup places it.
			currentSpeechBubble = Resources.Load("bubbles/" + name, typeof(GameObject)) as GameObject;		
		
			currentSpeechBubble = Instantiate(currentSpeechBubble, new Vector3(0,100,0), currentSpeechBubble.transform.rotation) as GameObject;
			((speechBubbleScript)currentSpeechBubble.GetComponent(typeof(speechBubbleScript))).startup(myTrans, leftSpeechBubble,rightSpeechBubble, setupScript.speechBubbleLayer);
			
			// Each bubble gets the shared layer value, which is then raised by one so later
			// bubbles get higher values.
			setupScript.speechBubbleLayer = setupScript.speechBubbleLayer + 1;
		}
	}
	
	
	public  void  startTurn ()
	{
		StartCoroutine(startTurn(false,true));//skip = false, doBubble = true
	}
	
	
	/// <summary>
	/// startTurn() passes skip false and doBubble true, and endTurn passes skip true and doBubble
	/// false. Blocking ends when either the block count or the turn count is used up, and the other
	/// value is then zeroed to match.
	/// </summary>
	public  IEnumerator startTurn (bool skip, bool doBubble)
	{
		//SAY SOMETHING DURING COMBAT?
		if(currentSpeechBubble == null && speechBubble.Length > 0 && !skip)
		{
			if(doBubble)
				doSpeechBubble();
		}
		
		
		if(!skip)
		{
			//SKIPPING TURN/CAN'T MOVE TIMER?	GET BETTER
			if(hasSkipTurn > 0) hasSkipTurn--;
			if(hasNoMoves > 0) hasNoMoves--;
			//STUNNED PLAYER GETS BETTER AND THINKS FASTER
			if(hasStunned > 0 && myTrans == playerToken) hasStunned--;
		}
		
		//OUT OF BLOCKS
		if(remainingBlockCount < 1) hasBlocking = 0;
		//NO BLOCK SHIELD
		if(hasBlocking < 1) remainingBlockCount = 0;
		//MOLE SHINE
		if(moleSharkTimer > 0) isMoleShark = true;
		// isMoleShark stays true once set. The timer drops once per pass and stops at -1, so a
		// timer of 2 goes to 1, 0 and -1 over three passes, counting passes started from endTurn
		// too.
		if(isMoleShark && moleSharkTimer > -1) moleSharkTimer--;
		
		yield return StartCoroutine(checkTags());		
	}
	
	
	public  IEnumerator checkTags ()
	{
		//TAG, YOU ARE IT? ISN'T IT, IF YOU'RE NOT IT YOU DON'T HAVE ONE
		if(hasBleeding < 1)
			for(int x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
				if(conditionTag[x] && conditionTag[x].name == "tag_Bleed(Clone)")
				{
					// Plays the spawn animation, waits 0.25 s and destroys the tag. The empty slot
					// then reads as free in applyTag, and expired tags vanish one after another.
					conditionTag[x].animation.Play("TagSpawn");
					yield return new WaitForSeconds(0.25f);		
					Destroy(conditionTag[x]);
					break;
				}
			// Not inside the bleed loop, even with this indentation. Each condition's check runs
			// on its own.
			if(hasBlocking < 1)
		for(int x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
			if(conditionTag[x] && conditionTag[x].name == "tag_Block(Clone)")
			{
				conditionTag[x].animation.Play("TagSpawn");
				yield return new WaitForSeconds(0.25f);		
				Destroy(conditionTag[x]);
				break;
			}
		if(hasBurning < 1)
			for(int x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
				if(conditionTag[x] && conditionTag[x].name == "tag_Burn(Clone)")
				{
					conditionTag[x].animation.Play("TagSpawn");
					yield return new WaitForSeconds(0.25f);		
					Destroy(conditionTag[x]);
					break;
				}
		if(hasCombatAdvantage < 1)
			for(int x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
				if(conditionTag[x] && conditionTag[x].name == "tag_CombatAdvantage(Clone)")
				{
					conditionTag[x].animation.Play("TagSpawn");
					yield return new WaitForSeconds(0.25f);		
					Destroy(conditionTag[x]);
					break;
				}
		if(hasPoison < 1)
			for(int x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
				if(conditionTag[x] && conditionTag[x].name == "tag_Poison(Clone)")
				{
					conditionTag[x].animation.Play("TagSpawn");
					yield return new WaitForSeconds(0.25f);		
					Destroy(conditionTag[x]);
					break;
				}
		if(hasStunned < 1)
			for(int x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
				if(conditionTag[x] && conditionTag[x].name == "tag_Stun(Clone)")
				{
					conditionTag[x].animation.Play("TagSpawn");
					yield return new WaitForSeconds(0.25f);		
					Destroy(conditionTag[x]);
					break;
				}
		if(hasSkipTurn < 1)
			for(int x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
				if(conditionTag[x] && conditionTag[x].name == "tag_SkipTurn(Clone)")
				{
					conditionTag[x].animation.Play("TagSpawn");
					yield return new WaitForSeconds(0.25f);		
					Destroy(conditionTag[x]);
					break;
				}
		if(hasNoMoves < 1)
			for(int x = 0; x < conditionTag.GetUpperBound(0) + 1; x++)
				if(conditionTag[x] && conditionTag[x].name == "tag_NoMove(Clone)")
				{
					conditionTag[x].animation.Play("TagSpawn");
					yield return new WaitForSeconds(0.25f);		
					Destroy(conditionTag[x]);
					break;
				}
	}
	
	
	public  void  doFountain (int fountNumber, int type)
	{
		// Only slots 0 to 8 are searched, so an entry is dropped when those are full. Slot 9 stays
		// zero and gives fountainDelay a free marker to shift in.
		fountainDone = false;
		
		for(int x = 0; x < 9; x ++)
		{
			if(fountainArray[x] == 0)
			{
				fountainArray[x] = fountNumber;
				fountainTypeArray[x] = type;
				if(type == 1)fountainTagArray[x] = tmpTagBleed;
				if(type == 2)fountainTagArray[x] = tmpTagPoison;
				if(type == 3)fountainTagArray[x] = tmpTagBurn;
				break;
			}
		}
		fountainDelayed = true;
		
		// Slot 1 is empty only when this entry went into slot 0, which means no display chain is
		// running, so one is started. Otherwise the running chain will reach it.
		if(fountainArray[1] == 0)
			showFountain();
	}	
	
	
	public  void  showFountain ()
	{
		// Always shows slot 0. Codes -10 to -60 replace the number with a word. Mana losses are
		// blue, mana gains cyan, other negative amounts red, and other positive amounts white with
		// a plus sign.
		var fountDisplay = fountainArray[0].ToString();
		Color c = Color.white;
		if(fountainTypeArray[0] == -10) fountDisplay = "miss";
		else if (fountainTypeArray[0] == -20) fountDisplay = "fizzle";
		else if (fountainTypeArray[0] == -30) fountDisplay = "poof";
		else if (fountainTypeArray[0] == -40) fountDisplay = "blocked";
		else if (fountainTypeArray[0] == -50) fountDisplay = "stunned";
		else if (fountainTypeArray[0] == -60) fountDisplay = "critical";
		else if (fountainTypeArray[0] == -1) {c = Color.blue;}
		else if (fountainTypeArray[0] == -2) {if(fountainArray[0] > 0) fountDisplay = "+" + fountDisplay;c = Color.cyan;}
		else if (fountainArray[0] < 0) {c = Color.red;}
		else fountDisplay = "+" + fountDisplay;
		
		float tmpScale = 1;
		// The word codes -10 to -50 shrink the text to 0.25 scale, and -60 for critical uses 0.5.
		if(fountainTypeArray[0] < -9 && fountainTypeArray[0] > -55) tmpScale = 0.25f;
		else if(fountainTypeArray[0] < -55) tmpScale = 0.5f;//crit
		
		GameObject tmpFount = Instantiate(tFountain, new Vector3(myTrans.position.x,myTrans.position.y + 1.2f,myTrans.position.z), tFountain.transform.rotation) as GameObject;
		tmpFount.transform.localScale = new Vector3(tmpScale,tmpScale,tmpScale);
		((textFountain)tmpFount.GetComponent(typeof(textFountain))).setText(fountDisplay,c,tmpScale);
		
		if(fountDisplay == "critical")
			iTween.ShakePosition(tmpFount,new Vector3(0.1f,0.1f,0.1f),0.4f);
		
		if(fountainTagArray[0])
			fountainTagArray[0].transform.animation.Play("TagSpawn");
		// The delay removes this entry from the queue after a second and shows the next one, which
		// keeps texts from overlapping.
		StartCoroutine(fountainDelay());
		
		
	}
	
	
	public  IEnumerator fountainDelay ()
	{
		yield return new WaitForSeconds(1);
		
		// Shifts the queue left by one. For example, amounts [-3, -1, 0, ...] become [-1, 0, ...],
		// and the -1 is shown next.
		for(int x = 0; x < 9; x++){
			fountainArray[x] = fountainArray[x + 1];
			fountainTypeArray[x] = fountainTypeArray[x + 1];
			fountainTagArray[x] = fountainTagArray[x + 1];
		}
		
		// fountainDone goes back to true only when the queue is empty.
		if(fountainArray[0] != 0)
			showFountain();
		else
			fountainDone = true;
	}
	
}

/// <summary>
/// Start maps each value to the GameObject tag with the same name.
/// </summary>
public enum AllegianceType { Evil, Good, Swedish, Skittish, MoleShark, Merchant }
