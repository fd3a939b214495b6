/*
 * Tutorial speech bubbles, the level-collapse effect, quick-move distance, tile line-of-sight
 * checks and delayed removal of traps and enemies are handled here for the player. destroyLevel
 * picks random revealed tiles in each room and passes each to setDestroyLevelTile, which turns the
 * tile into a damaging trap and writes corridor ID -10 into both the map and the flat corridorID
 * array; destroyLevel then saves that array to PlayerPrefs. isLineOfSight sets the shared fields
 * xMod and yMod that notSightBlocker reads, so notSightBlocker's offsets only mean the right tiles
 * while isLineOfSight is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class playerScript : MonoBehaviour
{
	
	// Functions
		
	public IEnumerator tutorialBubbles(string name, Transform parentTrans, Vector3 offset, float wait, bool is2d)
	{
		
		// The flag is set before the wait, so it is already on during the delay, before any bubble
		// exists.
		PlayerPrefs.SetInt("showingTutorial", 1);
		
		yield return new WaitForSeconds(wait);
		
		// Each branch loads the prefab "bubbles/"+name from Resources, replaces the reference with
		// a fresh instance at height 100, then calls a different startup overload with 10 as the
		// last argument.
		if (is2d)
		{
			
			currentSpeechBubble = Resources.Load("bubbles/"+name, typeof(GameObject)) as GameObject;
			currentSpeechBubble = Instantiate(currentSpeechBubble, new Vector3(0, 100, 0), currentSpeechBubble.transform.rotation) as GameObject;
			currentSpeechBubble.GetComponent<speechBubbleScript>().startup(parentTrans, offset, true, 10);
			
		}
		else if (parentTrans == playerToken.transform)
		{
			
			// A bubble attached to the player token is stored on the token's charStatus rather
			// than on this script.
			playerToken.GetComponent<charStatus>().currentSpeechBubble = Resources.Load("bubbles/"+name, typeof(GameObject)) as GameObject;
			playerToken.GetComponent<charStatus>().currentSpeechBubble = Instantiate(playerToken.GetComponent<charStatus>().currentSpeechBubble, new Vector3(0, 100, 0), playerToken.GetComponent<charStatus>().currentSpeechBubble.transform.rotation) as GameObject;
			playerToken.GetComponent<charStatus>().currentSpeechBubble.GetComponent<speechBubbleScript>().startup(true, parentTrans, offset, 10);
			
		}
		else
		{
			
			currentSpeechBubble = Resources.Load("bubbles/"+name, typeof(GameObject)) as GameObject;
			currentSpeechBubble = Instantiate(currentSpeechBubble, new Vector3(0, 100, 0), currentSpeechBubble.transform.rotation) as GameObject;
			currentSpeechBubble.GetComponent<speechBubbleScript>().startup(parentTrans, offset, 10);
			
		}
		
	}
	
	public IEnumerator checkLootTutorial()
	{
		
		// checkTutorial runs only while the "tutorial_loot" key is absent.
		if (!PlayerPrefs.HasKey("tutorial_loot")) yield return checkTutorial("tutorial_loot");
		
	}
	
	/// <summary>
	/// -1 requests the full collapse, which shakes the screen and is allowed only once.
	/// </summary>
	public bool destroyLevel() { return destroyLevel(-1); }
	public bool destroyLevel(int destroyRoom)
	{
		
		// A room index of 0 or more bypasses the done flag, but it still sets the flag, so a later
		// full collapse is refused.
		if (doneDestroyLevel && destroyRoom < 0) return false;
		
		doneDestroyLevel = true;
		
		int x;
		int y;
		int num = 1;
		int j;
		int k;
		int l = 0;
		GameObject obj = endTile[0];
		
		if (destroyRoom < 0) StartCoroutine(GetComponent<userInterface>().doShake(4));
		
		for (int i = 0; i < randomLvl.roomId-1; i++) {
			
			j = 0;
			l = 0;
			
			// With num at 1, one revealed tile per room collapses. The portal room (index
			// portalRoom-1) is skipped unless it is the requested room. Random.Range on ints
			// excludes the max, so for x=10, width=5 the picks are 10 to 13, never the last column
			// or row.
			while (j < num) {
				
				if (i != randomLvl.portalRoom-1 || i == destroyRoom) {
					
					x = Random.Range(randomLvl.rooms[i].x, randomLvl.rooms[i].x+randomLvl.rooms[i].width-1);
					y = Random.Range(randomLvl.rooms[i].y, randomLvl.rooms[i].y+randomLvl.rooms[i].height-1);
					
					if (randomLvl.map[x,y].isRevealed) {
						setDestroyLevelTile(x, y);
						j++;
					}
					
				}
				
				l++;
				
				// The attempt counter stops a room with no revealed tiles, or the skipped portal
				// room, from looping forever.
				if (l > 100) break;
				
			}
			
			j = 0;
			l = 0;
			
			// Random.Range(1, 4) is redrawn at every loop check, so the 1 to 3 crack target can
			// change between iterations. Here the portal room is always skipped, even when it is
			// destroyRoom.
			while (j < Random.Range(1, 4)) {
				
				if (i != randomLvl.portalRoom-1) {
					
					x = Random.Range(randomLvl.rooms[i].x, randomLvl.rooms[i].x+randomLvl.rooms[i].width-1);
					y = Random.Range(randomLvl.rooms[i].y, randomLvl.rooms[i].y+randomLvl.rooms[i].height-1);
					
					if (randomLvl.map[x,y].isRevealed) {
						
						obj = floorCracks[Random.Range(0, 2)];
						obj = Instantiate(obj, new Vector3(x, 0.001f, y), obj.transform.rotation) as GameObject;
						
						// Each crack gets a random yaw of 0 to 359 degrees.
						k = Random.Range(0, 360);
						
						Quaternion rot = obj.transform.localRotation;
						Vector3 vec = rot.eulerAngles;
						vec.y = k;
						
						rot.eulerAngles = vec;
						
						obj.transform.localRotation = rot;
						
						j++;
						
					}
					
				}
				
				l++;
				
				if (l > 100) break;
				
			}
			
		}
		
		// Saves the corridor IDs changed by setDestroyLevelTile.
		PlayerPrefsX.SetIntArray("corridorID", randomLvl.corridorID);
		
		return true;
		
	}
	
	public void setDestroyLevelTile(int x, int y)
	{
		
		// endTile[0] is the prefab used for the collapsed tile's trap graphic.
		GameObject obj = endTile[0];
		
		// An existing trap is cleared from the map, and the first TrapGroup child at the same
		// rounded x,z is destroyed.
		if (randomLvl.map[x,y].trap != null) {
			
			randomLvl.map[x,y].trap = null;
			
			foreach (Transform i in setupScript.TrapGroup) {
				
				if (Mathf.RoundToInt(i.position.x) == x) {
					if (Mathf.RoundToInt(i.position.z) == y) {
						Destroy(i.gameObject, 0);
						break;
					}
				}
				
			}
			
		}
		
		// The new trap's graphic sits at height 0.019 under TrapGroup.
		randomLvl.map[x,y].trap = new trap();
		randomLvl.map[x,y].trap.graphic = Instantiate(obj, new Vector3(x, 0.019f, y), obj.transform.rotation) as GameObject;
		randomLvl.map[x,y].trap.graphic.transform.parent = GetComponent<setupLvl>().TrapGroup.transform;
		
		// The corridor ID is mirrored into the flat array at y*maxWidth+x. For example, with
		// maxWidth 40, tile (3,2) maps to index 83. The trap graphic scales in, perimeter tiles
		// sink to y -5 over 2.5 s, and tile and token objects are destroyed at 1.5 s, partway
		// through that move.
		if (randomLvl.map[x,y].CorridorID >= -10) {
			
			randomLvl.map[x,y].CorridorID = -10;
			randomLvl.corridorID[(y*randomLvl.maxWidth) + x] = -10;
			
			iTween.ScaleFrom(randomLvl.map[x,y].trap.graphic, new Hashtable {
				{ "time", 1f },
				{ "scale", new Vector3(0, 0, 0) },
				{ "easetype", "easeOutElastic" }
			});
			
			if (randomLvl.map[x,y].tileObj) {
				
				if (randomLvl.map[x,y].isPerimeter) {
					
					iTween.MoveTo(randomLvl.map[x,y].tileObj, new Hashtable {
						{ "time", 2.5f },
						{ "y", -5 },
						{ "easetype", "easeInSine" }
					});
					
				}
				
				Destroy(randomLvl.map[x,y].tileObj, 1.5f);
				randomLvl.map[x,y].tileObj = null;
				
			}
			
			if (randomLvl.map[x,y].tokenObj) {
				
				iTween.MoveTo(randomLvl.map[x,y].tokenObj, new Hashtable {
					{ "time", 2.5f },
					{ "y", -5 },
					{ "easetype", "easeInSine" }
				});
				Destroy(randomLvl.map[x,y].tokenObj, 1.5f);
				
			}
			
		} else {
			
			// Tiles whose corridor ID is already below -10 lose their objects at once, with no
			// animation, and keep their ID.
			if (randomLvl.map[x,y].tileObj) Destroy(randomLvl.map[x,y].tileObj);
			if (randomLvl.map[x,y].tokenObj) Destroy(randomLvl.map[x,y].tokenObj);
			
		}
		
		randomLvl.map[x,y].isEnterance = false;
		
		// Every collapsed tile deals 5 direct damage and 2 burning, and expires after 10.
		randomLvl.map[x,y].trap.directDamage = 5;
		randomLvl.map[x,y].trap.conditionBurning = 2;
		randomLvl.map[x,y].trap.expiration = 10;
		
	}
	
	/// <summary>
	/// Returns 1 if any live enemy without the "Good" tag counts as near, and 3 otherwise. An Evil
	/// enemy counts within 10 tiles on both axes. Any other enemy counts only within 5 on both
	/// axes. Enemies at y 80 or above are ignored. For example, an Evil enemy at dx 8, dz 3 gives
	/// 1, and a non-Evil one at dx 8 is skipped.
	/// </summary>
	public int setQuickMoveDistance()
	{
		
		foreach (Transform i in setupScript.EnemyGroup) {
			
			if (i.position.y < 80) {
				
				if (Mathf.Abs(Mathf.RoundToInt(i.position.x) - Mathf.RoundToInt(playerPos.x)) > 10 || Mathf.Abs(Mathf.RoundToInt(i.position.z) - Mathf.RoundToInt(playerPos.y)) > 10 || i.GetComponent<charStatus>().allegiance != AllegianceType.Evil) {
					
					if (Mathf.Abs(Mathf.RoundToInt(i.position.x) - Mathf.RoundToInt(playerPos.x)) > 5) continue;
					if (Mathf.Abs(Mathf.RoundToInt(i.position.z) - Mathf.RoundToInt(playerPos.y)) > 5) continue;
					
				}
				
				if (i.GetComponent<charStatus>().health > 0 && i.gameObject.tag != "Good") return 1;
				
			}
		}
		
		return 3;
		
	}
	
	public IEnumerator setMarkers(bool wait)
	{
		// Delegates to a SetMarkersRoutine instance and returns its enumerator.
		return new SetMarkersRoutine(wait, this).GetEnumerator();
	}
	
	public bool isLineOfSight(Vector2 cPos, Vector2 ePos)
	{
		
		// Two tiles in the same room (RoomID above 0) always see each other.
		if (randomLvl.map[Mathf.RoundToInt(cPos.x), Mathf.RoundToInt(cPos.y)].RoomID > 0 && randomLvl.map[Mathf.RoundToInt(cPos.x), Mathf.RoundToInt(cPos.y)].RoomID == randomLvl.map[Mathf.RoundToInt(ePos.x), Mathf.RoundToInt(ePos.y)].RoomID) {
			return true;
		}
		
		bool result = true;
		
		Vector2 diff = ePos-cPos;
		int xDiff = Mathf.RoundToInt(diff.x);
		int yDiff = Mathf.RoundToInt(diff.y);
		
		// Straight and exact-diagonal offsets are traced tile by tile. Other offsets use a
		// hand-built table written for the positive quadrant and mirrored through xMod and yMod.
		// Offsets larger than 5 on either axis match no table row and return true.
		if (xDiff == yDiff) result = isLineOfSightTest(cPos, diff);
		else if (xDiff == -yDiff) result = isLineOfSightTest(cPos, diff);
		else if (xDiff == 0) result = isLineOfSightTest(cPos, diff);
		else if (yDiff == 0) result = isLineOfSightTest(cPos, diff);
		else {
			
			if (xDiff > 0) xMod = 1;
			else xMod = -1;
			
			if (yDiff > 0) yMod = 1;
			else yMod = -1;
			
			// The table uses two kinds of check. "if (result) result = ..." requires one tile to
			// be open. The paired form fails only when both tiles of a pair are perimeter, so
			// sight can pass through either one. For example, at (+1,+3), tile (0,1) must be open,
			// and at row 2 at least one of (0,2) and (1,2) must be open.
			if (xDiff == 1*xMod) {
				result = notSightBlocker(cPos, 0, 1);
				if (yDiff == 3*yMod) {
					if (!notSightBlocker(cPos, 0, 2) && !notSightBlocker(cPos, 1, 2)) result = false;
				} else if (yDiff == 4*yMod) {
					if (!notSightBlocker(cPos, 0, 2) && !notSightBlocker(cPos, 1, 2)) result = false;
					if (!notSightBlocker(cPos, 0, 3) && !notSightBlocker(cPos, 1, 3)) result = false;
				} else if (yDiff == 5*yMod) {
					if (result) result = notSightBlocker(cPos, 0, 2);
					if (!notSightBlocker(cPos, 0, 3) && !notSightBlocker(cPos, 1, 3)) result = false;
					if (!notSightBlocker(cPos, 0, 4) && !notSightBlocker(cPos, 1, 4)) result = false;
				}
			} else if (xDiff == 2*xMod) {
				if (yDiff == 1*yMod) {
					if (result) result = notSightBlocker(cPos, 1, 0);
				} else if (yDiff == 3*yMod) {
					if (result) result = notSightBlocker(cPos, 0, 1);
					if (result) result = notSightBlocker(cPos, 1, 1);
					if (result) result = notSightBlocker(cPos, 1, 2);
				} else if (yDiff == 4*yMod) {
					if (result) result = notSightBlocker(cPos, 0, 1);
					if (result) result = notSightBlocker(cPos, 1, 1);
					if (result) result = notSightBlocker(cPos, 1, 2);
					if (!notSightBlocker(cPos, 1, 3) && !notSightBlocker(cPos, 2, 3)) result = false;
				} else if (yDiff == 5*yMod) {
					if (result) result = notSightBlocker(cPos, 0, 1);
					if (result) result = notSightBlocker(cPos, 0, 2);
					if (result) result = notSightBlocker(cPos, 1, 2);
					if (result) result = notSightBlocker(cPos, 1, 3);
					if (!notSightBlocker(cPos, 1, 4) && !notSightBlocker(cPos, 2, 4)) result = false;
				}
			} else if (xDiff == 3*xMod) {
				if (yDiff == 1*yMod) {
					if (result) result = notSightBlocker(cPos, 1, 0);
					if (result) result = notSightBlocker(cPos, 2, 1);
					if (!notSightBlocker(cPos, 2, 0) && !notSightBlocker(cPos, 2, 1)) result = false;
				} else if (yDiff == 2*yMod) {
					if (result) result = notSightBlocker(cPos, 1, 0);
					if (result) result = notSightBlocker(cPos, 1, 1);
					if (result) result = notSightBlocker(cPos, 2, 1);
				} else if (yDiff == 4*yMod) {
					if (result) result = notSightBlocker(cPos, 0, 1);
					if (result) result = notSightBlocker(cPos, 1, 1);
					if (result) result = notSightBlocker(cPos, 1, 2);
					if (result) result = notSightBlocker(cPos, 2, 3);
				} else if (yDiff == 5*yMod) {
					if (result) result = notSightBlocker(cPos, 0, 1);
					if (result) result = notSightBlocker(cPos, 1, 1);
					if (result) result = notSightBlocker(cPos, 1, 2);
					if (result) result = notSightBlocker(cPos, 2, 3);
					if (result) result = notSightBlocker(cPos, 2, 4);
				}
			} else if (xDiff == 4*xMod) {
				if (yDiff == 1*yMod) {
					if (result) result = notSightBlocker(cPos, 1, 0);
					if (result) result = notSightBlocker(cPos, 3, 1);
					if (!notSightBlocker(cPos, 2, 0) && !notSightBlocker(cPos, 2, 1)) result = false;
					if (!notSightBlocker(cPos, 3, 0) && !notSightBlocker(cPos, 3, 1)) result = false;
				} else if (yDiff == 2*yMod) {
					if (result) result = notSightBlocker(cPos, 1, 0);
					if (result) result = notSightBlocker(cPos, 1, 1);
					if (result) result = notSightBlocker(cPos, 2, 1);
					if (!notSightBlocker(cPos, 3, 1) && !notSightBlocker(cPos, 3, 2)) result = false;
				} else if (yDiff == 3*yMod) {
					if (result) result = notSightBlocker(cPos, 1, 0);
					if (result) result = notSightBlocker(cPos, 1, 1);
					if (result) result = notSightBlocker(cPos, 2, 1);
					if (result) result = notSightBlocker(cPos, 3, 2);
				} else if (yDiff == 5*yMod) {
					if (result) result = notSightBlocker(cPos, 0, 1);
					if (result) result = notSightBlocker(cPos, 1, 1);
					if (result) result = notSightBlocker(cPos, 1, 2);
					if (result) result = notSightBlocker(cPos, 2, 3);
					if (result) result = notSightBlocker(cPos, 3, 4);
				}
			} else if (xDiff == 5*xMod) {
				// For xDiff 5, the row-0/1 pair checks apply to every yDiff before the
				// row-specific checks.
				if (result) result = notSightBlocker(cPos, 1, 0);
				if (!notSightBlocker(cPos, 2, 0) && !notSightBlocker(cPos, 2, 1)) result = false;
				if (!notSightBlocker(cPos, 3, 0) && !notSightBlocker(cPos, 3, 1)) result = false;
				if (!notSightBlocker(cPos, 4, 0) && !notSightBlocker(cPos, 4, 1)) result = false;
				if (yDiff == 2*yMod) {
					if (result) result = notSightBlocker(cPos, 2, 1);
					if (result) result = notSightBlocker(cPos, 3, 1);
				} else if (yDiff == 3*yMod) {
					if (result) result = notSightBlocker(cPos, 1, 1);
					if (result) result = notSightBlocker(cPos, 2, 1);
					if (result) result = notSightBlocker(cPos, 3, 2);
				} else if (yDiff == 4*yMod) {
					if (result) result = notSightBlocker(cPos, 1, 1);
					if (result) result = notSightBlocker(cPos, 2, 1);
					if (result) result = notSightBlocker(cPos, 2, 2);
					if (result) result = notSightBlocker(cPos, 3, 2);
					if (result) result = notSightBlocker(cPos, 4, 3);
				}
			}
		}
		
		return result;
		
	}
	
	/// <summary>
	/// Moves one step on each unfinished axis per iteration, so it follows exact diagonals and
	/// straight lines. Every tile, including the target, is tested. For example, diff (3,-3) visits
	/// (1,-1), (2,-2) and (3,-3).
	/// </summary>
	public bool isLineOfSightTest(Vector2 cPos, Vector2 diff)
	{
		
		bool result = true;
		
		int x = 0;
		int y = 0;
		
		int w = Mathf.RoundToInt(diff.x);
		int h = Mathf.RoundToInt(diff.y);
		
		while(x != w || y != h) {
			
			if (y > h) y--;
			else if (y < h) y++;
			
			if (x > w) x--;
			else if (x < w) x++;
			
			if (randomLvl.map[Mathf.RoundToInt(cPos.x) + x, Mathf.RoundToInt(cPos.y) + y].isPerimeter == true) {
				result = false;
				// Jumping to the target ends the loop at the first perimeter tile.
				x = w;
				y = h;
			}
			
		}
		
		return result;
		
	}
	
	/// <summary>
	/// The offsets are quadrant-relative and mirrored by the xMod and yMod set in isLineOfSight. It
	/// returns true when the tile is not perimeter.
	/// </summary>
	public bool notSightBlocker(Vector2 cPos, int x, int y)
	{
		x*= xMod;
		y*= yMod;
		return (randomLvl.map[Mathf.RoundToInt(cPos.x) + x, Mathf.RoundToInt(cPos.y) + y].isPerimeter != true);
	}
	
	public void destroyTrapWithAnim(GameObject g)
	{
		
		// Starts the coroutine overload with no extra delay.
		StartCoroutine(destroyTrapWithAnim(g, 0.0f));
		
	}
	
	public IEnumerator destroyTrapWithAnim(GameObject g, float delay)
	{
		
		// A random 0–0.39 s delay added to the given delay staggers the animations when many traps go at once.
		yield return new WaitForSeconds(Random.Range(0, 40) / 100f + delay);
		
		// "TagSpawn" plays only if the object has a clip by that name. After 0.25 s, g is checked
		// again because it may already have been destroyed during the wait.
		if (g && g.animation != null) {
			
			foreach (AnimationState state in g.animation) {
				if (state.name == "TagSpawn") {
					g.animation.Play("TagSpawn");
					break;
				}
			}
			
			yield return new WaitForSeconds(0.25f);
			
			if (g) Destroy(g, 0);
			
		}
		else if (g) Destroy(g, 0);
		
	}
	
	/// <summary>
	/// Starts the two-argument killEnemy coroutine with a zero delay.
	/// </summary>
	public void killEnemy(Transform c) { StartCoroutine(killEnemy(c, 0.0f)); }
	
}
