/*
 * Resolves one card cast, by the player or an enemy, as a coroutine, working on the shared grid in
 * randomLvl.map (isOccupied, hasAI, aoe, trap, tokenObj), on playerPos and on the object groups
 * held by setupScript. It first picks the card, spends wear and mana and rolls to hit, and it
 * stops there on a miss. It then sums direct damage from the card, equipment and traits. With a
 * target, it applies damage, healing, conditions, conversion, teleports and push or pull to that
 * target. With no target, it spawns a minion or moves the caster. Last, it lays area tiles, traps
 * and a possible shark appearance around lastClearedPos, runs a final death check and saves the
 * target's state. Movement steps wait for their tweens before trap checks run, and a random
 * teleport rewrites lastClearedPos, so the later area and trap steps centre on the landing tile.
 */
using System.Collections;
using UnityEngine;

public partial class playerScript : MonoBehaviour {
	
	/// <summary>
	/// lastClearedPos is the tile the cast lands on and target may be null. skillActive is the
	/// caster. enemyActionChoice indexes enemySkillCards and is used only when the caster is not
	/// playerToken. The method yields on several waits, so it must be started with StartCoroutine
	/// or yielded by another coroutine.
	/// </summary>
	public IEnumerator castCard(Vector3 lastClearedPos, GameObject target, GameObject skillActive, int enemyActionChoice)
	{
		// Scratch reference reused for every object this method instantiates. The area-of-effect
		// dissolve near the end reads whichever object was assigned to it last.
		GameObject obj = null;
		
		// Grid cell of the target, or of the caster when there is no target, used later as the
		// line-of-sight origin for bursts larger than 1. It stays (0,0) when both are null.
		var mousePos = Vector2.zero;
		
		// Rounds world x and z to whole tiles. A target at (3.6, 0, 7.2) gives (4, 7).
		if (target) mousePos = new Vector2(Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z));
		else if (skillActive) mousePos = new Vector2(Mathf.RoundToInt(skillActive.transform.position.x), Mathf.RoundToInt(skillActive.transform.position.z));
		
		// When the caster is playerToken, the card comes from the player's current UI slot. Any
		// other caster, null included, takes its card from enemySkillCards.
		cardInfo skillCard = null;
		if(skillActive == playerToken) {
			skillCard = this.GetComponent<cardScript>().uiCard[currentCard].card;
			// Wear is applied before the durability is saved, so the stored value already includes
			// this cast. For currentCard 0 the key is "skill1_durability".
			this.GetComponent<cardScript>().uiCard[currentCard].applyWear();
			PlayerPrefs.SetInt("skill" + (currentCard + 1).ToString() + "_durability", this.GetComponent<cardScript>().uiCard[currentCard].card.durability);
		}
		else skillCard = this.GetComponent<cardScript>().enemySkillCards[enemyActionChoice];
		
		//deduct mana cost for spells
		if(skillCard.mana > 0 && skillActive != null)
		{
			// Mana is spent before the hit roll below, so a missed cast still costs it. A null
			// caster skips the cost.
			skillActive.GetComponent<charStatus>().mana -= skillCard.mana;
			skillActive.GetComponent<charStatus>().pushMana();
		}
		
		//roll to hit
		if(!skillHit(target, skillActive, skillCard))
		{
			//Disregard second action skill.
			if(skillActive && skillActive.GetComponent<AIbase>()) skillActive.GetComponent<AIbase>().skillHit = false;
			// A miss ends the coroutine before any sound, shake, damage or tile effect, and it
			// clears the caster AI's skillHit flag.
			yield break;
		}
		
		// Accumulators for equipment and trait extras. bonusDamageValue ends up holding the full
		// direct damage, because the card's own damage is added to it last.
		int healValue = 0;
		int bonusDamageValue = 0;
		int bonusManaValue = 0;
		
		int bonusNoMovesValue = 0;
		int bonusPushValue = 0;
		int bonusPullValue = 0;
		int bonusSkipTurnsValue = 0;
		
		// The sound plays at the cast tile, not at the target.
		if(skillCard.soundFX) PlaySoundAtLoc(skillCard.soundFX, lastClearedPos);
		
		// Each shake size maps to an intensity from 1 to 4. Any other value gives no shake.
		if(skillCard.cameraShake == cameraShakeSize.Small) StartCoroutine(this.GetComponent<userInterface>().doShake(1));
		else if(skillCard.cameraShake == cameraShakeSize.Medium) StartCoroutine(this.GetComponent<userInterface>().doShake(2));
		else if(skillCard.cameraShake == cameraShakeSize.Large) StartCoroutine(this.GetComponent<userInterface>().doShake(3));
		else if (skillCard.cameraShake == cameraShakeSize.SuperSized) StartCoroutine(this.GetComponent<userInterface>().doShake(4));
		
		// A target tagged "Swedish" waits for the tutorial check, then takes the tag opposite to
		// the caster's, so it joins the side the caster is not on. It loses its current AI target
		// and gets a conversion counter of 10.
		if (target && target.tag == "Swedish") {
			yield return checkTutorial("tutorial_wildLife");
			if (skillActive.tag == "Good")
				target.tag = "Evil";
			else
				target.tag = "Good";
			target.GetComponent<AIbase>().target = null;
			target.GetComponent<charStatus>().hasConverted = 10;
		}
		
