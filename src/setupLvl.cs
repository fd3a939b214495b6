/*
 * Places the contents of a dungeon level on randomLvl's grid, either rolling them fresh through
 * setupWorld or rebuilding them from PlayerPrefs through reSetupWorld. setupWorld runs the place
 * methods in a fixed order, and each random one picks cells inside rooms, skips occupied cells and
 * gives up after about 100 tries counted by the shared crashCounter. Most objects picked in a cell
 * of RoomID 1 spawn on the ground and reveal the cell, while elsewhere they wait 100 units up.
 * Placements are recorded in two static arrays: randomLvl.tokenObj holds an int code per cell, and
 * randomLvl.npcObj holds an (x, y, kind, health) quaternion per NPC, both saved through
 * PlayerPrefsX unless the isCredits key exists. reSetupWorld decodes those same codes, so the
 * numbers written by the place methods and read back there must stay in step.
 */
using UnityEngine;

[System.Serializable]
public class setupLvl : MonoBehaviour {
	
	/// <summary>
	/// When true and testEnemies has entries, both setupWorld and reSetupWorld call setTestEnemies
	/// in place of the rolled or saved enemy set.
	/// </summary>
	public bool currentLevelOverride = false;
	/// <summary>
	/// Index into levelTemplates that picks which template's minions, bosses, decorations and traps
	/// are used; it also drives the shopkeeper rule, the tomb check and the special cases for
	/// levels 1 and 22.
	/// </summary>
	public int currentLevel;
	public Transform EnemyGroup;
	public Transform TreasureGroup;
	public Transform TrapGroup;
	public Transform AOEGroup;
	public Transform ExtrasGroup;
	public Transform destroyLevelGroup;
	public GameObject aiCard;
	[HideInInspector]public Transform lastAiCard;
	public tk2dCamera orthoCam;
	public GameObject alter;
	public GameObject pickupToken;
	public GameObject lgTreasureChest;
	public GameObject playerDeathToken;
	public GameObject Tag_Bleed;
	public GameObject Tag_Block;
	public GameObject Tag_Burn;
	public GameObject Tag_CombatAdvantage;
	public GameObject Tag_Poison;
	public GameObject Tag_SkipTurn;
	public GameObject Tag_Stun;
	public GameObject Tag_NoMoves;
	public GameObject Marker_ExtraMoves;
	public GameObject myObj;
	public GameObject exitPortal;
	public GameObject shopKeep;
	[HideInInspector]public GameObject shopKeepObj;
	public GameObject moleShark;
	public GameObject moleSharkEnterFX;
	public GameObject moleSharkRumbleFX;
	public GameObject moleSharkExitFX;
	public AudioClip moleSharkEnterAudio;
	public AudioClip moleSharkExitAudio;
	public AudioClip moleSharkGroundRumbleAudio;
	public GameObject convertHaloPfx;
	public GameObject charKilledPfx;
	/// <summary>
	/// Counts minibosses spawned by setEnemies or restored by reSetupWorld; it is only ever
	/// incremented here.
	/// </summary>
	[HideInInspector]public int miniBossCount = 0;
	/// <summary>
	/// Attempt counter shared by the placement loops. Each method resets it, usually once, and a
	/// loop gives up after more than 100 picks so a full room cannot hang the game.
	/// </summary>
	private int crashCounter = 0;
	[HideInInspector]public bool doTutorial = false;
	[HideInInspector]public GameObject[] crusaderBackup;
	/// <summary>
	/// setTutorial sizes crusaderBackup from this value and then sets it to 0, so it must be at
	/// least 12 when setTutorial runs, because twelve door pieces are written.
	/// </summary>
	[HideInInspector]public int crusaderBackupCount = 12;
	public GameObject[] testEnemies;
	[HideInInspector]public int speechBubbleLayer;
	public levelTemplate[] levelTemplates;

	/// <summary>
	/// Filled in Awake from this object's audio component so other code can reach it through the
	/// class.
	/// </summary>
	[System.NonSerialized]
	public static AudioSource audioSrc;
	
	//Health/Mana
	public Texture healthTexture_Full;
	public Texture healthTexture_Half;
	public Texture healthTexture_Empty;
	public Texture manaTexture_Full;
	public Texture manaTexture_Half;
	public Texture manaTexture_Empty;

	/// <summary>
	/// Set by reSetupWorld and not read anywhere in this class.
	/// </summary>
	private bool isContinue;
	/// <summary>
	/// Next free slot in randomLvl.npcObj. It starts at 1, so slot 0 is never written, and
	/// reSetupWorld starts reading at index 1.
	/// </summary>
	private int enemyCount = 1;
	
	public virtual void Awake () {
		audioSrc = this.audio;
	}
	
