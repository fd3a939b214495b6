/*
 * Handles the player's clicks on board markers: moving, casting the selected card on self or a
 * target cell, picking up loot or using map objects, opening doors and resting. Most handlers
 * return at once if the player's health is below 1, clear the marker groups, and hand control to
 * enemyTurn after a short wait. Their failure paths give the turn back and redraw markers with
 * setMarkers(false). Board state lives in randomLvl.map, indexed by rounded x and z, and in flat
 * arrays indexed y * maxWidth + x, which are saved to PlayerPrefs unless the "isCredits" key
 * exists. applyAOE applies a cell's area effect to a character, skillHit rolls whether a skill
 * connects, and checkRefreshMana refills mana once no live enemy is near.
 */
using UnityEngine;
using System.Collections;

public partial class playerScript : MonoBehaviour
{
	/// <summary>
	/// Applies the area effect on the character's cell to its charStatus, spawns the effect's
	/// particles, then keeps running while that status reports doingTagDelay, so a caller that
	/// yields on this resumes only afterwards. The player's cell is read from playerPos rather than
	/// from the token's transform.
	/// </summary>
	public virtual IEnumerator applyAOE(Transform c)
	{
		if (!c)
			yield break;
		int mx = Mathf.RoundToInt(c.position.x);
		int my = Mathf.RoundToInt(c.position.z);
		if (c == playerToken.transform)
		{
			mx = Mathf.RoundToInt(playerPos.x);
			my = Mathf.RoundToInt(playerPos.y);
		}

		if (randomLvl.map[mx, my].aoe != null)
		{
			// Tag filter: an evil-only effect skips characters tagged "Good" and a good-only
			// effect skips "Evil"; characters with any other tag are not filtered.
			if ((randomLvl.map[mx, my].aoe.onEvilOnly && c.gameObject.tag == "Good") || (randomLvl.map[mx, my].aoe.onGoodOnly && c.gameObject.tag == "Evil"))
				yield break; //No effect on character

			charStatus status = c.GetComponent<charStatus>();
			aoe tmpAOE = randomLvl.map[mx, my].aoe; //Apply to all below
			if (tmpAOE.directDamage != 0)
				status.subHealth(tmpAOE.directDamage);
			if (tmpAOE.heal != 0)
				status.addHealth(tmpAOE.heal);
			if (tmpAOE.manaBoon != 0)
				status.addMana(tmpAOE.manaBoon);
			if (tmpAOE.manaDrain != 0)
				status.subMana(tmpAOE.manaDrain);
			// Extra moves apply only when positive, and stopMoves runs only for a positive
			// noMoves, but setNoMoves runs for any nonzero value, so a negative noMoves reaches
			// setNoMoves without stopMoves.
			if (tmpAOE.extraMoves > 0)
				status.addMoves(tmpAOE.extraMoves, true);
			if (tmpAOE.noMoves > 0)
				status.stopMoves();
			if (tmpAOE.noMoves != 0)
				status.setNoMoves(tmpAOE.noMoves, true);
			if (tmpAOE.conditionBleeding != 0)
				status.setBleeding(tmpAOE.conditionBleeding, true);
			if (tmpAOE.conditionBlocking != 0)
				status.setBlocking(tmpAOE.conditionBlocking, true);
			if (tmpAOE.conditionBurning != 0)
				status.setBurning(tmpAOE.conditionBurning, true);
			if (tmpAOE.conditionCombatAdvantage != 0)
				status.setCombatAdvantage(tmpAOE.conditionCombatAdvantage, true);
			if (tmpAOE.conditionPoison != 0)
				status.setPoison(tmpAOE.conditionPoison, true);
			if (tmpAOE.conditionStun != 0)
				status.setStun(tmpAOE.conditionStun, true);
			if (tmpAOE.removeAllConditions)
			{
				status.stopBleeding();
				status.stopBlocking();
				status.stopBurning();
				status.stopCombatAdvantage();
				status.stopPoison();
				status.stopStun();
				status.stopNoMoves();
				status.stopSkipTurn();
				StartCoroutine(status.checkTags());
			}

			// Marks a trap only for a lasting effect (expiration above 1) whose summed harmful
			// values are positive. For example, expiration 3 and directDamage 2 with the rest 0
			// gives a sum of 2 and calls setOnTrap(1), while a pure heal never does.
			if (tmpAOE.expiration > 1 && (tmpAOE.directDamage + tmpAOE.manaDrain + tmpAOE.noMoves + tmpAOE.conditionBleeding + tmpAOE.conditionBurning + tmpAOE.conditionCombatAdvantage + tmpAOE.conditionPoison + tmpAOE.conditionStun) > 0)
				status.setOnTrap(1);
			if (tmpAOE.aoeParticleEffect)
			{
				GameObject FX = tmpAOE.aoeParticleEffect;
				// The effect is spawned 0.001 below the character's height and destroyed after 6
				// seconds.
				FX = (GameObject)Instantiate(FX, new Vector3(c.position.x, c.position.y - 0.001f, c.position.z), FX.transform.rotation);
				Destroy(FX, 6);
			}
			// This pause happens only when the cell has an area effect.
			yield return new WaitForSeconds(0.20f);
		}

		// The wait ends when the tag delay finishes, when c is destroyed, or when its health drops
		// to 0 or below.
		if (c)
			while (c && c.GetComponent<charStatus>().doingTagDelay && c.GetComponent<charStatus>() && c.GetComponent<charStatus>().health > 0)
				yield return new WaitForSeconds(0.25f);
	}

