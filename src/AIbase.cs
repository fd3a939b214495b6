/*
 * Runs one enemy or ally token's turn on a tile grid: picking a target, choosing and casting a
 * skill card, or stepping one tile along a searched path. Start caches components from the shared
 * setup object, and the coroutine doTurn then runs each action. doTurn reads and writes the static
 * randomLvl.map tiles: occupancy, AI flags, path parents and costs. The path search uses
 * setNodeValues and getSmallestFValueInOpenList, which share the openList, closedList, targetPos,
 * pathTarget and targetNode fields. The two random-tile helpers call each other, returning
 * Vector3.zero when no tile is found.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityScript.Lang;

[Serializable]
public class AIbase : MonoBehaviour
{
	/// <summary>
	/// Skill slots the AI may cast; skillIndex selects a card in cScript.enemySkillCards and
	/// skillRefreshCounter is the cooldown, where only values below 1 are castable.
	/// </summary>
	public aiskillCard[] skills;
	/// <summary>
	/// Grid position: x holds world x and y holds world z, rounded wherever it indexes
	/// randomLvl.map.
	/// </summary>
	private Vector2 curPos;
	/// <summary>
	/// Set by doMovement and cleared by the tween's moveComplete callback; doTurn waits 0.56 s
	/// while it is set, just over the 0.55 s tween.
	/// </summary>
	public bool doMove;

	private charStatus myStatus;
	private Transform myTrans;
	private GameObject codeObj;
	private cardScript cScript;
	private playerScript pScript;
	[HideInInspector]
	public bool isMiniboss;
	[HideInInspector]
	public bool isBoss;
	private TextMesh debugText;

	/// <summary>
	/// Open and closed tile sets of the path search, cleared at the start of every search in
	/// doTurn.
	/// </summary>
	private List<Vector2> openList = new List<Vector2>();
	private List<Vector2> closedList = new List<Vector2>();
	[HideInInspector]
	public int spawnedRoom;
	[HideInInspector]
	public bool skillHit = true;
	/// <summary>
	/// Slot index into skills, or -1 when this action casts nothing; reset at the start of each
	/// action.
	/// </summary>
	public int continueIndex;
	private int[] skillRefresh;
	[HideInInspector]
	public GameObject target;
	[HideInInspector]
	public Vector2 targetPos;
	[HideInInspector]
	public int skillUsed;

	/// <summary>
	/// Position at the start of the turn or after the last extra move, compared with curPos to
	/// decide whether traps and area effects must be applied.
	/// </summary>
	private Vector2 lastPos;
	/// <summary>
	/// Guard counter: limits the parent walk to 50 steps and a failed search to 300 expansions.
	/// </summary>
	private int tmpCounter;
	/// <summary>
	/// Set by setNodeValues once a neighbour equals targetPos; targetNode then holds that tile and
	/// becomes the first step after the parent walk.
	/// </summary>
	private bool pathTarget;
	private Vector2 targetNode;

	public virtual void Start()
	{
		// RoomID minus one is a rooms index, so tiles with RoomID 0 give spawnedRoom -1.
		myTrans = transform;
		curPos.x = myTrans.position.x;
		curPos.y = myTrans.position.z;
		myStatus = (charStatus)myTrans.GetComponent(typeof(charStatus));
		codeObj = myStatus.setupScript.myObj;
		cScript = (cardScript)codeObj.GetComponent(typeof(cardScript));
		pScript = (playerScript)codeObj.GetComponent(typeof(playerScript));
		debugText = ((randomLvl)codeObj.GetComponent(typeof(randomLvl))).debugText;

		if (curPos.x > -1)
			spawnedRoom = randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].RoomID - 1;
	}

	/// <summary>
	/// Tweens the token to the rounded curPos over 0.55 s; the map occupancy was already moved by
	/// doTurn, so only the visual lags.
	/// </summary>
	public virtual void doMovement()
	{
		doMove = true;
		iTween.MoveTo(gameObject, iTween.Hash("x", Mathf.RoundToInt(curPos.x), "time", 0.55f, "z", Mathf.RoundToInt(curPos.y), "onComplete", "moveComplete", "onCompleteTarget", gameObject, "easeType", "easeOutExpo"));
	}

	public virtual void moveComplete()
	{
		doMove = false;
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Coroutine for one full turn. Each pass of the outer while loop is one action, either a cast
	/// or a move, and passes repeat while myStatus.hasExtraMoves stays above 0. Dead tokens do
	/// nothing.
	/// </summary>
	public virtual IEnumerator doTurn()
	{
		if (myStatus.health > 0)
		{
			curPos.x = myTrans.position.x;
			curPos.y = myTrans.position.z;
			lastPos = curPos;

			int range = 0;
			bool minionFollow = false;

			// Re-acquires a target only when none is held or it has lost its charStatus; tiles
			// used as move targets have no charStatus, so they are replaced each turn.
			if (target == null || !target.GetComponent(typeof(charStatus)))
			{
				int enemyDist = 0;
				GameObject enemyGO = null;
				string filter = "Good";
				// Good tokens hunt Evil and every other tag hunts Good; characters with y 80 or
				// more and dead ones are skipped.
				if (gameObject.tag != "MoleShark")
				{
					if (gameObject.tag == filter)
						filter = "Evil";
					GameObject[] candidates = GameObject.FindGameObjectsWithTag(filter);
					for (int p = 0, pSize = candidates.Length; p < pSize; p++)
					{
						var pChar = candidates[p];
						if (pChar != myTrans.gameObject && pChar.transform.position.y < 80 && ((charStatus)pChar.GetComponent(typeof(charStatus))).health > 0)
						{
							// Nearest by Manhattan distance, and ties keep the earlier candidate
							// because of <=. With candidates at distances 4, 4 and 3, the first 4
							// is taken and then replaced by the 3. A distance below 2 ends the
							// scan at once.
							if (enemyGO != null)
								if (enemyDist <= Mathf.Abs(pChar.transform.position.x - myTrans.position.x) + Mathf.Abs(pChar.transform.position.z - myTrans.position.z))
									continue;
							enemyGO = pChar;
							enemyDist = (int)(Mathf.Abs(pChar.transform.position.x - myTrans.position.x) + Mathf.Abs(pChar.transform.position.z - myTrans.position.z));
							if (enemyDist < 2)
								break;
						}
					}
				}
				else
				{
					// MoleShark tokens pick from the setup's EnemyGroup transforms, then switch to
					// the player token only if it is strictly closer.
					IEnumerator enmEnum = UnityRuntimeServices.GetEnumerator(((setupLvl)codeObj.GetComponent(typeof(setupLvl))).EnemyGroup);
					while (enmEnum.MoveNext())
					{
						Transform pChar = enmEnum.Current as Transform;
						if (pChar != myTrans)
							if (pChar.position.y < 80 && ((charStatus)pChar.gameObject.GetComponent(typeof(charStatus))).health > 0)
							{
								if (enemyGO != null)
									if (enemyDist <= Mathf.Abs(pChar.position.x - myTrans.position.x) + Mathf.Abs(pChar.position.z - myTrans.position.z))
										continue;
								enemyGO = pChar.gameObject;
								enemyDist = (int)(Mathf.Abs(pChar.position.x - myTrans.position.x) + Mathf.Abs(pChar.position.z - myTrans.position.z));
								if (enemyDist < 2)
									break;
							}
					}
					// When no group member qualified, enemyDist stays 0, so the player token is
					// not chosen here; the null-target fallback below picks it instead.
					if (enemyDist > Mathf.Abs(pScript.playerToken.transform.position.x - myTrans.position.x) + Mathf.Abs(pScript.playerToken.transform.position.z - myTrans.position.z))
					{
						enemyGO = pScript.playerToken;
						enemyDist = (int)(Mathf.Abs(pScript.playerToken.transform.position.x - myTrans.position.x) + Mathf.Abs(pScript.playerToken.transform.position.z - myTrans.position.z));
					}
				}
				if (enemyGO != null)
				{
					target = enemyGO;
				}
			}

			// Swedish and Merchant tokens, and any token on a trap, wander: the target becomes a
			// random free tile in the current room, reached within range 1.
			if (gameObject.tag == "Swedish" || gameObject.tag == "Merchant" || myStatus.onTrap > 0)
			{
				Vector3 moveLoc = getRandomTileLoc(randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].RoomID - 1);
				target = randomLvl.map[Mathf.RoundToInt(moveLoc.x), Mathf.RoundToInt(moveLoc.z)].tileObj;
				range = 1;
			}
			else if (gameObject.tag == "Evil")
				if (target != null && randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].RoomID == 0 && !randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].isCorridor)
					if (Mathf.Abs(target.transform.position.x - myTrans.position.x) < 1.1f)
						if (Mathf.Abs(target.transform.position.z - myTrans.position.z) < 1.1f)
						{
							GameObject[] evilChars = GameObject.FindGameObjectsWithTag("Evil");
							for (int q = 0, qSize = evilChars.Length; q < qSize; q++)
							{
								var qChar = evilChars[q];
								if (qChar != myTrans.gameObject)
									if (qChar.transform.position.y < 80 && ((charStatus)qChar.GetComponent(typeof(charStatus))).health > 0)
										if (Mathf.Abs(qChar.transform.position.x - myTrans.position.x) < 1.1f)
											if (Mathf.Abs(qChar.transform.position.z - myTrans.position.z) < 1.1f)
												if (randomLvl.map[Mathf.RoundToInt(qChar.transform.position.x), Mathf.RoundToInt(qChar.transform.position.z)].RoomID != randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].RoomID)
												{
													// Searches the 3x3 block around this token for an
													// empty room tile, other than the target's own, that
													// touches the target. On success it sets onTrap to 1
													// and retargets to that tile. range 0 marks success
													// and stops the outer loop; if nothing fits, range
													// stays 1.
													range = 1;
													for (int x = Mathf.RoundToInt(myTrans.transform.position.x) - 1; x < Mathf.RoundToInt(myTrans.transform.position.x) + 2; x++)
													{
														for (int y = Mathf.RoundToInt(myTrans.transform.position.z) - 1; y < Mathf.RoundToInt(myTrans.transform.position.z) + 2; y++)
														{
															if (Mathf.RoundToInt(target.transform.position.x) != x || Mathf.RoundToInt(target.transform.position.z) != y)
																if (!randomLvl.map[x, y].isOccupied && !randomLvl.map[x, y].hasAI && !randomLvl.map[x, y].isPerimeter && !randomLvl.map[x, y].isCorridor)
																	if (Mathf.Abs(x - Mathf.RoundToInt(target.transform.position.x)) < 1.1f)
																		if (Mathf.Abs(y - Mathf.RoundToInt(target.transform.position.z)) < 1.1f)
																		{
																			myStatus.onTrap = 1;
																			target = randomLvl.map[x, y].tileObj;
																			range = 0;
																			break;
																		}
														}
														if (range == 0)
															break;
													}
													break;
												}
							}
						}
			// Fallback target is the player token. Good tokens following it set minionFollow,
			// which skips skill use and drops the target after moving, so that a real enemy is
			// looked for next turn.
			if (target == null)
				if (gameObject.tag == "Good" || gameObject.tag == "Evil" || gameObject.tag == "MoleShark")
				{
					target = pScript.playerToken;
					if (gameObject.tag == "Good")
						minionFollow = true;
				}

			if (target)
				targetPos = new Vector2(target.transform.position.x, target.transform.position.z);

			int distTargetPosX = 0;
			int distTargetPosY = 0;
			int skillRange = 0;
			// Distances are per axis, so range tests here are square, not diamond. For example,
			// being 3 apart in x and 2 in z is in range for a skill of range 3.
			while (true)
			{
				distTargetPosX = Mathf.Abs(Mathf.RoundToInt(curPos.x) - Mathf.RoundToInt(targetPos.x));
				distTargetPosY = Mathf.Abs(Mathf.RoundToInt(curPos.y) - Mathf.RoundToInt(targetPos.y));

				skillUsed = -1;
				skillHit = true;

				// Skills are considered only when no extra moves are pending, the token is not
				// following, not a wanderer and not on a trap. Priority runs Tertiary, then
				// Secondary, then Primary, and the first castable match ends each search.
				if (myStatus.hasExtraMoves < 1 && !minionFollow && gameObject.tag != "Swedish" && gameObject.tag != "Merchant" && myStatus.onTrap < 1 && skills.Length > 0)
				{
					// tertiary skill
					for (int j = 0; j < skills.Length; j++)
						if (skills[j].skillRefreshCounter < 1 && skills[j].skillType == aiSkillType.Tertiary)
							if (cScript.enemySkillCards[skills[j].skillIndex].spawnTrap.graphic == null || randomLvl.map[Mathf.RoundToInt(targetPos.x), Mathf.RoundToInt(targetPos.y)].trap == null)
								if (((charStatus)GetComponent(typeof(charStatus))).mana >= cScript.enemySkillCards[skills[j].skillIndex].mana)
								{
									skillRange = getRange(cScript.enemySkillCards[skills[j].skillIndex].skillType);
									if (skillRange == 0 || skillRange >= distTargetPosX && skillRange >= distTargetPosY && pScript.isLineOfSight(curPos, targetPos))
									{
										// A card that grants extra moves is held back when the
										// target is within 2 tiles on both axes; range is set
										// instead and the token moves.
										if (cScript.enemySkillCards[skills[j].skillIndex].extraMoves > 0 && distTargetPosX < 3 && distTargetPosY < 3)
											range = skillRange;
										else
										{
											skillUsed = j;
											// The cooldown is decremented again in the same pass,
											// so +5 leaves 4. After 4 further skill passes the
											// counter reaches 0, and the skill can be cast on the
											// fifth pass. Secondary's +3 waits 2 passes, and
											// primary skills get no cooldown.
											skills[j].skillRefreshCounter += 5;
										}
										break;
									}
									else
										range = skillRange;
								}
					// secondary skill
					if (skillUsed < 0)
						for (int j = 0; j < skills.Length; j++)
							if (skills[j].skillRefreshCounter < 1 && skills[j].skillType == aiSkillType.Secondary)
								if (cScript.enemySkillCards[skills[j].skillIndex].spawnTrap.graphic == null || randomLvl.map[Mathf.RoundToInt(targetPos.x), Mathf.RoundToInt(targetPos.y)].trap == null)
									if (((charStatus)GetComponent(typeof(charStatus))).mana >= cScript.enemySkillCards[skills[j].skillIndex].mana)
									{
										skillRange = getRange(cScript.enemySkillCards[skills[j].skillIndex].skillType);
										if (skillRange == 0 || skillRange >= distTargetPosX && skillRange >= distTargetPosY && pScript.isLineOfSight(curPos, targetPos))
										{
											if (cScript.enemySkillCards[skills[j].skillIndex].extraMoves > 0 && distTargetPosX < 3 && distTargetPosY < 3)
												range = skillRange;
											else
											{
												skillUsed = j;
												skills[j].skillRefreshCounter += 3;
											}
											break;
										}
										else
											range = skillRange;
									}
					// primary skill
					if (skillUsed < 0)
						for (int j = 0; j < skills.Length; j++)
							if (skills[j].skillRefreshCounter < 1 && skills[j].skillType == aiSkillType.Primary)
								if (cScript.enemySkillCards[skills[j].skillIndex].spawnTrap.graphic == null || randomLvl.map[Mathf.RoundToInt(targetPos.x), Mathf.RoundToInt(targetPos.y)].trap == null)
									if (((charStatus)GetComponent(typeof(charStatus))).mana >= cScript.enemySkillCards[skills[j].skillIndex].mana)
									{
										skillRange = getRange(cScript.enemySkillCards[skills[j].skillIndex].skillType);
										if (skillRange == 0 || skillRange >= distTargetPosX && skillRange >= distTargetPosY && pScript.isLineOfSight(curPos, targetPos))
										{
											if (cScript.enemySkillCards[skills[j].skillIndex].extraMoves > 0 && distTargetPosX < 3 && distTargetPosY < 3)
												range = skillRange;
											else
												skillUsed = j;
											break;
										}
										else
											range = skillRange;
									}
					// Every cooldown ticks down once per pass through the skill block, never below
					// 0; passes spent on extra moves do not tick.
					for (int j = 0; j < skills.Length; j++)
						if (skills[j].skillRefreshCounter > 0)
							skills[j].skillRefreshCounter--;
				}

				if (skillUsed > -1)
				{
					cardInfo card = cScript.enemySkillCards[skills[skillUsed].skillIndex];
					// Card index 93 is cast on the first existing minion, and that coroutine is
					// not awaited.
					if (skills[skillUsed].skillIndex == 93)
					{
						if (getFirstMinion())
							StartCoroutine(pScript.castCard(getFirstMinion().transform.position, getFirstMinion(), myTrans.gameObject, skills[skillUsed].skillIndex));
					}
					else if (skillRange == 0)
						yield return StartCoroutine(pScript.castCard(myTrans.position + new Vector3(0, 0.02f, 0), myTrans.gameObject, myTrans.gameObject, skills[skillUsed].skillIndex));
					else if (skillUsed != 93)
						if (card.teleport == teleportWhereType.TargetTile || card.areaOfEffect.blockerObject != null)
						{
							// Teleport and blocker cards land on a random free tile in the
							// target's room. A zero result means no tile was found, and break ends
							// the whole turn.
							Vector3 newTargetLoc = getRandomTileLoc(randomLvl.map[Mathf.RoundToInt(target.transform.position.x), Mathf.RoundToInt(target.transform.position.z)].RoomID - 1);
							if (newTargetLoc == Vector3.zero)
								break;
							myStatus.lastSkillSlotCasted = skillUsed;
							StartCoroutine(pScript.castCard(newTargetLoc + new Vector3(0, 0.02f, 0), null, myTrans.gameObject, skills[skillUsed].skillIndex));
						}
						else if (card.spawnAlly != null || card.spawnEnemy != null)
						{
							// Spawning cards land on a free tile two steps away diagonally; a zero
							// result again ends the turn.
							Vector3 newTargetLoc = getStepToRandomTile();
							if (newTargetLoc == Vector3.zero)
								break;
							myStatus.lastSkillSlotCasted = skillUsed;
							StartCoroutine(pScript.castCard(newTargetLoc + new Vector3(0, 0.02f, 0), null, myTrans.gameObject, skills[skillUsed].skillIndex));
						}
						else
							StartCoroutine(pScript.castCard(target.transform.position + new Vector3(0, 0.02f, 0), target, myTrans.gameObject, skills[skillUsed].skillIndex));
					// Shows the cast card above the token. The head point goes to the main
					// camera's viewport and then to the world space of the tk2d orthographic UI
					// camera, under the shared aiCardHolder.
					if (pScript.lastSkillHit || skillRange == 0)
					{
						Vector3 position = WorldToNormalizedViewportPoint(Camera.main, myTrans.position + new Vector3(0, 1.4f, 0));
						GameObject shownCard = (GameObject)Instantiate(myStatus.setupScript.aiCard, NormalizedViewportToWorldPoint(myStatus.setupScript.orthoCam, position), myStatus.setupScript.aiCard.transform.rotation);
						((AIcard)shownCard.GetComponent(typeof(AIcard))).cardUI.setCard(card);
						shownCard.transform.parent = randomLvl.aiCardHolder.transform;
						((AIcard)shownCard.GetComponent(typeof(AIcard))).setPosition(shownCard.transform.localPosition, myTrans);
						myStatus.setupScript.lastAiCard = shownCard.transform;
						if (PlayerPrefs.HasKey("tutorial_enlargeCards"))
							yield return pScript.checkTutorial2D("tutorial_enemyCards", pScript.enemyCardTutorialParent2D, new Vector3(0, 0, -7.5f), 2.5f);
					}
				}
				else
				{
					// An action spent moving consumes one extra move, if any are left.
					if (myStatus.hasExtraMoves > 0)
					{
						myStatus.hasExtraMoves--;
						myStatus.updateExtraMoves(myStatus.hasExtraMoves);
					}

					if (myStatus.hasNoMoves < 1)
					{
						// The stop distance is at least 1, so the token halts beside its target.
						// Tokens on a trap may use range 0 to step onto the chosen tile itself.
						if (myStatus.onTrap < 1 && range < 1)
							range = 1;
						if (distTargetPosX > range || distTargetPosY > range || !pScript.isLineOfSight(curPos, targetPos))
						{
							tmpCounter = 0;
							targetNode = Vector2.zero;
							pathTarget = false;
							Vector2 currentNode = curPos;
							Vector2 checkNode = Vector2.zero;
							openList.Clear();
							closedList.Clear();
							// Best-first search over the 8 neighbours, where diagonals cost the
							// same 10 as straight steps. The scan order is reversed at random so
							// that equal-cost choices vary. Only one step is taken per action; the
							// search runs until the target becomes a neighbour, the open list
							// empties, or 300 expansions pass without success.
							while (!pathTarget)
							{
								int x = 0;
								int y = 0;
								if (UnityEngine.Random.Range(0, 2) == 0)
								{
									for (x = -1; x < 2; x++)
									{
										for (y = -1; y < 2; y++)
										{
											checkNode = new Vector2(currentNode.x + x, currentNode.y + y);
											if (x == 0 && y == 0)
												continue;
											else if (x == 0 || y == 0)
												setNodeValues(currentNode, checkNode, 10);
											else
												setNodeValues(currentNode, checkNode, 10);
											if (pathTarget)
												break;
										}
										if (pathTarget)
											break;
									}
								}
								else
								{
									for (x = 1; x > -2; x--)
									{
										for (y = 1; y > -2; y--)
										{
											checkNode = new Vector2(currentNode.x + x, currentNode.y + y);
											if (x == 0 && y == 0)
												continue;
											else if (x == 0 || y == 0)
												setNodeValues(currentNode, checkNode, 10);
											else
												setNodeValues(currentNode, checkNode, 10);
											if (pathTarget)
												break;
										}
										if (pathTarget)
											break;
									}
								}
								closedList.Add(currentNode);
								openList.Remove(currentNode);
								// A zero result means the open list is empty, which is
								// indistinguishable from tile (0,0).
								currentNode = getSmallestFValueInOpenList();
								if (currentNode == Vector2.zero)
									break;
								if (pathTarget)
								{
									// Follows parentNode links back from the target tile. The last
									// tile before curPos is the first step; at most 50 links are
									// followed.
									tmpCounter = 0;
									checkNode = targetNode;
									while (checkNode != curPos)
									{
										targetNode = checkNode;
										checkNode = randomLvl.map[Mathf.RoundToInt(checkNode.x), Mathf.RoundToInt(checkNode.y)].parentNode;
										tmpCounter++;
										if (tmpCounter > 50)
											break;
									}
									// The step is taken only onto a tile that is free, or onto one
									// holding a layer-12 token object and no AI.
									if (!randomLvl.map[Mathf.RoundToInt(targetNode.x), Mathf.RoundToInt(targetNode.y)].hasAI && !randomLvl.map[Mathf.RoundToInt(targetNode.x), Mathf.RoundToInt(targetNode.y)].isOccupied || randomLvl.map[Mathf.RoundToInt(targetNode.x), Mathf.RoundToInt(targetNode.y)].tokenObj != null && randomLvl.map[Mathf.RoundToInt(targetNode.x), Mathf.RoundToInt(targetNode.y)].tokenObj.layer == 12 && !randomLvl.map[Mathf.RoundToInt(targetNode.x), Mathf.RoundToInt(targetNode.y)].hasAI)
									{
										// The left tile's token object is shown again and the
										// entered tile's is hidden. The left tile stays occupied
										// if it still holds a token object.
										if (randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].tokenObj)
											randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].tokenObj.SetActive(true);
										if (randomLvl.map[Mathf.RoundToInt(targetNode.x), Mathf.RoundToInt(targetNode.y)].tokenObj)
											randomLvl.map[Mathf.RoundToInt(targetNode.x), Mathf.RoundToInt(targetNode.y)].tokenObj.SetActive(false);
										if (!randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].tokenObj)
											randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].isOccupied = false;
										randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].hasAI = false;
										curPos = new Vector2(Mathf.RoundToInt(targetNode.x), Mathf.RoundToInt(targetNode.y));
										randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].isOccupied = true;
										randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].hasAI = true;
									}
								}
								else
								{
									tmpCounter++;
									if (tmpCounter > 300)
										break;
								}
							}
							if (pScript.tokenMoveAudio)
								pScript.PlaySoundAt(pScript.tokenMoveAudio, gameObject);
							if (Mathf.RoundToInt(curPos.x) != Mathf.RoundToInt(myTrans.position.x) || Mathf.RoundToInt(curPos.y) != Mathf.RoundToInt(myTrans.position.z))
								doMovement();
							for (int mapX = 0; mapX < randomLvl.maxWidth; mapX++)
								for (int mapY = 0; mapY < randomLvl.maxHeight; mapY++)
									randomLvl.map[mapX, mapY].clearAI();
						}
						// Following tokens forget the player token so that next turn searches for
						// enemies again.
						if (minionFollow)
							target = null;
						if (doMove) 
							yield return new WaitForSeconds(0.56f);
					}
				}

				// A trap-bound token drops its tile target and picks a fresh one next turn.
				if (myStatus.onTrap > 0)
					target = null;
				if (myStatus.hasExtraMoves > 0)
				{
					// After moving with extra moves left, trap and area effects are applied until
					// the token lands on a tile without a teleporting trap. Each effect waits for
					// myStatus.fountainDone.
					if (Mathf.RoundToInt(curPos.x) != Mathf.RoundToInt(lastPos.x) || Mathf.RoundToInt(curPos.y) != Mathf.RoundToInt(lastPos.y))
						while (true)
						{
							yield return StartCoroutine(pScript.applyTrap(myTrans));
							while (!myStatus.fountainDone)
								yield return new WaitForSeconds(0.2f);
							yield return StartCoroutine(pScript.applyAOE(myTrans));
							while (!myStatus.fountainDone)
								yield return new WaitForSeconds(0.2f);
							if (randomLvl.map[Mathf.RoundToInt(myTrans.position.x), Mathf.RoundToInt(myTrans.position.z)].trap == null || randomLvl.map[Mathf.RoundToInt(myTrans.position.x), Mathf.RoundToInt(myTrans.position.z)].trap.teleport <= 0)
								break;
						}
					lastPos = curPos;
					if (randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].trap != null && randomLvl.map[Mathf.RoundToInt(curPos.x), Mathf.RoundToInt(curPos.y)].trap.expiration != 0)
						yield return new WaitForSeconds(0.1f);
					if (myStatus.doWait)
					{
						yield return new WaitForSeconds(0.5f);
						myStatus.doWait = false;
					}
					// A token killed by those effects loses its remaining extra moves, which also
					// ends the loop.
					if (myStatus.health < 1)
					{
						myStatus.hasExtraMoves = 0;
						pScript.killEnemy(myTrans);
					}
					// Positions are reread from the transform because traps may have teleported
					// the token.
					curPos.x = myTrans.position.x;
					curPos.y = myTrans.position.z;
					if (target)
						targetPos = new Vector2(target.transform.position.x, target.transform.position.z);
					distTargetPosX = Mathf.Abs(Mathf.RoundToInt(curPos.x) - Mathf.RoundToInt(targetPos.x));
					distTargetPosY = Mathf.Abs(Mathf.RoundToInt(curPos.y) - Mathf.RoundToInt(targetPos.y));
				}

				if (myStatus.hasExtraMoves <= 0)
					break;
			}
		}
	}

	/// <summary>
	/// Picks a tile 2 steps away on both axes in a random diagonal direction. It clamps negative
	/// coordinates to 1 and high ones to the map edge, and accepts only revealed, unoccupied,
	/// AI-free, non-perimeter tiles with no token object, trying 100 times.
	/// </summary>
	Vector3 getStepToRandomTile()
	{
		var tloc = Vector3.zero;
		if (myTrans)
		{
			int trx = 0;
			int trz = 0;
			for (int i = 0; i < 100; i++)
			{
				if (UnityEngine.Random.Range(0, 2) == 0)
					trx = Mathf.RoundToInt(myTrans.position.x) - 2;
				else
					trx = Mathf.RoundToInt(myTrans.position.x) + 2;
				if (UnityEngine.Random.Range(0, 2) == 0)
					trz = Mathf.RoundToInt(myTrans.position.z) - 2;
				else
					trz = Mathf.RoundToInt(myTrans.position.z) + 2;
				if (trx < 0)
					trx = 1;
				if (trz < 0)
					trz = 1;
				if (trx > randomLvl.maxWidth - 1)
					trx = randomLvl.maxWidth - 1;
				if (trz > randomLvl.maxHeight - 1)
					trz = randomLvl.maxHeight - 1;
				if (randomLvl.map[trx, trz].isRevealed)
					if (!randomLvl.map[trx, trz].isOccupied)
						if (!randomLvl.map[trx, trz].hasAI)
							if (!randomLvl.map[trx, trz].isPerimeter)
								if (!randomLvl.map[trx, trz].tokenObj)
								{
									tloc.x = trx;
									tloc.z = trz;
									break;
								}
			}
			// On failure it falls back to a random tile in the room of the last tried tile. If
			// that tile is in no room, Vector3.zero is returned. The mutual call cannot loop,
			// because getRandomTileLoc only calls back for negative rooms.
			if (tloc != Vector3.zero || randomLvl.map[trx, trz].RoomID - 1 < 0)
				return tloc;
			return getRandomTileLoc(randomLvl.map[trx, trz].RoomID - 1);
		}
		return tloc;
	}

	/// <summary>
	/// Returns a random unoccupied, AI-free, non-perimeter tile of rooms[randRoom], as x and z of a
	/// Vector3. A negative room defers to getStepToRandomTile.
	/// </summary>
	Vector3 getRandomTileLoc(int randRoom)
	{
		if (randRoom < 0)
			return getStepToRandomTile();
		var tloc = Vector3.zero;
		int rx = 0;
		int ry = 0;
		for (int i = 0; i < 100; i++)
		{
			// Random.Range with int bounds excludes the max, so x spans room.x to room.x + width - 2.
			// For example, x 4 and width 3 give tiles 4 and 5.
			rx = Mathf.RoundToInt(UnityEngine.Random.Range(randomLvl.rooms[randRoom].x, randomLvl.rooms[randRoom].x + randomLvl.rooms[randRoom].width - 1));
			ry = Mathf.RoundToInt(UnityEngine.Random.Range(randomLvl.rooms[randRoom].y, randomLvl.rooms[randRoom].y + randomLvl.rooms[randRoom].height - 1));
			// Tiles with a trap or area effect are refused for the first 51 tries and accepted
			// after that; Vector3.zero means all 100 tries failed.
			if (!randomLvl.map[rx, ry].isOccupied)
				if (!randomLvl.map[rx, ry].hasAI)
					if (!randomLvl.map[rx, ry].isPerimeter)
						if (randomLvl.map[rx, ry].trap == null && randomLvl.map[rx, ry].aoe == null || i > 50)
						{
							tloc.x = rx;
							tloc.z = ry;
							break;
						}
		}
		return tloc;
	}

	/// <summary>
	/// Returns the first non-null of spawnMinion slots 0 to 2, or null; the array must hold at
	/// least three entries.
	/// </summary>
	GameObject getFirstMinion()
	{
		if (((charStatus)GetComponent(typeof(charStatus))).spawnMinion[0] != null)
			return ((charStatus)GetComponent(typeof(charStatus))).spawnMinion[0];
		if (((charStatus)GetComponent(typeof(charStatus))).spawnMinion[1] != null)
			return ((charStatus)GetComponent(typeof(charStatus))).spawnMinion[1];
		if (((charStatus)GetComponent(typeof(charStatus))).spawnMinion[2] != null)
			return ((charStatus)GetComponent(typeof(charStatus))).spawnMinion[2];
		return null;
	}

	/// <summary>
	/// Scores one neighbour for the search. Reaching targetPos flags success and records the parent
	/// before any blocking test, so an occupied target tile still ends the search.
	/// </summary>
	public virtual void setNodeValues(Vector2 current, Vector2 check, int cost)
	{
		if (check == targetPos)
		{
			pathTarget = true;
			targetNode = check;
			randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].parentNode = current;
		}
		// Occupied or perimeter tiles are skipped unless they hold AI (+100) or a layer-12 token
		// object (+10). A tile with a harmful trap or area effect costs 1 more, so a free trapped
		// step costs 11.
		if (randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].isOccupied || randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].isPerimeter)
			if (randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].hasAI)
				cost += 100;
			else if (randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].tokenObj && randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].tokenObj.layer == 12)
				cost += 10;
			else
				return;
		trap trap = randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].trap;
		if (trap != null && trap.directDamage + trap.manaDrain + trap.noMoves + trap.conditionBleeding + trap.conditionBurning + trap.conditionCombatAdvantage + trap.conditionPoison + trap.conditionStun > 0)
			cost++;
		aoe aoe = randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].aoe;
		if (aoe != null && aoe.directDamage + aoe.manaDrain + aoe.noMoves + aoe.conditionBleeding + aoe.conditionBurning + aoe.conditionCombatAdvantage + aoe.conditionPoison + aoe.conditionStun > 0)
			cost++;
		if (!closedList.Contains(check))
		{
			// The heuristic is the Manhattan distance to the target; for example, a tile 2 across
			// and 3 down from the target gets h = 5.
			int heuristic = Mathf.Abs(Mathf.RoundToInt(check.x) - Mathf.RoundToInt(targetPos.x)) + Mathf.Abs(Mathf.RoundToInt(check.y) - Mathf.RoundToInt(targetPos.y));
			randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].h_heuristicValue = heuristic;
			// A tile already in the open list is re-parented only when reaching it through current
			// is strictly cheaper.
			if (openList.Contains(check))
			{
				int newCost = randomLvl.map[Mathf.RoundToInt(current.x), Mathf.RoundToInt(current.y)].g_movementCost + cost;
				if (newCost < randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].g_movementCost)
				{
					randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].parentNode = current;
					randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].g_movementCost = newCost;
					randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].CalculateFValue();
				}
			}
			else
			{
				randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].parentNode = current;
				// A tile entering the open list costs its parent's movement cost plus the step.
				randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].g_movementCost = randomLvl.map[Mathf.RoundToInt(current.x), Mathf.RoundToInt(current.y)].g_movementCost + cost;
				randomLvl.map[Mathf.RoundToInt(check.x), Mathf.RoundToInt(check.y)].CalculateFValue();
				openList.Add(check);
			}
		}
	}

	/// <summary>
	/// Linear scan for the lowest f_totalCost, where ties keep the earliest entry. An empty list
	/// returns Vector2.zero, which doTurn reads as failure.
	/// </summary>
	public virtual Vector2 getSmallestFValueInOpenList()
	{
		int smallest = int.MaxValue;
		Vector2 smallestNode = Vector2.zero;
		var nodeEnum = openList.GetEnumerator();
		while (nodeEnum.MoveNext())
		{
			Vector2 current = nodeEnum.Current;
			if (randomLvl.map[Mathf.RoundToInt(current.x), Mathf.RoundToInt(current.y)].f_totalCost < smallest)
			{
				smallest = randomLvl.map[Mathf.RoundToInt(current.x), Mathf.RoundToInt(current.y)].f_totalCost;
				smallestNode = current;
			}
		}
		return smallestNode;
	}

	/// <summary>
	/// Reach in tiles per axis; any other skill type gives 0, which doTurn treats as a self-cast.
	/// </summary>
	public virtual int getRange(skillType a)
	{
		switch (a)
		{
			case skillType.Melee:
				return 1;
			case skillType.Range:
				return 5;
			case skillType.Magic:
				return 5;
		}
		return 0;
	}

	/// <summary>
	/// Keeps viewport x and y and remaps z to -1..1 depth. For example, an orthographic camera with
	/// near 0 and far 10 maps z 5 to 2*5/10-1 = 0; the perspective branch uses the projection depth
	/// formula.
	/// </summary>
	public virtual Vector3 WorldToNormalizedViewportPoint(Camera camera, Vector3 point)
	{
		point = camera.WorldToViewportPoint(point);
		if (camera.isOrthoGraphic)
			point.z = 2 * (point.z - camera.nearClipPlane) / (camera.farClipPlane - camera.nearClipPlane) - 1;
		else
			point.z = (camera.farClipPlane + camera.nearClipPlane) / (camera.farClipPlane - camera.nearClipPlane) + (1 / point.z) * (-2 * camera.farClipPlane * camera.nearClipPlane / (camera.farClipPlane - camera.nearClipPlane));
		return point;
	}

	public virtual Vector3 NormalizedViewportToWorldPoint(tk2dCamera camera, Vector3 point)
	{
		// The incoming depth is replaced with a fixed 0.5 before converting through the tk2d
		// screen camera.
		point.z = 0.5f;
		return camera.ScreenCamera.ViewportToWorldPoint(point);
	}
}

/// <summary>
/// Declared from lowest to highest priority; doTurn tries these in reverse order.
/// </summary>
public enum aiSkillType { Primary, Secondary, Tertiary }

[Serializable]
public class aiskillCard
{
	public aiSkillType skillType;
	public int skillIndex;
	public int skillRefreshCounter;
}
