/*
 * Two hand-built generator state machines handle the player's turn markers and the loot tutorial
 * check. Every value that must survive a yield is kept as an enumerator field, and each enumerator
 * resumes from its integer _state. SetMarkersRoutine can wait two seconds first, then clears the
 * marker groups. When the player must skip, it starts enemyTurn; otherwise it walks eight
 * directions from playerPos over randomLvl.map to place move, door and pickup markers, then places
 * target markers for the selected card. Placement can pause to yield the shop tutorial check and
 * resumes in the same direction.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

public partial class playerScript : MonoBehaviour
{
	/// <summary>
	/// Enumerable wrapper that creates a fresh LootTutorialEnumerator for the same owner each time
	/// it is enumerated.
	/// </summary>
	[Serializable]
	internal sealed class LootTutorialRoutine : Boo.Lang.GenericGenerator<bool>
	{
		internal playerScript owner;

		public LootTutorialRoutine(playerScript self_)
		{
			owner = self_;
		}

		public override System.Collections.Generic.IEnumerator<bool> GetEnumerator()
		{
			return new LootTutorialEnumerator(owner);
		}

		[Serializable]
		internal sealed class LootTutorialEnumerator : Boo.Lang.GenericGeneratorEnumerator<bool>, System.Collections.IEnumerator
		{
			internal playerScript owner;

			public LootTutorialEnumerator(playerScript self_)
			{
				owner = self_;
			}

			/// <summary>
			/// The default state is the first call, state 2 resumes after the tutorial value was
			/// handed out, and state 1 is finished, so any later call returns false.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
				case 1:
					return false;
				case 2:
					break;
				default:
					// With the "tutorial_loot" key already stored, nothing is yielded and the
					// routine ends on this first call.
					if (!PlayerPrefs.HasKey("tutorial_loot"))
					{
						return Yield(2, owner.checkTutorial("tutorial_loot"));
					}
					break;
				}
				YieldDefault(1);
				return false;
			}
		}
	}

	/// <summary>
	/// The wait flag is passed into every enumerator this routine creates, so each enumeration of
	/// one instance repeats the same optional delay.
	/// </summary>
	[Serializable]
	internal sealed class SetMarkersRoutine : Boo.Lang.GenericGenerator<object>
	{
		internal bool wait;

		internal playerScript owner;

		public SetMarkersRoutine(bool wait, playerScript self_)
		{
			this.wait = wait;
			owner = self_;
		}

		public override System.Collections.Generic.IEnumerator<object> GetEnumerator()
		{
			return new MarkerEnumerator(wait, owner);
		}

		[Serializable]
		internal sealed class MarkerEnumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
		{
			/// <summary>
			/// Direction 0 to 7 being scanned in placeMarkers, then reused as the next free
			/// enemyMarkerArray slot for magic targets; it is a field so a mid-direction yield can
			/// resume in the same direction.
			/// </summary>
			internal int index;

			internal int tileX;

			internal int tileY;

			internal int rightX;

			internal int upY;

			internal int leftX;

			internal int downY;

			/// <summary>
			/// Next doorMarker slot, advanced only for a perimeter entrance met on step 1.
			/// </summary>
			internal int doorIndex;

			internal int moveDistance;

			internal int step;

			internal int attackRange;

			internal skillType cardSkill;

			/// <summary>
			/// Up to 25 candidate target positions, filled from slot 0, with targetIndex on the
			/// last one written and -1 when none were found.
			/// </summary>
			internal Vector2[] targets;

			internal int targetIndex;

			internal Transform target;

			internal System.Collections.IEnumerator enemyEnumerator;

			internal System.Collections.IEnumerator markerEnumerator;

			internal int minX;

			internal int maxX;

			internal int minY;

			internal int maxY;

			internal int corpseIndex;

			internal GameObject[] corpses;

			internal int corpseCount;

			internal int chestIndex;

			internal GameObject[] chests;

			internal int chestCount;

			internal bool wait;

			internal playerScript owner;

			public MarkerEnumerator(bool wait, playerScript self_)
			{
				this.wait = wait;
				owner = self_;
			}

			/// <summary>
			/// States: the default is the first call, 2 resumes after the two-second wait, 3
			/// resumes after the shop tutorial yield, and 1 means finished.
			/// </summary>
			public override bool MoveNext()
			{
				switch (_state)
				{
				case 1:
					return false;
				case 2:
					break;
				case 3:
					// tileX and tileY still hold the shopkeeper's tile from before the yield, so
					// the interrupted direction's pickup marker lands there, then scanning
					// continues with the next direction.
					owner.pickupMarkerArray[index].transform.position = new Vector3(tileX, 0.02f, tileY);
					index++;
					return placeMarkers();
				default:
					if (wait)
					{
						return Yield(2, new WaitForSeconds(2f));
					}
					break;
				}
				// clearMarkerGroups runs before the skip check, so it happens on both branches.
				owner.clearMarkerGroups();
				if (owner.myStatus.hasSkipTurn < 1)
				{
					owner.topMenu.SetActive(true);
					index = 0;
					tileX = default(int);
					tileY = default(int);
					rightX = default(int);
					upY = default(int);
					leftX = default(int);
					downY = default(int);
					doorIndex = 0;
					// A selected Magic card limits move markers to one step; with no card
					// (currentCard -1) or any other skill, setQuickMoveDistance supplies the
					// distance.
					moveDistance = ((owner.currentCard <= -1 || ((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.skillType != skillType.Magic) ? owner.setQuickMoveDistance() : 1);
					return placeMarkers();
				}
				// With hasSkipTurn of 1 or more no markers are placed; enemyTurn starts and this
				// routine ends in state 1.
				owner.StartCoroutine_Auto(owner.enemyTurn());
				YieldDefault(1);
				return false;
			}

			/// <summary>
			/// The move marker for a direction is moved on every open step, so it ends on the
			/// farthest tile reached before something stops the line.
			/// </summary>
			private bool placeMarkers()
			{
				// Offsets per index, scaled by step: 0 (0,-1), 1 (+1,-1), 2 (-1,-1), 3 (0,+1), 4
				// (+1,0), 5 (-1,0), 6 (+1,+1), 7 (-1,+1). With playerPos (3,4), index 4 and
				// moveDistance 2, the tiles visited are (4,4) then (5,4).
				while (index < 8)
				{
					step = 1;
					while (step < moveDistance + 1)
					{
						if (index == 0)
						{
							tileX = Mathf.RoundToInt(playerScript.playerPos.x);
							tileY = Mathf.RoundToInt(playerScript.playerPos.y) - step;
						}
						else if (index == 1)
						{
							tileX = Mathf.RoundToInt(playerScript.playerPos.x) + step;
							tileY = Mathf.RoundToInt(playerScript.playerPos.y) - step;
						}
						else if (index == 2)
						{
							tileX = Mathf.RoundToInt(playerScript.playerPos.x) - step;
							tileY = Mathf.RoundToInt(playerScript.playerPos.y) - step;
						}
						else if (index == 3)
						{
							tileX = Mathf.RoundToInt(playerScript.playerPos.x);
							tileY = Mathf.RoundToInt(playerScript.playerPos.y) + step;
						}
						else if (index == 4)
						{
							tileX = Mathf.RoundToInt(playerScript.playerPos.x) + step;
							tileY = Mathf.RoundToInt(playerScript.playerPos.y);
						}
						else if (index == 5)
						{
							tileX = Mathf.RoundToInt(playerScript.playerPos.x) - step;
							tileY = Mathf.RoundToInt(playerScript.playerPos.y);
						}
						else if (index == 6)
						{
							tileX = Mathf.RoundToInt(playerScript.playerPos.x) + step;
							tileY = Mathf.RoundToInt(playerScript.playerPos.y) + step;
						}
						else if (index == 7)
						{
							tileX = Mathf.RoundToInt(playerScript.playerPos.x) - step;
							tileY = Mathf.RoundToInt(playerScript.playerPos.y) + step;
						}
						// Clamping keeps map indexing inside [0, maxWidth-1] and [0, maxHeight-1];
						// near an edge the same clamped tile can be visited on several steps.
						if (tileX < 0)
						{
							tileX = 0;
						}
						if (tileY < 0)
						{
							tileY = 0;
						}
						if (tileX > randomLvl.maxWidth - 1)
						{
							tileX = randomLvl.maxWidth - 1;
						}
						if (tileY > randomLvl.maxHeight - 1)
						{
							tileY = randomLvl.maxHeight - 1;
						}
						// The four neighbours are clamped the same way, so at an edge a neighbour
						// can be the tile itself.
						rightX = tileX + 1;
						leftX = tileX - 1;
						upY = tileY + 1;
						downY = tileY - 1;
						if (leftX < 0)
						{
							leftX = 0;
						}
						if (downY < 0)
						{
							downY = 0;
						}
						if (rightX > randomLvl.maxWidth - 1)
						{
							rightX = randomLvl.maxWidth - 1;
						}
						if (upY > randomLvl.maxHeight - 1)
						{
							upY = randomLvl.maxHeight - 1;
						}
						// Both halves of this test require the tile to be not perimeter, not
						// occupied and revealed; such open tiles extend the move line.
						if ((!randomLvl.map[tileX, tileY].isPerimeter && !randomLvl.map[tileX, tileY].isOccupied && randomLvl.map[tileX, tileY].isRevealed) || ((randomLvl.map[rightX, tileY].isEnterance || randomLvl.map[leftX, tileY].isEnterance || randomLvl.map[tileX, upY].isEnterance || randomLvl.map[tileX, downY].isEnterance) && !randomLvl.map[tileX, tileY].isPerimeter && !randomLvl.map[tileX, tileY].isOccupied && randomLvl.map[tileX, tileY].isRevealed))
						{
							// Past the first step, a trapped tile ends the direction with no
							// marker on it, leaving the marker on the previous tile. On step 1, a
							// trapped tile still gets the marker and is stopped by the check
							// below.
							if (step > 1 && randomLvl.map[tileX, tileY].trap != null)
							{
								break;
							}
							// A hasNoMoves of 1 or more hides move markers, but the scan still
							// runs.
							if (owner.myStatus.hasNoMoves < 1)
							{
								owner.moveMarkerArray[index].transform.position = new Vector3(tileX, 0.02f, tileY);
							}
							// The line stops on this tile when it touches an entrance or a
							// neighbouring token with layer above 1 on an untrapped tile, or when
							// this tile holds a trap.
							if ((randomLvl.map[rightX, tileY].isEnterance || randomLvl.map[leftX, tileY].isEnterance || randomLvl.map[tileX, upY].isEnterance || randomLvl.map[tileX, downY].isEnterance || (randomLvl.map[rightX, tileY].tokenObj && randomLvl.map[rightX, tileY].tokenObj.layer > 1 && randomLvl.map[rightX, tileY].trap == null) || (randomLvl.map[leftX, tileY].tokenObj && randomLvl.map[leftX, tileY].tokenObj.layer > 1 && randomLvl.map[leftX, tileY].trap == null) || (randomLvl.map[tileX, upY].tokenObj && randomLvl.map[tileX, upY].tokenObj.layer > 1 && randomLvl.map[tileX, upY].trap == null) || (randomLvl.map[tileX, downY].tokenObj && randomLvl.map[tileX, downY].tokenObj.layer > 1 && randomLvl.map[tileX, downY].trap == null) || randomLvl.map[tileX, tileY].trap != null) && !randomLvl.map[tileX, tileY].isPerimeter && !randomLvl.map[tileX, tileY].isOccupied && randomLvl.map[tileX, tileY].isRevealed)
							{
								break;
							}
							step++;
							continue;
						}
						// Reached only for a tile that is not open. Each case acts only on step 1,
						// a blocker directly beside the player, and all of them end the direction
						// at the break below.
						if (randomLvl.map[tileX, tileY].isEnterance && randomLvl.map[tileX, tileY].isPerimeter)
						{
							if (step <= 1)
							{
								owner.doorMarker[doorIndex].transform.position = new Vector3(tileX, 0.02f, tileY);
								doorIndex++;
							}
						}
						else if (randomLvl.map[tileX, tileY].tokenObj)
						{
							if (step <= 1)
							{
								// Pickup markers go on token layers 10–11 and 13–16, and on layer
								// 12 unless the selected card uses corpses. A card with useChest
								// suppresses all of them, as does an AI on the tile.
								if (randomLvl.map[tileX, tileY].tokenObj.layer >= 10 && randomLvl.map[tileX, tileY].tokenObj.layer <= 11 || (randomLvl.map[tileX, tileY].tokenObj.layer >= 13 && randomLvl.map[tileX, tileY].tokenObj.layer <= 16) || (randomLvl.map[tileX, tileY].tokenObj.layer == 12 && (owner.currentCard == -1 || !((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.useCorpse)))
								{
									if (owner.currentCard == -1 || !((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.useChest)
									{
										if (!randomLvl.map[tileX, tileY].hasAI)
										{
											// The loot tutorial coroutine starts each time a
											// pickup marker is placed.
											owner.StartCoroutine_Auto(owner.checkLootTutorial());
											owner.pickupMarkerArray[index].transform.position = new Vector3(tileX, 0.02f, tileY);
										}
									}
								}
							}
						}
						else if (owner.setupScript.shopKeepObj != null && owner.setupScript.shopKeepObj.transform.position.x == tileX && owner.setupScript.shopKeepObj.transform.position.z == tileY)
						{
							if (step <= 1)
							{
								// Returning here leaves placeMarkers mid-direction; MoveNext state
								// 3 finishes this direction from the stored tileX and tileY.
								return Yield(3, owner.checkTutorial("tutorial_shop"));
							}
						}
						break;
					}
					index++;
				}
				// Runs only once all eight directions are done, including directions resumed after
				// a shop yield.
				placeCardMarkers();
				YieldDefault(1);
				return false;
			}

			/// <summary>
			/// Does nothing while currentCard is -1. Otherwise it places target markers for melee,
			/// range, corpse and chest cards, or marks reachable tiles for magic cards.
			/// </summary>
			private void placeCardMarkers()
			{
				if (owner.currentCard > -1)
				{
					// attackRange stays 0 for Potion and other skills, so a corpse or chest card
					// of such a skill only matches targets that round to the player's own tile.
					attackRange = 0;
					cardSkill = ((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.skillType;
					if (cardSkill == skillType.Melee)
					{
						attackRange = 1;
					}
					else if (cardSkill == skillType.Range)
					{
						attackRange = 5;
					}
					else if (cardSkill == skillType.Magic)
					{
						attackRange = 5;
					}
					else if (cardSkill == skillType.Potion)
					{
						owner.selfMarker.transform.position = new Vector3(playerScript.playerPos.x, 0.02f, playerScript.playerPos.y);
					}
					if (((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.skillType == skillType.Melee || ((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.skillType == skillType.Range || ((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.useCorpse || ((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.useChest)
					{
						targetIndex = -1;
						// The break below fires once targetIndex reaches 24, capping collection at
						// 25 targets.
						targets = new Vector2[25];
						target = null;
						if (((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.useCorpse)
						{
							corpseIndex = 0;
							corpses = GameObject.FindGameObjectsWithTag("deathToken");
							corpseCount = corpses.Length;
							while (corpseIndex < corpseCount)
							{
								target = corpses[corpseIndex].transform;
								// A target counts when its height is under 80 and both rounded
								// axis distances are within attackRange, which gives a square.
								// With range 1 and the player at (3,4), (4,5) qualifies and (5,4)
								// does not.
								if (target.position.y < 80f && Mathf.Abs(Mathf.RoundToInt(target.position.x) - Mathf.RoundToInt(playerScript.playerPos.x)) <= attackRange && Mathf.Abs(Mathf.RoundToInt(target.position.z) - Mathf.RoundToInt(playerScript.playerPos.y)) <= attackRange)
								{
									targetIndex++;
									targets[targetIndex] = new Vector2(target.position.x, target.position.z);
									if (targetIndex >= targets.Length - 1)
									{
										break;
									}
								}
								corpseIndex++;
							}
						}
						else if (((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.useChest)
						{
							chestIndex = 0;
							chests = GameObject.FindGameObjectsWithTag("chest");
							chestCount = chests.Length;
							while (chestIndex < chestCount)
							{
								target = chests[chestIndex].transform;
								if (target.position.y < 80f && Mathf.Abs(Mathf.RoundToInt(target.position.x) - Mathf.RoundToInt(playerScript.playerPos.x)) <= attackRange && Mathf.Abs(Mathf.RoundToInt(target.position.z) - Mathf.RoundToInt(playerScript.playerPos.y)) <= attackRange)
								{
									targetIndex++;
									targets[targetIndex] = new Vector2(target.position.x, target.position.z);
									if (targetIndex >= targets.Length - 1)
									{
										break;
									}
								}
								chestIndex++;
							}
						}
						else
						{
							enemyEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(owner.setupScript.EnemyGroup);
							while (enemyEnumerator.MoveNext())
							{
								target = (Transform)enemyEnumerator.Current;
								// onEvilOnly drops targets tagged "Good" and onGoodOnly drops
								// targets tagged "Evil"; a card with neither flag accepts both.
								if (target.position.y < 80f && Mathf.Abs(Mathf.RoundToInt(target.position.x) - Mathf.RoundToInt(playerScript.playerPos.x)) <= attackRange && Mathf.Abs(Mathf.RoundToInt(target.position.z) - Mathf.RoundToInt(playerScript.playerPos.y)) <= attackRange && (!((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.onEvilOnly || target.gameObject.tag != "Good") && (!((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.onGoodOnly || target.gameObject.tag != "Evil"))
								{
									targetIndex++;
									targets[targetIndex] = new Vector2(target.position.x, target.position.z);
									UnityScript.Lang.UnityRuntimeServices.Update(enemyEnumerator, target);
									if (targetIndex >= targets.Length - 1)
									{
										break;
									}
								}
							}
						}
						if (targetIndex > -1)
						{
							// Markers are handed targets from the last one collected backwards.
							// Each marker uses up one target even when line of sight fails, and
							// that marker then keeps its current position. The loop ends when
							// targets or markers run out.
							markerEnumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(owner.enemyMarkerGroup);
							while (markerEnumerator.MoveNext())
							{
								target = (Transform)markerEnumerator.Current;
								if (owner.isLineOfSight(playerScript.playerPos, targets[targetIndex]))
								{
									target.position = new Vector3(targets[targetIndex].x, 0.02f, targets[targetIndex].y);
									UnityScript.Lang.UnityRuntimeServices.Update(markerEnumerator, target);
								}
								targetIndex--;
								if (targetIndex < 0)
								{
									break;
								}
							}
						}
					}
					else if (((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.skillType == skillType.Magic)
					{
						// index is 8 after the direction scan, so it is reset to fill
						// enemyMarkerArray from slot 0.
						index = 0;
						// An 11×11 square centred on the player, with exclusive upper bounds
						// clamped to the map size. With player x 3, minX is -2, clamped to 0, and
						// maxX is 9.
						minX = Mathf.RoundToInt(playerScript.playerPos.x) - 5;
						maxX = Mathf.RoundToInt(playerScript.playerPos.x) + 6;
						minY = Mathf.RoundToInt(playerScript.playerPos.y) - 5;
						maxY = Mathf.RoundToInt(playerScript.playerPos.y) + 6;
						if (minX < 0)
						{
							minX = 0;
						}
						if (maxX > randomLvl.maxWidth)
						{
							maxX = randomLvl.maxWidth;
						}
						if (minY < 0)
						{
							minY = 0;
						}
						if (maxY > randomLvl.maxHeight)
						{
							maxY = randomLvl.maxHeight;
						}
						for (tileX = minX; tileX < maxX; tileX++)
						{
							for (tileY = minY; tileY < maxY; tileY++)
							{
								// Eligible tiles are not perimeter, revealed, not the player's
								// tile, hold no token, have CorridorID above -1 and are in line of
								// sight. Empty tiles in the ring next to the player are excluded,
								// but occupied ones there stay. Occupied tiles qualify only when
								// the card spawns nothing, does not teleport to the target tile,
								// and has no areaOfEffect with a blockerObject.
								if (!randomLvl.map[tileX, tileY].isPerimeter && randomLvl.map[tileX, tileY].isRevealed && (tileX != Mathf.RoundToInt(playerScript.playerPos.x) || tileY != Mathf.RoundToInt(playerScript.playerPos.y)) && !randomLvl.map[tileX, tileY].tokenObj && (tileX < Mathf.RoundToInt(playerScript.playerPos.x) - 1 || tileX > Mathf.RoundToInt(playerScript.playerPos.x) + 1 || tileY < Mathf.RoundToInt(playerScript.playerPos.y) - 1 || tileY > Mathf.RoundToInt(playerScript.playerPos.y) + 1 || randomLvl.map[tileX, tileY].isOccupied) && (((!((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.spawnAlly && !((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.spawnEnemy && ((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.teleport != teleportWhereType.TargetTile && (((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.areaOfEffect == null || !((cardScript)owner.GetComponent(typeof(cardScript))).uiCard[owner.currentCard].card.areaOfEffect.blockerObject)) || !randomLvl.map[tileX, tileY].isOccupied) && randomLvl.map[tileX, tileY].CorridorID > -1 && owner.isLineOfSight(playerScript.playerPos, new Vector2(tileX, tileY))))
								{
									// Markers fill in scan order, column by column from minX.
									owner.enemyMarkerArray[index].transform.position = new Vector3(tileX, 0.02f, tileY);
									index++;
								}
							}
						}
					}
				}
			}
		}
	}
}