	/// <summary>
	/// Ends the player's turn, moves the token to the clicked cell and starts enemyTurn. The pause
	/// before enemyTurn is longer when an undefeated enemy stands near the starting cell.
	/// </summary>
	public virtual IEnumerator moveMarkerClicked(Vector3 loc)
	{
		if (myStatus.health < 1)
			yield break;
		// Only an extra-move count of exactly zero sends -1 to updateExtraMoves.
		if (myStatus.hasExtraMoves == 0)
			myStatus.updateExtraMoves(-1);

		isPlayersTurn = false;
		bool enemiesNear = false;
		foreach (Transform i in setupScript.EnemyGroup)
		{
			// Enemies moved to a height of 80 or more count as defeated.
			if (i.position.y >= 80) //Evil has been defeated
				continue;

			// Nearness is measured from playerPos before it is updated, so it uses the starting
			// cell. For example, an enemy at (12,3) with the player at (4,5) gives distances 8 and
			// 2, both within 10, so it counts as near.
			if (Mathf.Abs(i.position.x - playerPos.x) <= 10 && Mathf.Abs(i.position.z - playerPos.y) <= 10)
			{
				enemiesNear = true;
				break;
			}
		}

		clearMarkerGroups();
		// Occupancy moves with the player: the old cell is freed before playerPos changes and the
		// new cell is marked afterwards. Both rounded positions must lie inside the map.
		randomLvl.map[(int)playerPos.x, (int)playerPos.y].isOccupied = false;
		playerPos = new Vector2(Mathf.RoundToInt(loc.x), Mathf.RoundToInt(loc.z));

		if (tokenMoveAudio)
			PlaySoundAt(tokenMoveAudio, playerToken);
		randomLvl.map[(int)playerPos.x, (int)playerPos.y].isOccupied = true;
		doMove = true;
		doMovement();

		if (enemiesNear) //Pause for player observation
			yield return new WaitForSeconds(0.75f);
		else //Faster with no ememies
			yield return new WaitForSeconds(0.25f);

		StartCoroutine(enemyTurn());
	}

