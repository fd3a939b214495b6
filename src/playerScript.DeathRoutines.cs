/*
 * Runs the two death sequences as resumable coroutines driven by playerScript: one for an enemy
 * and one for the player. Each MoveNext reads _state to pick up after the last wait it yielded.
 * Yield stores the next state together with the value to wait on, and YieldDefault followed by
 * false ends the run. Both routines read and write the static randomLvl grid, whose map[x, z]
 * cells carry tokenObj, isOccupied and hasAI, and both persist progress through PlayerPrefs. An
 * enemy death may place the exit portal and tear the level down. A player death either hands
 * control to a backup crusader in the tutorial or saves a tomb and returns to the menu.
 */
using UnityEngine;

public partial class playerScript : MonoBehaviour
{
    /// <summary>
    /// Enumerable for an enemy's death sequence: effects, saved state, loot, the exit portal and
    /// removal. Each enumeration builds a fresh Enumerator with the same arguments.
    /// </summary>
    [System.Serializable]
    internal sealed class KillEnemyRoutine : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        /// <summary>
        /// These are the captured start arguments. GetEnumerator copies them into a new Enumerator
        /// each time, so separate enumerations never share progress.
        /// </summary>
        internal Transform character;
        internal float wait;
        internal playerScript self;

        public KillEnemyRoutine(Transform c, float wait, playerScript self_)
        {
            this.character = c;
            this.wait = wait;
            this.self = self_;
        }

        public override System.Collections.Generic.IEnumerator<WaitForSeconds> GetEnumerator() => new Enumerator(this.character, this.wait, this.self);

