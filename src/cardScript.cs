/*
 * Builds a deck of skill indices at startup, deals skill cards into three UI slots, and queues
 * found loot, equipment, skill, bonus, flaw and gem cards into the lootInvGUIs component. Start
 * fills deck and caches lootScript, so dealing and picking depend on it having run first. Every
 * pick method writes into the loot arrays at the slot given by totalLootCardsFound and then
 * advances that counter. Random skill and equipment picks take a weighted level from cardLevel,
 * which reads "currentLevel" from PlayerPrefs and can start a playerScript coroutine on a rare
 * roll.
 */
using UnityEngine;
using System;

[System.Serializable]
public class cardScript : MonoBehaviour {

	private lootInvGUIs lootScript;

	/// <summary>
	/// Only the Length of these arrays is used here, to choose a card number; the cardInfo that is
	/// actually handed out comes from the matching *Levels array.
	/// </summary>
	public cardInfo[] skillCards, equip_BeltCards, equip_ChestCards, equip_FeetCards, equip_HandsCards, equip_HeadCards, equip_PantsCards, equip_WeaponCards;

	/// <summary>
	/// The index math in the pick methods expects five consecutive entries per card, one per level,
	/// so card c at level L sits at c*5 + (L-1).
	/// </summary>
	public cardInfo[] skillCardLevels, equip_BeltCardLevels, equip_ChestCardLevels, equip_FeetCardLevels, equip_HandsCardLevels, equip_HeadCardLevels, equip_PantsCardLevels, equip_WeaponCardLevels;
	public cardInfo[] characterBonusCards, characterFlawCards, lootCards, gemCard;

	[HideInInspector]
	public int[] skillIndexLevel1, skillIndexLevel2, skillIndexLevel3, skillIndexLevel4, skillIndexLevel5;
	
	public uiCardInfo[] uiCard;
	
	public uiCardInfo uiLootCard, uiEquipmentCard, CharacterInfoCards;
	
	public cardInfo[] enemySkillCards;
	
	/// <summary>
	/// When non-empty, this array is copied into deck instead of the default list of every skill
	/// index.
	/// </summary>
	public int[] unlockedDeck;
	
	/// <summary>
	/// One entry per UI slot, giving a position in deck rather than a skill index.
	/// </summary>
	public int[] playerStartingSkills;

	
	private int[] deck;


	
	/// <summary>
	/// Adds the bonus only to positive values, so lvlBonus(3, 2) is 5 while lvlBonus(0, 2) stays 0
	/// and negatives pass through unchanged.
	/// </summary>
	public static int lvlBonus(int val, int bonus) {
		if(val > 0) return val+bonus;
		else return val;
	}
	
	// Use this for initialization
	void Start () {
		int i;
		// Counts skills per level; each card's level must be between 1 and 5, because level-1
		// indexes this five-entry array.
		int[] skillCounter = new int[5];
		
		if ( unlockedDeck.Length == 0 ) {
			deck = new int[skillCardLevels.Length];
			for (i = 0; i < skillCardLevels.Length; i++) 
			{
				deck[i] = i;
				skillCounter[skillCardLevels[i].level-1] += 1;
			}	
			
			skillIndexLevel1 = new int[skillCounter[0]];
			skillIndexLevel2 = new int[skillCounter[1]];
			skillIndexLevel3 = new int[skillCounter[2]];
			skillIndexLevel4 = new int[skillCounter[3]];
			skillIndexLevel5 = new int[skillCounter[4]];
			
			// Each level list fills front to back at position Length minus the remaining count, so
			// three level-1 cards land at 3-3=0, then 3-2=1, then 3-1=2.
			for (i = 0; i < skillCardLevels.Length; i++) 
			{
				if ( skillCardLevels[i].level == 1 ) 
				{
					skillIndexLevel1[skillIndexLevel1.Length-skillCounter[0]] = i;
					skillCounter[0] = skillCounter[0]-1;
				} else if ( skillCardLevels[i].level == 2 ) 
				{
					skillIndexLevel2[skillIndexLevel2.Length-skillCounter[1]] = i;
					skillCounter[1] = skillCounter[1]-1;
				} else if ( skillCardLevels[i].level == 3 ) 
				{
					skillIndexLevel3[skillIndexLevel3.Length-skillCounter[2]] = i;
					skillCounter[2] = skillCounter[2]-1;
				} else if ( skillCardLevels[i].level == 4 ) 
				{
					skillIndexLevel4[skillIndexLevel4.Length-skillCounter[3]] = i;
					skillCounter[3] = skillCounter[3]-1;
				} else if ( skillCardLevels[i].level == 5 ) 
				{
					skillIndexLevel5[skillIndexLevel5.Length-skillCounter[4]] = i;
					skillCounter[4] = skillCounter[4]-1;
				}
			}

			
		} else {
			// In this branch the skillIndexLevel arrays are left unbuilt.
			deck = new int[unlockedDeck.Length];
			for (i = 0; i < unlockedDeck.Length; i++) 
			{
				deck[i] = unlockedDeck[i];
			}	
		}

		
		// Cached here for the pick methods and setCardFromLoot, which dereference it without a
		// check.
		lootScript = GetComponent<lootInvGUIs>();
		GetComponent<playerScript>().buildEquipmentBonus();

		
		GetComponent<playerScript>().setPlayerTurn();
	}

	
	/// <summary>
	/// Requires at least three uiCard entries; each slot is cleared to -1 before being dealt.
	/// </summary>
	public void dealNewHand() {
		uiCard[0].cardIndexNum = -1;
		uiCard[1].cardIndexNum = -1;
		uiCard[2].cardIndexNum = -1;
		
		dealCard(0);
		dealCard(1);
		dealCard(2);
	}


