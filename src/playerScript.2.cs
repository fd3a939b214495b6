using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class playerScript : MonoBehaviour
{
	
	// Functions
		
	public IEnumerator tutorialBubbles(string name, Transform parentTrans, Vector3 offset, float wait, bool is2d)
	{
		
		// The flag is set before the delay, so other code already sees a tutorial as showing while
		// the bubble is still waiting to appear.
		PlayerPrefs.SetInt("showingTutorial", 1);
		
		yield return new WaitForSeconds(wait);
		
		if (is2d)
		{
			
			currentSpeechBubble = Resources.Load("bubbles/"+name, typeof(GameObject)) as GameObject;
			// Spawned at height 100, out of view; startup then attaches it to parentTrans with the
			// offset.
			currentSpeechBubble = Instantiate(currentSpeechBubble, new Vector3(0, 100, 0), currentSpeechBubble.transform.rotation) as GameObject;
			currentSpeechBubble.GetComponent<speechBubbleScript>().startup(parentTrans, offset, true, 10);
			
		}
		else if (parentTrans == playerToken.transform)
		{
			
			// A bubble over the player token is kept on its charStatus, not in
			// currentSpeechBubble.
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
		
		if (!PlayerPrefs.HasKey("tutorial_loot")) yield return checkTutorial("tutorial_loot");
		
	}
	
	public bool destroyLevel() { return destroyLevel(-1); }
	/// <summary>
	/// A negative destroyRoom means a full level collapse that can happen only once. A room index
	/// skips that guard and also lets the portal room be hit.
	/// </summary>
	public bool destroyLevel(int destroyRoom)
	{
		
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
		
		// Each room gets num revealed hazard tiles, then one to three floor cracks. l caps the
		// random tries at about 100 for each phase, so rooms with few revealed cells can end up
		// with fewer.
		for (int i = 0; i < randomLvl.roomId-1; i++) {
			
			j = 0;
			
			while (j < num) {
				
				// The portal room is spared unless it is the room named by destroyRoom.
				if (i != randomLvl.portalRoom-1 || i == destroyRoom) {
					
					x = Random.Range(randomLvl.rooms[i].x, randomLvl.rooms[i].x+randomLvl.rooms[i].width-1);
					y = Random.Range(randomLvl.rooms[i].y, randomLvl.rooms[i].y+randomLvl.rooms[i].height-1);
					
					if (randomLvl.map[x,y].isRevealed) {
						setDestroyLevelTile(x, y);
						j++;
					}
					
				}
				
				l++;
				
				if (l > 100) break;
				
			}
			
			j = 0;
			l = 0;
			
			// Cracks are never placed in the portal room, even when destroyRoom names it.
			while (j < Random.Range(1, 4)) {
				
				if (i != randomLvl.portalRoom-1) {
					
					x = Random.Range(randomLvl.rooms[i].x, randomLvl.rooms[i].x+randomLvl.rooms[i].width-1);
					y = Random.Range(randomLvl.rooms[i].y, randomLvl.rooms[i].y+randomLvl.rooms[i].height-1);
					
					if (randomLvl.map[x,y].isRevealed) {
						
						obj = floorCracks[Random.Range(0, 2)];
						// Cracks sit at 0.001, just above the floor, so they do not z-fight with
						// it. Hazard graphics sit higher, at 0.019.
						obj = Instantiate(obj, new Vector3(x, 0.001f, y), obj.transform.rotation) as GameObject;
						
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
		
		// Saved after the loop so the stored array includes every tile set to -10 above.
		PlayerPrefsX.SetIntArray("corridorID", randomLvl.corridorID);
		
		return true;
		
	}
	
	/// <summary>
	/// Turns one cell into a burning hazard. Any existing trap is replaced, and its scene object is
	/// found by matching its rounded x/z to the cell.
	/// </summary>
	public void setDestroyLevelTile(int x, int y)
	{
		
		GameObject obj = endTile[0];
		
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
		
		randomLvl.map[x,y].trap = new trap();
		randomLvl.map[x,y].trap.graphic = Instantiate(obj, new Vector3(x, 0.019f, y), obj.transform.rotation) as GameObject;
		randomLvl.map[x,y].trap.graphic.transform.parent = GetComponent<setupLvl>().TrapGroup.transform;
		
		// -10 marks a collapsed cell. Cells already below -10 skip the pop-in and fall animations,
		// and their objects are removed at once.
		if (randomLvl.map[x,y].CorridorID >= -10) {
			
			randomLvl.map[x,y].CorridorID = -10;
			// corridorID is row-major. With maxWidth 40, cell (3,2) is index 2*40+3 = 83.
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
				
				// The object is destroyed at 1.5 s, before the 2.5 s fall ends, so it vanishes
				// partway down.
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
			
			if (randomLvl.map[x,y].tileObj) Destroy(randomLvl.map[x,y].tileObj);
			if (randomLvl.map[x,y].tokenObj) Destroy(randomLvl.map[x,y].tokenObj);
			
		}
		
		randomLvl.map[x,y].isEnterance = false;
		
		// Every collapsed cell gets the same trap: 5 direct damage, 2 burning, expiring after 10.
		randomLvl.map[x,y].trap.directDamage = 5;
		randomLvl.map[x,y].trap.conditionBurning = 2;
		randomLvl.map[x,y].trap.expiration = 10;
		
	}
	
	/// <summary>
	/// Returns 1 if any living enemy not tagged Good is close: evil ones within 10 cells on both
	/// axes, any allegiance within 5. Otherwise returns 3. playerPos.y holds the grid z.
	/// </summary>
	public int setQuickMoveDistance()
	{
		
		foreach (Transform i in setupScript.EnemyGroup) {
			
			// Units at y 80 or above are parked off the board and ignored.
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
	
	/// <summary>
	/// Runs for as long as the coroutine is alive, because wait is never changed inside. Each pass
	/// decides which of the three off-screen markers (down, across, row) to show or remove.
	/// </summary>
	public IEnumerator setMarkers(bool wait)
	{
		
		bool down = false;
		bool across = false;
		bool row = false;
		float highestDist;
		float xDist;
		float yDist;
		float notTile;
		float mod;
		float regModX;
		float regModY;
		float entDiff;
		float entX;
		float entY;
		float x;
		float y;
		int howMuch;
		
		while (wait) {
			
			// Integer division: a 1920-wide screen gives regModX 120.
			regModX = Screen.width / 16;
			regModY = Screen.height / 16;
			
			// 18 is the per-tile screen unit used throughout, scaled by zoomLevel/4.
			entX = 18 * randomLvl.maxWidth;
			entY = 18 * randomLvl.maxHeight;
			
			entX = ((entX * (setupScript.zoomLevel / 4)) - regModX) - (2 * randomLvl.maxWidth);
			entY = ((entY * (setupScript.zoomLevel / 4)) - regModY) - (2 * randomLvl.maxHeight);
			
			entX+= 0.02f * entX;
			entY+= 0.02f * entY;
			
			entDiff = Screen.currentResolution.height - entY;
			entDiff = 443/entDiff;
			
			mod = entX;
			
			if (getCharacter().directionAxis == "x") {
				
				if ((getCharacter().charX * -18)*(setupScript.zoomLevel/4)-offsetNav.x < ((0 * (setupScript.zoomLevel/4))-(regModX))-mod)
				{
					down = true;
				}
				else if ((getCharacter().charX * -18)*(setupScript.zoomLevel/4)-offsetNav.x > ((Mathf.Floor(randomLvl.maxWidth / setupScript.zoomLevel) * (setupScript.zoomLevel/4))-(regModX))+mod)
				{
					across = true;
				}
				
				if ((getCharacter().charZ * -18)*(setupScript.zoomLevel/4)-offsetNav.z< ((Mathf.Floor(randomLvl.maxHeight / setupScript.zoomLevel) * (setupScript.zoomLevel/4))+(regModY))+mod/(entDiff)+26)
				{
					row = true;
				}
				
			} else {
				
				if ((getCharacter().charZ * -18)*(setupScript.zoomLevel/4)-offsetNav.z < ((0 * (setupScript.zoomLevel/4))-(regModY))-mod)
				{
					down = true;
				}
				else if ((getCharacter().charZ * -18)*(setupScript.zoomLevel/4)-offsetNav.z > ((Mathf.Floor(randomLvl.maxHeight / setupScript.zoomLevel) * (setupScript.zoomLevel/4))-(regModY))+mod)
				{
					across = true;
				}
				
				if ((getCharacter().charX * -18)*(setupScript.zoomLevel/4)-offsetNav.x > ((Mathf.Floor(randomLvl.maxWidth / setupScript.zoomLevel) * (setupScript.zoomLevel/4))+(regModX))+mod/(entDiff)+16)
				{
					row = true;
				}
				
			}
			
			if (markers.Length == 0) {
				
				markers[0] = Instantiate(markerObj, transform.position, transform.rotation) as GameObject;
				markers[1] = Instantiate(markerObj, transform.position, transform.rotation) as GameObject;
				markers[2] = Instantiate(markerObj, transform.position, transform.rotation) as GameObject;
				
			}
			
			y = ((Screen.height / 2)-25);
			
			if (down) {
				
				howMuch = Mathf.RoundToInt((getCharacter().charX * (-18 * (setupScript.zoomLevel / 4))) - offsetNav.x);
				
				// Subtracting up to 0.01 at random keeps the value from landing exactly on a whole
				// tile.
				notTile = getCharacter().transform.position.x - (Random.value / 100);
				
				x = (Screen.width/2);
				y = ((Screen.height/2)-25-mod/entDiff)-20;
				
				yield return repositionMarker(markers[0], new Vector3(x, y, 0), "down", "x", getCharacter().directionAxis == "x", howMuch, new Quaternion(0, 0, 90, 90), notTile);
				down = false;
				
			} else {
				
				Destroy(markers[0]);
				markers[0] = null;
				
			}
			
			if (across) {
				
				x = ((Screen.width/2)+25-mod/entDiff)+25;
				
				howMuch = Mathf.RoundToInt((-getCharacter().charX * (18 * (setupScript.zoomLevel / 4))) + offsetNav.x) - Mathf.RoundToInt((Screen.width / (5.6f * (setupScript.zoomLevel / 4))) - (Screen.width / 2) - offsetNav.x);
				if (setupScript.zoomLevel < 16) howMuch+= setupScript.zoomLevel;
				
				notTile = getCharacter().transform.position.x - (Random.value / 100);
				
				x = ((Screen.width/2)+mod/entDiff)+11;
				y = (Screen.height/2)-26;
				
				yield return repositionMarker(markers[1], new Vector3(x, y, 0), "across", "x", getCharacter().directionAxis == "x", howMuch, new Quaternion(0, 0, 0, 0));
				across = false;
				
			} else {
				
				Destroy(markers[1]);
				markers[1] = null;
				
			}
			
			yield return null;
			
			if (row) {
				
				howMuch = Mathf.RoundToInt((getCharacter().charZ * (-18 * (setupScript.zoomLevel / 4))) - offsetNav.z);
				
				notTile = getCharacter().transform.position.z - (Random.value / 100);
				
				x = ((Screen.width/2)+5)-(howMuch/2);
				y = ((Screen.height/2)-25-mod/entDiff)-20;
				highestDist = ((((Screen.width/2)-5)+(Screen.height/2)-60));
				
				if (getCharacter().directionAxis == "x") {
					
					xDist = (x-y)-5;
					yDist = (y-x);
					
					if (yDist > 300) y = ((Screen.height/2)-25)-300;
					
				} else {
					
					xDist = (x-y)+25;
					yDist = (y-x)-20;
					
				}
				
				if (yDist > highestDist) {
					
					if (getCharacter().directionAxis == "x") {
						yDist = highestDist;
						y = (Screen.height/2)-25;
					} else {
						xDist = highestDist;
						x = (Screen.width/2)+5;
					}
					
				}
				
				yield return repositionMarker(markers[2], new Vector3(x, y, 0), "row", getCharacter().directionAxis, getCharacter().directionAxis != "x", howMuch, new Quaternion(0, 0, 45, 45), notTile, xDist, yDist);
				row = false;
				
			} else {
				
				Destroy(markers[2]);
				markers[2] = null;
				
			}
			
		}
		
	}
	
	/// <summary>
	/// Cells in the same room (RoomID above 0) always see each other. Straight and exact diagonal
	/// lines are walked cell by cell. Any other offset uses a fixed table of cells that must be
	/// clear.
	/// </summary>
	public bool isLineOfSight(Vector2 cPos, Vector2 ePos)
	{
		
		if (randomLvl.map[Mathf.RoundToInt(cPos.x), Mathf.RoundToInt(cPos.y)].RoomID > 0 && randomLvl.map[Mathf.RoundToInt(cPos.x), Mathf.RoundToInt(cPos.y)].RoomID == randomLvl.map[Mathf.RoundToInt(ePos.x), Mathf.RoundToInt(ePos.y)].RoomID) {
			return true;
		}
		
		bool result = true;
		
		Vector2 diff = ePos-cPos;
		int xDiff = Mathf.RoundToInt(diff.x);
		int yDiff = Mathf.RoundToInt(diff.y);
		
		// xDiff == yDiff also covers the same cell, where the walk does nothing and returns true.
		if (xDiff == yDiff) result = isLineOfSightTest(cPos, diff);
		else if (xDiff == -yDiff) result = isLineOfSightTest(cPos, diff);
		else if (xDiff == 0) result = isLineOfSightTest(cPos, diff);
		else if (yDiff == 0) result = isLineOfSightTest(cPos, diff);
		else {
			
			// xMod and yMod are fields read by notSightBlocker, so they must be set before any
			// table lookup. They mirror the table for the other three quadrants.
			if (xDiff > 0) xMod = 1;
			else xMod = -1;
			
			if (yDiff > 0) yMod = 1;
			else yMod = -1;
			
			// Offsets beyond 5 on either axis match no case and return true.
			if (xDiff == 1*xMod) {
				result = notSightBlocker(cPos, 0, 1);
				if (yDiff == 3*yMod) {
					// A pair where both cells are blocked closes the line. One open cell of the
					// pair is enough to see around the corner.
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
	
	public bool isLineOfSightTest(Vector2 cPos, Vector2 diff)
	{
		
		bool result = true;
		
		int x = 0;
		int y = 0;
		
		int w = Mathf.RoundToInt(diff.x);
		int h = Mathf.RoundToInt(diff.y);
		
		// Both axes step together, so the walk runs diagonally until one axis is done and then
		// goes straight. The target cell itself is checked, and the first perimeter cell ends the
		// walk.
		while(x != w || y != h) {
			
			if (y > h) y--;
			else if (y < h) y++;
			
			if (x > w) x--;
			else if (x < w) x++;
			
			if (randomLvl.map[Mathf.RoundToInt(cPos.x) + x, Mathf.RoundToInt(cPos.y) + y].isPerimeter == true) {
				result = false;
				x = w;
				y = h;
			}
			
		}
		
		return result;
		
	}
	
	public bool notSightBlocker(Vector2 cPos, int x, int y)
	{
		x*= xMod;
		y*= yMod;
		return (randomLvl.map[Mathf.RoundToInt(cPos.x) + x, Mathf.RoundToInt(cPos.y) + y].isPerimeter != true);
	}
	
	public void destroyTrapWithAnim(GameObject g)
	{
		
		StartCoroutine(destroyTrapWithAnim(g, 0.0f));
		
	}
	
	public IEnumerator destroyTrapWithAnim(GameObject g, float x)
	{
		
		// A random 0–0.39 s delay on top of x staggers the animations when many traps go at once.
		yield return new WaitForSeconds(Random.Range(0, 40) / 100f + x);
		
		if (g && g.animation != null) {
			
			foreach (AnimationState state in g.animation) {
				if (state.name == "TagSpawn") {
					g.animation.Play("TagSpawn");
					break;
				}
			}
			
			yield return new WaitForSeconds(0.25f);
			
			// g may have been destroyed during the waits, so it is checked again.
			if (g) Destroy(g, 0);
			
		}
		
	}
	
	public IEnumerator doAI()
	{
		
		int quickMove = -1;
		bool useArchers = true;
		
		Dictionary<string, Vector3> cPositions = new Dictionary<string, Vector3>();
		
		// A positive enchantment slot 9 in the current room collapses the level, unless the player
		// is confused or debugging is on.
		if (randomLvl.enchantments[randomLvl.currentRoom-1, 9] > 0 && (playerStats.getValue("conditionConfusion") == null || playerStats.getValue("conditionConfusion") == 0) && doneDestroyLevel == false) {
			if (setupScript.debugging == 0) destroyLevel();
		}
		
		foreach (Transform teeth in setupScript.EnemyGroup) {
			
			teeth.GetComponent<ProtoAI.CoverScript>().facingDir = Vector2.zero;
			
			if (teeth.GetComponent<charStatus>().allegiance == AllegianceType.Evil && teeth.GetComponent<charStatus>().health > 0 && teeth.gameObject.tag != "Good") {
				
				if (useArchers) teeth.GetComponent<ProtoAI.CoverScript>().useArchers = true;
				else teeth.GetComponent<ProtoAI.CoverScript>().useArchers = false;
				
				teeth.GetComponent<ProtoAI.CoverScript>().inCombat = false;
				
				// Alternates the archer flag between successive living evil enemies.
				useArchers = !useArchers;
				
				// Worked out once, at the first living evil enemy. Trap triggering stays off until
				// the turn finishes below.
				if (quickMove < 0)
				{
					quickMove = setQuickMoveDistance();
					turnBasedController.trapTriggerer = false;
				}
				
				if (teeth.renderer) {
					if (teeth.renderer.isVisible) {
						
						if (quickMove != 1)
						{
							if (teeth.GetComponent<enemyStats>().asleep)
							{
								teeth.GetComponent<ProtoAI.CoverScript>().maxMoves = 0;
							}
							else
							{
								teeth.GetComponent<ProtoAI.CoverScript>().maxMoves = 0;
								teeth.GetComponent<ProtoAI.CoverScript>().TeleportToCover(teeth.gameObject, OrderStatus.None);
								
								while (teeth.GetComponent<ProtoAI.CoverScript>().m_teleporting && teeth.GetComponent<ProtoAI.CoverScript>().aimTimer == 0) yield return null;
							}
						}
						else
						{
							if (teeth.position.y > 80)
							{
								teeth.GetComponent<ProtoAI.CoverScript>().maxMoves = 0;
							}
							else
							{
								teeth.GetComponent<ProtoAI.CoverScript>().maxMoves = 2;
								teeth.GetComponent<ProtoAI.CoverScript>().TeleportToCover(teeth.gameObject, OrderStatus.Flee);
							}
						}
						
					} else {
						
						teeth.GetComponent<ProtoAI.CoverScript>().maxMoves = 0;
						teeth.GetComponent<ProtoAI.CoverScript>().TeleportToCover(teeth.gameObject, OrderStatus.None);
						
						while (teeth.GetComponent<ProtoAI.CoverScript>().m_teleporting && teeth.GetComponent<ProtoAI.CoverScript>().aimTimer == 0) yield return null;
						
					}
					
					// Keyed by name, so two enemies with the same name would make Add throw.
					cPositions.Add(teeth.name, teeth.transform.position);
					
				}
				
			}
		}
		
		foreach (KeyValuePair<string, Vector3> currentEnemy in cPositions)
		{
			
			if (GameObject.Find(currentEnemy.Key)) {
				
				GameObject.Find(currentEnemy.Key).animation.Play("TagSpawnFakeIn");
				
				yield return new WaitForSeconds(0.2f);
				
				// Between the fake-out and fake-in animations, a unit that drifted off its
				// recorded cell is moved back on x/z. Its height is kept.
				if (Mathf.RoundToInt(GameObject.Find(currentEnemy.Key).transform.position.x) != Mathf.RoundToInt(currentEnemy.Value.x) || Mathf.RoundToInt(GameObject.Find(currentEnemy.Key).transform.position.z) != Mathf.RoundToInt(currentEnemy.Value.z))  {
					Vector3 enemyPos = GameObject.Find(currentEnemy.Key).transform.position;
					enemyPos.x = currentEnemy.Value.x;
					enemyPos.z = currentEnemy.Value.z;
					GameObject.Find(currentEnemy.Key).transform.position = enemyPos;
				}
				
				GameObject.Find(currentEnemy.Key).animation.Play("TagSpawnFakeOut");
				
				yield return new WaitForSeconds(0.6f);
				
			}
			
		}
		
		yield return new WaitForSeconds(0.25f);
		
		playerToken.GetComponent<charStatus>().resetAnimation();
		
		// Turned back on only after every enemy has settled.
		turnBasedController.trapTriggerer = true;
		
		StartCoroutine(killEnemy(playerToken.GetComponent<charController>().previousTrap, 0.0f));
		
		GetComponent<enemyController>().doAI(true);
		
	}
	
	public void killEnemy(Transform c) { StartCoroutine(killEnemy(c, 0.0f)); }
	
}