        [System.Serializable]
        internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, System.Collections.IEnumerator
        {
            /// <summary>
            /// Holds whichever object was instantiated last: the loot pickup in DropLoot, then the
            /// tutorial boss in RemoveCharacter.
            /// </summary>
            internal GameObject spawned;
            /// <summary>
            /// needsPortal is set when a boss or the last miniboss dies and is also the loop flag
            /// for portal placement. levelCleared remembers that a portal was placed, so
            /// RemoveCharacter adds the final 5.1 second step.
            /// </summary>
            internal bool needsPortal;
            internal bool levelCleared;
            /// <summary>
            /// portalX and portalY are the chosen grid cell. roomIndex is the zero-based index into
            /// randomLvl.rooms.
            /// </summary>
            internal int portalX;
            internal int portalY;
            internal int roomIndex;
            /// <summary>
            /// Fixed grid cell where the tutorial boss is spawned.
            /// </summary>
            internal int bossX;
            internal int bossY;
            internal Transform character;
            internal float wait;
            internal playerScript self;

            public Enumerator(Transform c, float wait, playerScript self_)
            {
                character = c;
                this.wait = wait;
                self = self_;
            }

            /// <summary>
            /// Resume table: 0 starts the sequence below, and 2 resumes 0.15 s after portal
            /// placement. State 3 resumes 0.15 s after the loot drop, and 4 resumes 5.1 s after a
            /// cleared level. Any other state, including 1 set by YieldDefault, ends enumeration.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state) {
                case 0:
                    break;
                case 2:
                    return DropLoot();
                case 3:
                    return RemoveCharacter();
                case 4:
                    // Last step of a cleared level: it raises the player's doTutorialPortal flag
                    // and finishes.
                    self.doTutorialPortal = true;
                    YieldDefault(1);
                    return false;
                default:
                    return false;
                }
                // isDying blocks a second run for the same character, because it is set just below
                // and later kill requests stop here.
                if (((charStatus)character.GetComponent(typeof(charStatus))).isDying) return false;
                // Zeroes w in this NPC's randomLvl.npcObj record, indexed by its continueIndex,
                // and saves the array unless an isCredits key exists.
                randomLvl.npcObj[((AIbase)character.GetComponent(typeof(AIbase))).continueIndex].w = 0;
                if (!PlayerPrefs.HasKey("isCredits")) PlayerPrefsX.SetQuaternionArray("npcObj", randomLvl.npcObj);
                ((charStatus)character.GetComponent(typeof(charStatus))).isDying = true;
                // Stops here, with isDying and the npcObj save already written, when the character
                // is the player token or when its cell holds a live tokenObj whose layer is not
                // 12. The cell comes from rounded x and z, so a character at (3.4, y, 6.6) reads
                // map[3, 7]. An empty cell or a layer-12 occupant lets the sequence go on.
                if (character.gameObject == self.playerToken || !(randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].tokenObj == null) && (!randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].tokenObj || randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].tokenObj.layer != 12)) {
                    YieldDefault(1);
                    return false;
                }
                // Per-run results are reset before the boss and miniboss checks fill them in.
                spawned = null;
                needsPortal = false;
                levelCleared = false;
                // The kill effect is destroyed after 6 seconds. A random clip from
                // characterDeathAudio plays only when the array is not empty.
                Destroy(Instantiate(self.setupScript.charKilledPfx, character.position, self.setupScript.charKilledPfx.transform.rotation), 6f);
                if (self.characterDeathAudio.Length > 0) self.PlaySoundAtLoc(self.characterDeathAudio[Random.Range(0, self.characterDeathAudio.Length)], character.gameObject.transform.position);
                // A boss death always clears the level. A miniboss death decrements miniBossCount
                // and clears the level only when the count drops below 1. For example, with 2
                // minibosses the first kill leaves 1 and no portal, and the second leaves 0 and
                // sets needsPortal.
                if (((AIbase)character.GetComponent(typeof(AIbase))).isBoss) {
                    SoundManager.PlayConnection("levelAudio" + self.levelSound);
                    self.StartCoroutine_Auto(self.setBanner(self.lootScript.levelCompleteBannerGUI, 1));
                    self.StartCoroutine_Auto(self.playLevelVictory());
                    needsPortal = true;
                    if (Everyplay.IsSupported()) Everyplay.SetMetadata("event", "Boss Fight With " + ((charStatus)character.GetComponent(typeof(charStatus))).charInfoCard.title);
                    self.StartCoroutine_Auto(self.doMoment());
                }
                else if (((AIbase)character.GetComponent(typeof(AIbase))).isMiniboss) {
                    SoundManager.PlayConnection("levelAudio" + self.levelSound);
                    self.setupScript.miniBossCount   = self.setupScript.miniBossCount -1;
                    if (Everyplay.IsSupported()) Everyplay.SetMetadata("event", "Mini-Boss Fight With " + ((charStatus)character.GetComponent(typeof(charStatus))).charInfoCard.title);
                    self.StartCoroutine_Auto(self.doMoment());
                    if (self.setupScript.miniBossCount < 1) {
                        self.StartCoroutine_Auto(self.setBanner(self.lootScript.levelCompleteBannerGUI, 1));
                        self.StartCoroutine_Auto(self.playLevelVictory());
                        needsPortal = true;
                    }
                }
                // Placement starts in the room under the character. RoomID is one-based, so RoomID
                // 3 gives roomIndex 2, and portalRoom stores the one-based value again.
                if (needsPortal) {
                    levelCleared = true;
                    portalX = 0;
                    portalY = 0;
                    roomIndex = randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].RoomID - 1;
                    randomLvl.portalRoom = roomIndex + 1;
                    // Retries random cells until it finds one that is unoccupied, has no tokenObj
                    // and is not the player's cell; playerPos.y holds the player's z grid
                    // coordinate. A RoomID of 0 yields roomIndex -1, and the AI's spawnedRoom is
                    // used in its place.
                    while (needsPortal) {
                        if (roomIndex < 0) {
                            roomIndex = ((AIbase)character.GetComponent(typeof(AIbase))).spawnedRoom;
                            randomLvl.portalRoom = roomIndex + 1;
                        }
                        // Integer Random.Range excludes its maximum, so picks stay within x to x +
                        // width - 2. For a room at x 4 with width 5, portalX is 4, 5, 6 or 7.
                        portalX = Random.Range(randomLvl.rooms[roomIndex].x, randomLvl.rooms[roomIndex].x + randomLvl.rooms[roomIndex].width - 1);
                        portalY = Random.Range(randomLvl.rooms[roomIndex].y, randomLvl.rooms[roomIndex].y + randomLvl.rooms[roomIndex].height - 1);
                        if (!randomLvl.map[portalX, portalY].isOccupied && !randomLvl.map[portalX, portalY].tokenObj) if (portalX != Mathf.RoundToInt(playerScript.playerPos.x) || portalY != Mathf.RoundToInt(playerScript.playerPos.y)) {
                            self.portalObj = self.setupScript.exitPortal;
                            // The portal is created 100.001 units above the character's height,
                            // then its placeTiles is readied with 5 and its doPlacement is started
                            // as a coroutine.
                            self.portalObj = (GameObject) Instantiate(self.portalObj, new Vector3(portalX, character.position.y + 100.001f, portalY), self.portalObj.transform.rotation);
                            needsPortal = false;
                            // Claims the cell in the grid so later lookups see the portal there.
                            randomLvl.map[portalX, portalY].tokenObj = self.portalObj;
                            randomLvl.map[portalX, portalY].isOccupied = true;
                            // A placeItemAudio with the default placed sound is added only when
                            // the portal lacks one.
                            if (self.portalObj.GetComponent(typeof(placeItemAudio)) == null) {
                                self.portalObj.AddComponent(typeof(placeItemAudio));
                                ((placeItemAudio)self.portalObj.GetComponent(typeof(placeItemAudio))).setAudio(self.defaultItemPlacedAudio);
                            }
                            ((placeTiles)self.portalObj.GetComponent(typeof(placeTiles))).setReadyForPlacement(5f);
                            self.StartCoroutine_Auto(((placeTiles)self.portalObj.GetComponent(typeof(placeTiles))).doPlacement());
                            // Records the portal in the flat tokenObj save array, indexed row by
                            // row as y * maxWidth + x. With maxWidth 20, cell (5, 3) is index 65.
                            randomLvl.tokenObj[portalY * randomLvl.maxWidth + portalX] = 94;
                            if (!PlayerPrefs.HasKey("isCredits")) PlayerPrefsX.SetIntArray("tokenObj", randomLvl.tokenObj);
                            // destroyLevel runs once, right after the portal is placed and before
                            // the loop exits.
                            self.destroyLevel();
                        }
                    }
                    // The portal path pauses 0.15 s and drops loot from state 2. Without a portal,
                    // loot drops in this same step.
                    return Yield(2, new WaitForSeconds(0.15f));
                }
                return DropLoot();
            }

            /// <summary>
            /// Drops a pickup at the character's cell, then pauses 0.15 s before RemoveCharacter.
            /// Minions leave no loot: their cell loses its occupancy and token, and removal follows
            /// in the same step.
            /// </summary>
            private bool DropLoot()
            {
                if (((charStatus)character.GetComponent(typeof(charStatus))).isMinion) {
                    randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].isOccupied = false;
                    randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].tokenObj = null;
                    return RemoveCharacter();
                }
                spawned = self.setupScript.pickupToken;
                // The pickupToken prefab is spawned 100.001 units above the character and grouped
                // under TreasureGroup.
                spawned = (GameObject) Instantiate(spawned, new Vector3(character.position.x, character.position.y + 100.001f, character.position.z), spawned.transform.rotation);
                spawned.transform.parent = self.setupScript.TreasureGroup;
                // An object already held in the cell's tokenObj is destroyed and the cell's
                // lootCount grows by one, for example from 1 to 2. The new pickup then becomes the
                // cell's tokenObj.
                if (randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].tokenObj) {
                    Destroy(randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].tokenObj);
                    randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].lootCount = randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].lootCount + 1;
                }
                randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].tokenObj = spawned;
                return Yield(3, new WaitForSeconds(0.15f));
            }

            /// <summary>
            /// Clears hasAI on the character's cell and destroys the character; in the tutorial it
            /// also spawns the boss. The coroutine ends here unless the level was cleared.
            /// </summary>
            private bool RemoveCharacter()
            {
                // takeTime is cast to int for doShake, so 3.1 is passed as 3.
                float takeTime = 3.1f;
                randomLvl.map[Mathf.RoundToInt(character.position.x), Mathf.RoundToInt(character.position.z)].hasAI = false;
                // When the active-AI marker is parented to this character, it is detached and
                // parked at z -100. Destroying a GameObject also destroys its children, so this
                // keeps the marker alive.
                if (self.activeAiMarker.transform.parent == character) {
                    self.activeAiMarker.transform.parent = null;
                    self.activeAiMarker.transform.position = new Vector3(0, 0, -100);
                }
                // Only the death of an Evil-allegiance character triggers checkRefreshMana.
                if (((charStatus)character.GetComponent(typeof(charStatus))).allegiance == AllegianceType.Evil) self.checkRefreshMana();
                // With wait above zero, the character vanishes at once and is destroyed after wait
                // seconds. With zero, Destroy takes effect at the end of the frame and the object
                // stays active until then.
                if (wait > 0) character.gameObject.SetActive(false);
                Destroy(character.gameObject, wait);
                // Tutorial only: each removal spawns the first level template's Boss at cell (2,
                // 10) and flags it isBoss, so its own death takes the boss branch. It is then
                // registered in the grid as occupied and holding AI, under EnemyGroup.
                if (self.setupScript.doTutorial) {
                    bossX = 2;
                    bossY = 10;
                    spawned = self.setupScript.levelTemplates[0].Boss;
                    spawned = (GameObject) Instantiate(spawned, new Vector3(bossX, 100, bossY), spawned.transform.rotation);
                    ((AIbase)spawned.GetComponent(typeof(AIbase))).isBoss = true;
                    randomLvl.map[bossX, bossY].tokenObj = spawned;
                    spawned.transform.parent = self.setupScript.EnemyGroup.transform;
                    randomLvl.map[bossX, bossY].isOccupied = true;
                    randomLvl.map[bossX, bossY].hasAI = true;
                    if (spawned.GetComponent(typeof(placeItemAudio)) == null) {
                        spawned.AddComponent(typeof(placeItemAudio));
                        ((placeItemAudio)spawned.GetComponent(typeof(placeItemAudio))).setAudio(self.defaultItemPlacedAudio);
                    }
                    // placeTiles is added through the cell's tokenObj, which is the boss just
                    // spawned, then readied with 3 and started.
                    randomLvl.map[bossX, bossY].tokenObj.AddComponent(typeof(placeTiles));
                    ((placeTiles)spawned.GetComponent(typeof(placeTiles))).setReadyForPlacement(3f);
                    self.StartCoroutine_Auto(((placeTiles)spawned.GetComponent(typeof(placeTiles))).doPlacement());
                    self.StartCoroutine_Auto(((userInterface)self.GetComponent(typeof(userInterface))).doShake((int) takeTime));
                }
                // Without a cleared level the routine finishes. Otherwise it waits 5.1 s and
                // resumes at state 4.
                if (!levelCleared) {
                    YieldDefault(1);
                    return false;
                }
                return Yield(4, new WaitForSeconds(5.1f));
            }
        }
    }

    /// <summary>
    /// Enumerable for the player's death sequence. Like KillEnemyRoutine, it builds a fresh
    /// Enumerator from isReset and the owning playerScript for each enumeration.
    /// </summary>
    [System.Serializable]
    internal sealed class KillPlayerRoutine : Boo.Lang.GenericGenerator<object>
    {
        /// <summary>
        /// Outside the tutorial, isReset chooses between deleting the saved tomb keys and writing
        /// the current tomb.
        /// </summary>
        internal bool isReset;
        internal playerScript self;

        public KillPlayerRoutine(bool isReset, playerScript self_)
        {
            this.isReset = isReset;
            this.self = self_;
        }

        public override System.Collections.Generic.IEnumerator<object> GetEnumerator() => new Enumerator(isReset, self);

        [System.Serializable]
        internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<object>, System.Collections.IEnumerator
        {
            /// <summary>
            /// deathToken is instantiated in state 0 and stored in the grid in state 3. enemies and
            /// enemy walk EnemyGroup's child transforms in state 5.
            /// </summary>
            internal GameObject deathToken;
            internal Transform enemy;
            internal System.Collections.IEnumerator enemies;
            internal bool isReset;
            internal playerScript self;

            public Enumerator(bool isReset, playerScript self_)
            {
                this.isReset = isReset;
                self = self_;
            }

            /// <summary>
            /// States: 0 starts and 2 loads the menu for level 22. State 3 records the tomb, and 4
            /// and 5 run the tutorial handover to a backup crusader. States 6 to 9 show the death
            /// banner and tutorial, wait, then load the menu.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state) {
                case 0:
                    // playerKilled lets the sequence run at most once, though clearMarkerGroups
                    // still runs on repeated calls.
                    self.clearMarkerGroups();
                    if (self.playerKilled) return false;
                    self.playerKilled = true;
                    // When the saved currentLevel is 22, none of the run data below is cleared.
                    // Recording stops, the activity indicator shows, and after a zero-second wait
                    // state 2 loads BackToMenuLoader.
                    if (PlayerPrefs.GetInt("currentLevel") == 22) {
                        if (Everyplay.IsSupported()) Everyplay.StopRecording();
                        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
                        Handheld.StartActivityIndicator();
                        return Yield(2, new WaitForSeconds(0));
                    }
                    // Wipes the saved run: level, vitals, status effects, skills, equipment and
                    // their durabilities, bought maximums and gold. showingTutorial is set to 0
                    // rather than deleted.
                    PlayerPrefs.DeleteKey("currentLevel");
                    PlayerPrefs.DeleteKey("currentLevelHolder");
                    if (self.playerDeathAudio) SoundManager.PlayImmediately(self.playerDeathAudio, false);
                    PlayerPrefs.SetInt("showingTutorial", 0);
                    PlayerPrefs.DeleteKey("health");
                    PlayerPrefs.DeleteKey("mana");
                    PlayerPrefs.DeleteKey("hasExtraMoves");
                    PlayerPrefs.DeleteKey("hasBleeding");
                    PlayerPrefs.DeleteKey("hasBlocking");
                    PlayerPrefs.DeleteKey("hasBurning");
                    PlayerPrefs.DeleteKey("hasCombatAdvantage");
                    PlayerPrefs.DeleteKey("hasPoison");
                    PlayerPrefs.DeleteKey("hasSkipTurn");
                    PlayerPrefs.DeleteKey("hasStunned");
                    PlayerPrefs.DeleteKey("hasNoMoves");
                    PlayerPrefs.DeleteKey("skill1");
                    PlayerPrefs.DeleteKey("skill2");
                    PlayerPrefs.DeleteKey("skill3");
                    PlayerPrefs.DeleteKey("belt");
                    PlayerPrefs.DeleteKey("chest");
                    PlayerPrefs.DeleteKey("hands");
                    PlayerPrefs.DeleteKey("head");
                    PlayerPrefs.DeleteKey("feet");
                    PlayerPrefs.DeleteKey("pants");
                    PlayerPrefs.DeleteKey("weapon");
                    PlayerPrefs.DeleteKey("belt_durability");
                    PlayerPrefs.DeleteKey("chest_durability");
                    PlayerPrefs.DeleteKey("hands_durability");
                    PlayerPrefs.DeleteKey("head_durability");
                    PlayerPrefs.DeleteKey("feet_durability");
                    PlayerPrefs.DeleteKey("pants_durability");
                    PlayerPrefs.DeleteKey("weapon_durability");
                    PlayerPrefs.DeleteKey("skill1_durability");
                    PlayerPrefs.DeleteKey("skill2_durability");
                    PlayerPrefs.DeleteKey("skill3_durability");
                    PlayerPrefs.DeleteKey("maxhealthbought");
                    PlayerPrefs.DeleteKey("maxmanabought");
                    PlayerPrefs.DeleteKey("gold");
                    if (Everyplay.IsSupported()) Everyplay.SetMetadata("event", "Fight To The Death");
                    self.StartCoroutine_Auto(self.doMoment());
                    deathToken = self.setupScript.playerDeathToken;
                    // The death token appears 100.001 units above the player token. After 0.15 s,
                    // state 3 places it in the grid.
                    deathToken = (GameObject) Instantiate(deathToken, new Vector3(self.playerToken.transform.position.x, self.playerToken.transform.position.y + 100.001f, self.playerToken.transform.position.z), deathToken.transform.rotation);
                    return Yield(3, new WaitForSeconds(0.15f));
                case 2:
                    Application.LoadLevel("BackToMenuLoader");
                    return false;
                case 3:
                    // Indexes the grid with truncating casts of playerPos, whose y holds the z
                    // coordinate.
                    randomLvl.map[(int) playerScript.playerPos.x, (int) playerScript.playerPos.y].tokenObj = deathToken;
                    // Zero scale hides the player token while it stays active, so the tutorial
                    // path can still move it in state 4.
                    self.playerToken.transform.localScale = new Vector3(0, 0, 0);
                    self.clearMarkerGroups();
                    self.isPlayersTurn = false;
                    // Snapshots equipment into the tomb fields. A skill is copied only when its
                    // loot UI card is active; otherwise tombSkillN keeps its earlier value. The
                    // active check reads lootScript's cards, while the index comes from this
                    // object's cardScript.
                    self.tombBelt = self.equipmentBelt;
                    self.tombChest = self.equipmentChest;
                    self.tombHands = self.equipmentHands;
                    self.tombHead = self.equipmentHead;
                    self.tombFeet = self.equipmentFeet;
                    self.tombPants = self.equipmentPants;
                    self.tombWeapon = self.equipmentWeapon;
                    if (self.lootScript.uiCard[0].activeSelf) self.tombSkill1 = ((cardScript)self.GetComponent(typeof(cardScript))).uiCard[0].cardIndexNum;
                    if (self.lootScript.uiCard[1].activeSelf) self.tombSkill2 = ((cardScript)self.GetComponent(typeof(cardScript))).uiCard[1].cardIndexNum;
                    if (self.lootScript.uiCard[2].activeSelf) self.tombSkill3 = ((cardScript)self.GetComponent(typeof(cardScript))).uiCard[2].cardIndexNum;
                    // In the tutorial no tomb is saved, and the player continues as a backup
                    // crusader after 1 s.
                    if (self.setupScript.doTutorial) {
                        return Yield(4, new WaitForSeconds(1f));
                    }
                    // A reset deletes every tomb key. Otherwise the tomb is saved along with the
                    // level it was left on.
                    if (isReset) {
                        PlayerPrefs.DeleteKey("tombLevel");
                        PlayerPrefs.DeleteKey("tombBelt");
                        PlayerPrefs.DeleteKey("tombChest");
                        PlayerPrefs.DeleteKey("tombHands");
                        PlayerPrefs.DeleteKey("tombHead");
                        PlayerPrefs.DeleteKey("tombFeet");
                        PlayerPrefs.DeleteKey("tombPants");
                        PlayerPrefs.DeleteKey("tombWeapon");
                        PlayerPrefs.DeleteKey("tombSkill1");
                        PlayerPrefs.DeleteKey("tombSkill2");
                        PlayerPrefs.DeleteKey("tombSkill3");
                    }
                    else {
                        PlayerPrefs.SetInt("tombLevel", self.setupScript.currentLevel);
                        PlayerPrefs.SetInt("tombBelt", self.tombBelt);
                        PlayerPrefs.SetInt("tombChest", self.tombChest);
                        PlayerPrefs.SetInt("tombHands", self.tombHands);
                        PlayerPrefs.SetInt("tombHead", self.tombHead);
                        PlayerPrefs.SetInt("tombFeet", self.tombFeet);
                        PlayerPrefs.SetInt("tombPants", self.tombPants);
                        PlayerPrefs.SetInt("tombWeapon", self.tombWeapon);
                        PlayerPrefs.SetInt("tombSkill1", self.tombSkill1);
                        PlayerPrefs.SetInt("tombSkill2", self.tombSkill2);
                        PlayerPrefs.SetInt("tombSkill3", self.tombSkill3);
                    }
                    return Yield(6, new WaitForSeconds(3f));
                case 4:
                    // Slides the current token over 1 s to the backup crusader chosen by
                    // crusaderBackupCount, and hides all three skill cards.
                    iTween.MoveTo(self.playerToken, self.setupScript.crusaderBackup[self.setupScript.crusaderBackupCount].transform.position, 1f);
                    self.lootScript.uiCard[0].SetActive(false);
                    self.lootScript.uiCard[1].SetActive(false);
                    self.lootScript.uiCard[2].SetActive(false);
                    return Yield(5, new WaitForSeconds(1f));
                case 5:
                    // Hands control to the backup: the old token is deactivated and playerPos
                    // takes the backup's x and z. The count advances so the next death uses the
                    // following backup, and myStatus points at the backup's charStatus.
                    self.playerToken.SetActive(false);
                    self.playerToken = self.setupScript.crusaderBackup[self.setupScript.crusaderBackupCount];
                    playerScript.playerPos.x = self.playerToken.transform.position.x;
                    playerScript.playerPos.y = self.playerToken.transform.position.z;
                    self.setupScript.crusaderBackupCount = self.setupScript.crusaderBackupCount + 1;
                    self.myStatus = (charStatus)self.playerToken.GetComponent(typeof(charStatus));
                    // Enumerating a Transform yields its children. Each enemy's AIbase target is
                    // moved to the new player token before setPlayerTurn returns the turn to the
                    // player.
                    enemies = UnityScript.Lang.UnityRuntimeServices.GetEnumerator(self.setupScript.EnemyGroup);
                    while (enemies.MoveNext()) {
                        object current = enemies.Current;
                        if (!(current is Transform)) current = Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(Transform));
                        enemy = (Transform)current;
                        ((AIbase)enemy.GetComponent(typeof(AIbase))).target = self.playerToken;
                        UnityScript.Lang.UnityRuntimeServices.Update(enemies, enemy);
                    }
                    self.setPlayerTurn();
                    YieldDefault(1);
                    return false;
                case 6:
                    // Shows the death banner, then waits for the routine returned by
                    // checkTutorial2D to finish before the 5 s pause.
                    self.StartCoroutine_Auto(self.setBanner(self.lootScript.deathBannerGUI, 1));
                    return Yield(7, self.checkTutorial2D("tutorial_death", self.deathTutorialParent2D, new Vector3(482f, 1692f, -7.5f), 1.5f));
                case 7:
                    return Yield(8, new WaitForSeconds(5f));
                case 8:
                    // Same exit as the level-22 path: recording stops and the activity indicator
                    // shows. After a zero-second wait, state 9 loads BackToMenuLoader.
                    if (Everyplay.IsSupported()) Everyplay.StopRecording();
                    Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
                    Handheld.StartActivityIndicator();
                    return Yield(9, new WaitForSeconds(0));
                case 9:
                    Application.LoadLevel("BackToMenuLoader");
                    YieldDefault(1);
                    return false;
                default:
                    return false;
                }
            }
        }
    }
}