	public void dealNewCard(int cardNum) {
		uiCard[cardNum].cardIndexNum = -1;
		dealCard(cardNum);
	}
	
	public void dealCard(int cardNum) {
		// Not random: slot cardNum always receives deck[playerStartingSkills[cardNum]]. The stored
		// durability key is 1-based, so slot 0 reads "skill1_durability".
		uiCard[cardNum].cardIndexNum = deck[playerStartingSkills[cardNum]];
		if ( PlayerPrefs.HasKey("skill"+(cardNum+1)+"_durability") ) {
			if ( PlayerPrefs.GetInt("skill"+(cardNum+1)+"_durability") > -1 ) {
				uiCard[cardNum].setCard(skillCardLevels[deck[playerStartingSkills[cardNum]]], PlayerPrefs.GetInt("skill"+(cardNum+1)+"_durability"));
				return;
			}
		}
		// Reached when no durability is stored or the stored value is below zero, in which case
		// setCard is called without a durability.
		uiCard[cardNum].setCard(skillCardLevels[deck[playerStartingSkills[cardNum]]]);
	}


	public void setCardFromLoot(int cardIndex) {
		// lootIndex holds the skill's index in skillCardLevels, as pickSkillCard stores it.
		uiCard[cardIndex].cardIndexNum = lootScript.lootIndex;
		uiCard[cardIndex].setCard(skillCardLevels[lootScript.lootIndex]);
	}


	public void pickRandomLoot() {
		pickLootCard(-1);
	}
	
	public void pickLootCard(int a) {
		// Random.Range with ints excludes the upper bound, so any lootCards entry can be chosen.
		// Unlike the other picks, this one does not record lootCardIndex or lootIndex.
		if ( a < 0 ) a = UnityEngine.Random.Range(0, lootCards.Length);
		
		lootScript.lootCardType[lootScript.totalLootCardsFound] = lootCards[a];
		lootScript.totalLootCardsFound+= 1;
	}

	
	public void pickRandomEquipment() {
		pickEquipmentCard(-1,-1);
	}
	
