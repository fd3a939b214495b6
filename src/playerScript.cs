/*
 * Runs the player's side of a turn-based board game. Awake restores traits, starting skills, gold,
 * equipment and durability from PlayerPrefs, and Start uses that with the sibling components to
 * set level audio, trait bonuses, health, mana and tomb slots. setPlayerTurn is the per-turn entry
 * point: it saves the position, deals cards and markers, rebuilds the equipment bonus, rolls
 * random trait effects, uses up an extra move and relabels the rest button, then starts the
 * tutorial chain. Tutorials share the PlayerPrefs flag "showingTutorial", and movement reads the
 * static playerPos.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

[System.Serializable]
public partial class playerScript : MonoBehaviour
{
    /// <summary>
    /// Board position shared across scripts; doMovement tweens the token to world x = playerPos.x
    /// and z = playerPos.y, so the vector's y component is the board's depth axis.
    /// </summary>
    [System.NonSerialized]
    public static Vector2 playerPos;
    
    /// <summary>
    /// Token whose charStatus becomes myStatus in Start; setPlayerTurn returns at once if this
    /// object is gone.
    /// </summary>
    public GameObject playerToken;
    [HideInInspector]
    public charStatus myStatus; //used for IE access of player status
    
    /// <summary>
    /// Assigned in Start; setEnemyInfoCard iterates its EnemyGroup, so it must not be called before
    /// Start has run.
    /// </summary>
    private setupLvl setupScript; 
    
    public Transform doorGroup;
    
    public GameObject moveMarker;
    public GameObject moveDiagMarker;
    public GameObject selfMarker;
    public GameObject enemyMarker;
    public GameObject pickupMarker;
    public GameObject[] doorMarker;
    public GameObject pullCollider;
    
    public Transform moveMarkerGroup;
    public Transform selfMarkerGroup;
    public Transform enemyMarkerGroup;
    public Transform pickupMarkerGroup;
    public Transform doorMarkerGroup;
    public Transform pullColliderGroup;
    
    private int maxMoveMarker=8;
    private GameObject[] moveMarkerArray;
    private int maxEnemyMarker=122;
    private GameObject[] enemyMarkerArray;
    private int maxPickupMarker=8;
    private GameObject[] pickupMarkerArray;
    private int maxPullCollider=25;
    private GameObject[] pullColliderArray;
    
    /// <summary>
    /// Cleared by moveComplete when the movement tween finishes.
    /// </summary>
    private bool doMove=false;
    
    /// <summary>
    /// When true, setPlayerTurn deals cards; setPlayerTurn sets it back to false each turn, so it
    /// must be set to true again before the next deal.
    /// </summary>
    public bool drawNewCards=true;

    private lootInvGUIs lootScript;
    private cardScript cScript;
    
    public GameObject topMenu;
    public GameObject newQuestHealth;
    public GameObject doneQuestHealth;
    public GameObject newQuestWealth;
    public GameObject doneQuestWealth;
    public GameObject newQuestPower;
    public GameObject doneQuestPower;
    
    public Transform AICardList;
    
    public AnimationClip spawnTrapAnim;
    
    public LayerMask pullLayerMask=-1;
    
    // inventory
    public int gold=0;
    
    public int equipmentBelt=0;
    public int equipmentChest=0;
    public int equipmentHands=0;
    public int equipmentHead=0;
    public int equipmentFeet=0;
    public int equipmentPants=0;
    public int equipmentWeapon=0;
    
    /// <summary>
    /// Default of 100 is written back to PlayerPrefs by Awake when no saved key exists, so the key
    /// is present after the first run.
    /// </summary>
    public int equipmentBelt_Durability=100;
    public int equipmentChest_Durability=100;
    public int equipmentHands_Durability=100;
    public int equipmentHead_Durability=100;
    public int equipmentFeet_Durability=100;
    public int equipmentPants_Durability=100;
    public int equipmentWeapon_Durability=100;
    
    public itemAttribute equipmentBonus;
    
    /// <summary>
    /// -1 is kept when Start finds no saved key of the same name.
    /// </summary>
    public int tombBelt=-1;
    public int tombChest=-1;
    public int tombHands=-1;
    public int tombHead=-1;
    public int tombFeet=-1;
    public int tombPants=-1;
    public int tombWeapon=-1;
    
    public int tombSkill1=-1;
    public int tombSkill2=-1;
    public int tombSkill3=-1;
    
    /// <summary>
    /// -1 means no pending card; when it is 0 or more, setPlayerTurn deals only that card and
    /// resets it to -1.
    /// </summary>
    public int currentCard=-1;
    
    [HideInInspector]
    public bool isPlayersTurn=false;
    [HideInInspector]
    public bool isExtraMoveTurn=false; // added for black dragon Madness - almost match the trait Speed, but manually alter it for now
    [HideInInspector]
    public bool doBlessing_card=false;

    public GameObject blessingFX;
    public GameObject bossFX;
    private int tutorialSkillCardCounter=0;
    public GameObject activeAiMarker;
    
    //Restart Button
    public TextMesh btnRestText;
    
    private TextMesh debugText;
    
    public GameObject positiveTraitFX;
    public GameObject negativeTraitFX;
    public GameObject restFX;
    public GameObject endFightRefreshFX;
    public GameObject blockerObjRemovalPfx;
    public GameObject charHitAnim;
    public GameObject charShake1Anim;
    public GameObject charShake2Anim;
    public GameObject charShake3Anim;
    public GameObject charShake4Anim;
    
    public GameObject optionsBtn;
    public GameObject momentBtn;
    
    public GameObject[] floorCracks;
    
    public AudioClip blockAudio;
    public AudioClip missAudio;
    public AudioClip fizzleAudio;
    public AudioClip poofAudio;
    public AudioClip stunnedAudio;
    public AudioClip cardInvSwapAudio;
    public AudioClip cardSkillAddedAudio;
    public AudioClip cardSkillDiscardAudio;
    public AudioClip cardTakenAudio;
    public AudioClip chestOpenAudio;
    public AudioClip portalAudio;
    public AudioClip decorationAudio;
    public AudioClip tokenMoveAudio;
    public AudioClip tokenPlacedAudio;
    public AudioClip openDeathbagAudio;
    public AudioClip blessAudio;
    public AudioClip curseAudio;
    public AudioClip deathShrineAudio;
    public AudioClip brokenSkillCardAudio;
    public AudioClip OutOfManaAudio;
    public AudioClip playerDeathAudio;
    public AudioClip[] characterDeathAudio;
    public AudioClip[] defaultTilePlacedAudio;
    public AudioClip[] defaultItemPlacedAudio;
    
    public AudioClip restAudio;
    public AudioClip endFightRefreshAudio;
    public AudioClip BossStingerAudio;
    public AudioClip LevelVictoryAudio;
    public AudioClip blockerObjRemovalAudio;
    public AudioClip LevelUpAudio;
    public AudioClip armorIconHitAudio;
    public AudioClip armorIconBrokenAudio;
    
    public AudioClip shareMomentAudio;
    
    [HideInInspector]
    public int posTrait;
    [HideInInspector]
    public int negTrait;
    
    /// <summary>
    /// Suffix appended to "levelAudio" in Start: level 1 gives "levelAudio1", level 22 gives
    /// "levelAudioCredits", any other level plays plain "levelAudio".
    /// </summary>
    private string levelSound="";
    
    /// <summary>
    /// Guard so doMoment cannot start a second run during its 1.5 second wait.
    /// </summary>
    private bool doingMoment=false;
    
    /// <summary>
    /// Start from zero each scene and are changed only by the posTrait checks in Start.
    /// </summary>
    private int startingAttackBonus=0;
    private int startingDefenseBonus=0;
    private int startingMaxHealthBonus=0;
    private int startingMaxManaBonus=0;
    private int startingEvasionBonus=0;
    private int startingHealthRegenBonus=0;
    private int startingManaRegenBonus=0;
    
    /// <summary>
    /// The first setPlayerTurn call skips regens and trait rolls and instead schedules the continue
    /// restore.
    /// </summary>
    private bool firstTurn=true;
    
    public Transform lootTutorialParent2D;
    public Transform deathTutorialParent2D;
    public Transform enemyCardTutorialParent2D;
    
    public Transform everyplayTutorialParent2D;
    
    private GameObject currentSpeechBubble;
    
    [HideInInspector]
    public bool doneDestroyLevel=false;
    
    public GameObject[] endTile;
    
    private int xMod;
    private int yMod;
    
    private Vector2 tmpPlayerPos;
    private GameObject portalObj;
    private bool doTutorialPortal=false;
    
    private bool playerKilled=false;
    
    private int destroyRoomID=-1;
    
    public bool lastSkillHit=false;
    
    private bool delayPlayerAOEHit=false;
    
    private int tokenIndex;
    private GameObject[] placeTokenArray;
    
    /// <summary>
    /// Does anything only when the options button is showing, no run is in progress and recording
    /// is supported. It then waits, swaps the options button for the moment button and scales that
    /// button up from zero with an elastic ease.
    /// </summary>
    public IEnumerator doMoment()
    {
        if(optionsBtn.activeSelf && !doingMoment && Everyplay.IsSupported())
        {
            // The bool result is ignored, so the button swap goes ahead whether or not the bubble
            // appeared.
            checkTutorial2D("tutorial_everyplay", everyplayTutorialParent2D, new Vector3(0,0,-7.5f), 0.5f);
            doingMoment=true;
            yield return new WaitForSeconds(1.5f);
            if(shareMomentAudio) PlaySoundInterface(shareMomentAudio);
            optionsBtn.SetActive(false);
            momentBtn.SetActive(true);
            iTween.ScaleFrom(momentBtn, new Hashtable() { {"time", 1f}, {"scale", new Vector3(0,0,0)}, {"easetype", iTween.EaseType.easeOutElastic}} );
            momentBtn.animation.Play();
            doingMoment=false;
        }
    }
    
    private bool roomMobMoment=false;
    
    public GameObject equipIconPrefab;
    
    /// <summary>
    /// Runs before Start, so the values restored here are in place when Start and the first turn
    /// read them.
    /// </summary>
    public virtual void Awake()
    {
        initMarkers();
        
        // load traits
        if(PlayerPrefs.HasKey("posTrait")) posTrait=PlayerPrefs.GetInt("posTrait");
        else PlayerPrefs.SetInt("posTrait", 0);
        
        // A missing key is stored as 0, matching the field's default, so later reads find a value.
        if(PlayerPrefs.HasKey("negTrait")) negTrait=PlayerPrefs.GetInt("negTrait");
        else PlayerPrefs.SetInt("negTrait", 0);

        //After that, we load the players current skills from the save file (if NEW or RESET the game)
        if(PlayerPrefs.HasKey("skill1")) //startSkill1
            if(PlayerPrefs.GetInt("skill1")>-1 )   GetComponent<cardScript>().playerStartingSkills[0] = PlayerPrefs.GetInt("skill1");	//skill1

        // A saved value only replaces the inspector starting skill when it is above -1, so a
        // stored -1 keeps the default skill.
        if(PlayerPrefs.HasKey("skill2")) //startSkill2
            if(PlayerPrefs.GetInt("skill2")>-1 )	GetComponent<cardScript>().playerStartingSkills[1] = PlayerPrefs.GetInt("skill2");	//skill2

        if(PlayerPrefs.HasKey("skill3")) //startSkill3
            if (PlayerPrefs.GetInt("skill3")>-1 )	GetComponent<cardScript>().playerStartingSkills[2] = PlayerPrefs.GetInt("skill3");	//skill3
        
        // starting gold
        if(PlayerPrefs.HasKey("gold")) gold=PlayerPrefs.GetInt("gold");
        
        // load equipment        
        if(PlayerPrefs.HasKey("belt")) if(PlayerPrefs.GetInt("belt")>-1)	equipmentBelt=PlayerPrefs.GetInt("belt");
        // As with the skills, -1 counts as no item and leaves the default 0 in place.
        if(PlayerPrefs.HasKey("chest")) if(PlayerPrefs.GetInt("chest")>-1)	equipmentChest=PlayerPrefs.GetInt("chest");
        if(PlayerPrefs.HasKey("hands")) if(PlayerPrefs.GetInt("hands")>-1)	equipmentHands=PlayerPrefs.GetInt("hands");
        if(PlayerPrefs.HasKey("head")) if(PlayerPrefs.GetInt("head")>-1)  equipmentHead=PlayerPrefs.GetInt("head");
        if(PlayerPrefs.HasKey("feet")) if(PlayerPrefs.GetInt("feet")>-1)	equipmentFeet=PlayerPrefs.GetInt("feet");
        if(PlayerPrefs.HasKey("pants")) if(PlayerPrefs.GetInt("pants")>-1)	equipmentPants=PlayerPrefs.GetInt("pants");
        if(PlayerPrefs.HasKey("weapon")) if(PlayerPrefs.GetInt("weapon")>-1)	equipmentWeapon=PlayerPrefs.GetInt("weapon");
        
        // Unlike the equipment ids, a missing durability key is created from the current field
        // value.
        if(PlayerPrefs.HasKey("belt_durability")) equipmentBelt_Durability=PlayerPrefs.GetInt("belt_durability");
        else PlayerPrefs.SetInt("belt_durability", equipmentBelt_Durability);
        
        if(PlayerPrefs.HasKey("chest_durability")) equipmentChest_Durability=PlayerPrefs.GetInt("chest_durability");
        else PlayerPrefs.SetInt("chest_durability", equipmentChest_Durability);
        
        if(PlayerPrefs.HasKey("hands_durability")) equipmentHands_Durability=PlayerPrefs.GetInt("hands_durability");
        else PlayerPrefs.SetInt("hands_durability", equipmentHands_Durability);
        
        if(PlayerPrefs.HasKey("head_durability")) equipmentHead_Durability=PlayerPrefs.GetInt("head_durability");
        else PlayerPrefs.SetInt("head_durability", equipmentHead_Durability);
        
        if(PlayerPrefs.HasKey("feet_durability")) equipmentFeet_Durability=PlayerPrefs.GetInt("feet_durability");
        else PlayerPrefs.SetInt("feet_durability", equipmentFeet_Durability);
        
        if(PlayerPrefs.HasKey("pants_durability")) equipmentPants_Durability=PlayerPrefs.GetInt("pants_durability");
        else PlayerPrefs.SetInt("pants_durability", equipmentPants_Durability);
        
        if(PlayerPrefs.HasKey("weapon_durability")) equipmentWeapon_Durability=PlayerPrefs.GetInt("weapon_durability");
        else PlayerPrefs.SetInt("weapon_durability", equipmentWeapon_Durability);
        
        // Skill durabilities go straight into cardScript's first three uiCard entries, and no
        // default key is written when one is missing.
        if(PlayerPrefs.HasKey("skill1_durability")) GetComponent<cardScript>().uiCard[0].card.durability=PlayerPrefs.GetInt("skill1_durability");
        if(PlayerPrefs.HasKey("skill2_durability")) GetComponent<cardScript>().uiCard[1].card.durability=PlayerPrefs.GetInt("skill2_durability");
        if(PlayerPrefs.HasKey("skill3_durability")) GetComponent<cardScript>().uiCard[2].card.durability=PlayerPrefs.GetInt("skill3_durability");
        
        // Reset on every load so the tutorial gate starts open.
        PlayerPrefs.SetInt("showingTutorial", 0);
    }
    
    
    public virtual void Start()
    {
        // The rest of the script reads and changes the player's stats through this component, not
        // through fields here.
        myStatus=(charStatus)playerToken.GetComponent(typeof(charStatus));
        lootScript=(lootInvGUIs)GetComponent(typeof(lootInvGUIs));
        cScript=(cardScript)GetComponent(typeof(cardScript));
        setupScript=(setupLvl)GetComponent(typeof(setupLvl));
        
        // Example: currentLevel 1 plays "levelAudio1", and currentLevel 5 leaves the suffix empty
        // and plays "levelAudio".
        if(setupScript.currentLevel==1)
        {
            levelSound="1";
        }
        else if(setupScript.currentLevel==22)
        {
            levelSound="Credits";
        }
        SoundManager.PlayConnection("levelAudio"+levelSound);
        
        
        // posTrait 2 gives +2 evasion, 3 gives +10 mana and -5 health, 5 gives +2 defense, and 8
        // gives -5 mana and +10 health; other trait values add nothing here.
        if(posTrait==2) startingEvasionBonus+=2;
        if(posTrait==3)
        {
            startingMaxManaBonus+=10;
            startingMaxHealthBonus-=5;
        }
        if(posTrait==5) startingDefenseBonus+=2;
        if(posTrait==8)
        {
            startingMaxManaBonus-=5;
            startingMaxHealthBonus+=10;
        }
        
        debugText=((randomLvl)GetComponent(typeof(randomLvl))).debugText;
        
        //Also, if you GOTO END page, you can continue right where you were without losing fatigue
        if(PlayerPrefs.HasKey("continueGame")==true)
        {
            // Saved health is restored; if none exists, the current health is stored so the key is
            // there next time. Mana is only restored and never written here.
            if(PlayerPrefs.HasKey("health")==true)
            {
                myStatus.setHealth(PlayerPrefs.GetInt("health"));
            }
            else
            {
                PlayerPrefs.SetInt("health", myStatus.health);
            }
            if(PlayerPrefs.HasKey("mana")==true)
            {
                myStatus.setMana(PlayerPrefs.GetInt("mana"));
            }
        }
        
        
        //The player can buy permanent health and mana when the completed a level, so we need to look for that key
        if(PlayerPrefs.HasKey("maxhealthbought")) myStatus.maxHealth+=PlayerPrefs.GetInt("maxhealthbought");
        // Bought maximums are added to whatever maxHealth and maxMana the status already holds.
        if(PlayerPrefs.HasKey("maxmanabought")) myStatus.maxMana+=PlayerPrefs.GetInt("maxmanabought");
        
        if(PlayerPrefs.HasKey("tombBelt")) tombBelt=PlayerPrefs.GetInt("tombBelt");
        if(PlayerPrefs.HasKey("tombChest")) tombChest=PlayerPrefs.GetInt("tombChest");
        if(PlayerPrefs.HasKey("tombHands")) tombHands=PlayerPrefs.GetInt("tombHands");
        if(PlayerPrefs.HasKey("tombHead")) tombHead=PlayerPrefs.GetInt("tombHead");
        if(PlayerPrefs.HasKey("tombFeet")) tombFeet=PlayerPrefs.GetInt("tombFeet");
        if(PlayerPrefs.HasKey("tombPants")) tombPants=PlayerPrefs.GetInt("tombPants");
        if(PlayerPrefs.HasKey("tombWeapon")) tombWeapon=PlayerPrefs.GetInt("tombWeapon");
        
        if(PlayerPrefs.HasKey("tombSkill1")) tombSkill1=PlayerPrefs.GetInt("tombSkill1");
        if(PlayerPrefs.HasKey("tombSkill2")) tombSkill2=PlayerPrefs.GetInt("tombSkill2");
        if(PlayerPrefs.HasKey("tombSkill3")) tombSkill3=PlayerPrefs.GetInt("tombSkill3");
        
        
        // A level override forces the stored skill durabilities, health and mana to 100 and sets
        // live health and mana to match, replacing what was restored above.
        if(setupScript.currentLevelOverride)
        {
            PlayerPrefs.SetInt("skill1_durability", 100);
            PlayerPrefs.SetInt("skill2_durability", 100);
            PlayerPrefs.SetInt("skill3_durability", 100);
            PlayerPrefs.SetInt("health", 100);
            PlayerPrefs.SetInt("mana", 100);
            
            myStatus.setHealth(100);
            myStatus.setMana(100);
        }
        
        StartCoroutine(startEveryPlay());
    }
    
    /// <summary>
    /// After a half-second delay, a stored doRecord of 1 swaps the options button for the record
    /// button. Recording is then restarted with a one-minute cap if it is not already running.
    /// </summary>
    public virtual IEnumerator startEveryPlay()
    {
        if(Everyplay.IsSupported())
        {
            yield return new WaitForSeconds(0.5f);
            if(PlayerPrefs.HasKey("doRecord") && PlayerPrefs.GetInt("doRecord")==1)
            {
                optionsBtn.SetActive(false);
                ((lootInvGUIs)GetComponent(typeof(lootInvGUIs))).topMenuRecordBtn.SetActive(true);
            }
            
            if(!Everyplay.IsRecording())
            {
                Everyplay.StopRecording();
                Everyplay.SetMaxRecordingMinutesLength(1);
                Everyplay.StartRecording();
            }
        }
    }
    
    public virtual void doMovement()
    {
        // Takes 0.55 seconds with an exponential ease-out; on completion the tween calls
        // moveComplete on this object, which clears doMove.
        iTween.MoveTo(playerToken, iTween.Hash("x", playerPos.x, "time", 0.55f, "z", playerPos.y, "onComplete", "moveComplete", "onCompleteTarget", gameObject, "easeType", iTween.EaseType.easeOutExpo));
    }
    
    public virtual void moveComplete()
    {
        doMove=false;
    }
    
    //Used by setupLvl to set the card bools to clickable and back
    public virtual void setEnemyInfoCard(bool isClickable)
    {
        // Iterating a Transform visits only direct children; a child without a BoxCollider is
        // skipped.
        foreach(Transform child in setupScript.EnemyGroup)
        {
            if(child.gameObject.GetComponent(typeof(BoxCollider))) ((BoxCollider)child.gameObject.GetComponent(typeof(BoxCollider))).enabled=isClickable;
        }        
    }
    
    public virtual void setPlayerTurn()
    {
        // A destroyed token compares as false in Unity, so the turn is skipped when the token is
        // gone or health is below 1.
        if(!playerToken || myStatus.health<1) return;
        
        // Set when the Speed trait fires so the extra-move decrement below does not eat the moves
        // it just added.
        bool isFastTrait=false;
        
        ((setupLvl)GetComponent(typeof(setupLvl))).speechBubbleLayer=0;        
        
        //this is for the load game square
        if(!PlayerPrefs.HasKey("isCredits")) PlayerPrefsX.SetVector2("playerPos", playerPos);
        
        //First, we set up the bottom deck card list with the players active cards
        if(drawNewCards)
        {
            // A pending single card is dealt alone, enemy colliders are made clickable again and
            // markers refresh with false; otherwise the full hand is dealt with markers refreshed
            // as true.
            if(currentCard>-1)
            {
                StartCoroutine(((userInterface)GetComponent(typeof(userInterface))).dealCard(currentCard));
                currentCard=-1;
                setEnemyInfoCard(true);
                StartCoroutine(setMarkers(false));
            }
            else
            {
                StartCoroutine(((userInterface)GetComponent(typeof(userInterface))).dealCards());
                StartCoroutine(setMarkers(true));
            }
        }
        else
        {
            StartCoroutine(setMarkers(false));  //leave markers the same
        }
        
        drawNewCards=false;
        
        // Rebuilt every turn before any trait effect runs.
        buildEquipmentBonus();
        
        // before every turn we need to check some things          
        if(!firstTurn)
        {
            // Regens and trait rolls happen only when no extra moves remain, so an extra-move turn
            // is not counted as a full turn.
            if(myStatus.hasExtraMoves<1)
            {
                myStatus.doRegens();
                
                bool checkNeg=false;
                
                // Random.Range with int bounds excludes the maximum, so this is 0–19, a 1 in 20
                // chance.
                if(Random.Range(0,20)==0)   //positive trait hit RARE
                {
                    //First Trait
                    if(posTrait==0) //Air Breathing - 1 mana &  5 health
                    {
                        if(myStatus.mana>0)
                        {
                            positiveTraitHit();
                            
                            myStatus.addHealth(5);
                            myStatus.mana-=1;
                            myStatus.doSpeechBubble("trait_breath");
                        }
                        // checkNeg is set even when mana is 0 and nothing happened. Example:
                        // posTrait 0 with mana 0 wins the roll, gains nothing, and still skips the
                        // negative roll.
                        checkNeg=true;
                    }
                    
                    //Last Trait
                    if(posTrait==6) //Soul Eater - 2 health & +10 mana
                    {
                        if(myStatus.health>2)
                        {
                            positiveTraitHit();
                            
                            myStatus.addMana(10);
                            myStatus.health-=2;
                            myStatus.doSpeechBubble("trait_soul");
                        }
                        checkNeg=true;
                    }
                    
                    //Middle Traits
                    if(posTrait==7) //Speed extra move!
                    {
                        // Speed does nothing when negTrait is 4, and then checkNeg stays false, so
                        // the negative roll still happens.
                        if(negTrait != 4)
                        {
                            positiveTraitHit();
                            
                            myStatus.addMoves(2, true);
                            isFastTrait=true;   // don't want to reduce extra moves
                            
                            myStatus.doSpeechBubble("trait_speed");
                            
                            checkNeg=true;
                        }
                    }
                }
                
                if(!checkNeg)
                {
                    // 0–14, a 1 in 15 chance, reached only when no positive trait set checkNeg
                    // this turn.
                    if(Random.Range(0,15)==0)   //negative trait hit RARE
                    {
                        // The gold > 1 test keeps the total from going below zero: 2 gold becomes
                        // 0, while 1 gold is left untouched.
                        if(negTrait==2 && gold>1)   //disorganized - Gold can't be negative
                        {//Disorganized - give away 2 gold each turn
                            negativeTraitHit();
                            
                            gold-=2;
                            myStatus.doSpeechBubble("trait_disorganized");
                        }
                        
                        if(negTrait==3)   //Hypochondriac - 1 Unknown negative effect every turn
                        {
                            negativeTraitHit();
                            myStatus.doSpeechBubble("trait_hypochondriac");
                            
                            // 0–4, so each of the five conditions has an equal chance and lasts 2.
                            int negRand=Random.Range(0,5);
                            
                            if(negRand==0) myStatus.setBleeding(2, true);
                            else if(negRand==1) myStatus.setStun(2, true);
                            else if(negRand==2) myStatus.setBurning(2, true);
                            else if(negRand==3) myStatus.setCombatAdvantage(2, true);
                            else if(negRand==4) myStatus.setPoison(2, true);
                        }
                    }
                }
            }
        }
        else    // only do this on first time around - probably buggy if reset in mid game
        {
            // The restore waits a frame inside its coroutine; firstTurn is then cleared so this
            // branch runs once per scene.
            if(PlayerPrefs.HasKey("continueGame") && firstTurn) StartCoroutine(resetConditionsForContinue());  // if continuing, need to wait for end of frame so player status can assign itself in the play scene
            firstTurn=false;
        }
        
        // Extra Moves!
        if(myStatus.hasExtraMoves>0 && negTrait!=4)
        {
            // negTrait 4 blocks extra-move turns entirely. Otherwise the count drops and its
            // display updates, unless Speed just fired. Example: hasExtraMoves 2 becomes 1,
            // isExtraMoveTurn is true and the button shows the end-turn label.
            if(!isFastTrait)
            {
                myStatus.hasExtraMoves-=1;
                myStatus.updateExtraMoves(myStatus.hasExtraMoves);
            }
            isExtraMoveTurn=true;
            btnRestText.text="结束回合";
        }
        else
        {
            isExtraMoveTurn=false;
            // A normal turn shows the rest label on the same button.
            btnRestText.text="休息\n";
        }
        
        // Set only after dealing, markers and trait effects have started.
        isPlayersTurn=true;
        
        StartCoroutine(checkForTutorial());
    }
    
    // continue resets
    public virtual IEnumerator resetConditionsForContinue()
    {
        // Waits one frame before restoring the saved conditions.
        yield return null;
        
        // Each saved condition is restored only when its value is above 0, and it is passed false,
        // unlike the trait-driven calls in setPlayerTurn that pass true.
        if(PlayerPrefs.HasKey("hasExtraMoves") && PlayerPrefs.GetInt("hasExtraMoves")>0) myStatus.applyExtraMoves(PlayerPrefs.GetInt("hasExtraMoves"));
        if(PlayerPrefs.HasKey("hasBleeding") && PlayerPrefs.GetInt("hasBleeding")>0) myStatus.setBleeding(PlayerPrefs.GetInt("hasBleeding"), false);
        if(PlayerPrefs.HasKey("hasBlocking") && PlayerPrefs.GetInt("hasBlocking")>0) myStatus.setBlocking(PlayerPrefs.GetInt("hasBlocking"), false);
        if(PlayerPrefs.HasKey("hasBurning") && PlayerPrefs.GetInt("hasBurning")>0) myStatus.setBurning(PlayerPrefs.GetInt("hasBurning"), false);
        if(PlayerPrefs.HasKey("hasCombatAdvantage") && PlayerPrefs.GetInt("hasCombatAdvantage")>0) myStatus.setCombatAdvantage(PlayerPrefs.GetInt("hasCombatAdvantage"), false);
        if(PlayerPrefs.HasKey("hasPoison") && PlayerPrefs.GetInt("hasPoison")>0) myStatus.setPoison(PlayerPrefs.GetInt("hasPoison"), false);
        if(PlayerPrefs.HasKey("hasSkipTurn") && PlayerPrefs.GetInt("hasSkipTurn")>0) myStatus.setSkipTurn(PlayerPrefs.GetInt("hasSkipTurn"), false);
        if(PlayerPrefs.HasKey("hasStunned") && PlayerPrefs.GetInt("hasStunned")>0) myStatus.setStun(PlayerPrefs.GetInt("hasStunned"), false);
        if(PlayerPrefs.HasKey("hasNoMoves") && PlayerPrefs.GetInt("hasNoMoves")>0) myStatus.setNoMoves(PlayerPrefs.GetInt("hasNoMoves"), false);
    }
    
    /// <summary>
    /// In a Unity coroutine, yielding a bool just resumes next frame. The first checkTutorial that
    /// shows a bubble sets showingTutorial to 1, so every later check in the chain returns false.
    /// At most one tutorial appears per chain, and unseen ones wait for a later call with the flag
    /// back at 0.
    /// </summary>
    public virtual IEnumerator checkForTutorial()
    {
        if(PlayerPrefs.GetInt("showingTutorial")==0)
        {
            yield return checkTutorial("tutorial_move", 2);
            yield return checkTutorial("tutorial_attackCards");
            yield return checkTutorial("tutorial_healthMana");
            yield return checkTutorial("tutorial_cameraZoom");
            yield return checkTutorial("tutorial_cameraRotate");
            yield return checkTutorial("tutorial_cameraPan");
            yield return checkTutorial("tutorial_inventory");
            yield return checkTutorial("tutorial_enlargeCards");
            yield return checkTutorial("tutorial_degradeCards");
            // The portal flag is cleared after its check whether or not the bubble was shown.
            if(doTutorialPortal)
            {
                yield return checkTutorial("tutorial_portal");
                doTutorialPortal=false;
            }
        }
    }
    
    // separating out this function because 2D elements still require 3D origins, since they could be attached to the game
    // Maybe it's important to create centralized functions for getting the speech bubble... oh well
    public virtual bool checkTutorial(string name)
    {
        // Same as the two-argument form with no delay.
        return checkTutorial(name, 0);
    }
    /// <summary>
    /// Each tutorial key shows once: the key is stored after showing, and the shared flag blocks
    /// any other tutorial until it is reset. The bubble is placed at a fixed offset on the player
    /// token.
    /// </summary>
    public virtual bool checkTutorial(string name, float wait)
    {
        if(PlayerPrefs.GetInt("showingTutorial")==0 && !PlayerPrefs.HasKey(name))
        {
            PlayerPrefs.SetInt("showingTutorial", 1);
            tutorialBubbles(name, playerToken.transform, new Vector3(0.1f, 1.1f, -0.025f), wait);
            PlayerPrefs.SetInt(name, 1);
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Same once-per-key gate for 2D elements under a given parent, with the position nudged 0.01
    /// along z.
    /// </summary>
    public virtual bool checkTutorial2D(string name, Transform parentTrans, Vector3 pos, float wait)
    {
        if(PlayerPrefs.GetInt("showingTutorial")==0 && !PlayerPrefs.HasKey(name))
        {
            PlayerPrefs.SetInt("showingTutorial", 1);
            StartCoroutine(tutorialBubbles(name, parentTrans, pos+new Vector3(0,0,0.01f), wait, true));
            PlayerPrefs.SetInt(name, 1);
            return true;
        }
        
        return false;
    }
    
    
    /// <summary>
    /// The 3D route passes false as the last argument of the five-argument coroutine, and
    /// checkTutorial2D passes true.
    /// </summary>
    public virtual void tutorialBubbles(string name, Transform parentTrans, Vector3 offset, float wait)
    {
        StartCoroutine(tutorialBubbles(name, parentTrans, offset, wait, false));
    }
}
