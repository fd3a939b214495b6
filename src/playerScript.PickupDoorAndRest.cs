/*
 * Resolves what happens when the hero reaches a tile, and passes play to the enemy turn after
 * opening a room or resting. processPickup rounds the location to grid indices and branches on the
 * layer of that tile's token: shop, death bag, portal, loot pile, death shrine, altar or chest.
 * Any cleared token is written into the flat tokenObj array, which is saved unless the isCredits
 * key exists. Only a death bag, or a tile matching none of these branches, leaves endTurn true and
 * runs the card draw at the end. checkForRoomChange removes an adjacent perimeter token and
 * reveals the next area, and onSkipTurn rests; both then start enemyTurn.
 */
using UnityEngine;
using System.Collections;

public partial class playerScript : MonoBehaviour {
	
	IEnumerator processPickup ( Vector3 loc ){

	
		// With health at zero or below, the coroutine ends without doing anything.
		if (myStatus.health > 0){

	
		// World positions become grid indices; for example, x 3.4 rounds to cell 3.
		var x = Mathf.RoundToInt(loc.x);
		var z = Mathf.RoundToInt(loc.z);
		
		clearMarkerGroups();
		
		
		
		// Every token branch except the death bag sets this to false, so the card draw below runs
		// only for a death bag or a tile with no matching token.
		var endTurn = true;
		
		// The shopkeeper test comes first; the other tile branches run when the hero is not on the
		// shopkeeper's tile.
		if (setupScript.shopKeepObj != null && Mathf.RoundToInt(setupScript.shopKeepObj.transform.position.x) == x && Mathf.RoundToInt(setupScript.shopKeepObj.transform.position.z) == z){
			lootScript.shopOpen();
			endTurn = false;
		}
		
		else if (randomLvl.map[x,z].tokenObj.layer == 12){ // If it is deathbag
		

		
			// The flat index is z*maxWidth+x; with maxWidth 20, x 3 and z 2 it is 43. A death bag
			// is zeroed, while the other branches negate the entry.
			randomLvl.tokenObj[(z*randomLvl.maxWidth)+x] = 0;
			if (PlayerPrefs.HasKey("isCredits") == false){
				PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);
			}
			if (openDeathbagAudio != null){ PlaySoundAtLoc(openDeathbagAudio, randomLvl.map[x,z].tokenObj.transform.position); }	
			Destroy(randomLvl.map[x,z].tokenObj, 0 );
			
			// A tile holding an AI stays occupied after its bag is removed.
			if (randomLvl.map[x,z].hasAI == false) {randomLvl.map[x,z].isOccupied = false;}
			
			randomLvl.map[x,z].tokenObj = null;
			randomLvl.map[x,z].hasAI = false;
			
			
		
		}
		
		else if (randomLvl.map[x,z].tokenObj.layer == 13 ){ // If it is Portal
		
		
			if (portalAudio != null){ PlaySoundAt(portalAudio,randomLvl.map[x,z].tokenObj );} 
			StartCoroutine(onEnterPortal());
			
			endTurn = false;
		}
		
		else if (randomLvl.map[x,z].tokenObj.layer == 11){ // If it is loot pile
		

		
			// Negating keeps the entry's magnitude but marks it taken, so 5 becomes -5.
			randomLvl.tokenObj[(z*randomLvl.maxWidth)+x] = (randomLvl.tokenObj[(z*randomLvl.maxWidth)+x]) * -1;  // make empty
			if (PlayerPrefs.HasKey("isCredits") == false){
				PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);
			}
			
			if (decorationAudio != null){ PlaySoundAt(decorationAudio, randomLvl.map[x,z].tokenObj ); }
			
			// Layer 0 stops this token from matching any pickup branch again.
			randomLvl.map[x,z].tokenObj.layer = 0;
			lootScript.newCardFound();
		
			cScript.pickRandomLoot();
			
			endTurn = false;
			
		}
		
		
		else if (randomLvl.map[x,z].tokenObj.layer == 15){ // If it is death shrine
		
			randomLvl.tokenObj[(z*randomLvl.maxWidth)+x] = (randomLvl.tokenObj[(z*randomLvl.maxWidth)+x]) * -1;  // make empty
			if (PlayerPrefs.HasKey("isCredits") == false){
				PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);
			}
			
			if (deathShrineAudio != null){ PlaySoundAt(deathShrineAudio, randomLvl.map[x,z].tokenObj ); }
			
			performDeathShrine();
			
			// Each stored slot goes back as a card, with -1 meaning empty. Equipment indices run 0
			// to 6: belt, chest, feet, hands, head, pants, weapon.
			if (tombBelt > -1){
				cScript.pickEquipmentCard(0, tombBelt);
			
			}
			if (tombChest > -1){
				cScript.pickEquipmentCard(1, tombChest);
			
			}
			if (tombFeet > -1){
				cScript.pickEquipmentCard(2, tombFeet);
			
			}
			if (tombHands > -1){
				cScript.pickEquipmentCard(3, tombHands);
			
			}
			if (tombHead > -1){
				cScript.pickEquipmentCard(4, tombHead);
			
			}
			if (tombPants > -1){
				cScript.pickEquipmentCard(5, tombPants);
			
			}
			if (tombWeapon > -1){
				cScript.pickEquipmentCard(6, tombWeapon);
			
			}	
			if (tombSkill1 > -1){
				cScript.pickSkillCard(tombSkill1);
			
			}
			if (tombSkill2 > -1){
				cScript.pickSkillCard(tombSkill2);
			
			}
			if (tombSkill3 > -1){
				cScript.pickSkillCard(tombSkill3);
			
			}
			
