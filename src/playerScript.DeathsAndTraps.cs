/*
 * Handles characters dying and stepping on traps on the grid map held in randomLvl. killEnemy
 * marks a killed character as dying and saves that state. It then drops effects and loot on the
 * character's cell, and after a boss kill or the last miniboss kill it places an exit portal in a
 * free cell of the room. killPlayer goes past its guard only once, because playerKilled stays set;
 * it clears saved run data from PlayerPrefs, then either hands control to a backup character in
 * the tutorial or records tomb data and loads the menu scene. applyTrap applies the trap on a
 * character's cell to its charStatus, may teleport it to a free cell, and waits while that status
 * has a tag delay. All three keep the map cells' tokenObj, isOccupied and hasAI fields in step
 * with the objects they create, move or destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class playerScript : MonoBehaviour
{
	/// <summary>
	/// Coroutine that removes character c. Objects created here are parked 100.001 units above
	/// their target height and then handed to placeTiles. wait is the delay passed to Destroy, and
	/// when it is above zero the object is also deactivated at once.
	/// </summary>
	public virtual  IEnumerator killEnemy( Transform c ,   float wait  )
	{
		// Used only as the tutorial shake length below, where the cast to int turns 3.1 into 3.
		float takeTime = 3.1f;
		// isDying is set further down before any yield, so a second call for the same character
		// stops here.
		if ( ( c.GetComponent ( typeof(charStatus) ) as charStatus ).isDying )
		{
			yield break;
		}
		// Clears the w component of this character's npcObj entry, found by its
		// AIbase.continueIndex, and the whole array is then saved.
		randomLvl.npcObj [ ( c.GetComponent ( typeof(AIbase) ) as AIbase ).continueIndex ].w = 0;
		// Saving is skipped whenever the isCredits key exists; the tokenObj save below uses the
		// same guard.
		if ( ! PlayerPrefs.HasKey ( "isCredits" ) )
		{
			PlayerPrefsX.SetQuaternionArray ( "npcObj" ,   randomLvl.npcObj );
		}
		( c.GetComponent ( typeof(charStatus) ) as charStatus ).isDying = true;
		// For the player token only the npcObj entry and isDying change; the effects, loot and map
		// cleanup below are for other characters.
		if ( c.gameObject != playerToken )
		{
			// The cell is found by rounding position x and z, so (3.4, 0, 7.6) reads map[3,8].
			// Cleanup runs only if that cell has no token, or its token is on layer 12.
			if ( randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].tokenObj == null || randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].tokenObj && randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].tokenObj.layer == 12 )
			{
				GameObject tmp = null;
				bool doPortal = false;
				bool doPortalPause = false;
				// The kill effect is destroyed after 6 seconds.
				Destroy ( Instantiate ( setupScript.charKilledPfx ,   c.position ,   setupScript.charKilledPfx.transform.rotation ) as GameObject ,   6 );
				// This check keeps Random.Range(0, 0) from indexing an empty array.
				if ( characterDeathAudio.Length > 0 )
				{
					PlaySoundAtLoc ( characterDeathAudio [ Random.Range ( 0 ,   characterDeathAudio.Length ) ] ,   c.gameObject.transform.position );
				}
				// A boss kill always completes the level: audio, banner and victory start, and a
				// portal is requested.
				if ( ( c.GetComponent ( typeof(AIbase) ) as AIbase ).isBoss )
				{
					SoundManager.PlayConnection ( "levelAudio" + levelSound );
					StartCoroutine ( setBanner ( lootScript.levelCompleteBannerGUI ,   1 ) );
					StartCoroutine ( playLevelVictory (  ) );
					doPortal = true;
					if ( Everyplay.IsSupported (  ) )
					{
						Everyplay.SetMetadata ( "event" ,   "Boss Fight With " + ( c.GetComponent ( typeof(charStatus) ) as charStatus ).charInfoCard.title );
					}
					StartCoroutine ( doMoment (  ) );
				}
				else
				{
					// Each miniboss kill lowers the shared miniBossCount, and only a drop below 1
					// completes the level. With a count of 2, the first kill leaves 1 and no
					// portal; the second leaves 0 and a portal.
					if ( ( c.GetComponent ( typeof(AIbase) ) as AIbase ).isMiniboss )
					{
						SoundManager.PlayConnection ( "levelAudio" + levelSound );
						setupScript.miniBossCount--;
						if ( Everyplay.IsSupported (  ) )
						{
							Everyplay.SetMetadata ( "event" ,   "Mini-Boss Fight With " + ( c.GetComponent ( typeof(charStatus) ) as charStatus ).charInfoCard.title );
						}
						StartCoroutine ( doMoment (  ) );
						if ( setupScript.miniBossCount < 1 )
						{
							StartCoroutine ( setBanner ( lootScript.levelCompleteBannerGUI ,   1 ) );
							StartCoroutine ( playLevelVictory (  ) );
							doPortal = true;
						}
					}
				}
				// doPortalPause is kept so that the 5.1 second wait and the doTutorialPortal flag
				// run at the end of the coroutine.
				if ( doPortal )
				{
					doPortalPause = true;
					int randX = 0;
					int randY = 0;
					// RoomID minus one is the index into rooms, and portalRoom keeps the unshifted
					// id. A cell with RoomID 0 gives -1, which the loop replaces with the AI's
					// spawnedRoom.
					int roomId = randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].RoomID - 1;
					randomLvl.portalRoom = roomId + 1;
					int portalTries = 0;
					// This loop keeps drawing random cells in the room until one is neither
					// occupied nor holding a token and is not the player's cell. Every 100 failed
					// draws it waits a frame, so the game goes on until such a cell is free.
					while ( doPortal )
					{
						// portalTries counts every pass, so the coroutine yields a frame on passes
						// 100, 200, and so on.
						if ( ++ portalTries % 100 == 0 )
						{
							yield return null;
						}
						if ( roomId < 0 )
						{
							roomId = ( c.GetComponent ( typeof(AIbase) ) as AIbase ).spawnedRoom;
							randomLvl.portalRoom = roomId + 1;
						}
						// Integer Random.Range excludes its upper bound, so for a room with x 4
						// and width 5 the column drawn is 4 to 7.
						randX = Random.Range ( randomLvl.rooms [ roomId ].x ,   randomLvl.rooms [ roomId ].x + randomLvl.rooms [ roomId ].width - 1 );
						randY = Random.Range ( randomLvl.rooms [ roomId ].y ,   randomLvl.rooms [ roomId ].y + randomLvl.rooms [ roomId ].height - 1 );
						if ( ! randomLvl.map [ randX ,   randY ].isOccupied && ! randomLvl.map [ randX ,   randY ].tokenObj )
						{
							// playerPos holds the grid x in its x and the grid z in its y.
							if ( randX != Mathf.RoundToInt ( playerPos.x ) || randY != Mathf.RoundToInt ( playerPos.y ) )
							{
								portalObj = setupScript.exitPortal;
								portalObj = Instantiate ( portalObj ,   new Vector3 ( randX ,   c.position.y + 100.001f ,   randY ) ,   portalObj.transform.rotation ) as GameObject;
								doPortal = false;
								// The portal cell is marked as occupied and as holding a token, so
								// later searches skip it.
								randomLvl.map [ randX ,   randY ].tokenObj = portalObj;
								randomLvl.map [ randX ,   randY ].isOccupied = true;
								// placeItemAudio is added only if the prefab lacks it, and it is
								// then given defaultItemPlacedAudio.
								if ( portalObj.GetComponent ( typeof(placeItemAudio) ) as placeItemAudio == null )
								{
									portalObj.AddComponent ( typeof(placeItemAudio) );
									( portalObj.GetComponent ( typeof(placeItemAudio) ) as placeItemAudio ).setAudio ( defaultItemPlacedAudio );
								}
								( portalObj.GetComponent ( typeof(placeTiles) ) as placeTiles ).setReadyForPlacement ( 5.0f );
								StartCoroutine ( ( portalObj.GetComponent ( typeof(placeTiles) ) as placeTiles ).doPlacement (  ) );
								// tokenObj is a flat row-major copy of the map, indexed by randY *
								// maxWidth + randX; with maxWidth 40, cell (5,3) is index 125.
								randomLvl.tokenObj [ randY * randomLvl.maxWidth + randX ] = 94;
								if ( ! PlayerPrefs.HasKey ( "isCredits" ) )
								{
									PlayerPrefsX.SetIntArray ( "tokenObj" ,   randomLvl.tokenObj );
								}
								// doPortal is already false, so after destroyLevel the loop ends
								// on this pass.
								destroyLevel (  );
							}
						}
					}
					yield return new WaitForSeconds ( 0.15f );
				}
				// A character that is not a minion leaves a pickup token on its cell, parented
				// under TreasureGroup; a minion leaves the cell empty and unoccupied.
				if ( ! ( c.GetComponent ( typeof(charStatus) ) as charStatus ).isMinion )
				{
					tmp = setupScript.pickupToken;
					tmp = Instantiate ( tmp ,   new Vector3 ( c.position.x ,   c.position.y + 100.001f ,   c.position.z ) ,   tmp.transform.rotation ) as GameObject;
					tmp.transform.parent = setupScript.TreasureGroup;
					// Any token already on the cell is destroyed and counted into lootCount before
					// the pickup takes its place.
					if ( randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].tokenObj )
					{
						Destroy ( randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].tokenObj );
						randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].lootCount += 1;
					}
					randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].tokenObj = tmp;
					yield return new WaitForSeconds ( 0.15f );
				}
				else
				{
					randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].isOccupied = false;
					randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].tokenObj = null;
				}
				// hasAI is cleared on the cell in both branches.
				randomLvl.map [ Mathf.RoundToInt ( c.position.x ) ,   Mathf.RoundToInt ( c.position.z ) ].hasAI = false;
				// The marker is detached and moved to z -100 before c is destroyed, since
				// destroying a parent destroys its children too.
				if ( activeAiMarker.transform.parent == c )
				{
					activeAiMarker.transform.parent = null;
					activeAiMarker.transform.position = new Vector3 ( 0 ,   0 ,   - 100 );
				}
				// Only killing a character with Evil allegiance calls checkRefreshMana.
				if ( ( c.GetComponent ( typeof(charStatus) ) as charStatus ).allegiance == AllegianceType.Evil )
				{
					checkRefreshMana (  );
				}
				// With wait above zero the character vanishes now and is destroyed later; with
				// zero it is destroyed at the end of the frame.
				if ( wait > 0 )
				{
					c.gameObject.SetActive ( false );
				}
				Destroy ( c.gameObject ,   wait );
				// In the tutorial, each kill that reaches this point spawns the Boss of
				// levelTemplates[0] at grid (2,10). That cell is marked as occupied with AI, the
				// boss is parented under EnemyGroup, and the interface shakes for 3.
				if ( setupScript.doTutorial )
				{
					int pX = 2;
					int pY = 10;
					tmp = setupScript.levelTemplates [ 0 ].Boss;
					tmp = Instantiate ( tmp ,   new Vector3 ( pX ,   100 ,   pY ) ,   tmp.transform.rotation ) as GameObject;
					( tmp.GetComponent ( typeof(AIbase) ) as AIbase ).isBoss = true;
					randomLvl.map [ pX ,   pY ].tokenObj = tmp;
					tmp.transform.parent = setupScript.EnemyGroup.transform;
					randomLvl.map [ pX ,   pY ].isOccupied = true;
					randomLvl.map [ pX ,   pY ].hasAI = true;
					if ( tmp.GetComponent ( typeof(placeItemAudio) ) as placeItemAudio == null )
					{
						tmp.AddComponent ( typeof(placeItemAudio) );
						( tmp.GetComponent ( typeof(placeItemAudio) ) as placeItemAudio ).setAudio ( defaultItemPlacedAudio );
					}
					// tokenObj of that cell is tmp, so this adds placeTiles to the new boss.
					randomLvl.map [ pX ,   pY ].tokenObj.AddComponent ( typeof(placeTiles) );
					( tmp.GetComponent ( typeof(placeTiles) ) as placeTiles ).setReadyForPlacement ( 3.0f );
					StartCoroutine ( ( tmp.GetComponent ( typeof(placeTiles) ) as placeTiles ).doPlacement (  ) );
					StartCoroutine ( ( this.GetComponent ( typeof(userInterface) ) as userInterface ).doShake ( ( int ) ( takeTime ) ) );
				}
				// This runs after every portal placement, not only in the tutorial.
				if ( doPortalPause )
				{
					yield return new WaitForSeconds ( 5.1f );
					doTutorialPortal = true;
				}
			}
		}
	}

	/// <summary>
	/// Plain wrapper that starts the coroutine with isReset false, so tomb data gets saved.
	/// </summary>
	public virtual  void killPlayer (  )
	{
		StartCoroutine ( killPlayer ( false ) );
	}

	public virtual  IEnumerator killPlayer ( bool isReset  )
	{
		// Markers are cleared before the guard, so repeated calls still clear them.
		clearMarkerGroups (  );
		// Only the first call goes on; later calls end here because playerKilled stays true.
		if ( playerKilled )
		{
			yield break;
		}
		playerKilled = true;
		// When the saved currentLevel is 22, none of the cleanup below runs: recording stops, the
		// activity indicator shows and the menu loader scene loads.
		if ( PlayerPrefs.GetInt ( "currentLevel" ) == 22 )
		{
			if ( Everyplay.IsSupported (  ) )
			{
				Everyplay.StopRecording (  );
			}
			Handheld.SetActivityIndicatorStyle ( AndroidActivityIndicatorStyle.Small );
			Handheld.StartActivityIndicator (  );
			// A zero-second wait still yields, so the scene load happens on a later frame than the
			// activity indicator's start.
			yield return new WaitForSeconds ( 0 );
			Application.LoadLevel ( "BackToMenuLoader" );
			yield break;
		}
		// Deletes the saved run: level keys, health, mana, condition flags, skills, equipment and
		// durabilities, bought maxima and gold. Anything reading them later falls back to
		// defaults.
		PlayerPrefs.DeleteKey ( "currentLevel" );
		PlayerPrefs.DeleteKey ( "currentLevelHolder" );
		if ( playerDeathAudio )
		{
			SoundManager.PlayImmediately ( playerDeathAudio ,   false );
		}
		PlayerPrefs.SetInt ( "showingTutorial" ,   0 );
		PlayerPrefs.DeleteKey ( "health" );
		PlayerPrefs.DeleteKey ( "mana" );
		PlayerPrefs.DeleteKey ( "hasExtraMoves" );
		PlayerPrefs.DeleteKey ( "hasBleeding" );
		PlayerPrefs.DeleteKey ( "hasBlocking" );
		PlayerPrefs.DeleteKey ( "hasBurning" );
		PlayerPrefs.DeleteKey ( "hasCombatAdvantage" );
		PlayerPrefs.DeleteKey ( "hasPoison" );
		PlayerPrefs.DeleteKey ( "hasSkipTurn" );
		PlayerPrefs.DeleteKey ( "hasStunned" );
		PlayerPrefs.DeleteKey ( "hasNoMoves" );
		PlayerPrefs.DeleteKey ( "skill1" );
		PlayerPrefs.DeleteKey ( "skill2" );
		PlayerPrefs.DeleteKey ( "skill3" );
		PlayerPrefs.DeleteKey ( "belt" );
		PlayerPrefs.DeleteKey ( "chest" );
		PlayerPrefs.DeleteKey ( "hands" );
		PlayerPrefs.DeleteKey ( "head" );
		PlayerPrefs.DeleteKey ( "feet" );
		PlayerPrefs.DeleteKey ( "pants" );
		PlayerPrefs.DeleteKey ( "weapon" );
		PlayerPrefs.DeleteKey ( "belt_durability" );
		PlayerPrefs.DeleteKey ( "chest_durability" );
		PlayerPrefs.DeleteKey ( "hands_durability" );
		PlayerPrefs.DeleteKey ( "head_durability" );
		PlayerPrefs.DeleteKey ( "feet_durability" );
		PlayerPrefs.DeleteKey ( "pants_durability" );
		PlayerPrefs.DeleteKey ( "weapon_durability" );
		PlayerPrefs.DeleteKey ( "skill1_durability" );
		PlayerPrefs.DeleteKey ( "skill2_durability" );
		PlayerPrefs.DeleteKey ( "skill3_durability" );
		PlayerPrefs.DeleteKey ( "maxhealthbought" );
		PlayerPrefs.DeleteKey ( "maxmanabought" );
		PlayerPrefs.DeleteKey ( "gold" );
		if ( Everyplay.IsSupported (  ) )
		{
			Everyplay.SetMetadata ( "event" ,   "Fight To The Death" );
		}
		StartCoroutine ( doMoment (  ) );
		// The death token is spawned high over the player and, after 0.15 seconds, stored in the
		// player's cell. That cell is found by truncating playerPos rather than rounding it.
		GameObject tmp = setupScript.playerDeathToken;
		tmp = Instantiate ( tmp ,   new Vector3 ( playerToken.transform.position.x ,   playerToken.transform.position.y + 100.001f ,   playerToken.transform.position.z ) ,   tmp.transform.rotation ) as GameObject;
		yield return new WaitForSeconds ( 0.15f );
		randomLvl.map [ ( int ) ( playerPos.x ) ,   ( int ) ( playerPos.y ) ].tokenObj = tmp;
		// Scaling to zero hides the token while its transform stays active for the tutorial move
		// below.
		playerToken.transform.localScale = new Vector3 ( 0 ,   0 ,   0 );
		clearMarkerGroups (  );
		isPlayersTurn = false;
		// The tomb fields copy the current equipment values. Skill slots are copied only for
		// active UI cards; the others keep their earlier values.
		tombBelt = equipmentBelt;
		tombChest = equipmentChest;
		tombHands = equipmentHands;
		tombHead = equipmentHead;
		tombFeet = equipmentFeet;
		tombPants = equipmentPants;
		tombWeapon = equipmentWeapon;
		// Whether a card is active is read from lootScript, but the index is read from the
		// cardScript on this object.
		if ( lootScript.uiCard [ 0 ].activeSelf )
		{
			tombSkill1 = ( this.GetComponent ( typeof(cardScript) ) as cardScript ).uiCard [ 0 ].cardIndexNum;
		}
		if ( lootScript.uiCard [ 1 ].activeSelf )
		{
			tombSkill2 = ( this.GetComponent ( typeof(cardScript) ) as cardScript ).uiCard [ 1 ].cardIndexNum;
		}
		if ( lootScript.uiCard [ 2 ].activeSelf )
		{
			tombSkill3 = ( this.GetComponent ( typeof(cardScript) ) as cardScript ).uiCard [ 2 ].cardIndexNum;
		}
		// The tutorial swaps in the next crusaderBackup character. It advances
		// crusaderBackupCount, resets playerPos and myStatus, points every enemy in EnemyGroup at
		// the new token, and gives the turn back.
		if ( setupScript.doTutorial )
		{
			yield return new WaitForSeconds ( 1 );
			iTween.MoveTo ( playerToken ,   setupScript.crusaderBackup [ setupScript.crusaderBackupCount ].transform.position ,   1 );
			lootScript.uiCard [ 0 ].SetActive ( false );
			lootScript.uiCard [ 1 ].SetActive ( false );
			lootScript.uiCard [ 2 ].SetActive ( false );
			yield return new WaitForSeconds ( 1 );
			playerToken.SetActive ( false );
			playerToken = setupScript.crusaderBackup [ setupScript.crusaderBackupCount ];
			playerPos.x = playerToken.transform.position.x;
			playerPos.y = playerToken.transform.position.z;
			setupScript.crusaderBackupCount += 1;
			myStatus = playerToken.GetComponent ( typeof(charStatus) ) as charStatus;
			foreach ( Transform c  in  setupScript.EnemyGroup )
			{
				( c.GetComponent ( typeof(AIbase) ) as AIbase ).target = playerToken;
			}
			setPlayerTurn (  );
		}
		else
		{
			// A reset clears every tomb key; an ordinary death writes them, together with the
			// current level.
			if ( isReset )
			{
				PlayerPrefs.DeleteKey ( "tombLevel" );
				PlayerPrefs.DeleteKey ( "tombBelt" );
				PlayerPrefs.DeleteKey ( "tombChest" );
				PlayerPrefs.DeleteKey ( "tombHands" );
				PlayerPrefs.DeleteKey ( "tombHead" );
				PlayerPrefs.DeleteKey ( "tombFeet" );
				PlayerPrefs.DeleteKey ( "tombPants" );
				PlayerPrefs.DeleteKey ( "tombWeapon" );
				PlayerPrefs.DeleteKey ( "tombSkill1" );
				PlayerPrefs.DeleteKey ( "tombSkill2" );
				PlayerPrefs.DeleteKey ( "tombSkill3" );
			}
			else
			{
				PlayerPrefs.SetInt ( "tombLevel" ,   setupScript.currentLevel );
				PlayerPrefs.SetInt ( "tombBelt" ,   tombBelt );
				PlayerPrefs.SetInt ( "tombChest" ,   tombChest );
				PlayerPrefs.SetInt ( "tombHands" ,   tombHands );
				PlayerPrefs.SetInt ( "tombHead" ,   tombHead );
				PlayerPrefs.SetInt ( "tombFeet" ,   tombFeet );
				PlayerPrefs.SetInt ( "tombPants" ,   tombPants );
				PlayerPrefs.SetInt ( "tombWeapon" ,   tombWeapon );
				PlayerPrefs.SetInt ( "tombSkill1" ,   tombSkill1 );
				PlayerPrefs.SetInt ( "tombSkill2" ,   tombSkill2 );
				PlayerPrefs.SetInt ( "tombSkill3" ,   tombSkill3 );
			}
			// Timeline: 3 seconds, then the death banner, then the death tutorial, then 5 seconds
			// before the menu loader.
			yield return new WaitForSeconds ( 3 );
			StartCoroutine ( setBanner ( lootScript.deathBannerGUI ,   1 ) );
			// Yielding the enumerator makes this coroutine wait until checkTutorial2D has
			// finished.
			yield return checkTutorial2D ( "tutorial_death" ,   deathTutorialParent2D ,   new Vector3 ( 482 ,   1692 ,   - 7.5f ) ,   1.5f );
			yield return new WaitForSeconds ( 5 );
			if ( Everyplay.IsSupported (  ) )
			{
				Everyplay.StopRecording (  );
			}
			Handheld.SetActivityIndicatorStyle ( AndroidActivityIndicatorStyle.Small );
			Handheld.StartActivityIndicator (  );
			yield return new WaitForSeconds ( 0 );
			Application.LoadLevel ( "BackToMenuLoader" );
		}
	}

	/// <summary>
	/// Coroutine that resolves the trap under character c, and for a teleport moves c to a new
	/// cell. It ends only when the wait loop at the end sees no tag delay.
	/// </summary>
	public virtual  IEnumerator applyTrap ( Transform c  )
	{
		// A null c is only logged; x and y then stay 0, so cell (0,0) is read.
		if ( c == null )
		{
			print ( "Null" );
		}
		bool checkAgain = false;
		int x = 0;
		int y = 0;
		if ( c )
		{
			x = Mathf.RoundToInt ( c.position.x );
			y = Mathf.RoundToInt ( c.position.z );
		}
		// For the player, the cell comes from playerPos rather than from the transform.
		if ( c && c == playerToken.transform )
		{
			x = Mathf.RoundToInt ( playerPos.x );
			y = Mathf.RoundToInt ( playerPos.y );
		}
		// A cell with no trap, or a trap whose expiration is 0, skips straight to the wait loop.
		if ( randomLvl.map [ x ,   y ].trap != null && randomLvl.map [ x ,   y ].trap.expiration != 0 )
		{
			// An Evil-only trap ignores characters tagged Good, and a Good-only trap ignores those
			// tagged Evil.
			if ( randomLvl.map [ x ,   y ].trap.onEvilOnly && c.gameObject.tag == "Good" || randomLvl.map [ x ,   y ].trap.onGoodOnly && c.gameObject.tag == "Evil" )
			{
				yield break;
			}
			// A trap with expiration -10 destroys the cell's token and shows its graphic at ground
			// height in TrapGroup for 5 seconds.
			if ( randomLvl.map [ x ,   y ].trap.expiration == - 10 )
			{
				if ( randomLvl.map [ x ,   y ].tokenObj )
				{
					Destroy ( randomLvl.map [ x ,   y ].tokenObj ,   0 );
				}
				GameObject tmp = Instantiate ( randomLvl.map [ x ,   y ].trap.graphic ,   new Vector3 ( x ,   0.010f ,   y ) ,   randomLvl.map [ x ,   y ].trap.graphic.transform.rotation ) as GameObject;
				tmp.transform.parent = setupScript.TrapGroup;
				Destroy ( tmp ,   5 );
			}
			// The sound plays only when the trap also has a graphic.
			if ( randomLvl.map [ x ,   y ].trap.soundFX && randomLvl.map [ x ,   y ].trap.graphic )
			{
				PlaySoundAtLoc ( randomLvl.map [ x ,   y ].trap.soundFX ,   new Vector3 ( x ,   0 ,   y ) );
			}
			charStatus status = c.GetComponent ( typeof(charStatus) ) as charStatus;
			trap tmpTrap = randomLvl.map [ x ,   y ].trap;
			if ( tmpTrap.trapParticleEffect )
			{
				GameObject ParticleTmp = tmpTrap.trapParticleEffect;
				ParticleTmp = Instantiate ( ParticleTmp ,   new Vector3 ( c.position.x ,   c.position.y - 0.001f ,   c.position.z ) ,   ParticleTmp.transform.rotation ) as GameObject;
				Destroy ( ParticleTmp ,   6 );
			}
			// Each nonzero field is applied through the matching charStatus method; extraMoves
			// counts only when positive.
			if ( tmpTrap.directDamage != 0 )
			{
				status.subHealth ( tmpTrap.directDamage );
			}
			if ( tmpTrap.healSelf != 0 )
			{
				status.addHealth ( tmpTrap.healSelf );
			}
			if ( tmpTrap.manaBoon != 0 )
			{
				status.addMana ( tmpTrap.manaBoon );
			}
			if ( tmpTrap.manaDrain != 0 )
			{
				status.subMana ( tmpTrap.manaDrain );
			}
			if ( tmpTrap.extraMoves > 0 )
			{
				status.addMoves ( tmpTrap.extraMoves ,   true );
			}
			if ( tmpTrap.noMoves != 0 )
			{
				status.setNoMoves ( tmpTrap.noMoves ,   true );
			}
			if ( tmpTrap.conditionBleeding != 0 )
			{
				status.setBleeding ( tmpTrap.conditionBleeding ,   true );
			}
			if ( tmpTrap.conditionBlocking != 0 )
			{
				status.setBlocking ( tmpTrap.conditionBlocking ,   true );
			}
			if ( tmpTrap.conditionBurning != 0 )
			{
				status.setBurning ( tmpTrap.conditionBurning ,   true );
			}
			if ( tmpTrap.conditionCombatAdvantage != 0 )
			{
				status.setCombatAdvantage ( tmpTrap.conditionCombatAdvantage ,   true );
			}
			if ( tmpTrap.conditionPoison != 0 )
			{
				status.setPoison ( tmpTrap.conditionPoison ,   true );
			}
			if ( tmpTrap.conditionStun != 0 )
			{
				status.setStun ( tmpTrap.conditionStun ,   true );
			}
			// This runs after the condition setters above, so a trap that both sets and removes
			// conditions leaves none.
			if ( tmpTrap.removeAllConditions )
			{
				status.stopBleeding (  );
				status.stopBlocking (  );
				status.stopBurning (  );
				status.stopCombatAdvantage (  );
				status.stopPoison (  );
				status.stopStun (  );
				status.stopNoMoves (  );
				status.stopSkipTurn (  );
				StartCoroutine ( status.checkTags (  ) );
			}
			if ( tmpTrap.expiration == - 10 || tmpTrap.expiration > 1 )
			{
				// Only harmful fields are summed, so healing, mana gain, extra moves and blocking
				// never set the flag. A trap with directDamage 3 and other fields 0 gives 3 and
				// calls setOnTrap.
				if ( tmpTrap.directDamage + tmpTrap.manaDrain + tmpTrap.noMoves + tmpTrap.conditionBleeding + tmpTrap.conditionBurning + tmpTrap.conditionCombatAdvantage + tmpTrap.conditionPoison + tmpTrap.conditionStun > 0 )
				{
					status.setOnTrap ( 1 );
				}
			}
			// Teleport hides every renderer and its shadow, sets doWait, and makes up to 100 draws
			// for a destination.
			if ( tmpTrap.teleport > 0 )
			{
				checkAgain = true;
				Renderer[] allRenderers = c.gameObject.GetComponentsInChildren < Renderer > (  );
				foreach ( Renderer r  in  allRenderers )
				{
					r.enabled = false;
					if ( r.gameObject.GetComponent ( typeof(FS_ShadowSimple) ) )
					{
						( r.gameObject.GetComponent ( typeof(FS_ShadowSimple) ) as FS_ShadowSimple ).enabled = false;
					}
				}
				status.doWait = true;
				int newX = x;
				int newY = y;
				int crashCounter = 0;
				int randX = 0;
				int randY = 0;
				int randRoom = randomLvl.map [ newX ,   newY ].RoomID - 1;
				while ( crashCounter < 100 )
				{
					if ( randRoom > - 1 )
					{
						randX = Random.Range ( randomLvl.rooms [ randRoom ].x ,   randomLvl.rooms [ randRoom ].x + randomLvl.rooms [ randRoom ].width - 1 );
						randY = Random.Range ( randomLvl.rooms [ randRoom ].y ,   randomLvl.rooms [ randRoom ].y + randomLvl.rooms [ randRoom ].height - 1 );
					}
					else
					{
						// Outside a room, the target is 1 to 5 cells away on each axis, with a
						// random sign. For example, at (10,10) a draw of 3 and -2 gives (13,8).
						// A draw off the map is a failed try.
						randX = Random.Range ( 1 ,   6 );
						if ( Random.Range ( 0 ,   2 ) == 0 )
						{
							randX *= - 1;
						}
						randX += Mathf.RoundToInt ( c.position.x );
						randY = Random.Range ( 1 ,   6 );
						if ( Random.Range ( 0 ,   2 ) == 0 )
						{
							randY *= - 1;
						}
						randY += Mathf.RoundToInt ( c.position.z );
					}
					// A destination must lie inside the map, be unoccupied, have no AI, be
					// revealed and not be on the perimeter. On success the old cell is freed, and
					// hasAI moves only for characters other than the player.
					if ( randX >= 0 && randY >= 0 && randX < randomLvl.maxWidth && randY < randomLvl.maxHeight && ! randomLvl.map [ randX ,   randY ].isOccupied && ! randomLvl.map [ randX ,   randY ].hasAI && randomLvl.map [ randX ,   randY ].isRevealed && ! randomLvl.map [ randX ,   randY ].isPerimeter )
					{
						randomLvl.map [ newX ,   newY ].isOccupied = false;
						randomLvl.map [ newX ,   newY ].hasAI = false;
						if ( c.gameObject != playerToken )
						{
							randomLvl.map [ randX ,   randY ].hasAI = true;
						}
						randomLvl.map [ randX ,   randY ].isOccupied = true;
						newX = randX;
						newY = randY;
						break;
					}
					// If all 100 draws fail, newX and newY keep x and y, so the character tweens
					// back onto its own cell and no flags change.
					crashCounter++;
				}
				if ( tmpTrap.trapParticleEffect )
				{
					GameObject ParticleTmp2 = tmpTrap.trapParticleEffect;
					ParticleTmp2 = Instantiate ( ParticleTmp2 ,   new Vector3 ( newX ,   c.position.y - 0.001f ,   newY ) ,   ParticleTmp2.transform.rotation ) as GameObject;
					Destroy ( ParticleTmp2 ,   6 );
				}
				// The token on the cell under c's transform is reactivated before c moves away.
				if ( randomLvl.map [ Mathf.RoundToInt ( c.gameObject.transform.position.x ) ,   Mathf.RoundToInt ( c.gameObject.transform.position.z ) ].tokenObj )
				{
					randomLvl.map [ Mathf.RoundToInt ( c.gameObject.transform.position.x ) ,   Mathf.RoundToInt ( c.gameObject.transform.position.z ) ].tokenObj.SetActive ( true );
				}
				iTween.MoveTo ( c.gameObject ,   new Vector3 ( newX ,   c.position.y ,   newY ) ,   0.55f );
				yield return new WaitForSeconds ( 0.55f );
				// After the tween's time the position is set exactly, so the final cell never
				// depends on the tween's last step.
				c.position = new Vector3 ( newX ,   c.position.y ,   newY );
				if ( c == playerToken.transform )
				{
					playerPos.x = newX;
					playerPos.y = newY;
				}
				// Each renderer is checked first, since it may have been destroyed during the
				// wait.
				foreach ( Renderer r  in  allRenderers )
				{
					if ( r )
					{
						r.enabled = true;
					}
					if ( r && r.gameObject.GetComponent ( typeof(FS_ShadowSimple) ) )
					{
						( r.gameObject.GetComponent ( typeof(FS_ShadowSimple) ) as FS_ShadowSimple ).enabled = true;
					}
				}
			}
			if ( c )
			{
				yield return new WaitForSeconds ( 0.2f );
			}
		}
		// Waits in 0.25 second steps while c exists, its doingTagDelay is set and its health is
		// above 0.
		while ( c && ( ( c.GetComponent ( typeof(charStatus) ) as charStatus ).doingTagDelay && ( c.GetComponent ( typeof(charStatus) ) && ( c.GetComponent ( typeof(charStatus) ) as charStatus ).health > 0 ) ) )
		{
			yield return new WaitForSeconds ( 0.25f );
		}
		// A teleport adds a further 0.5 seconds before the coroutine ends.
		if ( checkAgain && c != null )
		{
			yield return new WaitForSeconds ( 0.5f );
		}
	}

}