	/// <summary>
	/// Casts the selected card on the player's own token when mana covers the card's cost and
	/// durability remains; otherwise it gives the turn back and plays a broken-card or out-of-mana
	/// cue.
	/// </summary>
	public virtual IEnumerator selfMarkerClicked(Vector3 loc)
	{
		if (myStatus.health < 1)
			yield break;

		// A card granting at least one extra move keeps the turn, unless negTrait is 4.
		if (gameObject.GetComponent<cardScript>().uiCard[currentCard].card.extraMoves < 1 || negTrait == 4)
			isPlayersTurn = false;

		clearMarkerGroups();
		if (playerToken.GetComponent<charStatus>().mana >= gameObject.GetComponent<cardScript>().uiCard[currentCard].card.mana && gameObject.GetComponent<cardScript>().uiCard[currentCard].card.durability > 0)
		{
			// The player is both target and caster, and the coroutine waits for the cast to finish
			// before the animation delay.
			yield return StartCoroutine(castCard(loc, playerToken, playerToken, 0));

			yield return new WaitForSeconds(1); //Wait for animations
			gameObject.GetComponent<userInterface>().resetNoCardsSelected();

			StartCoroutine(enemyTurn());
			yield break;
		}
		else
		{
			// On the failure path, a broken card takes precedence: its sound and tutorial replace
			// the out-of-mana sound.
			StartCoroutine(setMarkers(false));
			isPlayersTurn = true;
			if (gameObject.GetComponent<cardScript>().uiCard[currentCard].card.durability < 1)
			{
				if (brokenSkillCardAudio)
					PlaySoundInterface(brokenSkillCardAudio);
				yield return checkTutorial("tutorial_brokenCards");
			}
			else if (OutOfManaAudio)
				PlaySoundInterface(OutOfManaAudio);
		}
	}

	/// <summary>
	/// Looks for an enemy on the clicked cell. If there is none and mana suffices, the click is
	/// treated as hitting a death token or a chest. The card is then cast with that enemy as
	/// target, or with a null target.
	/// </summary>
	public virtual IEnumerator enemyMarkerClicked(Vector3 loc)
	{
		if (myStatus.health < 1)
			yield break;

		int x = Mathf.RoundToInt(loc.x);
		int y = Mathf.RoundToInt(loc.z);

		if (gameObject.GetComponent<cardScript>().uiCard[currentCard].card.extraMoves < 1 || negTrait == 4)
			isPlayersTurn = false;

		clearMarkerGroups();

		GameObject enemy = null;
		Transform c = null;
		// c keeps the last enemy visited even when nothing matches, so only enemy marks a match.
		foreach (Transform i in setupScript.EnemyGroup)
		{
			c = i;
			if (Mathf.RoundToInt(c.position.x) == x && Mathf.RoundToInt(c.position.z) == y)
			{
				enemy = c.gameObject;
				break;
			}
		}

		if (!enemy && playerToken.GetComponent<charStatus>().mana >= gameObject.GetComponent<cardScript>().uiCard[currentCard].card.mana)
		{
			bool foundObj = false;
			GameObject[] g = GameObject.FindGameObjectsWithTag("deathToken");
			foreach (GameObject obj in g)
			{
				c = obj.transform;
				if (Mathf.RoundToInt(c.position.x) == x && Mathf.RoundToInt(c.position.z) == y)
				{
					foundObj = true;
					// A stacked death token loses one loot count and stays, so 3 becomes 2. At 1
					// or less the cell is cleared and the token destroyed.
					if (randomLvl.map[x, y].lootCount > 1)
					{
						randomLvl.map[x, y].lootCount = randomLvl.map[x, y].lootCount - 1;
					}
					else
					{
						randomLvl.map[x, y].isOccupied = false;
						randomLvl.map[x, y].tokenObj = null;
						randomLvl.map[x, y].hasAI = false;
						Destroy(c.gameObject, 0);
					}
					break;
				}
			}

			if (!foundObj)
			{//Treasure chests
				foreach (GameObject obj in GameObject.FindGameObjectsWithTag("chest"))
				{
					c = obj.transform;
					if (Mathf.RoundToInt(c.position.x) == x && Mathf.RoundToInt(c.position.z) == y)
					{
						// A trapSkill of -1 fails the trap check in pickupMarkerClicked (trapSkill
						// > -1). Changing the tag removes the chest from later "chest" tag
						// searches.
						if (obj.GetComponent<treasureChestTrap>())
							obj.GetComponent<treasureChestTrap>().trapSkill = -1;
						obj.tag = "";
						break;
					}
				}
			}
		}

		// Durability is checked only here, so with a zero-durability card the death-token or chest
		// handling above still runs before this falls to the failure path.
		if (playerToken.GetComponent<charStatus>().mana >= gameObject.GetComponent<cardScript>().uiCard[currentCard].card.mana && gameObject.GetComponent<cardScript>().uiCard[currentCard].card.durability > 0)
		{
			yield return StartCoroutine(castCard(loc, enemy, playerToken, 0));

			yield return new WaitForSeconds(1); //Wait for animations
			gameObject.GetComponent<userInterface>().resetNoCardsSelected();

			StartCoroutine(enemyTurn());
			yield break;
		}
		else
		{
			StartCoroutine(setMarkers(false));
			isPlayersTurn = true;
			if (gameObject.GetComponent<cardScript>().uiCard[currentCard].card.durability < 1)
			{
				if (brokenSkillCardAudio)
					PlaySoundInterface(brokenSkillCardAudio);
				yield return checkTutorial("tutorial_brokenCards");
			}
			else if (OutOfManaAudio)
				PlaySoundInterface(OutOfManaAudio);
		}
	}