			Destroy(randomLvl.map[x,z].tokenObj);
			
			randomLvl.map[x,z].isOccupied = false;
			randomLvl.map[x,z].tokenObj = null;
			randomLvl.map[x,z].hasAI = false;
			
			
			// Clearing tombLevel to -1 marks the stored tomb as used.
			PlayerPrefs.SetInt("tombLevel",-1);
			endTurn = false;
			
		}
		
		
		
		
		else if (randomLvl.map[x,z].tokenObj.layer == 14){ // If it is altar
		
			randomLvl.tokenObj[(z*randomLvl.maxWidth)+x] = (randomLvl.tokenObj[(z*randomLvl.maxWidth)+x]) * -1;  // make empty
			if (PlayerPrefs.HasKey("isCredits") == false){
				PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);
			}
			
			// The integer range 0 to 4 gives a curse one time in five and a blessing otherwise.
			if (Random.Range(0,5) == 0){

				if (curseAudio != null){ PlaySoundInterface(curseAudio); }
				
				StartCoroutine(setBanner(lootScript.cardCursedBannerGUI,0));
				
				// The wait lets the banner show before the curse applies.
				yield return new WaitForSeconds(2.15f);
				
				myStatus.getCurse();
				
			}
			
			else
			{
			
				if (blessAudio != null){ PlaySoundInterface(blessAudio); }
				
				StartCoroutine(setBanner(lootScript.cardBlessedBannerGUI,0));
				yield return new WaitForSeconds(3);
				
				StartCoroutine(performBlessing());
				
			}
		
		
			if (randomLvl.map[x,z].tokenObj.GetComponent("alterScript") != null){ 
				((alterScript)randomLvl.map[x,z].tokenObj.GetComponent(typeof(alterScript))).useAlter();
			}
		
			// This pause runs after either outcome, before the altar branch returns.
			yield return new WaitForSeconds(0.5f);
			
			endTurn = false;
			
		}
		
		else if (randomLvl.map[x,z].tokenObj.layer == 10){ // If it is Loot Chest
		
			randomLvl.tokenObj[(z*randomLvl.maxWidth)+x] = (randomLvl.tokenObj[(z*randomLvl.maxWidth)+x]) * -1;  // make empty
			if (PlayerPrefs.HasKey("isCredits") == false){
				PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);
			}
			
			 
			 
		
			if (chestOpenAudio != null){ PlaySoundAt(chestOpenAudio, randomLvl.map[x,z].tokenObj ); }
		
			// A trapSkill above -1 makes the chest cast that skill on its own tile, lifted
			// slightly, and the cast finishes before markers are restored.
			if ((randomLvl.map[x,z].tokenObj.GetComponent("treasureChestTrap") as treasureChestTrap).trapSkill > -1){
			
				randomLvl.map[x,z].tokenObj.layer = 0;
			
				if(randomLvl.map[x,z].tokenObj.animation){randomLvl.map[x,z].tokenObj.animation.Play();}
			
				yield return new WaitForSeconds(1);
				
				yield return StartCoroutine (castCard(loc + new Vector3(0,0.02f,0), null, null, (randomLvl.map[x,z].tokenObj.GetComponent("treasureChestTrap") as treasureChestTrap).trapSkill ));
				
				StartCoroutine(setMarkers(false));
				
				
			}
			
			else{
			
				randomLvl.map[x,z].tokenObj.layer = 0;
			
				if(randomLvl.map[x,z].tokenObj.animation){
					randomLvl.map[x,z].tokenObj.animation.Play();
					 
					yield return new WaitForSeconds(0.75f);
				}
				
				StartCoroutine(setMarkers(false));
			}
			
			
			
			
			
			
			
			endTurn = false;
		


			
		}
		
		
		
		if ( endTurn == true){ 
		
			yield return new WaitForSeconds(0.25f);
			
			
			// Each item rolls r from 0 to 99: below 25 gives loot, 25 to 87 a skill, 88 to 97
			// equipment, and 98 or 99 a gem. The tutorial fixes r at 60, which always gives a
			// skill. Level 22 fixes r at 2, which always gives loot card 0.
			for (var i = 0; i < randomLvl.map[x,z].lootCount; i++){
			  
				int r;
				
				if (setupScript.doTutorial){
					r = 60;
				}
				
				else if (setupScript.currentLevel == 22){
					r = 2;
				}
				
				else{
					r = Random.Range(0,100);
				}
				


				if (r < 25 )
				{
					if (setupScript.currentLevel == 22){
						cScript.pickLootCard(0);
					}
					else{
						cScript.pickRandomLoot();
					}
				}
				
				else if (r < 88 ){
					
					yield return checkTutorial2D("tutorial_newAttackCard", lootTutorialParent2D, new Vector3(0,0,-7.5f), 0.5f );
					cScript.pickRandomSkill();
				}
				
				else if (r < 98 ){
					
					yield return checkTutorial2D("tutorial_qualityCards", lootTutorialParent2D, new Vector3(0,0,-7.5f), 0.5f );
					
					cScript.pickRandomEquipment();
				}
				
			
				else {
				
					// Once more than 17 trait gems are recorded, a gem roll gives random loot
					// instead.
					if (PlayerPrefs.HasKey("traitGemTotal") && PlayerPrefs.GetInt("traitGemTotal") > 17){
						cScript.pickRandomLoot();
					} else {
					
						cScript.pickGemCard();
						
						yield return checkTutorial2D("tutorial_gems", lootTutorialParent2D, new Vector3(0,0,-7.5f), 0.5f );
					}
					
				}
				
				
				
			}

		
			// This runs once after the loop, even when lootCount is zero.
			lootScript.newCardFound();
			yield return null;
		}
			
			
		}
	}
	
	IEnumerator checkForRoomChange(Vector3 loc){

		var x = Mathf.RoundToInt(loc.x);
		var z = Mathf.RoundToInt(loc.z);
		
		// The method acts only on a cell within one step on both axes; playerPos.y holds the grid
		// z.
		if (Mathf.Abs(x - Mathf.RoundToInt(playerPos.x)) <= 1 && Mathf.Abs(z - Mathf.RoundToInt(playerPos.y)) <= 1){
		
			isPlayersTurn = false;
			
			// The shadow is made non-static so it follows the token as it is moved away.
			if (randomLvl.map[x,z].tokenObj != null && randomLvl.map[x,z].tokenObj.GetComponent("FS_ShadowSimple") != null){
				((FS_ShadowSimple)randomLvl.map[x,z].tokenObj.GetComponent(typeof(FS_ShadowSimple))).isStatic = false;
			}
			
			// The token is hidden at once by lifting it to height 1000, then destroyed a second
			// later.
			var hiddenHeight = 1000;
			var newPos = randomLvl.map[x,z].tokenObj.transform.position;
			newPos.y = hiddenHeight;
			randomLvl.map[x,z].tokenObj.transform.position = newPos;
			Destroy(randomLvl.map[x,z].tokenObj, 1);
			
			randomLvl.map[x,z].isPerimeter = false;
			randomLvl.isPerimeter[(z*randomLvl.maxWidth)+x] = false;
			if (PlayerPrefs.HasKey("isCredits") == false){
				PlayerPrefsX.SetBoolArray("isPerimeter", randomLvl.isPerimeter);
			}
			
			clearMarkerGroups();
			
			// Recording pauses during the reveal and resumes afterwards with a one-minute limit.
			if (optionsBtn.activeSelf && Everyplay.IsSupported() ){
				Everyplay.StopRecording();
			}
			
			// The queued room is destroyed only after the reveal routine completes.
			yield return StartCoroutine(new RevealNextAreaRoutine(x, z, this).GetEnumerator());
			
			// A value of -1 means no room is queued, and the ID is reset after use.
			if (destroyRoomID > -1){
				destroyLevel(destroyRoomID);
				destroyRoomID = -1;
			}
			
			yield return new WaitForSeconds(1);
			
			if (optionsBtn.activeSelf && Everyplay.IsSupported() ){
				Everyplay.SetMaxRecordingMinutesLength(1);
				Everyplay.StartRecording();
			}
			
			StartCoroutine(enemyTurn());
		}

	}
	
	IEnumerator onSkipTurn(){
		if (lootScript.genericButtonClickAudio != null){ PlaySoundInterface(lootScript.genericButtonClickAudio); }
		// During an extra-move turn there is no rest and no speech bubble, but the turn still
		// ends.
		if (isExtraMoveTurn == false){
			if (myStatus.mana < myStatus.maxMana ){
				
				myStatus.doSpeechBubble("crusader_Rest");
				// Resting adds 5 mana, and only when mana is below its maximum.
				myStatus.addMana(5);
				
				if (restAudio != null){ PlaySoundInterface(restAudio); }
				if (restFX != null){
					GameObject instantiatedObject = restFX;
					instantiatedObject = (GameObject)Instantiate( instantiatedObject, playerToken.transform.position, restFX.transform.rotation );
					// The rest effect instance removes itself after 6 seconds.
					Destroy(instantiatedObject, 6 );
				}
			}
			else{
				
				myStatus.doSpeechBubble("crusader_NoRest");
			}
		}
		
		
		
		
		
		isPlayersTurn = false;
		// Pending extra moves are cleared before the display update.
		myStatus.hasExtraMoves = 0;
		myStatus.updateExtraMoves(-1);
		
		
		clearMarkerGroups();

		yield return new WaitForSeconds(0.5f);
		
		
		// The enemy turn begins after the half-second pause.
		StartCoroutine(enemyTurn());
		
		
	}
}