	public void pickEquipmentCard(int a, int b) {
		// A category from 0 to 6; any value of 6 or more falls through to weapons.
		if ( a < 0 ) a = UnityEngine.Random.Range(0, 7);
		
		if ( a == 0 ) {
			// With 4 belt cards, a rolled card 2 and cardLevel 3, b is 2*5+2=12. A b passed in by
			// the caller is used as a raw index into the level array.
			if ( b < 0 ) b = UnityEngine.Random.Range(0, equip_BeltCards.Length)*5 + (cardLevel()-1);
			lootScript.lootCardType[lootScript.totalLootCardsFound] = equip_BeltCardLevels[b];
		} else if ( a == 1 ) {
			if ( b < 0 ) b = UnityEngine.Random.Range(0, equip_ChestCards.Length)*5 + (cardLevel()-1);
			lootScript.lootCardType[lootScript.totalLootCardsFound] = equip_ChestCardLevels[b];
		} else if ( a == 2 ) {
			if ( b < 0 ) b = UnityEngine.Random.Range(0, equip_FeetCards.Length)*5 + (cardLevel()-1);
			lootScript.lootCardType[lootScript.totalLootCardsFound] = equip_FeetCardLevels[b];
		} else if ( a == 3 ) {
			if ( b < 0 ) b = UnityEngine.Random.Range(0, equip_HandsCards.Length)*5 + (cardLevel()-1);
			lootScript.lootCardType[lootScript.totalLootCardsFound] = equip_HandsCardLevels[b];
		} else if ( a == 4 ) {
			if ( b < 0 ) b = UnityEngine.Random.Range(0, equip_HeadCards.Length)*5 + (cardLevel()-1);
			lootScript.lootCardType[lootScript.totalLootCardsFound] = equip_HeadCardLevels[b];
		} else if ( a == 5 ) {
			if ( b < 0 ) b = UnityEngine.Random.Range(0, equip_PantsCards.Length)*5 + (cardLevel()-1);
			lootScript.lootCardType[lootScript.totalLootCardsFound] = equip_PantsCardLevels[b];
		} else {
			if ( b < 0 ) b = UnityEngine.Random.Range(0, equip_WeaponCards.Length)*5 + (cardLevel()-1);
			lootScript.lootCardType[lootScript.totalLootCardsFound] = equip_WeaponCardLevels[b];
		}
		
		// Stores the level-array index so the exact card and level can be found later.
		lootScript.lootCardIndex[lootScript.totalLootCardsFound] = b;
		lootScript.totalLootCardsFound+= 1;
	}
	
	
	
	public void pickRandomSkill() {
		pickSkillCard(-1);
	}
	
	public void pickSkillCard(int a) {		
		// For example, card 1 rolled at level 1 gives 1*5+0=5. lootIndex is kept so
		// setCardFromLoot can place this skill.
		if ( a < 0 ) a = UnityEngine.Random.Range(0, skillCards.Length)*5 + (cardLevel()-1);

		lootScript.lootCardType[lootScript.totalLootCardsFound] = skillCardLevels[a];
		lootScript.lootCardIndex[lootScript.totalLootCardsFound] = a;
		lootScript.totalLootCardsFound+= 1;
		lootScript.lootIndex = a;
	}
	
	
	
	public void pickRandomBonus() {
		pickBonusCard(-1);
	}
	
	public void pickBonusCard(int a) {		
		// Bonus and flaw cards have no levels, so the index is used directly.
		if ( a < 0 ) a = UnityEngine.Random.Range(0, characterBonusCards.Length);

		lootScript.lootCardType[lootScript.totalLootCardsFound] = characterBonusCards[a];
		lootScript.lootCardIndex[lootScript.totalLootCardsFound] = a;
		lootScript.totalLootCardsFound+= 1;
		lootScript.lootIndex = a;
	}
	
	
	
	public void pickRandomFlaw() {
		pickFlawCard(-1);
	}
	
	public void pickFlawCard(int a) {		
		if ( a < 0 ) a = UnityEngine.Random.Range(0, characterFlawCards.Length);

		lootScript.lootCardType[lootScript.totalLootCardsFound] = characterFlawCards[a];
		lootScript.lootCardIndex[lootScript.totalLootCardsFound] = a;
		lootScript.totalLootCardsFound+= 1;
		lootScript.lootIndex = a;
	}
		
	
	public void pickGemCard() {
		// There is always a single gem entry, at index 0.
		lootScript.lootCardType[lootScript.totalLootCardsFound] = gemCard[0];
		lootScript.lootCardIndex[lootScript.totalLootCardsFound] = 0;
		lootScript.totalLootCardsFound+= 1;
		lootScript.lootIndex = 0;
	}