	/// <summary>
	/// Rebuilds a level from the saved arrays instead of rolling it again: it puts the player and
	/// camera back at playerScript.playerPos, recreates NPCs from npcObj, adds a fresh mole shark,
	/// then walks every cell and turns each nonzero tokenObj code back into its object. It reads
	/// randomLvl.map for isRevealed, CorridorID and RoomID, so the map must already hold the level
	/// layout.
	/// </summary>
	public virtual void reSetupWorld ()
	{
		isContinue = true;
		playerScript fetchPlayer = ((playerScript)(this.GetComponent(typeof(playerScript))));
		Vector2 playerPosFET = playerScript.playerPos;
		Transform cameraFET = Camera.main.transform;
		// Only x and z follow the player and the camera keeps its height; grid cell (x, y) maps to
		// world position (x, height, y).
		cameraFET.position = new Vector3(playerPosFET.x, cameraFET.position.y, playerPosFET.y);
		// The field is replaced with the spawned clone, so playerToken refers to the live token
		// from here on.
		fetchPlayer.playerToken = (GameObject) Instantiate(fetchPlayer.playerToken, new Vector3(playerPosFET.x, 0, playerPosFET.y), fetchPlayer.playerToken.transform.rotation);
		randomLvl.map[(int)playerPosFET.x,(int)playerPosFET.y].isOccupied = true;
		GameObject setEnemy = null;
		GameObject setToken = null;
		int tileArrayIndexRS = 0;
		float enemyHeightRS = 100;
		int xcellRS = 0;
		int ycellRS = 0;
		int savedHealthRS = 0;
		// Set to 1 once the boss entry has been read.
		int hasBossRS = 0;
		// One int per cell, indexed y * maxWidth + x, as written by setupWorld and the place
		// methods.
		randomLvl.tokenObj = PlayerPrefsX.GetIntArray("tokenObj");
		
		if(currentLevelOverride == true && testEnemies.Length > 0){
			setTestEnemies();
		}else{
			// Each npcObj entry is (cell x, cell y, kind, w). Kind is a minion index below 70, 70
			// + a miniboss index, 90 for the boss or 99 for the shopkeeper. The w value is 100
			// when a new level writes the entry, and the saved health after that. A value below
			// 100 is passed to setHealth, and 0 or less skips the entry.
			randomLvl.npcObj = PlayerPrefsX.GetQuaternionArray("npcObj");
			// The bound is the array length, not enemyCount, so every saved slot is revisited, and
			// slots whose health rounds to 0 or below are left empty.
			for ( int k = 1; k < randomLvl.npcObj.Length; k++) {
				savedHealthRS = Mathf.RoundToInt(randomLvl.npcObj[k].w);
				if(savedHealthRS > 0){
					xcellRS = Mathf.RoundToInt(randomLvl.npcObj[k].x);
					ycellRS = Mathf.RoundToInt(randomLvl.npcObj[k].y);
					tileArrayIndexRS = Mathf.RoundToInt(randomLvl.npcObj[k].z);
					
					// Hidden cells spawn their NPC 100 units up, out of view; revealed cells put
					// it on the ground at height 0.
					if(randomLvl.map[xcellRS, ycellRS].isRevealed){
						enemyHeightRS = 0;
					}else{
						enemyHeightRS = 100;	
					}
					
					if(tileArrayIndexRS < 70){
						setEnemy = levelTemplates[currentLevel].minions[tileArrayIndexRS];
						setEnemy = (GameObject) Instantiate(setEnemy, new Vector3(xcellRS, enemyHeightRS, ycellRS), setEnemy.transform.rotation);	
						
					}else if(tileArrayIndexRS < 90){
						setEnemy = levelTemplates[currentLevel].miniBosses[tileArrayIndexRS-70];
						setEnemy = (GameObject) Instantiate(setEnemy, new Vector3(xcellRS, enemyHeightRS, ycellRS), setEnemy.transform.rotation);	
						// setEnemies writes the boss before any miniboss, so on reload hasBossRS
						// is already 1 when minibosses are read and, as at generation, they are
						// flagged as minibosses only on levels without a boss.
						if(hasBossRS <= 0) ((AIbase)setEnemy.GetComponent(typeof(AIbase))).isMiniboss = true;
						miniBossCount++;
						
					}else if(tileArrayIndexRS == 90){
						setEnemy = levelTemplates[currentLevel].Boss;
						setEnemy = (GameObject) Instantiate(setEnemy, new Vector3(xcellRS, enemyHeightRS, ycellRS), setEnemy.transform.rotation);	
						((AIbase)setEnemy.GetComponent(typeof(AIbase))).isBoss = true;
						hasBossRS = 1;
						
					}else if(tileArrayIndexRS == 99){
						setEnemy = shopKeep;
						shopKeepObj = setEnemy = (GameObject) Instantiate(setEnemy, new Vector3(xcellRS, enemyHeightRS, ycellRS), setEnemy.transform.rotation);	
					}
					
					//add enemy collider
					if(tileArrayIndexRS != 99){
						setEnemy.AddComponent( typeof( BoxCollider) );
						((BoxCollider)setEnemy.GetComponent(typeof(BoxCollider))).size = new Vector3(1, 0.5f, 1);
					}
					
					//update enemy health
					if(savedHealthRS < 100)
						((charStatus)setEnemy.GetComponent(typeof(charStatus))).setHealth(savedHealthRS);
					
					//update enemy position
					if(randomLvl.map[xcellRS, ycellRS].isRevealed == false)
						randomLvl.map[xcellRS, ycellRS].tokenObj = setEnemy;
					
					setEnemy.transform.parent = EnemyGroup.transform;
					randomLvl.map[xcellRS, ycellRS].isOccupied = true;
					randomLvl.map[xcellRS, ycellRS].hasAI = true;
					((AIbase)setEnemy.GetComponent(typeof(AIbase))).continueIndex = k;
					
				}
			}
		}
		
		//level from array
		setMoleShark();
		
		for (int i = 0; i < randomLvl.maxWidth; i++) {
			for ( int j = 0; j < randomLvl.maxHeight; j++) {
				// Example: with maxWidth 40, cell (5, 3) is entry 3 * 40 + 5 = 125.
				tileArrayIndexRS = j * randomLvl.maxWidth + i;
				
				//destroy corridors around level before reAwake
				if(randomLvl.map[i,j].CorridorID < -1){
					randomLvl.tokenObj[tileArrayIndexRS] = 0;
				}
				
				if(randomLvl.tokenObj[tileArrayIndexRS] != 0){
					if(randomLvl.map[i,j].isRevealed == true){
						enemyHeightRS = 0;
					}else{
						enemyHeightRS = 100;	
					}					
					
					//trivial tokenObj
					if(Mathf.Abs(randomLvl.tokenObj[tileArrayIndexRS]) < 49){
						setToken = levelTemplates[currentLevel].decorations[Mathf.Abs(randomLvl.tokenObj[tileArrayIndexRS]) - 1];
						setToken = (GameObject) Instantiate(setToken, new Vector3(i, enemyHeightRS, j), setToken.transform.rotation);	
						randomLvl.map[i,j].tokenObj = setToken;
						setToken.transform.parent = ExtrasGroup.transform;
						randomLvl.map[i,j].isOccupied = true;	
						if(randomLvl.tokenObj[tileArrayIndexRS] > 0){
							randomLvl.map[i,j].tokenObj.layer = 11;
						}else if(randomLvl.tokenObj[tileArrayIndexRS] < 0){
							randomLvl.map[i,j].tokenObj.layer = 0;
						}
						
					//treasure chests
					}else if(Mathf.Abs(randomLvl.tokenObj[tileArrayIndexRS]) == 90){
						setToken = (GameObject) Instantiate(lgTreasureChest, new Vector3(i, enemyHeightRS, j), lgTreasureChest.transform.rotation);	
						randomLvl.map[i,j].tokenObj = setToken;
						setToken.transform.parent = TreasureGroup.transform;
						randomLvl.map[i,j].isOccupied = true;
						if(randomLvl.tokenObj[tileArrayIndexRS] > 0){
							if(levelTemplates[currentLevel].chestTrapSkills.Length > 0 && Random.Range(0, 5) == 0)
								((treasureChestTrap)setToken.GetComponent(typeof(treasureChestTrap))).trapSkill = levelTemplates[currentLevel].chestTrapSkills[Random.Range(0, levelTemplates[currentLevel].chestTrapSkills.Length)];
						}else{
							randomLvl.map[i,j].tokenObj.layer = 0;
							randomLvl.map[i,j].tokenObj.animation["OpenTreasureChest"].normalizedTime = 1f;
							randomLvl.map[i,j].tokenObj.animation["OpenTreasureChest"].speed = 0f;
							randomLvl.map[i,j].tokenObj.animation.Play();
						}
						
					//alters
					}else if(Mathf.Abs(randomLvl.tokenObj[tileArrayIndexRS]) == 91){
						setToken = alter;
						setToken = (GameObject) Instantiate(setToken, new Vector3(i, enemyHeightRS, j), setToken.transform.rotation);	
						randomLvl.map[i,j].tokenObj = setToken;
						setToken.transform.parent = TreasureGroup.transform;
						randomLvl.map[i,j].isOccupied = true;
						if(randomLvl.tokenObj[tileArrayIndexRS] < 0){
							randomLvl.map[i,j].tokenObj.layer = 0;
							randomLvl.map[i,j].tokenObj.animation["AlterAnim"].normalizedTime = 1f;
							randomLvl.map[i,j].tokenObj.animation["AlterAnim"].speed = 0f;
							randomLvl.map[i,j].tokenObj.animation.Play();
							((alterScript)randomLvl.map[i,j].tokenObj.GetComponent(typeof(alterScript))).useAlter();
						}
						
					//traps and environmental markers
					}else if(Mathf.Abs(randomLvl.tokenObj[tileArrayIndexRS]) < 90){
						randomLvl.map[i,j].trap = levelTemplates[currentLevel].enviromentTraps[randomLvl.tokenObj[tileArrayIndexRS] - 50];
						randomLvl.map[i,j].trap.expiration = -10;
						// The decoration is picked at random again, so it can differ from the one
						// shown before saving; it is parented to the floor tile and offset -0.01
						// on the tile's local z.
						if(levelTemplates[currentLevel].trapDecorations.Length > 0){
							setToken = levelTemplates[currentLevel].trapDecorations[Random.Range(0, levelTemplates[currentLevel].trapDecorations.Length)];
							setToken = (GameObject) Instantiate(setToken, new Vector3(i, enemyHeightRS, j), setToken.transform.rotation);	
							randomLvl.map[i,j].tokenObj = setToken;
							setToken.transform.parent = randomLvl.map[i,j].tileObj.transform;
							setToken.transform.localPosition = new Vector3(0, 0, -0.01f);
						}
						
						
					//player death tokens
					}else if(randomLvl.tokenObj[tileArrayIndexRS] == 93){
						setToken = playerDeathToken;
						setToken = (GameObject) Instantiate(setToken, new Vector3(i, enemyHeightRS, j), setToken.transform.rotation);	
						Object.Destroy(setToken.GetComponent("placeTiles"));
						randomLvl.map[i,j].tokenObj = setToken;
						setToken.transform.parent = TreasureGroup.transform;
						randomLvl.map[i,j].isOccupied = true;
						
					//portal				
					}else if(Mathf.Abs(randomLvl.tokenObj[tileArrayIndexRS]) == 94){
						setToken = exitPortal;
						setToken = (GameObject) Instantiate(setToken, new Vector3(i, enemyHeightRS, j), setToken.transform.rotation);	
						randomLvl.map[i,j].tokenObj = setToken;
						randomLvl.map[i,j].isOccupied = true;
						randomLvl.portalRoom = randomLvl.map[i,j].RoomID;
					}
				}
				
				//destroy entire group of extra tiles
				if(randomLvl.map[i,j].CorridorID < -5 && randomLvl.map[i,j].isRevealed == true){
					fetchPlayer.setDestroyLevelTile(i,j);
				//always destroy corridors until reload completed
				}else if(randomLvl.map[i,j].CorridorID < -1 && randomLvl.map[i,j].isRevealed == true){
					Object.Destroy(randomLvl.map[i,j].tileObj, 0f);
					randomLvl.map[i,j].isOccupied = true;
					randomLvl.map[i,j].isEnterance = false;
				}
			}
		}
	}
	