	/// <summary>
	/// Handles a click on the cell's contents. The shopkeeper is checked first, then tokenObj's
	/// layer: 12 tombstone, 13 portal, 11 decoration, 15 death shrine, 14 deity, 10 chest, and any
	/// other layer is opened generically. Only a tombstone, an untrapped chest and the generic case
	/// keep doLoot true and roll for loot.
	/// </summary>
	public virtual IEnumerator pickupMarkerClicked(Vector3 loc)
	{
		if (myStatus.health < 1)
			yield break;

		int x = Mathf.RoundToInt(loc.x);
		int y = Mathf.RoundToInt(loc.z);

		clearMarkerGroups();

		bool doLoot = true;

		// The shopkeeper test comes first because that cell's tokenObj is read only in the later
		// branches.
		if (setupScript.shopKeepObj != null &&
			Mathf.RoundToInt(setupScript.shopKeepObj.transform.position.x) == x &&
			Mathf.RoundToInt(setupScript.shopKeepObj.transform.position.z) == y)
		{
			lootScript.shopOpen();
			doLoot = false;
		}
		else if (randomLvl.map[x, y].tokenObj.layer == 12) //Tombstone
		{
			// A tombstone sets its saved token entry to 0. Decorations, shrines, deities and
			// chests instead negate their entry, so 7 becomes -7.
			randomLvl.tokenObj[y * randomLvl.maxWidth + x] = 0;
			if (!PlayerPrefs.HasKey("isCredits"))
				PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);
			if (openDeathbagAudio)
				PlaySoundAtLoc(openDeathbagAudio, randomLvl.map[x, y].tokenObj.transform.position);
			Destroy(randomLvl.map[x, y].tokenObj, 0);
			// A cell that also holds an AI stays occupied.
			if (!randomLvl.map[x, y].hasAI)
				randomLvl.map[x, y].isOccupied = false;
			randomLvl.map[x, y].tokenObj = null;
			randomLvl.map[x, y].hasAI = false;
		}
		else if (randomLvl.map[x, y].tokenObj.layer == 13) //Portal
		{
			if (portalAudio)
				PlaySoundAt(portalAudio, randomLvl.map[x, y].tokenObj);
			StartCoroutine(onEnterPortal());
			doLoot = false;
		}
		else if (randomLvl.map[x, y].tokenObj.layer == 11) //Decoration
		{//Add 1 card to loot
			randomLvl.tokenObj[y * randomLvl.maxWidth + x] = randomLvl.tokenObj[y * randomLvl.maxWidth + x] * -1;
			if (!PlayerPrefs.HasKey("isCredits"))
				PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);
			if (decorationAudio)
				PlaySoundAt(decorationAudio, randomLvl.map[x, y].tokenObj);
			// Moving the object to layer 0 takes it out of the decoration case for later clicks.
			randomLvl.map[x, y].tokenObj.layer = 0;
			lootScript.newCardFound();
			cScript.pickRandomLoot();
			doLoot = false;
		}
		else if (randomLvl.map[x, y].tokenObj.layer == 15) //Death shrine
		{
			randomLvl.tokenObj[y * randomLvl.maxWidth + x] = randomLvl.tokenObj[y * randomLvl.maxWidth + x] * -1;
			if (!PlayerPrefs.HasKey("isCredits"))
				PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);

			if (deathShrineAudio)
				PlaySoundAt(deathShrineAudio, randomLvl.map[x, y].tokenObj);
			// performDeathShrine runs before the tomb fields are read. Each field above -1 returns
			// an equipment card with slot indices 0 to 6, from belt to weapon, or up to three
			// skill cards.
			performDeathShrine();
			if (tombBelt > -1)
				cScript.pickEquipmentCard(0, tombBelt);
			if (tombChest > -1)
				cScript.pickEquipmentCard(1, tombChest);
			if (tombFeet > -1)
				cScript.pickEquipmentCard(2, tombFeet);
			if (tombHands > -1)
				cScript.pickEquipmentCard(3, tombHands);
			if (tombHead > -1)
				cScript.pickEquipmentCard(4, tombHead);
			if (tombPants > -1)
				cScript.pickEquipmentCard(5, tombPants);
			if (tombWeapon > -1)
				cScript.pickEquipmentCard(6, tombWeapon);
			if (tombSkill1 > -1)
				cScript.pickSkillCard(tombSkill1);
			if (tombSkill2 > -1)
				cScript.pickSkillCard(tombSkill2);
			if (tombSkill3 > -1)
				cScript.pickSkillCard(tombSkill3);
			Destroy(randomLvl.map[x, y].tokenObj);
			randomLvl.map[x, y].isOccupied = false;
			randomLvl.map[x, y].tokenObj = null;
			randomLvl.map[x, y].hasAI = false;
			PlayerPrefs.SetInt("tombLevel", -1); //Clear the tomb level so the tomb won't create us
			doLoot = false;
		}
		else
		{
			if (randomLvl.map[x, y].tokenObj.layer == 14) //Deity
			{
				randomLvl.tokenObj[y * randomLvl.maxWidth + x] = randomLvl.tokenObj[y * randomLvl.maxWidth + x] * -1;
				if (!PlayerPrefs.HasKey("isCredits"))
					PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);

				// With integer bounds, Random.Range(0, 5) returns 0 to 4, so the deity curses on 1
				// roll in 5 and blesses on the other 4.
				if (Random.Range(0, 5) == 0)
				{
					if (curseAudio)
						PlaySoundInterface(curseAudio);
					StartCoroutine(setBanner(lootScript.cardCursedBannerGUI, 0));
					yield return new WaitForSeconds(2.15f); //WAIT
					myStatus.getCurse();
				}
				else
				{
					if (blessAudio)
						PlaySoundInterface(blessAudio);
					StartCoroutine(setBanner(lootScript.cardBlessedBannerGUI, 0));
					yield return new WaitForSeconds(3); //WAIT
					StartCoroutine(performBlessing());
				}

				if (randomLvl.map[x, y].tokenObj.GetComponent<alterScript>())
					randomLvl.map[x, y].tokenObj.GetComponent<alterScript>().useAlter();
				yield return new WaitForSeconds(0.50f); //WAIT
				doLoot = false;
			}
			else if (randomLvl.map[x, y].tokenObj.layer == 10) //Chest
			{
				randomLvl.tokenObj[y * randomLvl.maxWidth + x] = randomLvl.tokenObj[y * randomLvl.maxWidth + x] * -1;
				if (!PlayerPrefs.HasKey("isCredits"))
					PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);

				if (chestOpenAudio)
					PlaySoundAt(chestOpenAudio, randomLvl.map[x, y].tokenObj);
				// A trapped chest plays its animation, waits 1 second, and casts its trap skill
				// from just above the cell with no target or caster, which skillHit counts as a
				// hit. It then exits, skipping both loot and newCardFound.
				if (randomLvl.map[x, y].tokenObj.GetComponent<treasureChestTrap>().trapSkill > -1)
				{//Trigger chest trap
					randomLvl.map[x, y].tokenObj.layer = 0;
					if (randomLvl.map[x, y].tokenObj.animation)
						randomLvl.map[x, y].tokenObj.animation.Play();
					yield return new WaitForSeconds(1);
					yield return StartCoroutine(castCard(new Vector3(loc.x, loc.y + 0.02f, loc.z), null, null, //Treasure Chest
											randomLvl.map[x, y].tokenObj.GetComponent<treasureChestTrap>().trapSkill));
					StartCoroutine(setMarkers(false));
					yield break;
				}
			}

			// The generic opening clears the layer and, if the object has an animation, plays it
			// with a 0.75 second wait.
			randomLvl.map[x, y].tokenObj.layer = 0;
			if (randomLvl.map[x, y].tokenObj.animation)
			{
				randomLvl.map[x, y].tokenObj.animation.Play();
				yield return new WaitForSeconds(0.75f);
			}

			StartCoroutine(setMarkers(false));
		}

		if (doLoot)
		{
			yield return new WaitForSeconds(0.25f);

			int cardCount;
			// One roll per loot count. The tutorial forces 60, which gives a skill; level 22
			// forces 2, which gives pickLootCard(0). Otherwise rolls 0 to 24 (25%) give random
			// loot, 25 to 87 (63%) a skill, 88 to 97 (10%) equipment, and 98 to 99 (2%) a gem,
			// unless traitGemTotal is above 17, in which case they give random loot.
			for (int i = 0; i < randomLvl.map[x, y].lootCount; i++)
			{
				if (setupScript.doTutorial)
					cardCount = 60;
				else if (setupScript.currentLevel == 22)
					cardCount = 2;
				else
					cardCount = Random.Range(0, 100);

				if (cardCount < 25)
				{
					if (setupScript.currentLevel == 22)
						cScript.pickLootCard(0);
					else
						cScript.pickRandomLoot();
				}
				else if (cardCount < 88)
				{
					yield return checkTutorial2D("tutorial_newAttackCard", lootTutorialParent2D, new Vector3(0, 0, -7.5f), 0.5f);
					yield return checkTutorial2D("tutorial_qualityCards", lootTutorialParent2D, new Vector3(0, 0, -7.5f), 0.5f);
					cScript.pickRandomSkill();
				}
				else if (cardCount < 98)
				{
					yield return checkTutorial2D("tutorial_qualityCards", lootTutorialParent2D, new Vector3(0, 0, -7.5f), 0.5f);
					cScript.pickRandomEquipment();
				}
				else if (PlayerPrefs.HasKey("traitGemTotal") && PlayerPrefs.GetInt("traitGemTotal") > 17)
				{
					cScript.pickRandomLoot();
				}
				else
				{
					cScript.pickGemCard();
					yield return checkTutorial2D("tutorial_gems", lootTutorialParent2D, new Vector3(0, 0, -7.5f), 0.5f);
				}
			}
		}

		// Reached on every path except the early health exit and the trapped-chest exit.
		lootScript.newCardFound();
	}

	/// <summary>
	/// Opens a door only when it lies within one cell of the player, diagonals included. For
	/// example, a player at (5,5) and a door at (6,4) give distances 1 and 1. Otherwise nothing
	/// happens and the turn stays with the player.
	/// </summary>
	public virtual IEnumerator doorMarkerClicked(Vector3 loc)
	{
		int x = Mathf.RoundToInt(loc.x);
		int y = Mathf.RoundToInt(loc.z);

		if (Mathf.Abs(x - Mathf.RoundToInt(playerPos.x)) <= 1 && Mathf.Abs(y - Mathf.RoundToInt(playerPos.y)) <= 1)
		{//Open the door
			isPlayersTurn = false;

			if (randomLvl.map[x, y].tokenObj && randomLvl.map[x, y].tokenObj.GetComponent<FS_ShadowSimple>())
				randomLvl.map[x, y].tokenObj.GetComponent<FS_ShadowSimple>().isStatic = false;
			// The door is lifted to a height of 1000 at once and destroyed a second later.
			randomLvl.map[x, y].tokenObj.transform.position = (new Vector3(randomLvl.map[x, y].tokenObj.transform.position.x, 1000, randomLvl.map[x, y].tokenObj.transform.position.z));
			Destroy(randomLvl.map[x, y].tokenObj, 1);

			// The map cell and the flat array are both cleared so the saved layout matches the
			// board.
			randomLvl.map[x, y].isPerimeter = false;
			randomLvl.isPerimeter[y * randomLvl.maxWidth + x] = false;
			if (!PlayerPrefs.HasKey("isCredits"))
				PlayerPrefsX.SetBoolArray("isPerimeter", randomLvl.isPerimeter);

			clearMarkerGroups();

			// Everyplay recording is stopped around the reveal and restarted afterwards with a
			// one-minute limit when the options button is active.
			if (optionsBtn.activeSelf && Everyplay.IsSupported())
				Everyplay.StopRecording();

			// The reveal runs to completion before destroyRoomID is consumed once and reset to -1.
			yield return StartCoroutine(new RevealNextAreaRoutine(x, y, this).GetEnumerator());

			if (destroyRoomID > -1)
			{
				destroyLevel(destroyRoomID);
				destroyRoomID = -1;
			}

			yield return new WaitForSeconds(1);

			if (optionsBtn.activeSelf && Everyplay.IsSupported())
			{
				Everyplay.SetMaxRecordingMinutesLength(1);
				Everyplay.StartRecording();
			}

			StartCoroutine(enemyTurn());
		}
	}

	/// <summary>
	/// Outside an extra-move turn, resting restores 5 mana when below the maximum. The turn ends
	/// either way, with extra moves set to zero and updateExtraMoves(-1) called.
	/// </summary>
	public virtual IEnumerator restClicked()
	{
		if (lootScript.genericButtonClickAudio)
			PlaySoundInterface(lootScript.genericButtonClickAudio);

		if (!isExtraMoveTurn)
		{
			if (myStatus.mana < myStatus.maxMana)
			{
				myStatus.doSpeechBubble("crusader_Rest");
				myStatus.addMana(5);
				if (restAudio)
					PlaySoundInterface(restAudio);
				if (restFX)
				{
					GameObject fx = restFX;
					fx = (GameObject)Instantiate(fx, playerToken.transform.position, fx.transform.rotation);
					Destroy(fx, 6);
				}
			}
			else
				myStatus.doSpeechBubble("crusader_NoRest");
		}

		isPlayersTurn = false;
		myStatus.hasExtraMoves = 0;
		myStatus.updateExtraMoves(-1);

		clearMarkerGroups();

		yield return new WaitForSeconds(0.5f);

		StartCoroutine(enemyTurn());
	}

	/// <summary>
	/// Returns at the first "Evil"-tagged enemy that is undefeated (height below 80), alive, and
	/// within 10 cells on both rounded axes. Otherwise it may start doMoment when roomMobMoment is
	/// set or health is below 4, then tops mana up to the maximum.
	/// </summary>
	public virtual void checkRefreshMana()
	{
		foreach (Transform c in setupScript.EnemyGroup)
			if (c.position.y < 80 && //Evil has not been defeated
				Mathf.Abs(Mathf.RoundToInt(c.position.x) - Mathf.RoundToInt(playerPos.x)) <= 10 && Mathf.Abs(Mathf.RoundToInt(c.position.z) - Mathf.RoundToInt(playerPos.y)) <= 10 &&
				c.GetComponent<charStatus>().health > 0 && c.gameObject.tag == "Evil")
					return;

		if (roomMobMoment || myStatus.health < 4)
		{
			if (Everyplay.IsSupported())
				Everyplay.SetMetadata("event", "Heroic Stand");
			StartCoroutine(doMoment());
		}

		if (myStatus.mana < myStatus.maxMana)
		{
			myStatus.setMana(myStatus.maxMana);

			if (endFightRefreshAudio)
				PlaySoundInterface(endFightRefreshAudio);
			if (endFightRefreshFX)
			{
				GameObject fx = endFightRefreshFX;
				fx = (GameObject)Instantiate(fx, playerToken.transform.position, fx.transform.rotation);
				Destroy(fx, 6);
			}
		}
	}

	/// <summary>
	/// Decides whether a skill lands and records the result in lastSkillHit. With no caster it
	/// returns true but leaves lastSkillHit false.
	/// </summary>
	public virtual bool skillHit(GameObject targetObj, GameObject casterObj, cardInfo usedCard)
	{
		lastSkillHit = false;
		if (casterObj == null) //Trap without caster fires
		{
			return true;
		}
		else
		{
			charStatus casterStatus = casterObj.GetComponent<charStatus>();

			// Targeting yourself, or a target that has combat advantage, skips the block and the
			// roll.
			if (targetObj && casterObj && (targetObj == casterObj || targetObj.GetComponent<charStatus>().hasCombatAdvantage > 0))
			{//Self always hits. Combat advantage always hits.
				lastSkillHit = true;
				return true;
			}

			int evasion = 0;
			if (targetObj)
			{//Evasion adjusts toHit
				charStatus targetStatus = targetObj.GetComponent<charStatus>();
				evasion = targetStatus.characterAttributes.evasionBonus;
				// Each remaining block absorbs one attack as a miss with castMiss(-40).
				if (targetStatus.remainingBlockCount > 0) //Blocking someome fo free
				{
					targetStatus.remainingBlockCount = targetStatus.remainingBlockCount - 1;
					casterObj.GetComponent<charStatus>().castMiss(-40);
					if (blockAudio)
						PlaySoundAt(blockAudio, targetObj);
					lastSkillHit = false;
					return false;
				}
			}

			int maxToHit = 5;
			if (casterStatus.hasStunned > 0)
				maxToHit = 40;

			// Random.Range(0, 100) returns 0 to 99, and the attack hits above a threshold of
			// maxToHit + 2 * evasion - 2 * attackBonus. For example, 5 + 6 - 2 gives 9, so rolls
			// 10 to 99 hit, or 90%. A stunned caster with no bonuses has a threshold of 40, so 59%
			// of rolls hit.
			if (Random.Range(0, 100) > maxToHit + (evasion * 2) - (casterStatus.characterAttributes.attackBonus * 2))
			{//Attack hits
				lastSkillHit = true;
				return true;
			}
			else
			{//Attack missed
				// The stun check comes first, so a stunned caster's miss reports -50 whatever the
				// skill type.
				if (casterStatus.hasStunned > 0)
				{
					casterStatus.castMiss(-50);
					if (stunnedAudio)
						PlaySoundAt(stunnedAudio, casterObj);
				}
				else if (usedCard.skillType == skillType.Melee)
				{
					casterStatus.castMiss(-10);
					if (missAudio)
						PlaySoundAt(missAudio, casterObj);
				}
				else
				{
					// A non-melee miss picks one of three outcomes with equal odds: miss (-10),
					// fizzle (-20) or poof (-30).
					int missRand = Random.Range(0, 3);
					if (missRand == 0) //Miss
					{
						casterStatus.castMiss(-10);
						if (missAudio)
							PlaySoundAt(missAudio, casterObj);
					}
					else if (missRand == 1) //Fizzle
					{
						casterStatus.castMiss(-20);
						if (fizzleAudio)
							PlaySoundAt(fizzleAudio, casterObj);
					}
					else //Poof
					{
						casterStatus.castMiss(-30);
						if (poofAudio)
							PlaySoundAt(poofAudio, casterObj);
					}
				}
				lastSkillHit = false;
				return false;
			}
		}
	}
}