		// Equipment and trait bonuses are gathered only when the card itself deals direct damage.
		// A card with zero direct damage gets no weapon conditions, heal, mana, push, pull or skip
		// bonuses either.
		if(skillCard.directDamage > 0)
		{
			// An equipment index of -1 means that slot is empty.
			if(skillActive == playerToken && equipmentWeapon > -1)
			{
				//if weapon type matches, apply bonus direct damage
				if (skillCard.skillType == cScript.equip_WeaponCardLevels[equipmentWeapon].skillType) {
					damageWeapon();
					bonusDamageValue += cScript.equip_WeaponCardLevels[equipmentWeapon].directDamage;
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].conditionBleeding != 0)	target.GetComponent<charStatus>().setBleeding(	cScript.equip_WeaponCardLevels[equipmentWeapon].conditionBleeding,		false);
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].conditionBlocking != 0)	target.GetComponent<charStatus>().setBlocking(	cScript.equip_WeaponCardLevels[equipmentWeapon].conditionBlocking,		false);
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].conditionBurning != 0)	target.GetComponent<charStatus>().setBurning(		cScript.equip_WeaponCardLevels[equipmentWeapon].conditionBurning,		false);
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].conditionCombatAdvantage != 0)	target.GetComponent<charStatus>().setCombatAdvantage(	cScript.equip_WeaponCardLevels[equipmentWeapon].conditionCombatAdvantage,	false);
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].conditionPoison != 0)	target.GetComponent<charStatus>().setPoison(		cScript.equip_WeaponCardLevels[equipmentWeapon].conditionPoison,		false);
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].conditionStun != 0)		target.GetComponent<charStatus>().setStun(		cScript.equip_WeaponCardLevels[equipmentWeapon].conditionStun,			false);
					
					// The weapon's heal, mana, noMoves, push, pull and skip values are assigned
					// here, not summed. They are added to the card's own values where those
					// effects are applied below.
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].healSelf != 0)	healValue = cScript.equip_WeaponCardLevels[equipmentWeapon].healSelf;
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].manaBoon != 0)	bonusManaValue = cScript.equip_WeaponCardLevels[equipmentWeapon].manaBoon;
					
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].noMoves != 0)	bonusNoMovesValue = cScript.equip_WeaponCardLevels[equipmentWeapon].noMoves;
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].push != 0)		bonusPushValue = cScript.equip_WeaponCardLevels[equipmentWeapon].push;
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].pull != 0)		bonusPullValue = cScript.equip_WeaponCardLevels[equipmentWeapon].pull;
					if(cScript.equip_WeaponCardLevels[equipmentWeapon].skipTurn != 0)	bonusSkipTurnsValue = cScript.equip_WeaponCardLevels[equipmentWeapon].skipTurn;
				}
			}
			// Armour pieces add their direct damage whatever the skill type is. For example, a
			// belt worth 1 and a head piece worth 2 add 3.
			if(skillActive == playerToken)
			{
				if (equipmentBelt > -1) bonusDamageValue += cScript.equip_BeltCardLevels[equipmentBelt].directDamage;
				if (equipmentChest > -1) bonusDamageValue += cScript.equip_ChestCardLevels[equipmentChest].directDamage;
				if (equipmentFeet > -1) bonusDamageValue += cScript.equip_FeetCardLevels[equipmentFeet].directDamage;
				if (equipmentHands > -1) bonusDamageValue += cScript.equip_HandsCardLevels[equipmentHands].directDamage;
				if (equipmentHead > -1) bonusDamageValue += cScript.equip_HeadCardLevels[equipmentHead].directDamage;
				if (equipmentPants > -1) bonusDamageValue += cScript.equip_PantsCardLevels[equipmentPants].directDamage;
			}
			// Positive trait 9 adds a flat 3 to melee skills and shows its speech bubble.
			if(posTrait == 9 && skillCard.skillType == skillType.Melee) {
				bonusDamageValue += 3;
				positiveTraitHit();
				myStatus.doSpeechBubble("trait_sword");
			}
			// The card's damage is added last. A card with 5, a matching weapon with 2 and a belt
			// with 1 give 8 before the critical roll and armour.
			bonusDamageValue += skillCard.directDamage;
		}
		
		// The heal goes to the caster whether or not there is a target, and the weapon heal is
		// added to the card's. A null caster here would fail on GetComponent.
		if (skillCard.healSelf + healValue > 0)
		{
			skillActive.GetComponent<charStatus>().addHealth(skillCard.healSelf + healValue);
		}
		
		//spawn particle effect at cast pos
		if(skillCard.skillParticleEffect)
		{
			// The effect is spawned just above the cast tile. It is parented to the target so it
			// follows it, except for the card titled "LORDS FINGER", trap-spawning cards and
			// teleporting cards. It is destroyed after 6 seconds either way.
			obj = skillCard.skillParticleEffect;
			obj = (GameObject)Instantiate(obj, new Vector3(lastClearedPos.x, lastClearedPos.y + 0.001f, lastClearedPos.z), obj.transform.rotation);
			if(skillCard.title != "LORDS FINGER" && target && !skillCard.spawnTrap.graphic && skillCard.teleport == teleportWhereType.Nowhere) obj.transform.parent = target.transform;
			
			Destroy(obj, 6);
		}
		
		if(target)
		{
			// The target's status component is cached for all the effects that follow.
			charStatus tempStatus = target.GetComponent<charStatus>();
			
			if(bonusDamageValue > 0)
			{
				//player casting at low health gets a chance of double damage
				if(skillActive == playerToken)
				{
					// The double-damage roll applies only to the player. The roll is 0 to 99. At
					// or below 20% health a hit needs below 10, otherwise below 5, and positive
					// trait 1 adds 10 to either threshold.
					int traitBonus = 0;
					int diceCheck3 = Random.Range(0, 100);
					if(posTrait == 1) traitBonus = 10;
					// Health is divided by maxHealth and the ratio is compared with 0.20.
					if(skillActive.GetComponent<charStatus>().health / skillActive.GetComponent<charStatus>().maxHealth <= 0.20f) {
						// The trait bubble shows only when the roll falls in the band the trait
						// added. Under the low-health rule, a roll of 12 hits only because of the
						// trait, so the bubble shows. A roll of 7 would hit anyway, so it does
						// not.
						if(diceCheck3 < 10 + traitBonus) {
							if (posTrait == 1 && diceCheck3 > 9) {
								positiveTraitHit();
								myStatus.doSpeechBubble("trait_eye");
							}
							// castMiss(-60) is called on the target, half a second passes, and
							// then the damage doubles.
							target.GetComponent<charStatus>().castMiss(-60);
							yield return new WaitForSeconds(0.5f);
							bonusDamageValue *= 2;
						}
					}
					else if(diceCheck3 < 5 + traitBonus) {
						if (posTrait == 1 && diceCheck3 > 4) {
							positiveTraitHit();
							myStatus.doSpeechBubble("trait_eye");
						}
						target.GetComponent<charStatus>().castMiss(-60);
						yield return new WaitForSeconds(0.5f);
						bonusDamageValue *= 2;
					}
				}
				
				// Only the player absorbs damage with armour. damageArmor receives a 1 to 6 roll
				// and returns the amount to subtract.
				int armorAbsorbed = 0;
				
				if(target == playerToken) {
					int diceCheck2 = Random.Range(1, 7);
					armorAbsorbed = damageArmor(diceCheck2);
				}
				bonusDamageValue -= armorAbsorbed;
				
				// The result is clamped at zero. For example, 8 damage with 3 absorbed leaves 5,
				// and 8 damage with 10 absorbed leaves 0, which subHealth still receives.
				if(bonusDamageValue < 0) bonusDamageValue = 0;
				
				tempStatus.subHealth(bonusDamageValue);
			}
			
			// The hit animation plays only on a target other than the caster, and only when damage
			// remains after armour.
			if(target && target != skillActive) {
				if(bonusDamageValue > 0) {
					//declare skill effect transform
					GameObject skillParticleObj;
					
					// The hit prefab is chosen by the card's shake size, with the plain hit
					// animation as the fallback.
					if (skillCard.cameraShake == cameraShakeSize.Small)
						skillParticleObj = (GameObject)Instantiate(charShake1Anim, Vector3.zero, charShake1Anim.transform.rotation);
					else if (skillCard.cameraShake == cameraShakeSize.Medium)
						skillParticleObj = (GameObject)Instantiate(charShake2Anim, Vector3.zero, charShake2Anim.transform.rotation);
					else if (skillCard.cameraShake == cameraShakeSize.Large)
						skillParticleObj = (GameObject)Instantiate(charShake3Anim, Vector3.zero, charShake3Anim.transform.rotation);
					else if (skillCard.cameraShake == cameraShakeSize.SuperSized)
						skillParticleObj = (GameObject)Instantiate(charShake4Anim, Vector3.zero, charShake4Anim.transform.rotation);
					else
						skillParticleObj = (GameObject)Instantiate(charHitAnim, Vector3.zero, charHitAnim.transform.rotation);
					
					// The hit object is placed at the target's origin, so its animation is
					// relative to the target.
					skillParticleObj.transform.parent = target.transform;
					skillParticleObj.transform.localPosition = Vector3.zero;
					
					int skillParticlePos = 0;
					// The children are copied into an array first, because reparenting them while
					// enumerating the transform would change the list being walked. Each of them
					// is then moved under the hit object, so its shake animation moves the whole
					// model.
					Transform[] skillParticleLocalTransform = new Transform[target.transform.childCount];
					foreach(Transform skillParticleEnumerator in target.transform)
					{
						skillParticleLocalTransform[skillParticlePos] = skillParticleEnumerator;
						skillParticlePos++;
					}
					for(int childIndex = 0; childIndex < skillParticleLocalTransform.Length; childIndex++) {
						skillParticleLocalTransform[childIndex].parent = skillParticleObj.transform;
					}
				}
			}
			
			// Heal-other and mana go to the target whether or not it is the caster. Mana adds the
			// weapon's bonus value, which stays 0 unless a matching weapon was used.
			if(skillCard.healOther != 0) tempStatus.addHealth(skillCard.healOther);
			if(skillCard.manaBoon + bonusManaValue != 0) tempStatus.addMana(skillCard.manaBoon + bonusManaValue);
			
			// Every setter's second argument is true only when the caster targets itself, and
			// false for any other target.
			if(target == skillActive) {
				if(skillCard.extraMoves > 0) tempStatus.addMoves(skillCard.extraMoves, true);
				
				if(skillCard.conditionBleeding != 0) tempStatus.setBleeding(		skillCard.conditionBleeding,		true);
				if(skillCard.conditionBlocking != 0) tempStatus.setBlocking(		skillCard.conditionBlocking,		true);
				if(skillCard.conditionBurning != 0) tempStatus.setBurning(			skillCard.conditionBurning,			true);
				if(skillCard.conditionCombatAdvantage != 0) tempStatus.setCombatAdvantage(skillCard.conditionCombatAdvantage,	true);
				if(skillCard.conditionPoison != 0) tempStatus.setPoison(			skillCard.conditionPoison,			true);
				if(skillCard.conditionStun != 0) tempStatus.setStun(				skillCard.conditionStun,			true);
				
				// The weapon's noMoves and skip values are added only here and in the branch
				// below. The call is skipped when the sum is zero.
				if(skillCard.noMoves + bonusNoMovesValue != 0) tempStatus.setNoMoves(skillCard.noMoves + bonusNoMovesValue, true);
				if(skillCard.skipTurn + bonusSkipTurnsValue != 0) tempStatus.setSkipTurn(skillCard.skipTurn + bonusSkipTurnsValue, true);
			}
			else {
				if(skillCard.extraMoves > 0) tempStatus.addMoves(skillCard.extraMoves, false);
				
				if(skillCard.conditionBleeding != 0) tempStatus.setBleeding(		skillCard.conditionBleeding,		false);
				if(skillCard.conditionBlocking != 0) tempStatus.setBlocking(		skillCard.conditionBlocking,		false);
				if(skillCard.conditionBurning != 0) tempStatus.setBurning(			skillCard.conditionBurning,			false);
				if(skillCard.conditionCombatAdvantage != 0) tempStatus.setCombatAdvantage(skillCard.conditionCombatAdvantage,	false);
				if(skillCard.conditionPoison != 0) tempStatus.setPoison(			skillCard.conditionPoison,			false);
				if(skillCard.conditionStun != 0) tempStatus.setStun(				skillCard.conditionStun,			false);
				
				if(skillCard.noMoves + bonusNoMovesValue != 0) tempStatus.setNoMoves(skillCard.noMoves + bonusNoMovesValue, false);
				if(skillCard.skipTurn + bonusSkipTurnsValue != 0) tempStatus.setSkipTurn(skillCard.skipTurn + bonusSkipTurnsValue, false);
			}
			
			// This runs after the conditions above, so it also clears any condition this same card
			// just applied. It then starts checkTags on the status.
			if(skillCard.removeAllConditions)
			{
				tempStatus.stopBleeding();
				tempStatus.stopBlocking();
				tempStatus.stopBurning();
				tempStatus.stopCombatAdvantage();
				tempStatus.stopPoison();
				tempStatus.stopStun();
				tempStatus.stopNoMoves();
				tempStatus.stopSkipTurn();
				StartCoroutine(tempStatus.checkTags());
			}
			
			// Conversion always tags the target "Good", whatever the caster's side. It stores the
			// card's duration, attaches a halo effect to the target and clears its AI target.
			if(skillCard.convertEnemy > 0)
			{
				tempStatus.hasConverted = skillCard.convertEnemy;
				tempStatus.convertHaloPfx = (GameObject)Instantiate(setupScript.convertHaloPfx, target.transform.position, setupScript.convertHaloPfx.transform.rotation);
				tempStatus.convertHaloPfx.transform.parent = target.transform;
				target.tag = "Good";
				target.GetComponent<AIbase>().target = null;
			}
			
			// Sends the target to a random free tile. The card's particle effect is spawned at the
			// target's current position.
			if(skillCard.teleport == teleportWhereType.RandomTile)
			{
				obj = skillCard.skillParticleEffect;
				
				//at target pos
				obj = (GameObject)Instantiate(obj, new Vector3(target.transform.position.x, target.transform.position.y - 0.001f, target.transform.position.z), obj.transform.rotation);
				Destroy(obj, 6);
				
				//hide target
				Renderer[] renderArray_WhirlyStep1 = target.GetComponentsInChildren<Renderer>();
				for(int whirlyReturn1 = 0; whirlyReturn1 < renderArray_WhirlyStep1.Length; whirlyReturn1++)
				{
					renderArray_WhirlyStep1[whirlyReturn1].enabled = false;
					if(renderArray_WhirlyStep1[whirlyReturn1].gameObject.GetComponent<FS_ShadowSimple>()) renderArray_WhirlyStep1[whirlyReturn1].gameObject.GetComponent<FS_ShadowSimple>().enabled = false;
				}
				
				//pick a free tile in the target's room, or the player's room, or next to the player
				Vector3 teleportPos = target.transform.position;
				int teleportX = 0;
				int teleportZ = 0;
				// RoomID minus 1 indexes rooms, so a RoomID of 0 gives -1, meaning the target is
				// outside any room. The loop then falls back to the player's room, and if the
				// player is also outside a room, to the 3x3 block around the player.
				int roomIndex = randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].RoomID - 1;
				// This makes at most 100 attempts. If none succeeds, teleportPos stays at the target's
				// own position, so the target tweens in place and the map flags are left
				// unchanged.
				for (int index = 0; index < 100; index++) {
					if (roomIndex < 0) roomIndex = randomLvl.map[Mathf.RoundToInt(playerToken.transform.position.x), Mathf.RoundToInt(playerToken.transform.position.z)].RoomID - 1;
					if (roomIndex > -1) {
						// Random.Range with ints excludes the upper bound. For a room with x=4 and
						// width=5, the range (4, 8) yields 4 to 7.
						teleportX = UnityEngine.Random.Range(randomLvl.rooms[roomIndex].x, randomLvl.rooms[roomIndex].x + randomLvl.rooms[roomIndex].width - 1);
						teleportZ = UnityEngine.Random.Range(randomLvl.rooms[roomIndex].y, randomLvl.rooms[roomIndex].y + randomLvl.rooms[roomIndex].height - 1);
					} else {
						// The range (px-1, px+2) gives px-1, px or px+1, which is the square
						// around the player.
						teleportX = UnityEngine.Random.Range(Mathf.RoundToInt(playerToken.transform.position.x) - 1, Mathf.RoundToInt(playerToken.transform.position.x) + 2);
						teleportZ = UnityEngine.Random.Range(Mathf.RoundToInt(playerToken.transform.position.z) - 1, Mathf.RoundToInt(playerToken.transform.position.z) + 2);
					}
					// The tile must be free, have no AI, be revealed and not lie on the perimeter.
					// The player's own tile is rejected by continue, and that still uses up one of
					// the attempts.
					if (!randomLvl.map[teleportX, teleportZ].isOccupied && !randomLvl.map[teleportX, teleportZ].hasAI && randomLvl.map[teleportX, teleportZ].isRevealed && !randomLvl.map[teleportX, teleportZ].isPerimeter) {
						if (teleportX == Mathf.RoundToInt(playerToken.transform.position.x) && teleportZ == Mathf.RoundToInt(playerToken.transform.position.z)) continue;
						
						// The old tile is cleared and the new tile is claimed before the tween
						// starts. hasAI is set only for a target that is not the player.
						randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].isOccupied = false;
						randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].hasAI = false;
						if(target != playerToken) randomLvl.map[teleportX, teleportZ].hasAI = true;
						randomLvl.map[teleportX, teleportZ].isOccupied = true;
						
						teleportPos.x = teleportX;
						teleportPos.z = teleportZ;
						// lastClearedPos is moved to the landing tile, so the area and trap steps
						// later in this method centre there.
						lastClearedPos = teleportPos;
						break;
					}
				}
				// The target has not moved yet, so this reactivates any token object on the tile
				// being vacated.
				if(randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].tokenObj) randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].tokenObj.SetActive(true);
				// The target tweens for 0.55 seconds at its own height, and the coroutine waits
				// the same time.
				iTween.MoveTo(target, new Vector3(teleportPos.x, target.transform.position.y, teleportPos.z), 0.55f);
				
				yield return new WaitForSeconds(0.55f);
				
				// Snaps x and z exactly onto the chosen tile, so the tween never leaves a
				// fractional position that later RoundToInt lookups would misread.
				Vector3 snappedPos = target.transform.position;
				snappedPos.x = teleportPos.x;
				snappedPos.z = teleportPos.z;
				target.transform.position = snappedPos;
				
				// && binds tighter than ||, so this reads as (a potion cast by the player) or (the
				// target is the player). playerPos.y holds the grid z.
				if (skillCard.skillType == skillType.Potion && skillActive == playerToken || target == playerToken) {
					playerPos.x = teleportPos.x;
					playerPos.y = teleportPos.z;
				}
				
				//reappear target
				for(int whirlyReturn = 0; whirlyReturn < renderArray_WhirlyStep1.Length; whirlyReturn++)
				{
					// Each renderer is null-checked because it may have been destroyed during the
					// wait.
					if(renderArray_WhirlyStep1[whirlyReturn]) renderArray_WhirlyStep1[whirlyReturn].enabled = true;
					if(renderArray_WhirlyStep1[whirlyReturn] && renderArray_WhirlyStep1[whirlyReturn].gameObject.GetComponent<FS_ShadowSimple>()) renderArray_WhirlyStep1[whirlyReturn].gameObject.GetComponent<FS_ShadowSimple>().enabled = true;
				}
			}
			else if(skillCard.teleport == teleportWhereType.SwapPlacesWithTarget)
			{
				// Swaps the caster and the target. An effect is spawned at each of their current
				// positions.
				obj = skillCard.skillParticleEffect;
				
				//at target pos
				obj = (GameObject)Instantiate(obj, new Vector3(target.transform.position.x, target.transform.position.y - 0.001f, target.transform.position.z), obj.transform.rotation);
				Destroy(obj, 6);
				
				//at cast pos
				GameObject obj2 = skillCard.skillParticleEffect;
				obj2 = (GameObject)Instantiate(obj2, new Vector3(skillActive.transform.position.x, skillActive.transform.position.y - 0.001f, skillActive.transform.position.z), obj2.transform.rotation);
				Destroy(obj2, 6);
				
				//disappear target
				Renderer[] renderArray_WhirlyStep1 = target.GetComponentsInChildren<Renderer>();
				for(int whirlyReturn1 = 0; whirlyReturn1 < renderArray_WhirlyStep1.Length; whirlyReturn1++)
				{
					renderArray_WhirlyStep1[whirlyReturn1].enabled = false;
					if(renderArray_WhirlyStep1[whirlyReturn1].gameObject.GetComponent<FS_ShadowSimple>()) renderArray_WhirlyStep1[whirlyReturn1].gameObject.GetComponent<FS_ShadowSimple>().enabled = false;
				}
				
				//disappear caster
				Renderer[] renderArray_WhirlyStep2 = skillActive.GetComponentsInChildren<Renderer>();
				for(int whirlyReturn2 = 0; whirlyReturn2 < renderArray_WhirlyStep2.Length; whirlyReturn2++)
				{
					renderArray_WhirlyStep2[whirlyReturn2].enabled = false;
					if(renderArray_WhirlyStep2[whirlyReturn2].gameObject.GetComponent<FS_ShadowSimple>()) renderArray_WhirlyStep2[whirlyReturn2].gameObject.GetComponent<FS_ShadowSimple>().enabled = false;
				}
				
				// Both start positions are captured before either tween begins, so each object
				// moves to the other's original spot over 0.55 seconds.
				Vector3 tempVectorTargetPos = target.transform.position;
				Vector3 tempVectorPos = skillActive.transform.position;
				iTween.MoveTo(target, tempVectorPos, 0.55f);
				iTween.MoveTo(skillActive, tempVectorTargetPos, 0.55f);
				
				yield return new WaitForSeconds(0.55f);
				
				Vector3 snappedPos = target.transform.position;
				// The target is snapped onto the caster's old tile.
				snappedPos.x = tempVectorPos.x;
				snappedPos.z = tempVectorPos.z;
				target.transform.position = snappedPos;
				
				//Reassign
				if(skillActive == playerToken) {
					// When the player cast the swap, it now stands on the target's old tile, so
					// playerPos is updated and that tile's hasAI is cleared. These lookups
					// truncate with (int) rather than rounding.
					playerPos.x = tempVectorTargetPos.x;
					playerPos.y = tempVectorTargetPos.z;
					randomLvl.map[(int)tempVectorTargetPos.x, (int)tempVectorTargetPos.z].hasAI = false;
				} else if(target == playerToken) {
					playerPos.x = tempVectorPos.x;
					playerPos.y = tempVectorPos.z;
					randomLvl.map[(int)tempVectorPos.x, (int)tempVectorPos.z].hasAI = false;
				}
				
				// The AI flag is set on whichever of the two new tiles holds a non-player.
				// isOccupied is left alone because both tiles stay filled.
				if(skillActive != playerToken) randomLvl.map[Mathf.RoundToInt(tempVectorTargetPos.x), Mathf.RoundToInt(tempVectorTargetPos.z)].hasAI = true;
				if(target != playerToken) randomLvl.map[Mathf.RoundToInt(tempVectorPos.x), Mathf.RoundToInt(tempVectorPos.z)].hasAI = true;
				
				//reappear target
				for(int whirlyReturn = 0; whirlyReturn < renderArray_WhirlyStep1.Length; whirlyReturn++)
				{
					// Renderers are null-checked before re-enabling, but the shadow lookup on the
					// next line reads each entry directly.
					if(renderArray_WhirlyStep1[whirlyReturn]) renderArray_WhirlyStep1[whirlyReturn].enabled = true;
					if(renderArray_WhirlyStep1[whirlyReturn].gameObject.GetComponent<FS_ShadowSimple>()) renderArray_WhirlyStep1[whirlyReturn].gameObject.GetComponent<FS_ShadowSimple>().enabled = true;
				}
				//reappear caster
				for(int whirlyReturn = 0; whirlyReturn < renderArray_WhirlyStep2.Length; whirlyReturn++)
				{
					if(renderArray_WhirlyStep2[whirlyReturn]) renderArray_WhirlyStep2[whirlyReturn].enabled = true;
					if(renderArray_WhirlyStep2[whirlyReturn].gameObject.GetComponent<FS_ShadowSimple>()) renderArray_WhirlyStep2[whirlyReturn].gameObject.GetComponent<FS_ShadowSimple>().enabled = true;
				}
			}
			
			// Push runs only on a target that is still alive. deltaPos points from the target to
			// the caster, and each step moves one tile against its sign on each axis, so a
			// diagonal offset pushes diagonally.
			if(tempStatus.health > 0 && skillCard.push + bonusPushValue > 0)
			{
				//push target away from caster
				var deltaPos = skillActive.transform.position - target.transform.position;
				int currentTilePusher = 0;
				var lastTile = target.transform.position;
				var newTile = Vector3.zero;
				
				// The step budget is push plus pull, weapon bonuses included. For example, caster
				// (5,5) and target (6,5) with push 2 try (7,5) and then (8,5).
				while(currentTilePusher < (skillCard.push + bonusPushValue + skillCard.pull + bonusPullValue))
				{
					if(Mathf.RoundToInt(deltaPos.x) > 0) lastTile.x -= 1;
					else if(Mathf.RoundToInt(deltaPos.x) < 0) lastTile.x += 1;
					if(Mathf.RoundToInt(deltaPos.z) > 0) lastTile.z -= 1;
					else if(Mathf.RoundToInt(deltaPos.z) < 0) lastTile.z += 1;
					
					// An occupied or perimeter tile stops the push without counting a step. If
					// caster and target share a tile, lastTile stays on the target's own occupied
					// tile and the push ends at once.
					if(randomLvl.map[Mathf.RoundToInt(lastTile.x), Mathf.RoundToInt(lastTile.z)].isOccupied == false && randomLvl.map[Mathf.RoundToInt(lastTile.x), Mathf.RoundToInt(lastTile.z)].isPerimeter == false) {
						newTile = lastTile;
						currentTilePusher++;
						// Entering an area-effect or trap tile counts the step and then stops the
						// push there.
						if(randomLvl.map[Mathf.RoundToInt(lastTile.x), Mathf.RoundToInt(lastTile.z)].aoe != null || randomLvl.map[Mathf.RoundToInt(lastTile.x), Mathf.RoundToInt(lastTile.z)].trap != null) {
							break;
						}
					} else {
						break;
					}
				}
				
				// With at least one step taken, the map flags move from the old tile to newTile.
				// The new tile gets both isOccupied and hasAI.
				if(currentTilePusher > 0)
				{
					randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].isOccupied = false;
					randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].hasAI = false;
					
					randomLvl.map[Mathf.RoundToInt(newTile.x), Mathf.RoundToInt(newTile.z)].isOccupied = true;
					randomLvl.map[Mathf.RoundToInt(newTile.x), Mathf.RoundToInt(newTile.z)].hasAI = true;
					
					if(randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].tokenObj) randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].tokenObj.SetActive(true);
					
					// The tween lasts 0.5 seconds per step plus 0.5. Two steps take 1.5 seconds,
					// and the wait adds 0.1 for 1.6.
					iTween.MoveTo(target, newTile, 0.5f * (currentTilePusher + 1));
					if(target == playerToken)
					{
						playerPos.x = newTile.x;
						playerPos.y = newTile.z;
					}
					
					yield return new WaitForSeconds((0.5f * (currentTilePusher + 1)) + 0.1f);
					
					//apply last tile trap
					if(target)
					{
						// applyTrap runs, and runs again while the target stands on a trap with
						// teleport > 0, so chained teleport traps resolve in turn. Each pass
						// re-checks the target, since a trap may destroy it.
						do
						{
							if(target) yield return StartCoroutine(applyTrap(target.transform));
						}
						while(target != null && randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].trap != null && randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].trap.teleport > 0);
					}
				}
			}
			else if (skillCard.pull + bonusPullValue > 0)
			{
				// For x, this tries the three columns beside and at the caster (d = -1, 0, 1) and
				// keeps the one nearest the target. Strict < means the first of any tie wins.
				int newVectorPosX = 0;
				int newVectorPosZ = 0;
				int newVectorPosDistance = 0;
				int newVectorPosLowestDistanceX = 100;
				int d = -1;
				while(d < 2)
				{
					newVectorPosDistance = Mathf.RoundToInt(skillActive.transform.position.x) + d - Mathf.RoundToInt(target.transform.position.x);
					
					if(Mathf.Abs(newVectorPosDistance) < newVectorPosLowestDistanceX)
					{
						newVectorPosLowestDistanceX = Mathf.Abs(newVectorPosDistance);
						// A column further away than the pull strength is replaced by moving the
						// target only that many tiles toward it. For example, caster x=2, target
						// x=8 and pull 3 give 8-3=5. With target x=4, the last column tried is 3,
						// next to the caster.
						if(newVectorPosLowestDistanceX > skillCard.pull + bonusPullValue) {
							if(newVectorPosDistance > 0) newVectorPosX = Mathf.RoundToInt(target.transform.position.x) + skillCard.pull + bonusPullValue;
							else newVectorPosX = Mathf.RoundToInt(target.transform.position.x) - (skillCard.pull + bonusPullValue);
						}
						else newVectorPosX = Mathf.RoundToInt(skillActive.transform.position.x) + d;
					}
					d++;
				}
				
				// The z axis repeats the same search. A target already in line with the caster
				// keeps its value, since the caster's own column has distance 0.
				int newVectorPosLowestDistanceZ = 100;
				d = -1;
				while(d < 2)
				{
					newVectorPosDistance = Mathf.RoundToInt(skillActive.transform.position.z) + d - Mathf.RoundToInt(target.transform.position.z);
					
					if(Mathf.Abs(newVectorPosDistance) < newVectorPosLowestDistanceZ)
					{
						newVectorPosLowestDistanceZ = Mathf.Abs(newVectorPosDistance);
						if(newVectorPosLowestDistanceZ > skillCard.pull + bonusPullValue) {
							if(newVectorPosDistance > 0) newVectorPosZ = Mathf.RoundToInt(target.transform.position.z) + skillCard.pull + bonusPullValue;
							else newVectorPosZ = Mathf.RoundToInt(target.transform.position.z) - (skillCard.pull + bonusPullValue);
						}
						else newVectorPosZ = Mathf.RoundToInt(skillActive.transform.position.z) + d;
					}
					d++;
				}
				
				//find boundaries
				int vBoundaryX1 = newVectorPosX;
				int vBoundaryX2 = (int)target.transform.position.x;
				int vBoundaryZ1 = newVectorPosZ;
				int vBoundaryZ2 = (int)target.transform.position.z;
				
				if(vBoundaryX1 > vBoundaryX2)
				{
					vBoundaryX1 = (int)target.transform.position.x;
					vBoundaryX2 = newVectorPosX;
				}
				
				if(vBoundaryZ1 > vBoundaryZ2)
				{
					vBoundaryZ1 = (int)target.transform.position.z;
					vBoundaryZ2 = newVectorPosZ;
				}
				
				//move collider to new location to check for blockers or AOE
				int tempPullArrayPos = 0;
				for(int newPullColliderBoundaryX = vBoundaryX1; newPullColliderBoundaryX < vBoundaryX2 + 1; newPullColliderBoundaryX++)
				{
					for(int newPullColliderBoundaryZ = vBoundaryZ1; newPullColliderBoundaryZ < vBoundaryZ2 + 1; newPullColliderBoundaryZ++)
					{
						// This caps placement at the maxPullCollider entries of pullColliderArray,
						// all of which the reset loop below returns.
						if(tempPullArrayPos < maxPullCollider)
						{
							// The target's own tile is skipped, so the ray from it never hits a
							// collider at its origin.
							if(newPullColliderBoundaryX == target.transform.position.x && newPullColliderBoundaryZ == target.transform.position.z) continue;
							else {
								pullColliderArray[tempPullArrayPos].transform.position = new Vector3(newPullColliderBoundaryX, 0, newPullColliderBoundaryZ);
								tempPullArrayPos++;
							}
						}
					}
				}
				
				//cast a ray from the target to that spot to find out stopping distance due to blockers or trap/AOE
				yield return new WaitForSeconds(0.1f);
				
				// RaycastAll gives no ordering guarantee, while the loop treats index 0 as the
				// nearest hit and index-1 as the previous tile, so the hits are sorted by distance.
				RaycastHit[] rayCastChecker = Physics.RaycastAll(target.transform.position, (new Vector3(newVectorPosX, 0, newVectorPosZ) - target.transform.position).normalized, 10.0f, pullLayerMask.value);
				System.Array.Sort(rayCastChecker, (a, b) => a.distance.CompareTo(b.distance));
				
				Debug.DrawLine(target.transform.position, new Vector3(newVectorPosX, 0, newVectorPosZ), Color.cyan, 100);
				
				// Walking the sorted hits, an occupied, AI, token or perimeter tile stops the
				// target on the previous hit tile, or on its own tile when the first hit is
				// blocked. A harmful area tile or any trap stops it on that tile. If no hit stops
				// it, the destination stays as computed.
				for(int rayNumber = 0; rayNumber < rayCastChecker.Length; rayNumber++)
				{
					aoe tempAOE = randomLvl.map[Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.x), Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.z)].aoe;
					
					if(randomLvl.map[Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.x), Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.z)].isOccupied || randomLvl.map[Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.x), Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.z)].hasAI || randomLvl.map[Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.x), Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.z)].tokenObj != null || randomLvl.map[Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.x), Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.z)].isPerimeter)
					{
						if(rayNumber == 0) {
							newVectorPosX = Mathf.RoundToInt(target.transform.position.x);
							newVectorPosZ = Mathf.RoundToInt(target.transform.position.z);
						}
						else
						{
							newVectorPosX = Mathf.RoundToInt(rayCastChecker[rayNumber - 1].transform.position.x);
							newVectorPosZ = Mathf.RoundToInt(rayCastChecker[rayNumber - 1].transform.position.z);
						}
						break;
					}
					else if((tempAOE != null && tempAOE.directDamage + tempAOE.manaDrain + tempAOE.noMoves + tempAOE.conditionBleeding + tempAOE.conditionBurning + tempAOE.conditionCombatAdvantage + tempAOE.conditionPoison + tempAOE.conditionStun > 0) || randomLvl.map[Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.x), Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.z)].trap != null)
					{
						newVectorPosX = Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.x);
						newVectorPosZ = Mathf.RoundToInt(rayCastChecker[rayNumber].transform.position.z);
						break;
					}
				}
				
				//move pull colliders back to default location
				for(int d2 = 0; d2 < maxPullCollider; d2++) pullColliderArray[d2].transform.position = new Vector3(0, 100, 0);
				
				// The tween duration uses the larger per-axis distance taken from the column
				// search, not the final stopping tile. A distance of 5 gives a 1.25-second tween
				// and a 1.35-second wait.
				if(newVectorPosLowestDistanceX > newVectorPosLowestDistanceZ) newVectorPosDistance = newVectorPosLowestDistanceX;
				else newVectorPosDistance = newVectorPosLowestDistanceZ;
				
				// The player is tracked through playerPos. Other targets move their hasAI flag
				// instead. isOccupied moves in both cases.
				if(target == playerToken)
				{
					playerPos.x = newVectorPosX;
					playerPos.y = newVectorPosZ;
				}
				else
				{
					randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].hasAI = false;
					randomLvl.map[newVectorPosX, newVectorPosZ].hasAI = true;
				}
				randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].isOccupied = false;
				randomLvl.map[newVectorPosX, newVectorPosZ].isOccupied = true;
				
				if(randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].tokenObj) randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].tokenObj.SetActive(true);
				
				// The hash tweens only x and z, so the target keeps its height.
				iTween.MoveTo(target, iTween.Hash("x", newVectorPosX, "z", newVectorPosZ, "time", 0.25f * newVectorPosDistance, "easeType", "easeInOutQuad"));
				yield return new WaitForSeconds(0.25f * newVectorPosDistance + 0.1f);
				
				//apply last tile trap
				if(target) {
					do
					{
						// Same chained trap resolution as after a push.
						if(target) yield return StartCoroutine(applyTrap(target.transform));
					}
					while(target != null && randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].trap != null && randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].trap.teleport > 0);
				}
			}
			
			// Death is checked after movement, because traps met on the way can kill. Enemies are
			// removed through the killEnemy coroutine with a 1-second delay.
			if(target && target.GetComponent<charStatus>().health < 1)
			{
				if(target == playerToken) killPlayer();
				else StartCoroutine(killEnemy(target.transform, 1.0f));
			}
		}
		else
		{
			//aoe and spawns
			if(skillCard.spawnAlly || skillCard.spawnEnemy)
			{
				// The token on the spawn tile is hidden before a minion is placed there.
				if(randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].tokenObj != null) randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].tokenObj.SetActive(false);
				
				if(skillCard.spawnAlly) obj = skillCard.spawnAlly;
				else obj = skillCard.spawnEnemy;
				
				// The minion is created at height 100 and brought onto the tile by the placeTiles
				// component added below.
				obj = (GameObject)Instantiate(obj, new Vector3(lastClearedPos.x, 100, lastClearedPos.z), obj.transform.rotation);
				obj.AddComponent<BoxCollider>();
				
				obj.GetComponent<BoxCollider>().size = new Vector3(1.0f, 0.5f, 1.0f);
				
				// Each caster owns one minion per skill slot: the player's current card, or the
				// enemy's last cast slot. A minion already in that slot is killed first, followed
				// by a half-second wait.
				int tempCurrentSlot = 0;
				if(skillActive == playerToken) tempCurrentSlot = currentCard;
				else tempCurrentSlot = skillActive.GetComponent<charStatus>().lastSkillSlotCasted;
				
				if(skillActive.GetComponent<charStatus>().spawnMinion[tempCurrentSlot] != null)
				{
					killEnemy(skillActive.GetComponent<charStatus>().spawnMinion[tempCurrentSlot].transform);
					yield return new WaitForSeconds(0.5f);
				}
				
				skillActive.GetComponent<charStatus>().spawnMinion[tempCurrentSlot] = obj;
				
				//add negative regen adjustment
				obj.GetComponent<charStatus>().characterAttributes.healthRegen -= 2;
				
				//define minion as such
				obj.GetComponent<charStatus>().isMinion = true;
				
				// The minion joins EnemyGroup, so the retargeting loop below also visits it. It
				// skips itself because its allegiance matches its own.
				obj.transform.parent = setupScript.EnemyGroup.transform;
				
				randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].isOccupied = true;
				randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].hasAI = true;
				
				// An audio component is added only if the prefab lacks one.
				if(obj.GetComponent<placeItemAudio>() == null)
				{
					obj.AddComponent<placeItemAudio>();
					obj.GetComponent<placeItemAudio>().setAudio(defaultItemPlacedAudio);
				}
				
				obj.AddComponent<placeTiles>();
				obj.GetComponent<placeTiles>().setReadyForPlacement(0);
				
				//set allegiance
				if(skillCard.spawnAlly) {
					obj.GetComponent<charStatus>().allegiance = AllegianceType.Good;
					obj.tag = "Good";
				}
				else {
					obj.GetComponent<charStatus>().allegiance = AllegianceType.Evil;
					obj.tag = "Evil";
				}
				
				// Placement starts only after the allegiance and tag are set.
				StartCoroutine(obj.GetComponent<placeTiles>().doPlacement());
				
				//set currently pursued target of enemies to the summoned monster
				int distanceCheckX = 0;
				int distanceCheckZ = 0;
				// Each opposing unit still on the board (y < 100) and alive defaults its target to
				// the player. It switches to the new minion when its current target lies within 25
				// tiles on both axes and the spawn tile is at least as close by Manhattan
				// distance.
				foreach(Transform AIenum in setupScript.EnemyGroup)
				{
					if(AIenum.GetComponent<charStatus>().allegiance != obj.GetComponent<charStatus>().allegiance)
					{
						//distance check
						if(AIenum.position.y < 100 && AIenum.GetComponent<charStatus>().health > 0)
						{
							if(AIenum.GetComponent<AIbase>().target == null) {
								AIenum.GetComponent<AIbase>().target = playerToken;
							}
							distanceCheckX = (int)Mathf.Abs(AIenum.position.x - AIenum.GetComponent<AIbase>().target.transform.position.x);
							distanceCheckZ = (int)Mathf.Abs(AIenum.position.z - AIenum.GetComponent<AIbase>().target.transform.position.z);
							
							if(distanceCheckX <= 25 && distanceCheckZ <= 25)
							{
								//if go is closer, change
								if(Mathf.Abs(lastClearedPos.x - AIenum.position.x) + Mathf.Abs(lastClearedPos.z - AIenum.position.z) <= distanceCheckX + distanceCheckZ)
								{
									AIenum.GetComponent<AIbase>().target = obj;
								}
							}
						}
					}
				}
			}
			else if(skillCard.teleport == teleportWhereType.TargetTile)
			{
				obj = skillCard.skillParticleEffect;
				
				//at cast pos
				obj = (GameObject)Instantiate(obj, new Vector3(skillActive.transform.position.x, skillActive.transform.position.y - 0.001f, skillActive.transform.position.z), obj.transform.rotation);
				Destroy(obj, 6);
				
				//disappear caster
				Renderer[] renderArray_WhirlyStep1 = skillActive.GetComponentsInChildren<Renderer>();
				for(int whirlyReturn1 = 0; whirlyReturn1 < renderArray_WhirlyStep1.Length; whirlyReturn1++)
				{
					renderArray_WhirlyStep1[whirlyReturn1].enabled = false;
					if(renderArray_WhirlyStep1[whirlyReturn1].gameObject.GetComponent<FS_ShadowSimple>()) renderArray_WhirlyStep1[whirlyReturn1].gameObject.GetComponent<FS_ShadowSimple>().enabled = false;
				}
				
				randomLvl.map[Mathf.RoundToInt(skillActive.transform.position.x), Mathf.RoundToInt(skillActive.transform.position.z)].isOccupied = false;
				randomLvl.map[Mathf.RoundToInt(skillActive.transform.position.x), Mathf.RoundToInt(skillActive.transform.position.z)].hasAI = false;
				iTween.MoveTo(skillActive, new Vector3(lastClearedPos.x, skillActive.transform.position.y, lastClearedPos.z), 0.55f);
				
				yield return new WaitForSeconds(0.55f);
				
				// Only a caster that is the player updates playerPos.
				if (skillActive == playerToken) {
					playerPos.x = lastClearedPos.x;
					playerPos.y = lastClearedPos.z;
				}
				
				//reappear caster
				for(int whirlyReturn = 0; whirlyReturn < renderArray_WhirlyStep1.Length; whirlyReturn++)
				{
					if(renderArray_WhirlyStep1[whirlyReturn]) renderArray_WhirlyStep1[whirlyReturn].enabled = true;
					if(renderArray_WhirlyStep1[whirlyReturn] && renderArray_WhirlyStep1[whirlyReturn].gameObject.GetComponent<FS_ShadowSimple>()) renderArray_WhirlyStep1[whirlyReturn].gameObject.GetComponent<FS_ShadowSimple>().enabled = true;
				}
			}
		}
		
		//spawn AOE tiles
		if(skillCard.areaOfEffect.burstSize > 0 || skillCard.areaOfEffect.blockerObject != null)
		{
			// These coordinates are declared outside the loops so the shark roll below can reuse
			// them.
			int AOEXCoord;
			int AOEZCoord;
			// The burst covers a square of side 2*burstSize+1 around the cast tile. Burst 1 at
			// (5,5) covers x and z from 4 to 6, nine tiles. A blocker with burst 0 covers only the
			// centre.
			for(AOEXCoord = Mathf.RoundToInt(lastClearedPos.x) - skillCard.areaOfEffect.burstSize; AOEXCoord < Mathf.RoundToInt(lastClearedPos.x) + skillCard.areaOfEffect.burstSize + 1; AOEXCoord++)
			{
				for(AOEZCoord = Mathf.RoundToInt(lastClearedPos.z) - skillCard.areaOfEffect.burstSize; AOEZCoord < Mathf.RoundToInt(lastClearedPos.z) + skillCard.areaOfEffect.burstSize + 1; AOEZCoord++)
				{
					// The centre may be excluded. Coordinates below 1 are skipped. Bursts larger
					// than 1 also drop tiles that fail line of sight from mousePos.
					if(skillCard.areaOfEffect.excludeBurstCenter && AOEXCoord == Mathf.RoundToInt(lastClearedPos.x) && AOEZCoord == Mathf.RoundToInt(lastClearedPos.z)) continue;
					else if(AOEXCoord < 1 || AOEZCoord < 1 || (skillCard.areaOfEffect.burstSize > 1 && !isLineOfSight(mousePos, new Vector2(AOEXCoord, AOEZCoord)))) continue;
					else
					{
						//clear shadow location on current aoe map
						if(randomLvl.map[AOEXCoord, AOEZCoord].aoe != null) {
							foreach(Transform clearAOE in setupScript.AOEGroup)
							{
								if(Mathf.RoundToInt(clearAOE.position.x) == AOEXCoord)
								{
									if(Mathf.RoundToInt(clearAOE.position.z) == AOEZCoord)
									{
										Destroy(clearAOE.gameObject, 0);
										break;
									}
								}
							}
						}
						
						// Area data is written only on revealed, non-perimeter tiles. The clearing
						// above happens regardless.
						if(!randomLvl.map[AOEXCoord, AOEZCoord].isPerimeter && randomLvl.map[AOEXCoord, AOEZCoord].isRevealed)
						{
							randomLvl.map[AOEXCoord, AOEZCoord].aoe = new aoe();
							randomLvl.map[AOEXCoord, AOEZCoord].aoe.setAOE(skillCard.areaOfEffect);
							
							//reduce duration by 1 if caster isn't player - do for trap too
							if(skillActive != playerToken) randomLvl.map[AOEXCoord, AOEZCoord].aoe.expiration--;
							
							//Spawn blocker
							if(skillCard.areaOfEffect.blockerObject != null && AOEXCoord == Mathf.RoundToInt(lastClearedPos.x) && AOEZCoord == Mathf.RoundToInt(lastClearedPos.z))
							{
								obj = skillCard.areaOfEffect.blockerObject;
								
								obj = (GameObject)Instantiate(obj, new Vector3(lastClearedPos.x, 100, lastClearedPos.z), obj.transform.rotation);
								randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].tokenObj = obj;
								obj.AddComponent<placeTiles>();
								obj.GetComponent<placeTiles>().setReadyForPlacement(0);
								StartCoroutine(obj.GetComponent<placeTiles>().doPlacement());
								obj.transform.parent = setupScript.AOEGroup;
								randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].isOccupied = true;
							}
							else
							{
								// With no effect graphic, an empty object is created and copied,
								// so the animation and position code below always has an object.
								if(randomLvl.map[AOEXCoord, AOEZCoord].aoe.effectGraphic == null) obj = new GameObject();
								else obj = randomLvl.map[AOEXCoord, AOEZCoord].aoe.effectGraphic;
								
								randomLvl.map[AOEXCoord, AOEZCoord].aoe.blockerObject = null;
								obj = (GameObject)Instantiate(obj, new Vector3(AOEXCoord, lastClearedPos.y - 0.01f, AOEZCoord), obj.transform.rotation);
								obj.transform.parent = setupScript.AOEGroup;
								
								//Spawn Tile animation
								if(!obj.animation) obj.AddComponent<Animation>();
								obj.animation.AddClip(spawnTrapAnim, "TagSpawn");
								obj.animation.Play("TagSpawn");
								
								//recheck the tile
								if(Mathf.RoundToInt(playerPos.x) == AOEXCoord && Mathf.RoundToInt(playerPos.y) == AOEZCoord)
								{
									StartCoroutine(applyAOE(playerToken.transform));
									delayPlayerAOEHit = true;
									
									//Check if player died
									if(myStatus.health < 1)
									{
										killPlayer();
										// This break leaves only the current z column. Other
										// columns of the burst are still processed.
										break;
									}
								}
								else {
									// The first on-board enemy (rounded y < 50) standing on this
									// tile is affected. A "Swedish"-tagged unit flips sides here
									// as it does for a direct target.
									foreach(Transform target2 in setupScript.EnemyGroup)
									{
										if(Mathf.RoundToInt(target2.position.y) < 50)
										{
											if(Mathf.RoundToInt(target2.position.x) == AOEXCoord)
											{
												if(Mathf.RoundToInt(target2.position.z) == AOEZCoord)
												{
													if(target2 && target2.tag == "Swedish" && skillActive) {
														if (skillActive.tag == "Good")
															target2.tag = "Evil";
														else
															target2.tag = "Good";
														target2.GetComponent<AIbase>().target = null;
														
														target2.GetComponent<charStatus>().hasConverted = 10;
													}
													
													StartCoroutine(applyAOE(target2));
													
													//Check if target died
													if(target2.GetComponent<charStatus>().health < 1)
													{
														killEnemy(target2);
													}
													break;
												}
											}
										}
									}
								}
							}
							
							//without caster and target, dissolve the AoE
							if(skillActive == null && target == null)
							{
								randomLvl.map[Mathf.RoundToInt(obj.transform.position.x), Mathf.RoundToInt(obj.transform.position.z)].aoe = null;
								StartCoroutine(destroyTrapWithAnim(obj.transform.gameObject, 1.5f));
							}
						}
					}
				}
			}
			
			//blood burst: chance to spawn the shark on a free tile inside the burst
			if(setupScript.moleShark && setupScript.moleShark.transform.position.y > 50 && skillCard.areaOfEffect.effectGraphic && skillCard.areaOfEffect.effectGraphic.name == "AoE_Blood")
			{
				int tempBloodRand = 3;
				// The chance is 1 in 3, or 1 in 2 when the blood burst itself deals no damage,
				// bleeding or combat advantage.
				if(skillCard.areaOfEffect.directDamage + skillCard.areaOfEffect.conditionBleeding + skillCard.areaOfEffect.conditionCombatAdvantage == 0) tempBloodRand = 2; // extra chance for Shark Spawn
				if(UnityEngine.Random.Range(0, tempBloodRand) == 0)
				{
					int tempBloodCheck = 0;
					while(tempBloodCheck < 4) {
						// Random tiles are drawn from the same square as the burst. The excluded
						// centre and line of sight are not applied.
						AOEXCoord = UnityEngine.Random.Range(Mathf.RoundToInt(lastClearedPos.x) - skillCard.areaOfEffect.burstSize, Mathf.RoundToInt(lastClearedPos.x) + skillCard.areaOfEffect.burstSize + 1);
						AOEZCoord = UnityEngine.Random.Range(Mathf.RoundToInt(lastClearedPos.z) - skillCard.areaOfEffect.burstSize, Mathf.RoundToInt(lastClearedPos.z) + skillCard.areaOfEffect.burstSize + 1);
						tempBloodCheck++;
						
						// The shark spawns only when it is parked above y 50, never on the player's
						// tile. Four tries are made, then it gives up.
						if(!randomLvl.map[AOEXCoord, AOEZCoord].isOccupied && !randomLvl.map[AOEXCoord, AOEZCoord].tokenObj && !randomLvl.map[AOEXCoord, AOEZCoord].isPerimeter && (AOEXCoord != playerPos.x || AOEZCoord != playerPos.y))
						{
							// The shark is placed below ground, claims the tile, drops its AI
							// target and gets a timer of 4.
							setupScript.moleShark.transform.position = new Vector3(AOEXCoord, -1.25f, AOEZCoord);
							randomLvl.map[AOEXCoord, AOEZCoord].isOccupied = true;
							randomLvl.map[AOEXCoord, AOEZCoord].hasAI = true;
							setupScript.moleShark.GetComponent<AIbase>().target = null;
							setupScript.moleShark.GetComponent<charStatus>().moleSharkTimer = 4;
							
							// The sequence runs a 1-second wait, the rumble sound, shake 5 and the
							// rumble effect, then 1.25 seconds, a 0.35-second rise to y 0, the
							// entry effect, 0.25 seconds and the entry sound, then 1 more second.
							// It holds the cast for 3.5 seconds in total.
							yield return new WaitForSeconds(1.0f);
							
							if(setupScript.moleSharkGroundRumbleAudio) PlaySoundAt(setupScript.moleSharkGroundRumbleAudio, setupScript.moleShark);
							StartCoroutine(this.GetComponent<userInterface>().doShake(5));
							if(setupScript.moleSharkRumbleFX)
							{
								obj = (GameObject)Instantiate(setupScript.moleSharkRumbleFX, new Vector3(AOEXCoord, -0.001f, AOEZCoord), setupScript.moleSharkRumbleFX.transform.rotation);
								Destroy(obj, 6);
							}
							yield return new WaitForSeconds(1.25f);
							
							iTween.MoveTo(setupScript.moleShark, iTween.Hash("y", 0, "time", 0.35f, "easeType", "easeInExpo"));
							
							if(setupScript.moleSharkEnterFX)
							{
								obj = (GameObject)Instantiate(setupScript.moleSharkEnterFX, new Vector3(AOEXCoord, -0.001f, AOEZCoord), setupScript.moleSharkEnterFX.transform.rotation);
								Destroy(obj, 6);
							}
							yield return new WaitForSeconds(0.25f);
							
							if(setupScript.moleSharkEnterAudio) PlaySoundAtLoc(setupScript.moleSharkEnterAudio, setupScript.moleShark.transform.position);
							
							yield return new WaitForSeconds(1.0f);
							break;
						}
					}
				}
			}
		}
		
		//spawn trap tile
		if(skillCard.spawnTrap.graphic)
		{
			// The trap is placed on the cast tile, which a random teleport may have moved to the
			// landing tile.
			obj = skillCard.spawnTrap.graphic;
			if(obj)
			{
				//replace an existing trap
				if(randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].trap != null)
				{
					// An existing trap is removed from the map. The TrapGroup child at exactly the
					// same x and z gets destroyTrapWithAnim, and then 0.65 seconds pass before the
					// new trap is placed.
					randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].trap = null;
					foreach(Transform trapEnum in setupScript.TrapGroup)
					{
						if(trapEnum.position.x == lastClearedPos.x)
						{
							if(trapEnum.position.z == lastClearedPos.z)
							{
								destroyTrapWithAnim(trapEnum.gameObject);
								break;
							}
						}
					}
					yield return new WaitForSeconds(0.65f);
				}
				
				randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].trap = new trap();
				randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].trap.setTrap(skillCard.spawnTrap);
				
				//reduce duration by 1 if caster isn't player - do for aoe too
				if(skillActive != playerToken) randomLvl.map[Mathf.RoundToInt(lastClearedPos.x), Mathf.RoundToInt(lastClearedPos.z)].trap.expiration--;
				
				obj = (GameObject)Instantiate(obj, new Vector3(lastClearedPos.x, lastClearedPos.y - 0.001f, lastClearedPos.z), obj.transform.rotation);
				
				//randomizeRotation
				int randomTrapTileRotation = 90 * UnityEngine.Random.Range(0, 4);
				Vector3 trapAngles = obj.transform.eulerAngles;
				trapAngles.y = randomTrapTileRotation;
				obj.transform.eulerAngles = trapAngles;
				
				obj.transform.parent = setupScript.TrapGroup;
				
				//Spawn Tile animation
				if(!obj.animation) obj.AddComponent<Animation>();
				obj.animation.AddClip(spawnTrapAnim, "TagSpawn");
				obj.animation.Play("TagSpawn");
				
				//recheck the tile
				if(target)
				{
					do
					{
						if(target) yield return StartCoroutine(applyTrap(target.transform));
					}
					while(target != null && randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].trap != null && randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].trap.teleport > 0);
					
					//Check if target died
					if(target && target.GetComponent<charStatus>().health < 1)
					{
						if(target == playerToken) killPlayer();
						else killEnemy(target.transform);
					}
				}
			}
		}
		
		//Check if target died - should be a catch-all for any unhandled kills
		if(target && target.GetComponent<charStatus>().health < 1)
		{
			if(target == playerToken) killPlayer();
			else killEnemy(target.transform);
		}
		
		//save the target's position and health for continuing the level
		if(target && target.GetComponent<AIbase>())
		{
			randomLvl.npcObj[target.GetComponent<AIbase>().continueIndex].x = target.transform.position.x;
			randomLvl.npcObj[target.GetComponent<AIbase>().continueIndex].y = target.transform.position.z;
			randomLvl.npcObj[target.GetComponent<AIbase>().continueIndex].w = target.GetComponent<charStatus>().health;
			if(!PlayerPrefs.HasKey("isCredits")) PlayerPrefsX.SetQuaternionArray("npcObj", randomLvl.npcObj);
		}
	}
}
