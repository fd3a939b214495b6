/*
 * Tracks wear on the player's equipped armor and weapon, restores it through blessings, clears the
 * saved player state, and plays one-shot sounds and effects. Each durability change is written
 * straight to PlayerPrefs under a per-slot key, so the field and the saved value stay in step.
 * damageArmor picks a slot, lowers its durability and starts delayEquipCard. After a delay,
 * delayEquipCard pins an icon to setupScript.lastAiCard, adding a broken overlay at zero or below,
 * and plays a hit or broken sound through PlaySoundInterface. performDeathShrine and
 * performBlessing both reset all seven equipment durabilities to 100 and bless the three skill
 * cards; the blessing spreads its card steps over time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class playerScript : MonoBehaviour
{
	/// <summary>
	/// Slot codes are 1 belt, 2 chest, 3 hands, 4 head, 5 feet, 6 pants; any other value prints a
	/// message and returns 0. For an equipped slot it returns that card's defenseBonus and takes 10
	/// off the slot's durability. For example, belt at 30 becomes 20 and is saved. The value is not
	/// clamped, so a slot at 0 goes to -10.
	/// </summary>
	public virtual int damageArmor(int i)
	{
	    int armorHit = 0;
		cardInfo tmpCard = null;
		// The 100 default never reaches the coroutine, because the coroutine only starts when a
		// slot was actually hit and newDur was overwritten.
		int newDur = 100;

		if(i == 1)
		{
			// An index of -1 marks an empty slot: nothing is worn down, no icon is shown, and
			// armorHit stays 0.
			if(equipmentBelt > -1)
			{
				armorHit = cScript.equip_BeltCardLevels[equipmentBelt].itemAttributes.defenseBonus;
				
				equipmentBelt_Durability -= 10;
				
				newDur = equipmentBelt_Durability;
				PlayerPrefs.SetInt("belt_durability", equipmentBelt_Durability);
				tmpCard = cScript.equip_BeltCardLevels[equipmentBelt];
			}
		}
		else if(i == 2)
		{
			if(equipmentChest > -1)
			{
				armorHit = cScript.equip_ChestCardLevels[equipmentChest].itemAttributes.defenseBonus;
				
				equipmentChest_Durability -= 10;
				
				newDur = equipmentChest_Durability;
				PlayerPrefs.SetInt("chest_durability", equipmentChest_Durability);
				tmpCard = cScript.equip_ChestCardLevels[equipmentChest];
			}
		}
		else if(i == 3)
		{
			if(equipmentHands > -1)
			{
				armorHit = cScript.equip_HandsCardLevels[equipmentHands].itemAttributes.defenseBonus;
				
				equipmentHands_Durability -= 10;
				
				newDur = equipmentHands_Durability;
				PlayerPrefs.SetInt("hands_durability", equipmentHands_Durability);
				tmpCard = cScript.equip_HandsCardLevels[equipmentHands];
			}
		}
		else if(i == 4)
		{
			if(equipmentHead > -1)
			{
				armorHit = cScript.equip_HeadCardLevels[equipmentHead].itemAttributes.defenseBonus;
				
				equipmentHead_Durability -= 10;
				
				newDur = equipmentHead_Durability;
				PlayerPrefs.SetInt("head_durability", equipmentHead_Durability);
				tmpCard = cScript.equip_HeadCardLevels[equipmentHead];
			}
		}
		else if(i == 5)
		{
			if(equipmentFeet > -1)
			{
				armorHit = cScript.equip_FeetCardLevels[equipmentFeet].itemAttributes.defenseBonus;
				
				equipmentFeet_Durability -= 10;
				
				newDur = equipmentFeet_Durability;
				PlayerPrefs.SetInt("feet_durability", equipmentFeet_Durability);
				tmpCard = cScript.equip_FeetCardLevels[equipmentFeet];
			}
		}
		else if(i == 6)
		{
			if(equipmentPants > -1)
			{
				armorHit = cScript.equip_PantsCardLevels[equipmentPants].itemAttributes.defenseBonus;
				
				equipmentPants_Durability -= 10;
				
				
				newDur = equipmentPants_Durability;
				PlayerPrefs.SetInt("pants_durability", equipmentPants_Durability);
				tmpCard = cScript.equip_PantsCardLevels[equipmentPants];
			}
		}
		else print("No Armor Damaged");

		// The icon runs as a coroutine, so the caller gets armorHit at once while the visual
		// feedback follows later.
		if(tmpCard != null) StartCoroutine(delayEquipCard(tmpCard, newDur));
		
		return armorHit;
	}
	
	/// <summary>
	/// Takes 5 per call with no equipped check and no floor, so 100 becomes 95 and repeated hits
	/// keep going below 0.
	/// </summary>
	public virtual void damageWeapon()
	{
		equipmentWeapon_Durability -= 5;
		PlayerPrefs.SetInt("weapon_durability", equipmentWeapon_Durability);
	}
	
	/// <summary>
	/// The 1.25 s wait makes the icon trail the hit. The icon is spawned far off-screen and only
	/// becomes visible once it is reparented below.
	/// </summary>
	public virtual IEnumerator delayEquipCard(cardInfo tmpCard, int dur)
	{
		yield return new WaitForSeconds(1.25f);
		
		GameObject equipIcon = (GameObject)Instantiate(equipIconPrefab, new Vector3(-1000, -1000, -1000), equipIconPrefab.transform.rotation);
		
		// Starts at 100 so that a card whose type matches none of the armor branches counts as
		// intact. That card gets no broken overlay and keeps the prefab's sprite.
		int durEquip = 100;
		
		if(tmpCard.cardType == cardType.Armor_Belt)
		{
			equipIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load("src/GUI/armorIcon_belt", typeof(Sprite)) as Sprite;
			durEquip = equipmentBelt_Durability;
		}
		else if(tmpCard.cardType == cardType.Armor_Chest)
		{
			equipIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load("src/GUI/armorIcon_chest", typeof(Sprite)) as Sprite;
			durEquip = equipmentChest_Durability;
		}
		else if(tmpCard.cardType == cardType.Armor_Feet)
		{
			equipIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load("src/GUI/armorIcon_feet", typeof(Sprite)) as Sprite;
			durEquip = equipmentFeet_Durability;
		}
		else if(tmpCard.cardType == cardType.Armor_Hands)
		{
			equipIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load("src/GUI/armorIcon_hands", typeof(Sprite)) as Sprite;
			durEquip = equipmentHands_Durability;
		}
		else if(tmpCard.cardType == cardType.Armor_Head)
		{
			equipIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load("src/GUI/armorIcon_head", typeof(Sprite)) as Sprite;
			durEquip = equipmentHead_Durability;
		}
		else if(tmpCard.cardType == cardType.Armor_Pants)
		{
			equipIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load("src/GUI/armorIcon_pants", typeof(Sprite)) as Sprite;
			durEquip = equipmentPants_Durability;
		}
		
		// At 0 or below, for example a belt dropping from 10 to 0, a broken overlay is attached as
		// a child. It sits 0.1 closer in z, so it draws over the slot icon.
		if(durEquip < 1)
		{
			GameObject equipIcon2 = (GameObject)Instantiate(equipIconPrefab, new Vector3(-1000, -1000, -1000), equipIconPrefab.transform.rotation);
			equipIcon2.GetComponent<SpriteRenderer>().sprite = Resources.Load("src/GUI/armorIcon_broken", typeof(Sprite)) as Sprite;
			equipIcon2.transform.parent = equipIcon.transform;
			equipIcon2.transform.localPosition = new Vector3(0, 0, -0.1f);
		}
			

		
		// Hands the new icon to the AIcard only when lastAiCard exists, carries an AIcard
		// component, and that component already holds an equipIcon.
		if(setupScript.lastAiCard && setupScript.lastAiCard.GetComponent(typeof(AIcard)) && ((AIcard)setupScript.lastAiCard.GetComponent(typeof(AIcard))).equipIcon) ((AIcard)setupScript.lastAiCard.GetComponent(typeof(AIcard))).equipIcon = equipIcon;
		
		// The icon is parented to lastAiCard whether or not the hand-off above happened. The
		// offset is in that card's local space.
		equipIcon.transform.parent = setupScript.lastAiCard;
		equipIcon.transform.localPosition = new Vector3(160, -250, -0.5f);
		
		// Grows from zero to the prefab's scale over 0.5 s with an elastic ease.
		iTween.ScaleFrom(equipIcon, new Hashtable() { { "time", 0.5f }, { "scale", new Vector3(0,0,0) }, { "easetype", "easeOutElastic" } });
		
		// The broken sound waits a further 0.25 s while the hit sound plays at once. A missing
		// clip simply means no sound.
		if(durEquip < 1)
		{
			if(armorIconBrokenAudio)
			{
				yield return new WaitForSeconds(0.25f);
				PlaySoundInterface(armorIconBrokenAudio);
			}
		}
		else if(armorIconHitAudio) PlaySoundInterface(armorIconHitAudio);
	}
	
	/// <summary>
	/// Works all at once: it resets every equipment durability, saves it, and blesses all three
	/// skill cards in the same frame. The card objects pop in from 0.56 scale.
	/// </summary>
	public virtual void performDeathShrine()
	{
		((userInterface)GetComponent(typeof(userInterface))).resetNoCardsSelected();
		
		iTween.ScaleFrom( ((userInterface)GetComponent(typeof(userInterface))).card[0].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
		iTween.ScaleFrom( ((userInterface)GetComponent(typeof(userInterface))).card[1].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
		iTween.ScaleFrom( ((userInterface)GetComponent(typeof(userInterface))).card[2].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
		
		myStatus.getBlessing();
		shineHolyLight(playerToken.transform);
		
		equipmentBelt_Durability = 100;
		equipmentChest_Durability = 100;
		equipmentHands_Durability = 100;
		equipmentHead_Durability = 100;
		equipmentFeet_Durability = 100;
		equipmentPants_Durability = 100;
		equipmentWeapon_Durability = 100;
		
		PlayerPrefs.SetInt("belt_durability", equipmentBelt_Durability);
		PlayerPrefs.SetInt("chest_durability", equipmentChest_Durability);
		PlayerPrefs.SetInt("hands_durability", equipmentHands_Durability);
		PlayerPrefs.SetInt("head_durability", equipmentHead_Durability);
		PlayerPrefs.SetInt("feet_durability", equipmentFeet_Durability);
		PlayerPrefs.SetInt("pants_durability", equipmentPants_Durability);
		PlayerPrefs.SetInt("weapon_durability", equipmentWeapon_Durability);
		

		((cardScript)GetComponent(typeof(cardScript))).uiCard[0].blessCard();
		((cardScript)GetComponent(typeof(cardScript))).uiCard[1].blessCard();
		((cardScript)GetComponent(typeof(cardScript))).uiCard[2].blessCard();
		
		// These are saved after blessCard, so the stored values are the post-blessing card
		// durabilities.
		PlayerPrefs.SetInt("skill1_durability", ((cardScript)GetComponent(typeof(cardScript))).uiCard[0].card.durability);
		PlayerPrefs.SetInt("skill2_durability", ((cardScript)GetComponent(typeof(cardScript))).uiCard[1].card.durability);
		PlayerPrefs.SetInt("skill3_durability", ((cardScript)GetComponent(typeof(cardScript))).uiCard[2].card.durability);
	}
	
	
	/// <summary>
	/// Performs the same reset as performDeathShrine but spaced out in time. After 1 s, each skill
	/// card is animated, blessed and saved with 0.5 s gaps, and getBlessing comes last, about 2.5 s
	/// in, instead of first.
	/// </summary>
	public virtual IEnumerator performBlessing()
	{
		((userInterface)GetComponent(typeof(userInterface))).resetNoCardsSelected();
		
		
		shineHolyLight(playerToken.transform);
		equipmentBelt_Durability = 100;
		equipmentChest_Durability = 100;
		equipmentHands_Durability = 100;
		equipmentHead_Durability = 100;
		equipmentFeet_Durability = 100;
		equipmentPants_Durability = 100;
		equipmentWeapon_Durability = 100;
		
		PlayerPrefs.SetInt("belt_durability", equipmentBelt_Durability);
		PlayerPrefs.SetInt("chest_durability", equipmentChest_Durability);
		PlayerPrefs.SetInt("hands_durability", equipmentHands_Durability);
		PlayerPrefs.SetInt("head_durability", equipmentHead_Durability);
		PlayerPrefs.SetInt("feet_durability", equipmentFeet_Durability);
		PlayerPrefs.SetInt("pants_durability", equipmentPants_Durability);
		PlayerPrefs.SetInt("weapon_durability", equipmentWeapon_Durability);
		
		yield return new WaitForSeconds(1.0f);
		
		iTween.ScaleFrom( ((userInterface)GetComponent(typeof(userInterface))).card[0].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
		((cardScript)GetComponent(typeof(cardScript))).uiCard[0].blessCard();
		PlayerPrefs.SetInt("skill1_durability", ((cardScript)GetComponent(typeof(cardScript))).uiCard[0].card.durability);
		yield return new WaitForSeconds(0.5f);
		
		iTween.ScaleFrom( ((userInterface)GetComponent(typeof(userInterface))).card[1].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
		((cardScript)GetComponent(typeof(cardScript))).uiCard[1].blessCard();
		PlayerPrefs.SetInt("skill2_durability", ((cardScript)GetComponent(typeof(cardScript))).uiCard[1].card.durability);
		yield return new WaitForSeconds(0.5f);
		
		iTween.ScaleFrom( ((userInterface)GetComponent(typeof(userInterface))).card[2].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
		((cardScript)GetComponent(typeof(cardScript))).uiCard[2].blessCard();
		PlayerPrefs.SetInt("skill3_durability", ((cardScript)GetComponent(typeof(cardScript))).uiCard[2].card.durability);
		yield return new WaitForSeconds(0.5f);
		
		myStatus.getBlessing();
	}

	/// <summary>
	/// The effect is parented to t so it follows the target, and it is removed after 6 s.
	/// </summary>
	public virtual void doBossEffect(Transform t)
	{
		GameObject fx = (GameObject)Instantiate(bossFX, t.position, bossFX.transform.rotation);
		fx.transform.parent = t;
		Destroy(fx, 6);
	}

	/// <summary>
	/// Uses the same pattern as doBossEffect with blessingFX; performDeathShrine and
	/// performBlessing call it on the player token.
	/// </summary>
	public virtual void shineHolyLight(Transform t)
	{
		GameObject fx = (GameObject)Instantiate(blessingFX, t.position, blessingFX.transform.rotation);
		fx.transform.parent = t;
		Destroy(fx, 6);
	}

	/// <summary>
	/// Changes only PlayerPrefs, not the in-memory fields. Slot indices go to -1, the empty marker
	/// that damageArmor checks, and every durability goes back to 100.
	/// </summary>
	public virtual void removeCurrentPlayerStatus()
	{
		PlayerPrefs.SetInt("skill1", 100);
		PlayerPrefs.SetInt("skill2", 100);
		PlayerPrefs.SetInt("skill3", 100);

		PlayerPrefs.SetInt("belt", -1);
		PlayerPrefs.SetInt("chest", -1);
		PlayerPrefs.SetInt("hands", -1);
		PlayerPrefs.SetInt("head", -1);
		PlayerPrefs.SetInt("feet", -1);
		PlayerPrefs.SetInt("pants", -1);
		PlayerPrefs.SetInt("weapon", -1);
		
		PlayerPrefs.SetInt("belt_durability", 100);
		PlayerPrefs.SetInt("chest_durability", 100);
		PlayerPrefs.SetInt("hands_durability", 100);
		PlayerPrefs.SetInt("head_durability", 100);
		PlayerPrefs.SetInt("feet_durability", 100);
		PlayerPrefs.SetInt("pants_durability", 100);
		PlayerPrefs.SetInt("weapon_durability", 100);
		

		PlayerPrefs.SetInt("skill1_durability", 100);
		PlayerPrefs.SetInt("skill2_durability", 100);
		PlayerPrefs.SetInt("skill3_durability", 100);
	}

	/// <summary>
	/// A throwaway object holds the sound at a world position. It is destroyed 0.15 s after the
	/// clip ends, which is after PlaySoundAt removes its own added AudioSource at 0.1 s.
	/// </summary>
	public virtual void PlaySoundAtLoc(AudioClip sound, Vector3 loc)
	{
		GameObject go = new GameObject("Temporary Sound Obj");
		go.transform.position = loc;
		PlaySoundAt(sound, go);
		Destroy(go, sound.length + 0.15f);
	}

	/// <summary>
	/// Parenting to Camera.main keeps the sound at the listener as the camera moves; this needs a
	/// camera tagged as main.
	/// </summary>
	public virtual void PlaySoundInterface(AudioClip sound)
	{
		GameObject go = new GameObject("Temporary Sound Obj");
		Vector3 loc = Camera.main.transform.position;
		
		go.transform.position = loc;
		go.transform.parent = Camera.main.transform;
		PlaySoundAt(sound, go);
		Destroy(go, sound.length + 0.15f);
	}

	/// <summary>
	/// An existing AudioSource is reused and kept, but its clip and settings are overwritten.
	/// Otherwise one is added and destroyed 0.1 s after the clip length. Linear rolloff gives full
	/// volume within 5 units, fading to silence at 20.
	/// </summary>
	public virtual void PlaySoundAt(AudioClip sound, GameObject gO)
	{
		bool isTempAudio = true;
		AudioSource aud = null;
		if(gO.GetComponent<AudioSource>() == null)
		{
			aud = gO.AddComponent<AudioSource>();
		}
		else
		{
			aud = gO.GetComponent<AudioSource>();
			isTempAudio = false;
		}
		
		aud.clip = sound;
		aud.volume = 1.0f;
		aud.pitch = 1.0f;
		aud.minDistance = 5.0f;
		aud.maxDistance = 20.0f;
		aud.rolloffMode = AudioRolloffMode.Linear;
		aud.Play();
		if(isTempAudio) Destroy(aud, sound.length + 0.1f);
	}
	
	/// <summary>
	/// This overload targets playerToken and runs the coroutine below.
	/// </summary>
	public virtual void positiveTraitHit()
	{
		StartCoroutine(positiveTraitHit(playerToken));
	}
	
	public virtual IEnumerator positiveTraitHit(GameObject go)
	{
		// The trait effect spawns only after the yield on checkTutorial resumes, so any tutorial
		// step comes first.
		yield return checkTutorial("tutorial_traits");
		
		GameObject fx = (GameObject)Instantiate(positiveTraitFX, go.transform.position, positiveTraitFX.transform.rotation);
		fx.transform.parent = go.transform;
		Destroy(fx, 4);
	}
	
	public virtual void negativeTraitHit()
	{
		StartCoroutine(negativeTraitHit(playerToken));
	}
	
	/// <summary>
	/// Mirrors positiveTraitHit with negativeTraitFX, using the same tutorial gate and a 4 s
	/// lifetime.
	/// </summary>
	public virtual IEnumerator negativeTraitHit(GameObject go)
	{
		yield return checkTutorial("tutorial_traits");
		
		GameObject fx = (GameObject)Instantiate(negativeTraitFX, go.transform.position, negativeTraitFX.transform.rotation);
		fx.transform.parent = go.transform;
		Destroy(fx, 4);
	}
}