	//combines all setup functions
	public virtual void setupWorld ()
	{
		// Fresh-level path. The player's cell is marked occupied first so no later placement lands
		// on it. The alter and NPCs are then placed before chests, decorations and traps, and each
		// later step avoids cells the earlier ones took.
		playerScript fetchPlayer = ((playerScript)(this.GetComponent(typeof(playerScript))));
		Vector2 playerPosFET = playerScript.playerPos;
		//set initial camera position
		Transform cameraFET = Camera.main.transform;
		cameraFET.position = new Vector3(playerPosFET.x, cameraFET.position.y, playerPosFET.y);
		fetchPlayer.playerToken = (GameObject) Instantiate(fetchPlayer.playerToken, new Vector3(playerPosFET.x, 0, playerPosFET.y), fetchPlayer.playerToken.transform.rotation);
		randomLvl.map[(int)playerPosFET.x,(int)playerPosFET.y].isOccupied = true;
		
		// The tutorial layout is fixed and writes nothing to tokenObj or npcObj, and the save
		// below is skipped.
		if(doTutorial){
			setTutorial();//tutorial only
		}else{
			setAlters();
			if(currentLevelOverride == true && testEnemies.Length > 0){
				setTestEnemies();//testing only
			}else
				setEnemies();
			setMoleShark();
			// Shopkeeper only on levels 3, 6, 9 and so on; level 0 is excluded by the first test.
			if(currentLevel != 0 && (currentLevel % 3) == 0)
				setShopKeep();
			setTreasures();
			setDecorations();
			setTraps();
			// The tomb, a player death token, is placed only when the saved tombLevel equals this
			// level.
			if(PlayerPrefs.HasKey("tombLevel") == true && PlayerPrefs.GetInt("tombLevel") == currentLevel)
				setTomb();
			// Nothing is saved while the isCredits key exists; otherwise the per-cell codes are
			// stored for reSetupWorld.
			if(PlayerPrefs.HasKey("isCredits") == false)
				PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);
		}
	}
	
	public virtual void setMoleShark ()
	{
		// Spawns one mole shark parked far off the grid at (-100, 100, -100) and overwrites the
		// moleShark field with the clone, so the field then refers to the instance rather than the
		// prefab.
		moleShark = (GameObject) Instantiate(moleShark, new Vector3(- 100, 100, - 100), moleShark.transform.rotation);	
		moleShark.AddComponent( typeof( BoxCollider) );
		((BoxCollider)moleShark.GetComponent(typeof(BoxCollider))).size = new Vector3(1, 0.5f, 1);
		moleShark.transform.parent = EnemyGroup.transform;
	}
	
	/// <summary>
	/// Builds the fixed tutorial layout: a 3 by 4 block of door pieces at x 1 to 3 and y 1 to 4,
	/// kept in crusaderBackup, one minion at (2, 10), a chest at (3, 6) and two decorations at (1,
	/// 6) and (2, 12). Doors and the minion come from levelTemplates[0], decorations from the
	/// currentLevel template.
	/// </summary>
	public virtual void setTutorial ()
	{
		GameObject setEnemyOBJ = null;
		int randomCellX = 0;
		int randomCellY = 0;
		crusaderBackup = new GameObject[crusaderBackupCount];
		// The array is sized from the old count first and the count is reset afterwards.
		crusaderBackupCount = 0;
		int j = 4;
		crusaderBackup[0] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(2, 0, j), levelTemplates[0].doors[0].transform.rotation);	
		randomLvl.map[2,j].isOccupied = true;
		crusaderBackup[1] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(1, 0, j), levelTemplates[0].doors[0].transform.rotation);			
		randomLvl.map[1,j].isOccupied = true;
		crusaderBackup[2] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(3, 0, j), levelTemplates[0].doors[0].transform.rotation);			
		randomLvl.map[3,j].isOccupied = true;
		j = 3;
		crusaderBackup[3] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(2, 0, j), levelTemplates[0].doors[0].transform.rotation);			
		randomLvl.map[2,j].isOccupied = true;
		crusaderBackup[4] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(1, 0, j), levelTemplates[0].doors[0].transform.rotation);		
		randomLvl.map[1,j].isOccupied = true;
		crusaderBackup[5] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(3, 0, j), levelTemplates[0].doors[0].transform.rotation);			
		randomLvl.map[3,j].isOccupied = true;
		j = 2;
		crusaderBackup[6] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(2, 0, j), levelTemplates[0].doors[0].transform.rotation);			
		randomLvl.map[2,j].isOccupied = true;
		crusaderBackup[7] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(1, 0, j), levelTemplates[0].doors[0].transform.rotation);		
		randomLvl.map[1,j].isOccupied = true;
		crusaderBackup[8] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(3, 0, j), levelTemplates[0].doors[0].transform.rotation);			
		randomLvl.map[3,j].isOccupied = true;
		j = 1;
		crusaderBackup[9] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(2, 0, j), levelTemplates[0].doors[0].transform.rotation);			
		randomLvl.map[2,j].isOccupied = true;
		crusaderBackup[10] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(1, 0, j), levelTemplates[0].doors[0].transform.rotation);		
		randomLvl.map[1,j].isOccupied = true;
		crusaderBackup[11] = (GameObject) Instantiate(levelTemplates[0].doors[0], new Vector3(3, 0, j), levelTemplates[0].doors[0].transform.rotation);			
		randomLvl.map[3,j].isOccupied = true;
		
		setEnemyOBJ = levelTemplates[0].minions[0];	
		randomCellX = 2;
		randomCellY = 10;
		// The tutorial minion gets no box collider and no npcObj entry, unlike NPCs from
		// setEnemies.
		setEnemyOBJ = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, 0, randomCellY), setEnemyOBJ.transform.rotation);		
		randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;				
		setEnemyOBJ.transform.parent = EnemyGroup.transform;
		randomLvl.map[randomCellX,randomCellY].isOccupied = true;
		randomLvl.map[randomCellX,randomCellY].hasAI = true;
		randomCellX = 3;
		randomCellY = 6;
		// The chest and decorations sit at height 0.01, on the ground and visible.
		setEnemyOBJ = (GameObject) Instantiate(lgTreasureChest, new Vector3(randomCellX, 0.01f, randomCellY), lgTreasureChest.transform.rotation);		
		randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;				
		setEnemyOBJ.transform.parent = TreasureGroup.transform;
		randomLvl.map[randomCellX,randomCellY].isOccupied = true;
		randomCellX = 1;
		randomCellY = 6;
		setEnemyOBJ = levelTemplates[currentLevel].decorations[0];
		setEnemyOBJ = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, 0.01f, randomCellY), setEnemyOBJ.transform.rotation);		
		randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;				
		setEnemyOBJ.transform.parent = ExtrasGroup.transform;
		randomLvl.map[randomCellX,randomCellY].isOccupied = true;	
		randomLvl.map[randomCellX,randomCellY].tokenObj.layer = 11;
		randomCellX = 2;
		randomCellY = 12;
		setEnemyOBJ = levelTemplates[currentLevel].decorations[1];
		setEnemyOBJ = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, 0.01f, randomCellY), setEnemyOBJ.transform.rotation);		
		randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;				
		setEnemyOBJ.transform.parent = ExtrasGroup.transform;
		randomLvl.map[randomCellX,randomCellY].isOccupied = true;	
		randomLvl.map[randomCellX,randomCellY].tokenObj.layer = 11;
	}
	
	/// <summary>
	/// Places one alter. Random.Range with ints excludes its upper bound, so rooms run from 1 to
	/// roomId - 2 and a picked x runs from room x to x + width - 2, and y likewise. The cell's code
	/// becomes 91 for reSetupWorld. After more than 100 tries on occupied cells it returns without
	/// an alter.
	/// </summary>
	public virtual void setAlters ()
	{
		GameObject setEnemyOBJ = null;
		int randomCellX = 0;
		int randomCellY = 0;
		int notOk = 0;
		int rndRoom = 0;
		int spawnHeight = 0;
		crashCounter = 0;
		
		while(notOk < 1){
			rndRoom = Random.Range(1, randomLvl.roomId - 1);
			spawnHeight = 100;
			randomCellX = Random.Range(randomLvl.rooms[rndRoom].x, randomLvl.rooms[rndRoom].x + randomLvl.rooms[rndRoom].width - 1);
			randomCellY = Random.Range(randomLvl.rooms[rndRoom].y, randomLvl.rooms[rndRoom].y + randomLvl.rooms[rndRoom].height - 1);
			if(!randomLvl.map[randomCellX,randomCellY].isOccupied){			
				if(randomLvl.map[randomCellX,randomCellY].RoomID == 1){
					spawnHeight = 0;
					randomLvl.map[randomCellX,randomCellY].isRevealed = true;
				}
				setEnemyOBJ = alter;
				setEnemyOBJ = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, spawnHeight, randomCellY), setEnemyOBJ.transform.rotation);
				randomLvl.tokenObj[randomCellY * randomLvl.maxWidth + randomCellX] = 91;			
				randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;				
				setEnemyOBJ.transform.parent = TreasureGroup.transform;
				randomLvl.map[randomCellX,randomCellY].isOccupied = true;
				notOk++;		
			}
			crashCounter++;
			if(crashCounter > 100)
				return;
		}
	}
	
	/// <summary>
	/// Places the shopkeeper the same way as setAlters but records it as an NPC: npcObj slot
	/// enemyCount gets (x, y, 99, 100), and the whole array is saved again because setEnemies
	/// already saved it before this runs.
	/// </summary>
	public virtual void setShopKeep ()
	{
		GameObject setEnemyOBJ = null;
		int randomCellX = 0;
		int randomCellY = 0;
		int notOk = 0;
		int rndRoom = 0;
		int spawnHeight = 0;
		crashCounter = 0;
		while(notOk < 1){
			rndRoom = Random.Range(1, randomLvl.roomId - 1);
			randomCellX = Random.Range(randomLvl.rooms[rndRoom].x, randomLvl.rooms[rndRoom].x + randomLvl.rooms[rndRoom].width - 1);
			randomCellY = Random.Range(randomLvl.rooms[rndRoom].y, randomLvl.rooms[rndRoom].y + randomLvl.rooms[rndRoom].height - 1);
			if(!randomLvl.map[randomCellX,randomCellY].isOccupied){			
				if(randomLvl.map[randomCellX,randomCellY].RoomID == 1){
					spawnHeight = 0;
					randomLvl.map[randomCellX,randomCellY].isRevealed = true;
				}else{
					spawnHeight = 100;	
				}
				setEnemyOBJ = shopKeep;
				shopKeepObj = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, spawnHeight, randomCellY), setEnemyOBJ.transform.rotation);
				// Kind 99 is what reSetupWorld rebuilds as the shopkeeper, and w 100 marks full
				// health.
				randomLvl.npcObj[enemyCount] = new Quaternion(randomCellX, randomCellY, 99, 100);
				if(PlayerPrefs.HasKey("isCredits") == false)
					PlayerPrefsX.SetQuaternionArray("npcObj",  randomLvl.npcObj);
				((AIbase)shopKeepObj.GetComponent(typeof(AIbase))).continueIndex = enemyCount;
				enemyCount++;
				// A shopkeeper in RoomID 1 is not stored in the cell's tokenObj; every NPC placed
				// by this class follows the same rule.
				if(randomLvl.map[randomCellX,randomCellY].RoomID != 1)
					randomLvl.map[randomCellX,randomCellY].tokenObj = shopKeepObj;
				shopKeepObj.transform.parent = EnemyGroup.transform;
				randomLvl.map[randomCellX,randomCellY].isOccupied = true;
				randomLvl.map[randomCellX,randomCellY].hasAI = true;
				notOk++;
			}
			crashCounter++;
			if(crashCounter > 100)
				return;
		}
		
	}
	
	/// <summary>
	/// Testing path that puts one of each testEnemies prefab into every room from 0 to roomId - 2.
	/// Nothing goes into npcObj, so reSetupWorld places them again at new random cells.
	/// crashCounter is shared across rooms; once it passes 100, each later room's loop breaks after
	/// a single try.
	/// </summary>
	public virtual void setTestEnemies ()
	{
		GameObject setEnemyOBJ = null;
		int randomCellX = 0;
		int randomCellY = 0;
		int testEnemyCount = testEnemies.Length;
		int testEnemyIndex = 0;
		int spawnHeight = 0;
		crashCounter = 0;
		
		for (int k = 0; k < randomLvl.roomId - 1; k++) {
			testEnemyIndex = 0;
			while(testEnemyIndex < testEnemyCount){
				spawnHeight = 100;
				randomCellX = Random.Range(randomLvl.rooms[k].x, randomLvl.rooms[k].x + randomLvl.rooms[k].width - 1);
				randomCellY = Random.Range(randomLvl.rooms[k].y, randomLvl.rooms[k].y + randomLvl.rooms[k].height - 1);
				if(!randomLvl.map[randomCellX,randomCellY].isOccupied){			
					if(randomLvl.map[randomCellX,randomCellY].RoomID == 1){
						spawnHeight = 0;
						randomLvl.map[randomCellX,randomCellY].isRevealed = true;
					}			
					setEnemyOBJ = testEnemies[testEnemyIndex];
					setEnemyOBJ = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, spawnHeight, randomCellY), setEnemyOBJ.transform.rotation);
					setEnemyOBJ.AddComponent( typeof( BoxCollider) );
					((BoxCollider)setEnemyOBJ.GetComponent(typeof(BoxCollider))).size = new Vector3(1, 0.5f, 1);
					
					if(randomLvl.map[randomCellX,randomCellY].RoomID != 1)
						randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;
					setEnemyOBJ.transform.parent = EnemyGroup.transform;
					randomLvl.map[randomCellX,randomCellY].isOccupied = true;	
					randomLvl.map[randomCellX,randomCellY].hasAI = true;
					testEnemyIndex++;
				}
				crashCounter++;
				if(crashCounter > 100)
					break;
			}
		}
	}
	
	/// <summary>
	/// Spawns the boss, then one of each miniboss, then minions room by room, writing each to
	/// npcObj as (x, y, kind, 100) at slot enemyCount and storing that slot in continueIndex. Kinds
	/// are 90 for the boss, 70 + j for miniboss j and the prefab index for minions, matching what
	/// reSetupWorld decodes. The array is saved once at the end.
	/// </summary>
	public virtual void setEnemies ()
	{
		GameObject setEnemyOBJ = null;
		int randomCellX = 0;
		int randomCellY = 0;	
		int notOk = 0;
		int rndRoom = 0;
		int spawnHeight = 0;
		crashCounter = 0;
		bool bossPass = false;
		
		// A UnityEngine.Object converts to false when unset, so levels whose template has no Boss
		// skip this block.
		if(levelTemplates[currentLevel].Boss){
			notOk = 0;
			while(notOk < 1){
				rndRoom = Random.Range(1, randomLvl.roomId - 1);
				spawnHeight = 100;
				randomCellX = Random.Range(randomLvl.rooms[rndRoom].x, randomLvl.rooms[rndRoom].x + randomLvl.rooms[rndRoom].width - 1);
				randomCellY = Random.Range(randomLvl.rooms[rndRoom].y, randomLvl.rooms[rndRoom].y + randomLvl.rooms[rndRoom].height - 1);
				if(!randomLvl.map[randomCellX,randomCellY].isOccupied){			
					if(randomLvl.map[randomCellX,randomCellY].RoomID == 1){
						spawnHeight = 0;
						randomLvl.map[randomCellX,randomCellY].isRevealed = true;
					}		
					setEnemyOBJ = levelTemplates[currentLevel].Boss;
			
					setEnemyOBJ = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, spawnHeight, randomCellY), setEnemyOBJ.transform.rotation);
					setEnemyOBJ.AddComponent( typeof( BoxCollider) );
					((BoxCollider)setEnemyOBJ.GetComponent(typeof(BoxCollider))).size = new Vector3(1, 0.5f, 1);
					randomLvl.npcObj[enemyCount] = new Quaternion(randomCellX, randomCellY, 90, 100);
					((AIbase)setEnemyOBJ.GetComponent(typeof(AIbase))).continueIndex = enemyCount;
					enemyCount++;
					((AIbase)setEnemyOBJ.GetComponent(typeof(AIbase))).isBoss = true;
					bossPass = true;
			
					if(randomLvl.map[randomCellX,randomCellY].RoomID != 1)
						randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;
					setEnemyOBJ.transform.parent = EnemyGroup.transform;
					randomLvl.map[randomCellX,randomCellY].isOccupied = true;
					randomLvl.map[randomCellX,randomCellY].hasAI = true;
					notOk++;
				}
				crashCounter++;
				if(crashCounter > 100)
					break;
			}
		}
		
		// One miniboss per template entry, each in a random room from 1 to roomId - 2; notOk only
		// moves past j once the current one is placed.
		crashCounter = 0;
		notOk = 0;
		for (int j = 0; j < levelTemplates[currentLevel].miniBosses.Length; j++) {
			notOk = j;
			while(notOk == j){
				rndRoom = Random.Range(1, randomLvl.roomId - 1);
				spawnHeight = 100;
				randomCellX = Random.Range(randomLvl.rooms[rndRoom].x, randomLvl.rooms[rndRoom].x + randomLvl.rooms[rndRoom].width - 1);
				randomCellY = Random.Range(randomLvl.rooms[rndRoom].y, randomLvl.rooms[rndRoom].y + randomLvl.rooms[rndRoom].height - 1);
				if(!randomLvl.map[randomCellX,randomCellY].isOccupied){			
					if(randomLvl.map[randomCellX,randomCellY].RoomID == 1){
						spawnHeight = 0;
						randomLvl.map[randomCellX,randomCellY].isRevealed = true;
					}
					setEnemyOBJ = levelTemplates[currentLevel].miniBosses[j];
					
					setEnemyOBJ = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, spawnHeight, randomCellY), setEnemyOBJ.transform.rotation);
					setEnemyOBJ.AddComponent( typeof( BoxCollider) );
					((BoxCollider)setEnemyOBJ.GetComponent(typeof(BoxCollider))).size = new Vector3(1, 0.5f, 1);
					randomLvl.npcObj[enemyCount] = new Quaternion(randomCellX, randomCellY, 70 + j, 100);
					((AIbase)setEnemyOBJ.GetComponent(typeof(AIbase))).continueIndex = enemyCount;
					enemyCount++;
					// Minibosses are flagged as such only when no boss was placed on this level.
					if(bossPass != true)
						((AIbase)setEnemyOBJ.GetComponent(typeof(AIbase))).isMiniboss = true;
					
					if(randomLvl.map[randomCellX,randomCellY].RoomID != 1)
						randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;
					setEnemyOBJ.transform.parent = EnemyGroup.transform;
					randomLvl.map[randomCellX,randomCellY].isOccupied = true;
					randomLvl.map[randomCellX,randomCellY].hasAI = true;
					notOk++;
					miniBossCount++;
				}
				crashCounter++;
				if(crashCounter > 100)
					break;
			}
		}
		
		crashCounter = 0;
		int minionCount = 0;
		int notOk2 = 0;
		int enemyRace = 0;
		// Example: on level 1, room 0 gets exactly 1 minion and other rooms 1 or 2; on other
		// levels room 0 gets 1 or 2 and other rooms 1 to 5, since Random.Range(1, 6) excludes 6.
		for (int i = 0; i < randomLvl.roomId - 1; i++) {
			notOk2 = 0;
			minionCount = Random.Range(1, 6);
			if(currentLevel == 1){
				if(i == 0){
					minionCount = 1;
				}else{
					minionCount = Random.Range(1, 3);
				}
			}else{
				if(i == 0)
					minionCount = Random.Range(1, 3);
			}
			while(notOk2 < minionCount){
				spawnHeight = 100;
				randomCellX = Random.Range(randomLvl.rooms[i].x, randomLvl.rooms[i].x + randomLvl.rooms[i].width - 1);
				randomCellY = Random.Range(randomLvl.rooms[i].y, randomLvl.rooms[i].y + randomLvl.rooms[i].height - 1);
				if(!randomLvl.map[randomCellX,randomCellY].isOccupied){			
					// Minions also spawn on the ground when their cell is already revealed, a case
					// the other place methods do not test.
					if(randomLvl.map[randomCellX,randomCellY].RoomID == 1 || randomLvl.map[randomCellX,randomCellY].isRevealed == true){
						spawnHeight = 0;
						randomLvl.map[randomCellX,randomCellY].isRevealed = true;
					}
					// The prefab index doubles as the saved kind, so reSetupWorld reads it as a
					// minion only while it stays below 70.
					enemyRace = Random.Range(0, levelTemplates[currentLevel].minions.Length);
					setEnemyOBJ = levelTemplates[currentLevel].minions[enemyRace];
					setEnemyOBJ = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, spawnHeight, randomCellY), setEnemyOBJ.transform.rotation);
					setEnemyOBJ.AddComponent( typeof( BoxCollider) );
					((BoxCollider)setEnemyOBJ.GetComponent(typeof(BoxCollider))).size = new Vector3(1, 0.5f, 1);
					randomLvl.npcObj[enemyCount] = new Quaternion(randomCellX, randomCellY, enemyRace, 100);
					((AIbase)setEnemyOBJ.GetComponent(typeof(AIbase))).continueIndex = enemyCount;
					enemyCount++;
					if(randomLvl.map[randomCellX,randomCellY].RoomID != 1)
						randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;
					setEnemyOBJ.transform.parent = EnemyGroup.transform;
					randomLvl.map[randomCellX,randomCellY].isOccupied = true;	
					randomLvl.map[randomCellX,randomCellY].hasAI = true;
					notOk2++;
				}
				crashCounter++;
				// crashCounter is not reset per room and counts every pick, placed or not, so
				// after 101 picks in total each remaining room gets one attempt.
				if(crashCounter > 100)
					break;
			}
		}
		if(PlayerPrefs.HasKey("isCredits") == false)
			PlayerPrefsX.SetQuaternionArray("npcObj",  randomLvl.npcObj);
	}
	
	/// <summary>
	/// Places one player death token, code 93, in a random room from 0 to roomId - 2, but only when
	/// the level template has a Boss; its placeTiles component is removed right after spawning.
	/// </summary>
	public virtual void setTomb ()
	{
		GameObject setEnemyOBJ = null;
		int randomCellX = 0;
		int randomCellY = 0;
		int notOk = 0;
		int rndRoom = 0;
		int spawnHeight = 0;
		crashCounter = 0;
		
		if(levelTemplates[currentLevel].Boss){
			notOk = 0;
			while(notOk == 0){
				rndRoom = Random.Range(0, randomLvl.roomId - 1);
				spawnHeight = 100;
				randomCellX = Random.Range(randomLvl.rooms[rndRoom].x, randomLvl.rooms[rndRoom].x + randomLvl.rooms[rndRoom].width - 1);
				randomCellY = Random.Range(randomLvl.rooms[rndRoom].y, randomLvl.rooms[rndRoom].y + randomLvl.rooms[rndRoom].height - 1);
				if(!randomLvl.map[randomCellX,randomCellY].isOccupied){			
					if(randomLvl.map[randomCellX,randomCellY].RoomID == 1){
						spawnHeight = 0;
						randomLvl.map[randomCellX,randomCellY].isRevealed = true;
					}		
					setEnemyOBJ = playerDeathToken;
			
					setEnemyOBJ = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, spawnHeight, randomCellY), setEnemyOBJ.transform.rotation);
					randomLvl.tokenObj[randomCellY * randomLvl.maxWidth + randomCellX] = 93;			
					Object.Destroy(setEnemyOBJ.GetComponent("placeTiles"));
					randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;				
					setEnemyOBJ.transform.parent = TreasureGroup.transform;
					randomLvl.map[randomCellX,randomCellY].isOccupied = true;
					notOk++;
				}
				crashCounter++;
				if(crashCounter > 100)
					return;
			}
		}
	}
	
	/// <summary>
	/// Each room from 0 to roomId - 2 gets up to two chests, code 90, each with a 1 in 5 chance of
	/// a random trap skill when the template lists any.
	/// </summary>
	public virtual void setTreasures ()
	{
		crashCounter = 0;
		GameObject setEnemyOBJ = null;
		int randomCellX = 0;
		int randomCellY = 0;
		int notOk = 0;
		int minTreasures = 0;
		int maxTreasures = 2;
		int chestHeight = 0;
		for (int i = 0; i < randomLvl.roomId - 1; i++) {
			notOk = 0;
			// The bound is drawn again on every pass. Example: with no chest placed the loop goes
			// on when the draw is 1 or 2, two chances in three; with one chest placed only a draw
			// of 2 keeps it going.
			while(notOk < Random.Range(minTreasures, maxTreasures + 1)){
				chestHeight = 100;
				randomCellX = Random.Range(randomLvl.rooms[i].x, randomLvl.rooms[i].x + randomLvl.rooms[i].width - 1);
				randomCellY = Random.Range(randomLvl.rooms[i].y, randomLvl.rooms[i].y + randomLvl.rooms[i].height - 1);
				if(!randomLvl.map[randomCellX,randomCellY].isOccupied){			
					
					// The cell must not be an entrance or have an entrance on any diagonal, and
					// none of its four side neighbours may hold a token. A rejected pick still
					// counts toward crashCounter.
					if(randomLvl.map[randomCellX,randomCellY].isEnterance == false && randomLvl.map[randomCellX - 1, randomCellY - 1].isEnterance == false && randomLvl.map[randomCellX + 1,randomCellY - 1].isEnterance == false && randomLvl.map[randomCellX + 1,randomCellY + 1].isEnterance == false && randomLvl.map[randomCellX - 1,randomCellY + 1].isEnterance == false && !randomLvl.map[randomCellX - 1,randomCellY].tokenObj && !randomLvl.map[randomCellX + 1,randomCellY].tokenObj && !randomLvl.map[randomCellX,randomCellY + 1].tokenObj && !randomLvl.map[randomCellX,randomCellY - 1].tokenObj){
						if(randomLvl.map[randomCellX,randomCellY].RoomID == 1){
							chestHeight = 0;
							randomLvl.map[randomCellX,randomCellY].isRevealed = true;
						}

						setEnemyOBJ = (GameObject) Instantiate(lgTreasureChest, new Vector3(randomCellX, chestHeight, randomCellY), lgTreasureChest.transform.rotation);	
						randomLvl.tokenObj[randomCellY * randomLvl.maxWidth + randomCellX] = 90;
						if(levelTemplates[currentLevel].chestTrapSkills.Length > 0 && Random.Range(0, 5) == 0)
							((treasureChestTrap)setEnemyOBJ.GetComponent(typeof(treasureChestTrap))).trapSkill = levelTemplates[currentLevel].chestTrapSkills[Random.Range(0, levelTemplates[currentLevel].chestTrapSkills.Length)];
						randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;				
						setEnemyOBJ.transform.parent = TreasureGroup.transform;
						randomLvl.map[randomCellX,randomCellY].isOccupied = true;
						notOk++;
					}
				}
				crashCounter++;
				if(crashCounter > 100)
					break;
			}
		}
	}
	
	/// <summary>
	/// Places decorations only when the template has any, with the per-room count drawn once for
	/// the whole level: 1 to 3, or 1 on level 22. The stored code is species + 1, keeping 0 free
	/// for empty cells.
	/// </summary>
	public virtual void setDecorations ()
	{
		crashCounter = 0;
		if(levelTemplates[currentLevel].decorations.Length > 0){
			GameObject setEnemyOBJ = null;
			int randomCellX = 0;
			int randomCellY = 0;
			int minDecorations = 1;
			int maxDecorations = 3;
			int numDecorations = Random.Range(minDecorations, maxDecorations + 1);
			if(currentLevel == 22)
				numDecorations = 1;
			int notOk = 0;
			int notOk2 = 0;
			int decorationSpecies = 0;
			int decorationHeight = 0;

			for (int i = 0; i < randomLvl.roomId - 1; i++) {
				notOk = 0;
				notOk2 = 0;
				while(notOk < numDecorations){
					decorationHeight = 100;
					randomCellX = Random.Range(randomLvl.rooms[i].x, randomLvl.rooms[i].x + randomLvl.rooms[i].width - 1);
					randomCellY = Random.Range(randomLvl.rooms[i].y, randomLvl.rooms[i].y + randomLvl.rooms[i].height - 1);
					// Same neighbour rules as chests, except the cell itself may be an entrance as
					// long as it is unoccupied.
					if(!randomLvl.map[randomCellX,randomCellY].isOccupied && randomLvl.map[randomCellX - 1, randomCellY - 1].isEnterance == false && randomLvl.map[randomCellX + 1,randomCellY - 1].isEnterance == false && randomLvl.map[randomCellX + 1,randomCellY + 1].isEnterance == false && randomLvl.map[randomCellX - 1,randomCellY + 1].isEnterance == false && !randomLvl.map[randomCellX - 1,randomCellY].tokenObj && !randomLvl.map[randomCellX + 1,randomCellY].tokenObj && !randomLvl.map[randomCellX,randomCellY + 1].tokenObj && !randomLvl.map[randomCellX,randomCellY - 1].tokenObj){			
						if(randomLvl.map[randomCellX,randomCellY].RoomID == 1){
							decorationHeight = 0;
							randomLvl.map[randomCellX,randomCellY].isRevealed = true;
						}
						decorationSpecies = Random.Range(0, levelTemplates[currentLevel].decorations.Length);
						setEnemyOBJ = levelTemplates[currentLevel].decorations[decorationSpecies];
						setEnemyOBJ = (GameObject) Instantiate(setEnemyOBJ, new Vector3(randomCellX, decorationHeight, randomCellY), setEnemyOBJ.transform.rotation);
						randomLvl.tokenObj[randomCellY * randomLvl.maxWidth + randomCellX] = decorationSpecies + 1;
						randomLvl.map[randomCellX,randomCellY].tokenObj = setEnemyOBJ;
						setEnemyOBJ.transform.parent = ExtrasGroup.transform;
						randomLvl.map[randomCellX,randomCellY].isOccupied = true;
						randomLvl.map[randomCellX,randomCellY].tokenObj.layer = 11;
						notOk++;
					}else{
						// Each rejected pick in a room adds to notOk2; past 15 (maxDecorations *
						// 5) every further rejection counts as a placed decoration, which ends
						// crowded rooms early.
						notOk2 ++;
						if(notOk2 > maxDecorations * 5)
							notOk++;
					}
					crashCounter++;
					if(crashCounter > 100)
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// Gives every room from 0 to roomId - 2 one environmental trap, stored in the cell's trap
	/// field with expiration -10 and as code index + 50. The only test is isOccupied, and the cell
	/// is not marked occupied afterwards. trapHeight stays 0, so any decoration spawns on the
	/// ground before being moved onto its tile.
	/// </summary>
	public virtual void setTraps ()
	{
		crashCounter = 0;
		trap setTrap = null;
		GameObject setTrapDecorations = null;
		int randomCellX = 0;
		int randomCellY = 0;
		int trapsPerRoom = 1;
		int notOk = 0;
		int trapHeight = 0;
		//environmental traps
		if(levelTemplates[currentLevel].enviromentTraps.Length > 0){
			for (int h = 0; h < randomLvl.roomId - 1; h++) {
				notOk = 0;
				while(notOk < trapsPerRoom){
					randomCellX = Random.Range(randomLvl.rooms[h].x, randomLvl.rooms[h].x + randomLvl.rooms[h].width - 1);
					randomCellY = Random.Range(randomLvl.rooms[h].y, randomLvl.rooms[h].y + randomLvl.rooms[h].height - 1);
					if(!randomLvl.map[randomCellX,randomCellY].isOccupied){			
						int enviromentalTrap = Random.Range(0, levelTemplates[currentLevel].enviromentTraps.Length);
						setTrap = levelTemplates[currentLevel].enviromentTraps[enviromentalTrap];
						randomLvl.tokenObj[randomCellY * randomLvl.maxWidth + randomCellX] = enviromentalTrap + 50;
						randomLvl.map[randomCellX,randomCellY].trap = setTrap;
						randomLvl.map[randomCellX,randomCellY].trap.expiration = -10;
						
						if(levelTemplates[currentLevel].trapDecorations.Length > 0){
							setTrapDecorations = levelTemplates[currentLevel].trapDecorations[Random.Range(0, levelTemplates[currentLevel].trapDecorations.Length)];
							setTrapDecorations = (GameObject) Instantiate(setTrapDecorations, new Vector3(randomCellX, trapHeight, randomCellY), setTrapDecorations.transform.rotation);	
							randomLvl.map[randomCellX,randomCellY].tokenObj = setTrapDecorations;
							setTrapDecorations.transform.parent = randomLvl.map[randomCellX,randomCellY].tileObj.transform;
							setTrapDecorations.transform.localPosition = new Vector3(0, 0, -0.01f);
						}
						notOk++;
					}
					crashCounter++;
					if(crashCounter > 100)
						break;
				}
			}
		}
	}
}
