/*
 * Runs the modal panels of a card game: loot, inventory, shop, equipment info, options and a gem
 * banner. Start fetches the sibling cardScript, playerScript, userInterface and setupLvl
 * components and restores saved settings from PlayerPrefs. Found loot cards are queued in
 * lootCardType and lootCardIndex with a count in totalLootCardsFound. newCardFound shows the first
 * card, and most close paths pass through closeLootWindow, which shows the next queued card or
 * returns to the board. Animations run one step per frame while their flags are set, and they
 * share the progress value tParam, which goes back to 0 when an animation finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class lootInvGUIs : MonoBehaviour
{
	public GameObject lootGUI;
	public GameObject invGUI;
	public GameObject optionsGUI;
	public GameObject shopGUI;
	public GameObject eInfoGUI;
	public GameObject gemGUI;
	public Transform topMenuGUI;
	public TextMesh lootButtonText;
	public TextMesh invButtonText;
	public GameObject lootCard;
	public GameObject invCard;
	/// <summary>
	/// Local x that the loot panel slides to in equip mode; doEquipOpenAnim lerps from 0 to this
	/// value, and lootPressed skips the slide if the panel is already there.
	/// </summary>
	private int lootEquipXPos = 242;
	/// <summary>
	/// Local x where the inventory panel is placed, beside the shifted loot panel, once the equip
	/// slide finishes.
	/// </summary>
	private int invEquipXPos = -143;
	/// <summary>
	/// Index of the loot card on screen, copied from lootCardIndex in nextCardFound; it is the
	/// value saved under the skill, equipment and trait keys.
	/// </summary>
	public int lootIndex;
	/// <summary>
	/// Update polls these three flags each frame; each animation clears its own flag when tParam
	/// reaches 1.
	/// </summary>
	private bool isEquipOpenAnim;
	private bool isEquipSwapAnim;
	private bool isClassCardAnim;
	private cardScript cScript;
	private playerScript pScript;
	private userInterface uiScript;
	public TextMesh card1BtnText;
	public TextMesh card2BtnText;
	public TextMesh card3BtnText;
	public GameObject card1Btn;
	public GameObject card2Btn;
	public GameObject card3Btn;
	public GameObject lootBtn;
	public GameObject discardBtn;
	public TextMesh lootCardCounter;
	public GameObject[] uiCard;
	private Vector3 classCardStartPos;
	public GameObject darkBG;
	public tk2dSprite invIcon;
	public GameObject[] invHighlights;
	public GameObject showInvIcon;
	/// <summary>
	/// World position of the loot card at the start of a card animation; the lerps in
	/// doEquipSwapAnim and doClassCardAnim start from here.
	/// </summary>
	private Vector3 lootCardStartPos;
	/// <summary>
	/// World x of the inventory card at the start of the swap, so the two cards can trade x
	/// positions.
	/// </summary>
	private float invCardStartPos;
	/// <summary>
	/// totalLootCardsFound is the size of the current batch; currentLootCardFound is how many of
	/// them have been shown so far.
	/// </summary>
	public int totalLootCardsFound;
	public int currentLootCardFound;
	public cardInfo[] lootCardType;
	public int[] lootCardIndex;
	public TextMesh levelText;
	public TextMesh goldText;
	public GameObject bossBannerGUI;
	public GameObject cardBlessedBannerGUI;
	public GameObject cardCursedBannerGUI;
	public GameObject deathBannerGUI;
	public GameObject levelCompleteBannerGUI;
	public GameObject miniBossBannerGUI;
	public GameObject lootCloseBtn;
	public GameObject invCloseBtn;
	public GameObject shopCloseBtn;
	public TextMesh shopGoldText;
	public TextMesh shopHealthCost;
	public TextMesh shopManaCost;
	public GameObject shopHealthBtn;
	public GameObject shopManaBtn;
	public GameObject shopHealthPurchasedFX;
	public GameObject shopManaPurchasedFX;
	public tk2dSprite optionsMuteMusicBtn;
	public tk2dSprite optionsMuteFXBtn;
	public tk2dSprite optionsRestartBtn;
	public tk2dSprite optionsFaceCamBtn;
	public TextMesh optionsMuteMusicText;
	public TextMesh optionsMuteFXText;
	public TextMesh optionsRestartText;
	public TextMesh optionsFaceCamText;
	public GameObject optionsRecordBtn;
	public Transform optionHelpSliderParent;
	public GameObject topMenuOptionsBtn;
	public GameObject topMenuRecordBtn;
	public AudioClip manaPickupAudio;
	public AudioClip healthPickupAudio;
	public AudioClip goldPickupAudio;
	public AudioClip gemPickupAudio;
	public AudioClip shopHealthPurchasedAudio;
	public AudioClip shopManaPurchasedAudio;
	public AudioClip genericButtonClickAudio;
	/// <summary>
	/// Toggle states kept as 0 or 1 to match the ints stored in PlayerPrefs; isRestartOn is the
	/// armed state of the two-press restart.
	/// </summary>
	private int isMuteMusicOn;
	private int isMuteFXOn;
	private int isRestartOn;
	private int isFaceCamOn;
	private string thumbnailPath;
	public GameObject manaPotionFX;
	public GameObject healthPotionFX;
	/// <summary>
	/// One progress value shared by all three frame-driven animations, running from 0 to at least
	/// 1.
	/// </summary>
	private float tParam;
	private bool invPressedFirstTime;
	private bool shopUsed;
	/// <summary>
	/// Starting shop prices; shopOpen recomputes them from the purchase counts saved in
	/// PlayerPrefs.
	/// </summary>
	private int shopHealthCostHolder = 30;
	private int shopManaCostHolder = 30;
	
	/// <summary>
	/// Runs once at scene start: hides the controls the platform cannot use, applies the layout,
	/// caches sibling components and restores the saved audio and camera settings.
	/// </summary>
	void Start()
	{
		// Recording controls are only kept when Everyplay can record on this device.
		if ((!Everyplay.IsSupported()) || (!Everyplay.IsRecordingSupported()))
		{
			this.optionsRecordBtn.SetActive(false);
			this.optionsFaceCamBtn.gameObject.SetActive(false);
		}
		if (!Everyplay.FaceCamIsVideoRecordingSupported())
		{
			this.optionsFaceCamBtn.gameObject.SetActive(false);
		}
		// A value of 0 under "isTablet" selects the phone layout: a smaller options panel and a
		// larger top menu. A missing key keeps the default sizes.
		if ((PlayerPrefs.HasKey("isTablet")) && (PlayerPrefs.GetInt("isTablet") == 0))
		{
			this.optionsGUI.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
			this.optionHelpSliderParent.localPosition = new Vector3(-134, -170, 0);
			this.topMenuGUI.localScale = new Vector3(1.25f, 1.25f, 1);
		}
		// Panels start hidden; they are opened later by newCardFound, mainInvPressed, shopOpen,
		// eInfoPressed or optionsPressed.
		this.lootGUI.SetActive(false);
		this.invGUI.SetActive(false);
		this.eInfoGUI.SetActive(false);
		// These components must be on the same GameObject, because the handlers below use them
		// directly.
		this.cScript = (cardScript)GetComponent(typeof(cardScript));
		this.pScript = (playerScript)GetComponent(typeof(playerScript));
		this.uiScript = (userInterface)GetComponent(typeof(userInterface));
		// In the tutorial all three skill slots start inactive, and addSkillCard treats an
		// inactive slot as empty.
		if (((setupLvl)GetComponent(typeof(setupLvl))).doTutorial)
		{
			this.uiCard[0].SetActive(false);
			this.uiCard[1].SetActive(false);
			this.uiCard[2].SetActive(false);
		}
		// The loot queue has room for ten cards per batch, indexed by currentLootCardFound.
		this.lootCardType = new cardInfo[10];
		this.lootCardIndex = new int[10];
		this.setLevelText();
		// A value of 0 means the music plays. With no saved key the field stays 0 and the labels
		// keep their scene defaults.
		if (PlayerPrefs.HasKey("muteMusic"))
		{
			this.isMuteMusicOn = PlayerPrefs.GetInt("muteMusic");
			if (this.isMuteMusicOn == 0)
			{
				this.optionsMuteMusicText.text = "MUSIC ON";
				this.optionsMuteMusicBtn.spriteId = this.optionsMuteMusicBtn.GetSpriteIdByName("LootTakeButton");
				SoundManager.UnPause();
			}
			else
			{
				this.optionsMuteMusicText.text = "MUSIC OFF";
				this.optionsMuteMusicBtn.spriteId = this.optionsMuteMusicBtn.GetSpriteIdByName("cardButton");
				// UnPause comes before Pause, presumably so Pause acts from a known state. Any value
				// other than 0 leaves the music muted.
				SoundManager.UnPause();
				SoundManager.Pause();
			}
		}
		// The sound setting drives the global AudioListener volume, so 0 silences all audio, not
		// just effects.
		if (PlayerPrefs.HasKey("muteFX"))
		{
			this.isMuteFXOn = PlayerPrefs.GetInt("muteFX");
			if (this.isMuteFXOn == 0)
			{
				this.optionsMuteFXText.text = "SOUND ON";
				this.optionsMuteFXBtn.spriteId = this.optionsMuteFXBtn.GetSpriteIdByName("LootTakeButton");
				AudioListener.volume = 1;
			}
			else
			{
				this.optionsMuteFXText.text = "SOUND OFF";
				this.optionsMuteFXBtn.spriteId = this.optionsMuteFXBtn.GetSpriteIdByName("cardButton");
				AudioListener.volume = 0;
			}
		}
		if (Everyplay.IsSupported())
		{
			if (PlayerPrefs.HasKey("faceCam"))
			{
				// When permission is missing, the saved choice is forced to 0 before it is read,
				// so CAM ON is only restored if permission exists.
				if (!Everyplay.FaceCamIsRecordingPermissionGranted())
				{
					PlayerPrefs.SetInt("faceCam", 0);
				}
				this.isFaceCamOn = PlayerPrefs.GetInt("faceCam");
				if (this.isFaceCamOn == 0)
				{
					this.optionsFaceCamText.text = "CAM OFF";
					this.optionsFaceCamBtn.spriteId = this.optionsMuteMusicBtn.GetSpriteIdByName("cardButton");
				}
				else
				{
					this.optionsFaceCamText.text = "CAM ON";
					this.optionsFaceCamBtn.spriteId = this.optionsMuteMusicBtn.GetSpriteIdByName("LootTakeButton");
				}
			}
			else
			{
				// The first run with Everyplay stores 0, so the key exists from then on.
				PlayerPrefs.SetInt("faceCam", 0);
			}
		}
	}
	
	void Update()
	{
		if (this.isEquipOpenAnim)
		{
			this.doEquipOpenAnim();
		}
		if (this.isEquipSwapAnim)
		{
			// Each frame starts a new coroutine. While tParam is below 1 it does one lerp step and
			// ends without yielding. The last step clears the flag before its one-second wait, so
			// only one instance goes on to close the window.
			this.StartCoroutine(this.doEquipSwapAnim());
		}
		if (this.isClassCardAnim)
		{
			this.doClassCardAnim();
		}
	}
	
	/// <summary>
	/// Switches between 0 and 1 and saves the result. A stored value other than 0 or 1 matches
	/// neither branch, so the press only plays the click.
	/// </summary>
	public void muteMusicPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		if (this.isMuteMusicOn == 0)
		{
			this.isMuteMusicOn = 1;
			this.optionsMuteMusicText.text = "MUSIC OFF";
			this.optionsMuteMusicBtn.spriteId = this.optionsMuteMusicBtn.GetSpriteIdByName("cardButton");
			SoundManager.Pause();
			PlayerPrefs.SetInt("muteMusic", 1);
		}
		else if (this.isMuteMusicOn == 1)
		{
			this.isMuteMusicOn = 0;
			this.optionsMuteMusicText.text = "MUSIC ON";
			this.optionsMuteMusicBtn.spriteId = this.optionsMuteMusicBtn.GetSpriteIdByName("LootTakeButton");
			SoundManager.UnPause();
			PlayerPrefs.SetInt("muteMusic", 0);
		}
	}
	
	/// <summary>
	/// Same two-state toggle as the music button, but it sets AudioListener.volume instead of
	/// pausing the SoundManager.
	/// </summary>
	public void muteFXPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		if (this.isMuteFXOn == 0)
		{
			this.isMuteFXOn = 1;
			this.optionsMuteFXText.text = "SOUND OFF";
			this.optionsMuteFXBtn.spriteId = this.optionsMuteFXBtn.GetSpriteIdByName("cardButton");
			PlayerPrefs.SetInt("muteFX", 1);
			AudioListener.volume = 0;
		}
		else if (this.isMuteFXOn == 1)
		{
			this.isMuteFXOn = 0;
			this.optionsMuteFXText.text = "SOUND ON";
			this.optionsMuteFXBtn.spriteId = this.optionsMuteFXBtn.GetSpriteIdByName("LootTakeButton");
			PlayerPrefs.SetInt("muteFX", 0);
			AudioListener.volume = 1;
		}
	}
	
	/// <summary>
	/// Two-press restart. The first press arms the flag and relabels the button, and the second
	/// kills the player and closes the panels. Nothing in this class sets the flag back to 0, so
	/// once armed, every later press restarts.
	/// </summary>
	public void restartPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		if (this.isRestartOn == 0)
		{
			this.isRestartOn = 1;
			this.optionsRestartText.text = "真的吗?";
			this.optionsRestartBtn.spriteId = this.optionsRestartBtn.GetSpriteIdByName("cardButton");
		}
		else if (this.isRestartOn == 1)
		{
			this.StartCoroutine(this.pScript.killPlayer(true));
			this.closeLootWindow();
		}
	}
	
	/// <summary>
	/// Coroutine behind the take/equip button, ignored while an equip animation runs. The button
	/// label picks the mode: any label other than the equip label set below sends the card to its
	/// handler by type; the equip label confirms that the shown equipment should be worn.
	/// </summary>
	public virtual IEnumerator lootPressed()
	{
		if ((!this.isEquipOpenAnim) && (!this.isEquipSwapAnim))
		{
			if (this.lootButtonText.text != "装备")
			{
				if (this.cScript.uiLootCard.card.cardType == cardType.Loot)
				{
					this.StartCoroutine(this.applyLootCard());
				}
				else if (this.cScript.uiLootCard.card.cardType == cardType.Skill)
				{
					this.addSkillCard();
				}
				else if (this.cScript.uiLootCard.card.cardType == cardType.CharacterBonus)
				{
					this.applyBonusCard();
				}
				else if (this.cScript.uiLootCard.card.cardType == cardType.CharacterFlaw)
				{
					this.applyFlawCard();
				}
				else
				{
					// The remaining types are equipment. Relabelling the buttons makes the next
					// press take the equip branch, and the slide opens the inventory beside the
					// loot panel.
					this.lootButtonText.text = "装备";
					this.invButtonText.text = "保留";
					if (this.lootGUI.transform.localPosition.x != this.lootEquipXPos)
					{
						this.isEquipOpenAnim = true;
					}
					// The close buttons are hidden, so the player must equip, keep or discard.
					this.discardBtn.SetActive(true);
					this.lootCloseBtn.SetActive(false);
					this.invCloseBtn.SetActive(false);
				}
			}
			else
			{
				// The matching slot button puts the item now worn on the inventory card, which
				// then trades places with the loot card.
				if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Belt)
				{
					this.btnBeltPressed();
				}
				else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Chest)
				{
					this.btnChestPressed();
				}
				else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Feet)
				{
					this.btnFeetPressed();
				}
				else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Hands)
				{
					this.btnHandsPressed();
				}
				else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Head)
				{
					this.btnHeadPressed();
				}
				else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Pants)
				{
					this.btnPantsPressed();
				}
				else if (this.cScript.uiLootCard.card.cardType == cardType.Weapon)
				{
					this.btnWeaponPressed();
				}
				// Start positions are captured before the flag is set, because doEquipSwapAnim
				// reads them on the next Update.
				this.lootCardStartPos = this.lootCard.transform.position;
				this.invCardStartPos = this.invCard.transform.position.x;
				this.isEquipSwapAnim = true;
				// Shrinks to 0.6 over 0.2 s; the wait matches that tween, then an elastic tween
				// settles the card back at 0.5.
				iTween.ScaleTo(lootCard, new Hashtable { { "time", 0.2f}, { "scale", new Vector3(0.6f, 0.6f, 0.6f)}, { "easetype", "easeInQuad"} });
				yield return new WaitForSeconds(0.2f);
				if (this.pScript.cardInvSwapAudio != null)
				{
					this.pScript.PlaySoundInterface(this.pScript.cardInvSwapAudio);
				}
				iTween.ScaleTo(lootCard, new Hashtable { { "time", 0.45f}, { "scale", new Vector3(0.5f, 0.5f, 0.5f)}, { "easetype", "easeOutElastic"} });
			}
		}
	}
	
	/// <summary>
	/// Buys health if gold covers the current price. Example: gold 45 and price 30 leave 15, which
	/// is saved at once.
	/// </summary>
	public virtual void shopHealthPressed()
	{
		if (this.pScript.gold >= this.shopHealthCostHolder)
		{
			this.pScript.gold = this.pScript.gold - this.shopHealthCostHolder;
			PlayerPrefs.SetInt("gold", this.pScript.gold);
			// setupLvl.shopKeepObj is cleared only when negTrait is 0; with any other value the
			// reference is kept.
			if (this.pScript.negTrait == 0)
			{
				((setupLvl)GetComponent(typeof(setupLvl))).shopKeepObj = null;
			}
			// The panels close before the purchase effects, so the effects play on the board.
			this.closeLootWindow();
			this.pScript.shineHolyLight(this.pScript.playerToken.transform);
			this.pScript.myStatus.buyHealth();
			if (this.shopHealthPurchasedAudio != null)
			{
				this.pScript.PlaySoundInterface(this.shopHealthPurchasedAudio);
			}
			if (this.shopHealthPurchasedFX != null)
			{
				GameObject shopPurchasedEffect = shopHealthPurchasedFX;
				shopPurchasedEffect = (GameObject)Instantiate(shopPurchasedEffect, this.pScript.playerToken.transform.position, shopPurchasedEffect.transform.rotation);
				Destroy(shopPurchasedEffect, 6);
				// The level-up coroutine sits inside the effect check, so it only runs when an
				// effect prefab is assigned.
				this.StartCoroutine(this.pScript.playLevelUp());
			}
		}
	}
	
	/// <summary>
	/// Mana counterpart of shopHealthPressed, with the same price check, gold save and negTrait
	/// rule.
	/// </summary>
	public virtual void shopManaPressed()
	{
		if (this.pScript.gold >= this.shopManaCostHolder)
		{
			this.pScript.gold = this.pScript.gold - this.shopManaCostHolder;
			PlayerPrefs.SetInt("gold", this.pScript.gold);
			if (this.pScript.negTrait == 0)
			{
				((setupLvl)GetComponent(typeof(setupLvl))).shopKeepObj = null;
			}
			this.closeLootWindow();
			this.pScript.shineHolyLight(this.pScript.playerToken.transform);
			this.pScript.myStatus.buyMana();
			if (this.shopManaPurchasedAudio != null)
			{
				this.pScript.PlaySoundInterface(this.shopManaPurchasedAudio);
			}
			if (this.shopManaPurchasedFX != null)
			{
				GameObject shopPurchasedEffect = shopManaPurchasedFX;
				shopPurchasedEffect = (GameObject)Instantiate(shopPurchasedEffect, this.pScript.playerToken.transform.position, shopPurchasedEffect.transform.rotation);
				Destroy(shopPurchasedEffect, 6);
				this.StartCoroutine(this.pScript.playLevelUp());
			}
		}
	}
	
	public virtual void shopClosedPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.closeLootWindow();
	}
	
	/// <summary>
	/// Restores the close and discard buttons that equip mode changed, then closes.
	/// </summary>
	public virtual void lootClosedPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.discardBtn.SetActive(false);
		this.lootCloseBtn.SetActive(true);
		this.invCloseBtn.SetActive(true);
		this.closeLootWindow();
	}
	
	/// <summary>
	/// Turning the camera on asks for permission if it is missing but saves ON either way;
	/// enableCamera checks permission again before it starts a session.
	/// </summary>
	public virtual void optionsRecordFaceCameraPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		if (this.isFaceCamOn == 0)
		{
			if (!Everyplay.FaceCamIsRecordingPermissionGranted())
			{
				print("同意");
				Everyplay.FaceCamRequestRecordingPermission();
			}
			this.isFaceCamOn = 1;
			this.optionsFaceCamText.text = "CAM ON";
			this.optionsFaceCamBtn.spriteId = this.optionsMuteMusicBtn.GetSpriteIdByName("LootTakeButton");
			PlayerPrefs.SetInt("faceCam", 1);
		}
		else if (this.isFaceCamOn == 1)
		{
			this.isFaceCamOn = 0;
			this.optionsFaceCamText.text = "CAM OFF";
			this.optionsFaceCamBtn.spriteId = this.optionsMuteMusicBtn.GetSpriteIdByName("cardButton");
			PlayerPrefs.SetInt("faceCam", 0);
		}
	}
	
	/// <summary>
	/// Switches to record mode: closes the panels, saves doRecord, and swaps the options button for
	/// the record button. Recording then restarts with a 15-minute cap, with half-second pauses
	/// between stopping, setting up the face camera and starting.
	/// </summary>
	public virtual IEnumerator optionsRecordPressed()
	{
		this.discardBtn.SetActive(false);
		this.lootCloseBtn.SetActive(true);
		this.invCloseBtn.SetActive(true);
		this.closeLootWindow();
		PlayerPrefs.SetInt("doRecord", 1);
		this.topMenuOptionsBtn.SetActive(false);
		this.topMenuRecordBtn.SetActive(true);
		if (Everyplay.IsSupported())
		{
			Everyplay.StopRecording();
			yield return new WaitForSeconds(0.5f);
			Everyplay.SetMaxRecordingMinutesLength(15);
			this.enableCamera();
			yield return new WaitForSeconds(0.5f);
			Everyplay.StartRecording();
		}
	}
	
	/// <summary>
	/// Starts a face-camera session only if the toggle is on and permission is granted, with the
	/// preview in the top-right corner and a 2-pixel border.
	/// </summary>
	public virtual void enableCamera()
	{
		if ((this.isFaceCamOn == 1) && Everyplay.FaceCamIsRecordingPermissionGranted())
		{
			Everyplay.FaceCamStartSession();
			Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.TopRight);
			Everyplay.FaceCamSetPreviewScaleRetina(true);
			Everyplay.FaceCamSetPreviewBorderWidth(2);
		}
	}
	
	public virtual void ThumbnailReadyAtFilePathDelegate(string filePath)
	{
		this.thumbnailPath = filePath;
	}
	
	public virtual void ThumbnailSuccess(Texture2D texture)
	{
		Debug.Log("Thumbnail Successful!");
	}
	
	public virtual void ThumbnailError(string error)
	{
		Debug.Log("Thumbnail loading failed: " + error);
	}
	
	public virtual void invPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.closeLootWindow();
	}
	
	/// <summary>
	/// Shows the info panel for the given card over the board and hides the top menu;
	/// eInfoClosePressed reverses each step.
	/// </summary>
	public virtual void eInfoPressed(cardInfo card)
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.pScript.topMenu.SetActive(false);
		// Panels opened over the board set the backdrop z to -0.5, while the three card-choice
		// prompts use 1.1.
		float zValue = -0.5f;
		Vector3 localPos = this.darkBG.transform.localPosition;
		localPos.z = zValue;
		this.darkBG.transform.localPosition = localPos;
		this.darkBG.SetActive(true);
		this.cScript.CharacterInfoCards.setCard(card);
		this.eInfoGUI.SetActive(true);
	}
	
	public virtual void eInfoClosePressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.pScript.topMenu.SetActive(true);
		this.darkBG.SetActive(false);
		this.eInfoGUI.SetActive(false);
	}
	
	/// <summary>
	/// Coroutine that applies a card of the Loot type, with card.level choosing the effect. Level 4
	/// opens a three-slot choice and leaves the window open. Level 1 gives gold, level 5 gives a
	/// gem, level 2 gives 5 health, level 3 gives 5 mana, and any other level just closes.
	/// </summary>
	public virtual IEnumerator applyLootCard()
	{
		if (this.cScript.uiLootCard.card.level == 4)
		{
			float zValue = 1.1f;
			Vector3 localPos = this.darkBG.transform.localPosition;
			localPos.z = zValue;
			this.darkBG.transform.localPosition = localPos;
			this.card1BtnText.text = "燃烧";
			this.card2BtnText.text = "燃烧";
			this.card3BtnText.text = "燃烧";
			this.card1Btn.SetActive(true);
			this.card2Btn.SetActive(true);
			this.card3Btn.SetActive(true);
		}
		else if (this.cScript.uiLootCard.card.level == 1)
		{
			// The card flies to the inventory icon, and doClassCardAnim closes the window when it
			// lands. Gold goes up by 7, or by 14 with posTrait 4: 20 becomes 27, or 34.
			this.lootCardStartPos = this.lootCard.transform.position;
			this.isClassCardAnim = true;
			if (this.pScript.posTrait == 4)
			{
				this.pScript.positiveTraitHit();
				this.pScript.myStatus.doSpeechBubble("trait_reward");
				this.pScript.gold = this.pScript.gold + 14;
			}
			else
			{
				this.pScript.gold = this.pScript.gold + 7;
			}
			PlayerPrefs.SetInt("gold", this.pScript.gold);
			if (this.goldPickupAudio != null)
			{
				this.pScript.PlaySoundInterface(this.goldPickupAudio);
			}
			yield return this.pScript.checkTutorial("tutorial_gold");
		}
		else if (this.cScript.uiLootCard.card.level == 5)
		{
			this.lootCardStartPos = this.lootCard.transform.position;
			// The gem count starts at 1 when no key exists; otherwise it goes up by one, so a
			// stored 3 becomes 4. traitGemTotal is counted the same way.
			int gemCount = 1;
			if (PlayerPrefs.HasKey("traitGem"))
			{
				gemCount = PlayerPrefs.GetInt("traitGem") + 1;
			}
			PlayerPrefs.SetInt("traitGem", gemCount);
			if (!PlayerPrefs.HasKey("traitGemTotal"))
			{
				PlayerPrefs.SetInt("traitGemTotal", 1);
			}
			else
			{
				PlayerPrefs.SetInt("traitGemTotal", PlayerPrefs.GetInt("traitGemTotal") + 1);
			}
			this.StartCoroutine(this.activateGemGUI());
			// The card flies to a point offset from the gem banner while it shrinks to nothing.
			// The banner runs on its own coroutine for about 5 seconds, so it outlasts this
			// 0.8-second wait.
			iTween.MoveTo(lootCard, new Hashtable { { "time", 0.75f}, { "x", this.gemGUI.transform.position.x - 35}, { "y", this.gemGUI.transform.position.y - 95}, { "transition", "easeInOutSine"} });
			iTween.ScaleTo(lootCard, new Hashtable { { "time", 0.55f}, { "scale", new Vector3(0, 0, 0)}, { "easetype", "easeInOutSine"} });
			if (this.gemPickupAudio != null)
			{
				this.pScript.PlaySoundInterface(this.gemPickupAudio);
			}
			yield return new WaitForSeconds(0.8f);
			this.closeLootWindow();
			// The card is put back at local (0, 0) after closing; nextCardFound restores its 0.5
			// scale the next time it is shown.
			this.lootCard.transform.localPosition = new Vector3(0, this.lootCard.transform.localPosition.y, this.lootCard.transform.localPosition.z);
			this.lootCard.transform.localPosition = new Vector3(this.lootCard.transform.localPosition.x, 0, this.lootCard.transform.localPosition.z);
		}
		else
		{
			if (this.cScript.uiLootCard.card.level == 2)
			{
				this.pScript.myStatus.addHealth(5);
				if (this.healthPickupAudio != null)
				{
					this.pScript.PlaySoundInterface(this.healthPickupAudio);
				}
				if (this.healthPotionFX != null)
				{
					GameObject potionEffect = healthPotionFX;
					potionEffect = (GameObject)Instantiate(potionEffect, this.pScript.playerToken.transform.position, potionEffect.transform.rotation);
					Destroy(potionEffect, 6);
				}
			}
			else if (this.cScript.uiLootCard.card.level == 3)
			{
				this.pScript.myStatus.addMana(5);
				if (this.manaPickupAudio != null)
				{
					this.pScript.PlaySoundInterface(this.manaPickupAudio);
				}
				if (this.manaPotionFX != null)
				{
					GameObject potionEffect = manaPotionFX;
					potionEffect = (GameObject)Instantiate(potionEffect, this.pScript.playerToken.transform.position, potionEffect.transform.rotation);
					Destroy(potionEffect, 6);
				}
			}
			this.closeLootWindow();
		}
	}
	
	/// <summary>
	/// Puts the skill card in the first inactive slot of 0, 1 and 2. If all three are active, it
	/// shows the three slot buttons so the player can pick one to replace, and it hides discard so
	/// a choice must be made.
	/// </summary>
	public virtual void addSkillCard()
	{
		this.lootBtn.SetActive(false);
		if (!this.uiCard[0].activeSelf)
		{
			this.StartCoroutine(this.cardBtnPressed(0));
		}
		else if (!this.uiCard[1].activeSelf)
		{
			this.StartCoroutine(this.cardBtnPressed(1));
		}
		else if (!this.uiCard[2].activeSelf)
		{
			this.StartCoroutine(this.cardBtnPressed(2));
		}
		else
		{
			float zValue = 1.1f;
			Vector3 localPos = this.darkBG.transform.localPosition;
			localPos.z = zValue;
			this.darkBG.transform.localPosition = localPos;
			this.card1BtnText.text = "放置";
			this.card2BtnText.text = "放置";
			this.card3BtnText.text = "放置";
			this.card1Btn.SetActive(true);
			this.card2Btn.SetActive(true);
			this.card3Btn.SetActive(true);
			this.discardBtn.SetActive(false);
		}
	}
	
	/// <summary>
	/// Starts the fly-to-icon animation and marks the trait as unlocked. Only the first time is
	/// recorded: with lootIndex 3 it writes "posTrait3" and raises the newPosTrait flag, and later
	/// pickups change nothing.
	/// </summary>
	public virtual void applyBonusCard()
	{
		this.lootCardStartPos = this.lootCard.transform.position;
		this.isClassCardAnim = true;
		if (this.pScript.cardTakenAudio != null)
		{
			this.pScript.PlaySoundInterface(this.pScript.cardTakenAudio);
		}
		if (!PlayerPrefs.HasKey("posTrait" + this.lootIndex))
		{
			PlayerPrefs.SetInt("newPosTrait", 1);
			PlayerPrefs.SetInt("posTrait" + this.lootIndex, 1);
		}
	}
	
	/// <summary>
	/// Flaw counterpart of applyBonusCard, using the negTrait keys.
	/// </summary>
	public virtual void applyFlawCard()
	{
		this.lootCardStartPos = this.lootCard.transform.position;
		this.isClassCardAnim = true;
		if (this.pScript.cardTakenAudio != null)
		{
			this.pScript.PlaySoundInterface(this.pScript.cardTakenAudio);
		}
		if (!PlayerPrefs.HasKey("negTrait" + this.lootIndex))
		{
			PlayerPrefs.SetInt("newNegTrait", 1);
			PlayerPrefs.SetInt("negTrait" + this.lootIndex, 1);
		}
	}
	
	/// <summary>
	/// Coroutine for choosing slot a, from 0 to 2. If pScript.doBlessing_card is set, it blesses
	/// that slot and shows a banner. Otherwise a Skill card replaces the slot, and other loot waits
	/// one second before dealing into it. Every path ends in closeLootWindow.
	/// </summary>
	public virtual IEnumerator cardBtnPressed(int a)
	{
		bool placedInEmptySlot = false;
		this.card1Btn.SetActive(false);
		this.card2Btn.SetActive(false);
		this.card3Btn.SetActive(false);
		if (this.pScript.doBlessing_card)
		{
			this.cScript.uiCard[a].blessCard();
			this.StartCoroutine(this.pScript.setBanner(this.cardBlessedBannerGUI, 2));
		}
		else
		{
			if (this.cScript.uiLootCard.card.cardType == cardType.Skill)
			{
				// An inactive slot counts as empty: there is no discard sound, and the final wait
				// is half a second instead of one second.
				if (!this.uiCard[a].activeSelf)
				{
					placedInEmptySlot = true;
				}
				else
				{
					if (this.pScript.cardSkillDiscardAudio != null)
					{
						this.pScript.PlaySoundInterface(this.pScript.cardSkillDiscardAudio);
					}
					yield return new WaitForSeconds(1f);
					if (this.pScript.cardSkillAddedAudio != null)
					{
						this.pScript.PlaySoundInterface(this.pScript.cardSkillAddedAudio);
					}
				}
				this.lootCard.SetActive(false);
				this.uiCard[a].SetActive(true);
				this.uiCard[a].transform.position = this.lootGUI.transform.position;
				this.StartCoroutine(this.uiScript.dealLootSetCard(a));
				// Slots are saved one-based. With a = 2 the index goes under "skill3" and the
				// durability under "skill3_durability", and playerStartingSkills[2] is updated to
				// match.
				PlayerPrefs.SetInt("skill" + (a + 1), this.lootIndex);
				PlayerPrefs.SetInt("skill" + (a + 1) + "_durability", this.cScript.uiLootCard.card.durability);
				this.cScript.playerStartingSkills[a] = this.lootIndex;
			}
			else
			{
				yield return new WaitForSeconds(1f);
				this.StartCoroutine(this.uiScript.dealCard(a));
			}
			if (placedInEmptySlot)
			{
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				yield return new WaitForSeconds(1f);
			}
		}
		this.closeLootWindow();
	}
	
	/// <summary>
	/// Slides the gem banner to local y 0, holds it for 4 seconds, slides it back to y 70 and hides
	/// it once the 0.5-second tween has finished.
	/// </summary>
	public virtual IEnumerator activateGemGUI()
	{
		this.gemGUI.SetActive(true);
		iTween.MoveTo(this.gemGUI, new Hashtable { { "time", 0.5f}, { "islocal", true}, { "y", 0f}, { "transition", "easeInOutSine"} });
		yield return new WaitForSeconds(4f);
		iTween.MoveTo(this.gemGUI, new Hashtable { { "time", 0.5f}, { "islocal", true}, { "y", 70f}, { "transition", "easeInOutSine"} });
		yield return new WaitForSeconds(0.7f);
		this.gemGUI.SetActive(false);
	}
	
	/// <summary>
	/// Moves the loot panel from x 0 to lootEquipXPos over about 0.1 s, since tParam grows by ten
	/// times the frame time. At 60 fps that is about six steps of 0.167, and Mathf.Lerp clamps t,
	/// so the last step lands exactly on 242.
	/// </summary>
	public virtual void doEquipOpenAnim()
	{
		if (this.tParam < 1)
		{
			this.tParam = this.tParam + (Time.deltaTime * 10f);
			float temp_xPos = Mathf.Lerp(0, this.lootEquipXPos, this.tParam);
			Vector3 lootGUILocalPos = this.lootGUI.transform.localPosition;
			lootGUILocalPos.x = temp_xPos;
			this.lootGUI.transform.localPosition = lootGUILocalPos;
		}
		else
		{
			this.isEquipOpenAnim = false;
			// When the slide ends, the inventory panel appears at its side position and the slot
			// matching the card is selected, so the item now worn is shown for comparison.
			this.invGUI.transform.localPosition = new Vector3(this.invEquipXPos, this.invGUI.transform.localPosition.y, this.invGUI.transform.localPosition.z);
			this.invGUI.SetActive(true);
			if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Belt)
			{
				this.btnBeltPressed();
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Chest)
			{
				this.btnChestPressed();
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Feet)
			{
				this.btnFeetPressed();
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Hands)
			{
				this.btnHandsPressed();
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Head)
			{
				this.btnHeadPressed();
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Pants)
			{
				this.btnPantsPressed();
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Weapon)
			{
				this.btnWeaponPressed();
			}
			this.tParam = 0;
		}
	}
	
	/// <summary>
	/// Coroutine started once per frame by Update. Each call moves the loot and inventory cards one
	/// step toward each other's x over about 0.25 s, until they have traded places. On the last
	/// step it equips the card.
	/// </summary>
	public virtual IEnumerator doEquipSwapAnim()
	{
		if (this.tParam < 1)
		{
			this.tParam = this.tParam + (Time.deltaTime * 4f);
			float temp_lootX = Mathf.Lerp(this.lootCardStartPos.x, this.invCardStartPos, this.tParam);
			Vector3 tempLootPos = this.lootCard.transform.position;
			tempLootPos.x = temp_lootX;
			this.lootCard.transform.position = tempLootPos;
			float temp_invX = Mathf.Lerp(this.invCardStartPos, this.lootCardStartPos.x, this.tParam);
			Vector3 tempInvPos = this.invCard.transform.position;
			tempInvPos.x = temp_invX;
			this.invCard.transform.position = tempInvPos;
		}
		else
		{
			this.isEquipSwapAnim = false;
			if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Belt)
			{
				// The new item starts at durability 100. Index and durability are saved under the
				// slot name, and buildEquipmentBonus recomputes the stats before the one-second
				// pause and close.
				this.pScript.equipmentBelt = this.lootIndex;
				this.pScript.equipmentBelt_Durability = 100;
				PlayerPrefs.SetInt("belt_durability", this.pScript.equipmentBelt_Durability);
				PlayerPrefs.SetInt("belt", this.lootIndex);
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Chest)
			{
				this.pScript.equipmentChest = this.lootIndex;
				this.pScript.equipmentChest_Durability = 100;
				PlayerPrefs.SetInt("chest_durability", this.pScript.equipmentChest_Durability);
				PlayerPrefs.SetInt("chest", this.lootIndex);
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Feet)
			{
				this.pScript.equipmentFeet = this.lootIndex;
				this.pScript.equipmentFeet_Durability = 100;
				PlayerPrefs.SetInt("feet_durability", this.pScript.equipmentFeet_Durability);
				PlayerPrefs.SetInt("feet", this.lootIndex);
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Hands)
			{
				this.pScript.equipmentHands = this.lootIndex;
				this.pScript.equipmentHands_Durability = 100;
				PlayerPrefs.SetInt("hands_durability", this.pScript.equipmentHands_Durability);
				PlayerPrefs.SetInt("hands", this.lootIndex);
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Head)
			{
				this.pScript.equipmentHead = this.lootIndex;
				this.pScript.equipmentHead_Durability = 100;
				PlayerPrefs.SetInt("head_durability", this.pScript.equipmentHead_Durability);
				PlayerPrefs.SetInt("head", this.lootIndex);
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Armor_Pants)
			{
				this.pScript.equipmentPants = this.lootIndex;
				this.pScript.equipmentPants_Durability = 100;
				PlayerPrefs.SetInt("pants_durability", this.pScript.equipmentPants_Durability);
				PlayerPrefs.SetInt("pants", this.lootIndex);
			}
			else if (this.cScript.uiLootCard.card.cardType == cardType.Weapon)
			{
				this.pScript.equipmentWeapon = this.lootIndex;
				this.pScript.equipmentWeapon_Durability = 100;
				PlayerPrefs.SetInt("weapon_durability", this.pScript.equipmentWeapon_Durability);
				PlayerPrefs.SetInt("weapon", this.lootIndex);
			}
			this.pScript.buildEquipmentBonus();
			yield return new WaitForSeconds(1f);
			this.closeLootWindow();
			this.tParam = 0;
		}
	}
	
	/// <summary>
	/// Flies the loot card over about 0.2 s to 50 units above the inventory icon, shrinking it from
	/// 0.5 to 0.2; halfway, at t = 0.5, the scale is 0.35. When it arrives, the window closes and
	/// tParam is reset.
	/// </summary>
	public virtual void doClassCardAnim()
	{
		if (this.tParam < 1)
		{
			this.tParam = this.tParam + (Time.deltaTime * 5f);
			float lerpValue = Mathf.Lerp(this.lootCardStartPos.x, this.showInvIcon.transform.position.x, this.tParam);
			Vector3 tempPos = this.lootCard.transform.position;
			tempPos.x = lerpValue;
			this.lootCard.transform.position = tempPos;
			lerpValue = Mathf.Lerp(this.lootCardStartPos.y, this.showInvIcon.transform.position.y + 50, this.tParam);
			tempPos = this.lootCard.transform.position;
			tempPos.y = lerpValue;
			this.lootCard.transform.position = tempPos;
			lerpValue = Mathf.Lerp(0.5f, 0.2f, this.tParam);
			Vector3 tempScale = this.lootCard.transform.localScale;
			tempScale.x = lerpValue;
			this.lootCard.transform.localScale = tempScale;
			lerpValue = Mathf.Lerp(0.5f, 0.2f, this.tParam);
			tempScale = this.lootCard.transform.localScale;
			tempScale.y = lerpValue;
			this.lootCard.transform.localScale = tempScale;
		}
		else
		{
			this.isClassCardAnim = false;
			this.closeLootWindow();
			this.tParam = 0;
		}
	}
	
	/// <summary>
	/// Turns on only the highlight at index a and turns off the others; an index outside the array,
	/// such as -1, turns them all off. The slot buttons use 0 for belt through 6 for weapon, then 7
	/// and 8 for the traits.
	/// </summary>
	public virtual void setHighlights(int a)
	{
		int index = 0;
		int length = this.invHighlights.Length;
		while (index < length)
		{
			if (a == index)
			{
				this.invHighlights[index].SetActive(true);
			}
			else
			{
				this.invHighlights[index].SetActive(false);
			}
			index++;
		}
	}
	
	/// <summary>
	/// Highlights the belt slot and shows the belt card now worn, at its saved durability. An index
	/// of -1 means nothing is worn, and lootCards[0] is shown instead. Unused assets are unloaded
	/// after the card art changes. The other equipment buttons follow the same pattern for their
	/// own slots.
	/// </summary>
	public virtual void btnBeltPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.setHighlights(0);
		this.invIcon.spriteId = this.invIcon.GetSpriteIdByName("inventoryBelt");
		if (this.pScript.equipmentBelt > -1)
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.equip_BeltCardLevels[this.pScript.equipmentBelt], PlayerPrefs.GetInt("belt_durability"));
		}
		else
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.lootCards[0]);
		}
		Resources.UnloadUnusedAssets();
	}
	
	public virtual void btnChestPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.setHighlights(1);
		this.invIcon.spriteId = this.invIcon.GetSpriteIdByName("inventoryChest");
		if (this.pScript.equipmentChest > -1)
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.equip_ChestCardLevels[this.pScript.equipmentChest], PlayerPrefs.GetInt("chest_durability"));
		}
		else
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.lootCards[0]);
		}
		Resources.UnloadUnusedAssets();
	}
	
	public virtual void btnFeetPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.setHighlights(2);
		this.invIcon.spriteId = this.invIcon.GetSpriteIdByName("inventoryBoots");
		if (this.pScript.equipmentFeet > -1)
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.equip_FeetCardLevels[this.pScript.equipmentFeet], PlayerPrefs.GetInt("feet_durability"));
		}
		else
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.lootCards[0]);
		}
		Resources.UnloadUnusedAssets();
	}
	
	public virtual void btnHandsPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.setHighlights(3);
		this.invIcon.spriteId = this.invIcon.GetSpriteIdByName("inventoryHands");
		if (this.pScript.equipmentHands > -1)
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.equip_HandsCardLevels[this.pScript.equipmentHands], PlayerPrefs.GetInt("hands_durability"));
		}
		else
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.lootCards[0]);
		}
		Resources.UnloadUnusedAssets();
	}
	
	public virtual void btnHeadPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.setHighlights(4);
		this.invIcon.spriteId = this.invIcon.GetSpriteIdByName("inventoryHead");
		if (this.pScript.equipmentHead > -1)
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.equip_HeadCardLevels[this.pScript.equipmentHead], PlayerPrefs.GetInt("head_durability"));
		}
		else
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.lootCards[0]);
		}
		Resources.UnloadUnusedAssets();
	}
	
	public virtual void btnPantsPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.setHighlights(5);
		this.invIcon.spriteId = this.invIcon.GetSpriteIdByName("inventoryPants");
		if (this.pScript.equipmentPants > -1)
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.equip_PantsCardLevels[this.pScript.equipmentPants], PlayerPrefs.GetInt("pants_durability"));
		}
		else
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.lootCards[0]);
		}
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Weapon slot; mainInvPressed also calls this so the inventory opens on the weapon.
	/// </summary>
	public virtual void btnWeaponPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.setHighlights(6);
		this.invIcon.spriteId = this.invIcon.GetSpriteIdByName("inventoryWeapon");
		if (this.pScript.equipmentWeapon > -1)
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.equip_WeaponCardLevels[this.pScript.equipmentWeapon], PlayerPrefs.GetInt("weapon_durability"));
		}
		else
		{
			this.cScript.uiEquipmentCard.setCard(this.cScript.lootCards[0]);
		}
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Shows the bonus card for pScript.posTrait, used directly as the index; this uses the head
	/// icon, as the flaw button does.
	/// </summary>
	public virtual void btnPosTraitPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.setHighlights(7);
		this.invIcon.spriteId = this.invIcon.GetSpriteIdByName("inventoryHead");
		this.cScript.uiEquipmentCard.setCard(this.cScript.characterBonusCards[this.pScript.posTrait]);
		Resources.UnloadUnusedAssets();
	}
	
	public virtual void btnNegTraitPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.setHighlights(8);
		this.invIcon.spriteId = this.invIcon.GetSpriteIdByName("inventoryHead");
		this.cScript.uiEquipmentCard.setCard(this.cScript.characterFlawCards[this.pScript.negTrait]);
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Starts showing a batch. The caller must fill lootCardType, lootCardIndex and
	/// totalLootCardsFound first. A total of 0 does nothing, and the "n OF m" counter only appears
	/// when more than one card was found.
	/// </summary>
	public virtual void newCardFound()
	{
		if (this.totalLootCardsFound > 0)
		{
			this.currentLootCardFound = 0;
			this.nextCardFound();
			if (this.totalLootCardsFound > 1)
			{
				this.lootCardCounter.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Shows the queued card at currentLootCardFound, then advances the position. Example: position
	/// 1 of 3 displays "2 OF 3" and moves to 2.
	/// </summary>
	public virtual void nextCardFound()
	{
		this.lootCardCounter.text = (this.currentLootCardFound + 1).ToString() + " OF " + this.totalLootCardsFound.ToString();
		this.cScript.uiLootCard.setCard(this.lootCardType[this.currentLootCardFound]);
		this.lootIndex = this.lootCardIndex[this.currentLootCardFound];
		this.currentLootCardFound++;
		this.uiScript.resetNoCardsSelected();
		float zValue = -0.5f;
		Vector3 localPos = this.darkBG.transform.localPosition;
		localPos.z = zValue;
		this.darkBG.transform.localPosition = localPos;
		this.darkBG.SetActive(true);
		// The panel is reset to x 0, which undoes any equip slide. Resetting the take label makes
		// lootPressed dispatch by card type again.
		this.lootGUI.transform.localPosition = new Vector3(0, this.lootGUI.transform.localPosition.y, this.lootGUI.transform.localPosition.z);
		this.lootButtonText.text = "拿取";
		this.lootBtn.SetActive(true);
		this.lootCard.transform.localPosition = new Vector3(0, this.lootCard.transform.localPosition.y, this.lootCard.transform.localPosition.z);
		this.lootCard.transform.localPosition = new Vector3(this.lootCard.transform.localPosition.x, 0, this.lootCard.transform.localPosition.z);
		float tempX = 0.5f;
		Vector3 tempScale = lootCard.transform.localScale;
		tempScale.x = tempX;
		lootCard.transform.localScale = tempScale;
		tempX = 0.5f;
		tempScale = lootCard.transform.localScale;
		tempScale.y = tempX;
		lootCard.transform.localScale = tempScale;
		this.lootCard.SetActive(true);
		this.lootGUI.SetActive(true);
		this.discardBtn.SetActive(true);
		this.lootCloseBtn.SetActive(true);
		this.invCard.transform.localPosition = new Vector3(100, this.invCard.transform.localPosition.y, this.invCard.transform.localPosition.z);
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Opens a choice of skill slots to bless. Only slots that are not yet blessed get a button, so
	/// with all three blessed no button appears.
	/// </summary>
	public virtual void blessCard()
	{
		this.uiScript.resetNoCardsSelected();
		float zValue = 1.1f;
		Vector3 localPos = this.darkBG.transform.localPosition;
		localPos.z = zValue;
		this.darkBG.transform.localPosition = localPos;
		this.darkBG.SetActive(true);
		this.card1BtnText.text = "祝福";
		this.card2BtnText.text = "祝福";
		this.card3BtnText.text = "祝福";
		if (!this.cScript.uiCard[0].isBlessed)
		{
			this.card1Btn.SetActive(true);
		}
		if (!this.cScript.uiCard[1].isBlessed)
		{
			this.card2Btn.SetActive(true);
		}
		if (!this.cScript.uiCard[2].isBlessed)
		{
			this.card3Btn.SetActive(true);
		}
	}
	
	/// <summary>
	/// Common close path: hides every panel and choice button. It then shows the next queued card
	/// if any remain; otherwise it brings back the top menu, hides the backdrop and counter, and
	/// turns off the markers.
	/// </summary>
	public virtual void closeLootWindow()
	{
		this.discardBtn.SetActive(false);
		this.card1Btn.SetActive(false);
		this.card2Btn.SetActive(false);
		this.card3Btn.SetActive(false);
		this.lootGUI.SetActive(false);
		this.invGUI.SetActive(false);
		this.shopGUI.SetActive(false);
		this.eInfoGUI.SetActive(false);
		this.optionsGUI.SetActive(false);
		if (this.currentLootCardFound < this.totalLootCardsFound)
		{
			this.nextCardFound();
		}
		else
		{
			this.pScript.topMenu.SetActive(true);
			// Zeroing the total here makes the next closeLootWindow call take this branch too,
			// until a new batch of loot is found.
			this.totalLootCardsFound = 0;
			this.lootCardCounter.gameObject.SetActive(false);
			this.darkBG.SetActive(false);
			this.StartCoroutine(this.pScript.setMarkers(false));
		}
	}
	
	/// <summary>
	/// Opens the inventory only when the backdrop is hidden, which means no other panel is open.
	/// The panel is centred, the gold total is refreshed and the weapon slot is shown.
	/// </summary>
	public virtual void mainInvPressed()
	{
		if (!this.darkBG.activeSelf)
		{
			this.invCloseBtn.SetActive(true);
			this.pScript.topMenu.SetActive(false);
			this.goldText.text = this.pScript.gold.ToString();
			this.card1Btn.SetActive(false);
			this.card2Btn.SetActive(false);
			this.card3Btn.SetActive(false);
			this.invGUI.SetActive(false);
			float zValue = -0.5f;
			Vector3 localPos = this.darkBG.transform.localPosition;
			localPos.z = zValue;
			this.darkBG.transform.localPosition = localPos;
			this.darkBG.SetActive(true);
			this.invGUI.transform.localPosition = new Vector3(0, this.invGUI.transform.localPosition.y, this.invGUI.transform.localPosition.z);
			this.invCard.transform.localPosition = new Vector3(100, this.invCard.transform.localPosition.y, this.invCard.transform.localPosition.z);
			this.invButtonText.text = "关闭";
			this.invGUI.SetActive(true);
			this.btnWeaponPressed();
		}
	}
	
	/// <summary>
	/// The top-menu button has three modes. If the options button is showing, it opens the options
	/// panel. If the moment button is showing, it stops recording, opens the sharing modal and
	/// restarts a 1-minute recording. Otherwise it is in record mode and does the same, also
	/// stopping the face camera and bringing back the options button.
	/// </summary>
	public virtual IEnumerator optionsPressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.pScript.topMenu.SetActive(false);
		float zValue = -0.5f;
		Vector3 localPos = this.darkBG.transform.localPosition;
		localPos.z = zValue;
		this.darkBG.transform.localPosition = localPos;
		this.darkBG.SetActive(true);
		if (this.topMenuOptionsBtn.activeSelf)
		{
			this.optionsGUI.SetActive(true);
		}
		else if (this.pScript.momentBtn.activeSelf)
		{
			if (Everyplay.IsSupported())
			{
				Everyplay.StopRecording();
				Everyplay.SetMetadata("level_name", this.levelText.text);
				this.topMenuOptionsBtn.SetActive(true);
				this.pScript.momentBtn.SetActive(false);
				// Yielding a value that is not a yield instruction makes Unity resume on the next
				// frame, so one frame passes before the modal opens.
				yield return typeof(WaitForEndOfFrame);
				Everyplay.ShowSharingModal();
				yield return new WaitForSeconds(0.5f);
				this.pScript.topMenu.SetActive(true);
				this.darkBG.SetActive(false);
				this.optionsGUI.SetActive(false);
				yield return typeof(WaitForEndOfFrame);
				Everyplay.StopRecording();
				Everyplay.SetMaxRecordingMinutesLength(1);
				Everyplay.StartRecording();
			}
		}
		else if (Everyplay.IsSupported())
		{
			Everyplay.StopRecording();
			Everyplay.SetMetadata("level_name", this.levelText.text);
			Everyplay.SetMetadata("event", "My Recording");
			this.topMenuOptionsBtn.SetActive(true);
			this.topMenuRecordBtn.SetActive(false);
			yield return typeof(WaitForEndOfFrame);
			Everyplay.ShowSharingModal();
			yield return new WaitForSeconds(0.5f);
			this.pScript.topMenu.SetActive(true);
			this.darkBG.SetActive(false);
			this.optionsGUI.SetActive(false);
			yield return typeof(WaitForEndOfFrame);
			Everyplay.StopRecording();
			Everyplay.FaceCamStopSession();
			Everyplay.SetMaxRecordingMinutesLength(1);
			Everyplay.StartRecording();
		}
	}
	
	public virtual void optionsClosePressed()
	{
		if (this.genericButtonClickAudio != null)
		{
			this.pScript.PlaySoundInterface(this.genericButtonClickAudio);
		}
		this.pScript.topMenu.SetActive(true);
		this.darkBG.SetActive(false);
		this.optionsGUI.SetActive(false);
	}
	
	/// <summary>
	/// Prices rise by 30 for every ten units bought, using integer division: with a saved count of
	/// 25, 25 / 10 = 2, so the price is 30 + 60 = 90. Each buy button is shown only when gold
	/// covers its price.
	/// </summary>
	public virtual void shopOpen()
	{
		this.shopGoldText.text = this.pScript.gold.ToString();
		if (PlayerPrefs.HasKey("maxhealthbought"))
		{
			this.shopHealthCostHolder = 30 + (30 * (PlayerPrefs.GetInt("maxhealthbought") / 10));
		}
		if (PlayerPrefs.HasKey("maxmanabought"))
		{
			this.shopManaCostHolder = 30 + (30 * (PlayerPrefs.GetInt("maxmanabought") / 10));
		}
		if (this.pScript.gold >= this.shopHealthCostHolder)
		{
			this.shopHealthBtn.SetActive(true);
		}
		else
		{
			this.shopHealthBtn.SetActive(false);
		}
		if (this.pScript.gold >= this.shopManaCostHolder)
		{
			this.shopManaBtn.SetActive(true);
		}
		else
		{
			this.shopManaBtn.SetActive(false);
		}
		this.shopHealthCost.text = this.shopHealthCostHolder.ToString();
		this.shopManaCost.text = this.shopManaCostHolder.ToString();
		this.shopUsed = true;
		float zValue = -0.5f;
		Vector3 localPos = this.darkBG.transform.localPosition;
		localPos.z = zValue;
		this.darkBG.transform.localPosition = localPos;
		this.darkBG.SetActive(true);
		this.shopGUI.SetActive(true);
	}
	
	/// <summary>
	/// Maps setupLvl.currentLevel to a label. Levels 1 to 21 go in groups of three as world ((level
	/// - 1) / 3 + 1) and stage ((level - 1) % 3 + 1), so 8 shows 3-2. Levels 0 and 22 have their
	/// own labels, and any other value keeps the previous text.
	/// </summary>
	public virtual void setLevelText()
	{
		int level = ((setupLvl)GetComponent(typeof(setupLvl))).currentLevel;
		if (level == 0)
		{
			this.levelText.text = "关卡 0-1";
		}
		else if (level == 1)
		{
			this.levelText.text = "关卡 1-1";
		}
		else if (level == 2)
		{
			this.levelText.text = "关卡 1-2";
		}
		else if (level == 3)
		{
			this.levelText.text = "关卡 1-3";
		}
		else if (level == 4)
		{
			this.levelText.text = "关卡 2-1";
		}
		else if (level == 5)
		{
			this.levelText.text = "关卡 2-2";
		}
		else if (level == 6)
		{
			this.levelText.text = "关卡 2-3";
		}
		else if (level == 7)
		{
			this.levelText.text = "关卡 3-1";
		}
		else if (level == 8)
		{
			this.levelText.text = "关卡 3-2";
		}
		else if (level == 9)
		{
			this.levelText.text = "关卡 3-3";
		}
		else if (level == 10)
		{
			this.levelText.text = "关卡 4-1";
		}
		else if (level == 11)
		{
			this.levelText.text = "关卡 4-2";
		}
		else if (level == 12)
		{
			this.levelText.text = "关卡 4-3";
		}
		else if (level == 13)
		{
			this.levelText.text = "关卡 5-1";
		}
		else if (level == 14)
		{
			this.levelText.text = "关卡 5-2";
		}
		else if (level == 15)
		{
			this.levelText.text = "关卡 5-3";
		}
		else if (level == 16)
		{
			this.levelText.text = "关卡 6-1";
		}
		else if (level == 17)
		{
			this.levelText.text = "关卡 6-2";
		}
		else if (level == 18)
		{
			this.levelText.text = "关卡 6-3";
		}
		else if (level == 19)
		{
			this.levelText.text = "关卡 7-1";
		}
		else if (level == 20)
		{
			this.levelText.text = "关卡 7-2";
		}
		else if (level == 21)
		{
			this.levelText.text = "关卡 7-3";
		}
		else if (level == 22)
		{
			this.levelText.text = "关卡 9";
		}
	}
	
	/// <summary>
	/// A tap on the backdrop closes the open panel. The inventory only closes when the loot panel
	/// is not also open, so in equip mode such a tap does not cancel the choice. The three checks
	/// are separate, so more than one can run.
	/// </summary>
	public virtual void backgroundPressed()
	{
		if (this.invGUI.activeSelf && (!this.lootGUI.activeSelf))
		{
			this.closeLootWindow();
		}
		if (this.optionsGUI.activeSelf)
		{
			this.optionsClosePressed();
		}
		if (this.eInfoGUI.activeSelf)
		{
			this.eInfoClosePressed();
		}
	}
}