	/// <summary>
	/// The tier weights are percentages that add up to 100. Levels 1–7 can only yield cards of
	/// level 1–3, levels 8–14 yield 2–4, and every other value yields 3–5. That includes 0, which
	/// GetInt returns when the key is missing.
	/// </summary>
	public int cardLevel() {
		int a;
		int currentLevel = PlayerPrefs.GetInt("currentLevel");
		
		int lv1 = 0;
		int lv2 = 0;
		int lv3 = 0;
		int lv4 = 0;
		int lv5 = 0;
		
		if ( currentLevel == 1 ) {
			lv1 = 50;
			lv2 = 30;
			lv3 = 20;
		} else if ( currentLevel == 2 ) {
			lv1 = 45;
			lv2 = 30;
			lv3 = 25;
		} else if ( currentLevel == 3 ) {
			lv1 = 40;
			lv2 = 30;
			lv3 = 30;
		} else if ( currentLevel == 4 ) {
			lv1 = 35;
			lv2 = 30;
			lv3 = 35;
		} else if ( currentLevel == 5 ) {
			lv1 = 30;
			lv2 = 30;
			lv3 = 40;
		} else if ( currentLevel == 6 ) {
			lv1 = 25;
			lv2 = 30;
			lv3 = 45;
		} else if ( currentLevel == 7 ) {
			lv1 = 20;
			lv2 = 30;
			lv3 = 50;

		} else if ( currentLevel == 8 ) {
			lv2 = 50;
			lv3 = 30;
			lv4 = 20;
		} else if ( currentLevel == 9 ) {
			lv2 = 45;
			lv3 = 30;
			lv4 = 25;
		} else if ( currentLevel == 10 ) {
			lv2 = 40;
			lv3 = 30;
			lv4 = 30;
		} else if ( currentLevel == 11 ) {
			lv2 = 35;
			lv3 = 30;
			lv4 = 35;
		} else if ( currentLevel == 12 ) {
			lv2 = 30;
			lv3 = 30;
			lv4 = 40;
		} else if ( currentLevel == 13 ) {
			lv2 = 25;
			lv3 = 30;
			lv4 = 45;
		} else if ( currentLevel == 14 ) {
			lv2 = 20;
			lv3 = 30;
			lv4 = 50;

		} else if ( currentLevel == 15 ) {
			lv3 = 50;
			lv4 = 30;
			lv5 = 20;
		} else if ( currentLevel == 16 ) {
			lv3 = 45;
			lv4 = 30;
			lv5 = 25;
		} else if ( currentLevel == 17 ) {
			lv3 = 40;
			lv4 = 30;
			lv5 = 30;
		} else if ( currentLevel == 18 ) {
			lv3 = 35;
			lv4 = 30;
			lv5 = 35;
		} else if ( currentLevel == 19 ) {
			lv3 = 30;
			lv4 = 30;
			lv5 = 40;
		} else if ( currentLevel == 20 ) {
			lv3 = 25;
			lv4 = 30;
			lv5 = 45;
		} else {
			lv3 = 20;
			lv4 = 30;
			lv5 = 50;
		}
		
		// The roll is 1 to 100. For currentLevel 1 with weights 50/30/20, a roll of 60 is above 50
		// and at most 80, so it gives level 2.
		int rnd = UnityEngine.Random.Range(1, 101);
		if ( rnd <= lv1 ) a = 1;
		else if ( rnd <= lv1+lv2 ) a = 2;
		else if ( rnd <= lv1+lv2+lv3 ) a = 3;
		else if ( rnd <= lv1+lv2+lv3+lv4 ) a = 4;
		else a = 5;
		
		// A roll of the highest level in the current tier starts the doMoment coroutine and, where
		// Everyplay is supported, sets event metadata. Every random skill or equipment pick can
		// therefore trigger it.
		if ( currentLevel > 0 && currentLevel < 8 && a == 3 ) {
			StartCoroutine(GetComponent<playerScript>().doMoment());
			
			if ( Everyplay.IsSupported() )
				Everyplay.SetMetadata("event", "找到了稀有卡牌");
		} else if ( currentLevel > 0 && currentLevel < 15 && a == 4 ) {
			StartCoroutine(GetComponent<playerScript>().doMoment());
		
			if ( Everyplay.IsSupported() )
				Everyplay.SetMetadata("event", "找到了稀有卡牌");
		} else if ( ( currentLevel > 14 || currentLevel < 1 ) && a == 5 ) {
			StartCoroutine(GetComponent<playerScript>().doMoment());
		
			if ( Everyplay.IsSupported() )
				Everyplay.SetMetadata("event", "找到了稀有卡牌");
		}		
		return a;
	}

	
	
}
