/*
 * Runs one full round after the player acts, as a coroutine. It first saves the player position,
 * ages traps and area effects stored on the randomLvl.map grid, and advances any spreading level
 * destruction. It then resolves traps and area effects under the player and gives each enemy under
 * setupScript.EnemyGroup its turn, one after another. Finally it applies the player's condition
 * damage and either kills the player or hands the turn back and saves the player's stats to
 * PlayerPrefs. Map cells are always looked up by the rounded x and z of a transform's world
 * position.
 */
using System.Collections;
using Boo.Lang;
using UnityEngine;

public partial class playerScript : MonoBehaviour
{
    /// <summary>
    /// Every wait is a yield, so callers must start this with StartCoroutine. Two paths end early
    /// with yield break: a player with extra moves left, and a player dead after the enemy loop.
    /// </summary>
    public IEnumerator enemyTurn()
    {
        // The player position is written to PlayerPrefs only when the "isCredits" key is absent;
        // the same guard protects the enemy save further down.
        if (!PlayerPrefs.HasKey("isCredits"))
        {
            PlayerPrefsX.SetVector2("playerPos", playerScript.playerPos);
        }
        // With negTrait 4, any pending extra moves are wiped before the check below, so the round
        // goes on to the enemies instead of returning control to the player.
        if (negTrait == 4 && myStatus.hasExtraMoves > 0)
        {
            negativeTraitHit();
            myStatus.hasExtraMoves = 0;
            myStatus.doSpeechBubble("trait_laziness");
        }
        // A remaining extra move gives the player another turn at once. None of the round below
        // runs, so traps and area effects do not age.
        if (myStatus.hasExtraMoves > 0)
        {
            setPlayerTurn();
            yield break;
        }
        // Each card's hide coroutine is started without waiting, so the hides overlap, staggered
        // by 0.1 s. The 1 s pause lets the last one finish before the count is reset.
        if (randomLvl.aiCardCount > 0)
        {
            foreach (Transform card in AICardList)
            {
                StartCoroutine_Auto(((AIcard)card.gameObject.GetComponent(typeof(AIcard))).hide());
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(1f);
            randomLvl.aiCardCount = 0;
        }

        // Start-of-round trap aging: an expiration above 0 drops by one, and exactly 0 clears the
        // cell and removes the object. Example: 2 becomes 1, then 0, and the trap is removed on
        // the third round. Negative expirations are left for the per-enemy sweep near the end.
        foreach (Transform trapObj in setupScript.TrapGroup)
        {
            if (randomLvl.map[Mathf.RoundToInt(trapObj.position.x), Mathf.RoundToInt(trapObj.position.z)].trap != null)
            {
                if (randomLvl.map[Mathf.RoundToInt(trapObj.position.x), Mathf.RoundToInt(trapObj.position.z)].trap.expiration > 0)
                {
                    randomLvl.map[Mathf.RoundToInt(trapObj.position.x), Mathf.RoundToInt(trapObj.position.z)].trap.expiration = randomLvl.map[Mathf.RoundToInt(trapObj.position.x), Mathf.RoundToInt(trapObj.position.z)].trap.expiration - 1;
                }
                else if (randomLvl.map[Mathf.RoundToInt(trapObj.position.x), Mathf.RoundToInt(trapObj.position.z)].trap.expiration == 0)
                {
                    randomLvl.map[Mathf.RoundToInt(trapObj.position.x), Mathf.RoundToInt(trapObj.position.z)].trap = null;
                    destroyTrapWithAnim(trapObj.gameObject);
                }
            }
        }

        // Area-effect aging works in three cases. A scene object whose cell has no aoe is simply
        // destroyed. An expiration above 0 is decremented. Anything below 1, including negatives,
        // is removed.
        foreach (Transform aoeObj in setupScript.AOEGroup)
        {
            if (randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe == null)
            {
                if (randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].tokenObj == null && !randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].hasAI)
                {
                    // A cell is freed only when no token and no AI stand on it. Otherwise the
                    // occupant keeps it blocked.
                    randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].isOccupied = false;
                }
                UnityEngine.Object.Destroy(aoeObj.gameObject, 0);
            }
            else if (randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe.expiration > 0)
            {
                randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe.expiration = randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe.expiration - 1;
            }
            else if (randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe.expiration < 1)
            {
                if (randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].tokenObj == null && !randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].hasAI)
                {
                    randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].isOccupied = false;
                }
                // Blocker effects vanish at once, with a removal effect that lasts 6 s and an
                // optional sound. Other effects go through the animated destroy.
                if (randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe.blockerObject)
                {
                    UnityEngine.Object.Destroy((GameObject)UnityEngine.Object.Instantiate(blockerObjRemovalPfx, aoeObj.position, blockerObjRemovalPfx.transform.rotation), 6);
                    if (blockerObjRemovalAudio)
                    {
                        PlaySoundAt(blockerObjRemovalAudio, aoeObj.gameObject);
                    }
                    randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe = null;
                    UnityEngine.Object.Destroy(aoeObj.gameObject, 0);
                }
                else
                {
                    randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe = null;
                    destroyTrapWithAnim(aoeObj.gameObject);
                }
            }
        }

        // Level destruction runs on every tile whose CorridorID is below -9. Each round decrements
        // that value at the end of the tile's step, so a tile walks a fixed sequence: -10, -11,
        // -12, -13, -14, -15, then -4. At -4 it leaves the processing range.
        if (doneDestroyLevel)
        {
            int tileX = 0;
            while (tileX < randomLvl.maxWidth)
            {
                int tileY = 0;
                while (tileY < randomLvl.maxHeight)
                {
                    if (randomLvl.map[tileX, tileY].CorridorID < -9)
                    {
                        // Tokens on collapsing tiles are destroyed after 1.5 s, and perimeter
                        // tokens are first tweened down to y -5. The cell reference is cleared now
                        // so later stages see no token.
                        if (randomLvl.map[tileX, tileY].tokenObj)
                        {
                            if (randomLvl.map[tileX, tileY].isPerimeter)
                            {
                                GameObject sinkingToken = randomLvl.map[tileX, tileY].tokenObj;
                                Hash sinkArgs = new Hash();
                                sinkArgs.Add("time", 2.5f);
                                sinkArgs.Add("y", -5);
                                sinkArgs.Add("easetype", "easeInSine");
                                iTween.MoveTo(sinkingToken, sinkArgs);
                            }
                            UnityEngine.Object.Destroy(randomLvl.map[tileX, tileY].tokenObj, 1.5f);
                            randomLvl.map[tileX, tileY].tokenObj = null;
                        }
                        // At -13 the tile's trap is set to 99 direct damage and the cell is marked
                        // occupied. Its graphic shrinks away and is replaced by endTile[1].
                        if (randomLvl.map[tileX, tileY].CorridorID == -13)
                        {
                            randomLvl.map[tileX, tileY].trap.directDamage = 99;
                            randomLvl.map[tileX, tileY].isOccupied = true;
                            GameObject shrinkingGraphic = randomLvl.map[tileX, tileY].trap.graphic;
                            Hash shrinkArgs = new Hash();
                            shrinkArgs.Add("time", 1f);
                            shrinkArgs.Add("scale", new Vector3(0, 0, 0));
                            shrinkArgs.Add("easetype", "easeInElastic");
                            iTween.ScaleTo(shrinkingGraphic, shrinkArgs);
                            UnityEngine.Object.Destroy(randomLvl.map[tileX, tileY].trap.graphic, 1f);
                            randomLvl.map[tileX, tileY].trap.graphic = (GameObject)UnityEngine.Object.Instantiate(endTile[1], new Vector3(tileX, 0.017f, tileY), endTile[1].transform.rotation);
                        }
                        else if (randomLvl.map[tileX, tileY].CorridorID == -14)
                        {
                            // At -14 the old graphic is removed immediately if present and
                            // endTile[2] is placed just above the floor.
                            if (randomLvl.map[tileX, tileY].trap.graphic)
                            {
                                UnityEngine.Object.Destroy(randomLvl.map[tileX, tileY].trap.graphic, 0);
                            }
                            randomLvl.map[tileX, tileY].trap.graphic = (GameObject)UnityEngine.Object.Instantiate(endTile[2], new Vector3(tileX, 0.017f, tileY), endTile[2].transform.rotation);
                        }
                        else if (randomLvl.map[tileX, tileY].CorridorID == -15)
                        {
                            // At -15 the graphic drops to y -10 and is destroyed after 1 s.
                            // CorridorID is reset to -3, and the decrement below turns that into
                            // -4.
                            GameObject fallingGraphic = randomLvl.map[tileX, tileY].trap.graphic;
                            Hash fallArgs = new Hash();
                            fallArgs.Add("time", 1f);
                            fallArgs.Add("y", -10);
                            fallArgs.Add("easetype", "easeInSine");
                            iTween.MoveTo(fallingGraphic, fallArgs);
                            if (randomLvl.map[tileX, tileY].tokenObj)
                            {
                                UnityEngine.Object.Destroy(randomLvl.map[tileX, tileY].tokenObj, 0);
                            }
                            UnityEngine.Object.Destroy(randomLvl.map[tileX, tileY].trap.graphic, 1f);
                            randomLvl.map[tileX, tileY].CorridorID = -3;
                        }
                        else if (randomLvl.map[tileX, tileY].CorridorID > -13)
                        {
                            if (randomLvl.map[tileX, tileY].tokenObj)
                            {
                                if (randomLvl.map[tileX, tileY].isPerimeter)
                                {
                                    GameObject crumblingToken = randomLvl.map[tileX, tileY].tokenObj;
                                    Hash crumbleArgs = new Hash();
                                    crumbleArgs.Add("time", 2.5f);
                                    crumbleArgs.Add("y", -5);
                                    crumbleArgs.Add("easetype", "easeInSine");
                                    iTween.MoveTo(crumblingToken, crumbleArgs);
                                }
                                UnityEngine.Object.Destroy(randomLvl.map[tileX, tileY].tokenObj, 1.5f);
                                randomLvl.map[tileX, tileY].tokenObj = null;
                            }
                            // Only stages -11 and -12 spread the destruction. The upper bound
                            // Random.Range(1, 3) is re-rolled on every check, so the loop always
                            // hits once, adds a second hit half the time, and never goes past two.
                            if (randomLvl.map[tileX, tileY].CorridorID < -10)
                            {
                                int nearX = 0;
                                int nearY = 0;
                                int attempts = 0;
                                int spread = 0;
                                while (spread < UnityEngine.Random.Range(1, 3))
                                {
                                    // Offsets are -1, 0 or 1 on each axis, clamped to the map.
                                    // Near an edge the pick therefore folds onto border cells
                                    // instead of leaving the grid.
                                    nearX = UnityEngine.Random.Range(-1, 2);
                                    nearX = tileX + nearX;
                                    if (nearX < 0)
                                    {
                                        nearX = 0;
                                    }
                                    else if (nearX > randomLvl.maxWidth - 1)
                                    {
                                        nearX = randomLvl.maxWidth - 1;
                                    }
                                    nearY = UnityEngine.Random.Range(-1, 2);
                                    nearY = tileY + nearY;
                                    if (nearY < 0)
                                    {
                                        nearY = 0;
                                    }
                                    else if (nearY > randomLvl.maxHeight - 1)
                                    {
                                        nearY = randomLvl.maxHeight - 1;
                                    }
                                    // A neighbour is marked only if it is revealed, lies outside
                                    // the portal room, and has CorridorID above -2. That also
                                    // excludes the current tile and anything already collapsing.
                                    if (randomLvl.map[nearX, nearY].RoomID != randomLvl.portalRoom && randomLvl.map[nearX, nearY].isRevealed && randomLvl.map[nearX, nearY].CorridorID > -2)
                                    {
                                        setDestroyLevelTile(nearX, nearY);
                                        spread++;
                                    }
                                    // Failed picks still count, so the loop gives up after 101
                                    // tries even if no eligible neighbour exists.
                                    attempts++;
                                    if (attempts > 100)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        randomLvl.map[tileX, tileY].CorridorID = randomLvl.map[tileX, tileY].CorridorID - 1;
                        // corridorID is the row-major flat copy of the grid that gets saved. With
                        // maxWidth 40, tile (3, 2) is stored at index 2*40+3 = 83.
                        randomLvl.corridorID[tileY * randomLvl.maxWidth + tileX] = randomLvl.map[tileX, tileY].CorridorID;
                    }
                    tileY++;
                }
                tileX++;
            }
            PlayerPrefsX.SetIntArray("corridorID", randomLvl.corridorID);
            yield return new WaitForSeconds(0.1f);
        }

        // Traps and area effects under the player are resolved in sequence, and the loop repeats
        // for as long as the cell at the player's current position holds a trap with positive
        // teleport.
        do
        {
            yield return StartCoroutine_Auto(applyTrap(playerToken.transform));
            // delayPlayerAOEHit suppresses the area-effect hit for a single pass and is cleared,
            // so a repeat of the loop applies it.
            if (delayPlayerAOEHit)
            {
                delayPlayerAOEHit = false;
            }
            else
            {
                yield return StartCoroutine_Auto(applyAOE(playerToken.transform));
            }
            // Polls once a second until the player's charStatus reports fountainDone, so its
            // effects finish before the enemies act.
            while (!((charStatus)playerToken.GetComponent(typeof(charStatus))).fountainDone)
            {
                yield return new WaitForSeconds(1f);
            }
        }
        while (randomLvl.map[Mathf.RoundToInt(playerToken.transform.position.x), Mathf.RoundToInt(playerToken.transform.position.z)].trap != null && randomLvl.map[Mathf.RoundToInt(playerToken.transform.position.x), Mathf.RoundToInt(playerToken.transform.position.z)].trap.teleport > 0);

        tmpPlayerPos = playerScript.playerPos;
        myStatus.startTurn();
        GameObject exitFx = null;
        bool enemyMoved = false;
        int enemyCount = 0;
        // Enemies are copied into an array first, so kills during the loop do not disturb the
        // iteration. Destroyed entries are caught by the Unity null check below.
        Transform[] enemies = new Transform[setupScript.EnemyGroup.childCount];
        foreach (Transform enemyObj in setupScript.EnemyGroup)
        {
            enemies[enemyCount] = enemyObj;
            enemyCount++;
        }
        for (int enemyIndex = 0; enemyIndex < enemies.Length; enemyIndex++)
        {
            Transform enemy = enemies[enemyIndex];
            // Enemies that are destroyed, dead, or at y 80 or above get no turn at all.
            if (!enemy || enemy.position.y >= 80 || ((charStatus)enemy.GetComponent(typeof(charStatus))).health <= 0)
            {
                continue;
            }
            // Parenting the marker to the enemy keeps it on the active enemy while that enemy
            // moves.
            activeAiMarker.transform.position = enemy.position;
            activeAiMarker.transform.parent = enemy;
            // The reduced turn applies when both of these hold. First, the enemy is more than 10
            // tiles away on either axis or is neither Evil nor Good. Second, it is more than 5
            // tiles away on either axis or its moleSharkTimer is 4 or more. The player's y is
            // compared with the enemy's z. Example: an Evil enemy 7 tiles away fails the first
            // part and gets a full turn. An Evil enemy 12 tiles away with a timer of 0 passes both
            // parts and gets the reduced turn.
            if ((Mathf.Abs(Mathf.RoundToInt(enemy.position.x) - Mathf.RoundToInt(playerScript.playerPos.x)) > 10 || Mathf.Abs(Mathf.RoundToInt(enemy.position.z) - Mathf.RoundToInt(playerScript.playerPos.y)) > 10 || ((charStatus)enemy.GetComponent(typeof(charStatus))).allegiance != AllegianceType.Evil && ((charStatus)enemy.GetComponent(typeof(charStatus))).allegiance != AllegianceType.Good) && (Mathf.Abs(Mathf.RoundToInt(enemy.position.x) - Mathf.RoundToInt(playerScript.playerPos.x)) > 5 || Mathf.Abs(Mathf.RoundToInt(enemy.position.z) - Mathf.RoundToInt(playerScript.playerPos.y)) > 5 || ((charStatus)enemy.GetComponent(typeof(charStatus))).moleSharkTimer >= 4))
            {
                // In the reduced turn, startTurn and condition damage are started without being
                // waited on, and the enemy never runs its AI.
                StartCoroutine_Auto(((charStatus)enemy.GetComponent(typeof(charStatus))).startTurn(false, false));
                // Swedish enemies standing on a tile with CorridorID below -1 are killed outright.
                // Otherwise they get a rest effect.
                if (enemy && ((charStatus)enemy.GetComponent(typeof(charStatus))).allegiance == AllegianceType.Swedish)
                {
                    if (randomLvl.map[Mathf.RoundToInt(enemy.position.x), Mathf.RoundToInt(enemy.position.z)].CorridorID < -1)
                    {
                        ((charStatus)enemy.GetComponent(typeof(charStatus))).health = 0;
                        killEnemy(enemy);
                    }
                    else
                    {
                        UnityEngine.Object.Destroy((GameObject)UnityEngine.Object.Instantiate(restFX, enemy.transform.position, restFX.transform.rotation), 6);
                    }
                }
                ((charStatus)enemy.GetComponent(typeof(charStatus))).doConditionDamage();
            }
            else
            {
                ((charStatus)enemy.GetComponent(typeof(charStatus))).startTurn();
                // In a full turn, condition damage is awaited and the fountain effect is polled
                // every 0.25 s. Only then do regenerations run.
                yield return ((charStatus)enemy.GetComponent(typeof(charStatus))).doConditionDamage();
                while (!((charStatus)enemy.GetComponent(typeof(charStatus))).fountainDone)
                {
                    yield return new WaitForSeconds(0.25f);
                }
                ((charStatus)enemy.GetComponent(typeof(charStatus))).doRegens();
                if (enemy && ((charStatus)enemy.GetComponent(typeof(charStatus))).hasSkipTurn < 1)
                {
                    // doTurn is started, not awaited. enemyMoved captures doMove right after that
                    // start, and the loop then polls until movement and any extra moves are used
                    // up.
                    StartCoroutine_Auto(((AIbase)enemy.GetComponent(typeof(AIbase))).doTurn());
                    if (((charStatus)enemy.GetComponent(typeof(charStatus))).hasNoMoves < 1)
                    {
                        enemyMoved = ((AIbase)enemy.GetComponent(typeof(AIbase))).doMove;
                        while (enemy && (((AIbase)enemy.GetComponent(typeof(AIbase))).doMove || ((charStatus)enemy.GetComponent(typeof(charStatus))).hasExtraMoves > 0))
                        {
                            yield return new WaitForSeconds(0.1f);
                        }
                    }
                }
                // Same trap and area-effect cycle as the player's. It stops early if the trap
                // killed or destroyed the enemy, and repeats while the enemy's current cell has a
                // trap with positive teleport.
                do
                {
                    yield return StartCoroutine_Auto(applyTrap(enemy));
                    if (!enemy || ((charStatus)enemy.GetComponent(typeof(charStatus))).health < 1)
                    {
                        break;
                    }
                    yield return StartCoroutine_Auto(applyAOE(enemy));
                    while (enemy && !((charStatus)enemy.GetComponent(typeof(charStatus))).fountainDone)
                    {
                        yield return new WaitForSeconds(0.5f);
                    }
                }
                while (enemy && randomLvl.map[Mathf.RoundToInt(enemy.position.x), Mathf.RoundToInt(enemy.position.z)].trap != null && randomLvl.map[Mathf.RoundToInt(enemy.position.x), Mathf.RoundToInt(enemy.position.z)].trap.teleport > 0);

                if (enemy && ((charStatus)enemy.GetComponent(typeof(charStatus))).health < 1)
                {
                    killEnemy(enemy);
                    yield return new WaitForSeconds(0.25f);
                }
                // A dead player stops the enemy loop at once. The check after the loop then ends
                // the coroutine without handing the turn back.
                if (myStatus.health < 1)
                {
                    killPlayer();
                    break;
                }
                // A 2 s pause follows when an enemy stayed in place but landed a skill.
                if (!enemyMoved && enemy && ((AIbase)enemy.GetComponent(typeof(AIbase))).skillUsed > -1 && ((AIbase)enemy.GetComponent(typeof(AIbase))).skillHit)
                {
                    yield return new WaitForSeconds(2f);
                }
            }

            // Survivors record their position and health in the npcObj entry at their
            // continueIndex. x and z of the position go into x and y, and health goes into w.
            if (enemy && ((charStatus)enemy.GetComponent(typeof(charStatus))).health > 0)
            {
                ((charStatus)enemy.GetComponent(typeof(charStatus))).endTurn();
                randomLvl.npcObj[((AIbase)enemy.GetComponent(typeof(AIbase))).continueIndex].x = enemy.position.x;
                randomLvl.npcObj[((AIbase)enemy.GetComponent(typeof(AIbase))).continueIndex].y = enemy.position.z;
                randomLvl.npcObj[((AIbase)enemy.GetComponent(typeof(AIbase))).continueIndex].w = ((charStatus)enemy.GetComponent(typeof(charStatus))).health;
                if (!PlayerPrefs.HasKey("isCredits"))
                {
                    PlayerPrefsX.SetQuaternionArray("npcObj", randomLvl.npcObj);
                }
            }
            // The marker is detached and parked off the map until the next enemy.
            activeAiMarker.transform.parent = null;
            activeAiMarker.transform.position = new Vector3(0, 0, -100);
            // After each enemy, area effects with a negative expiration and traps at exactly -1
            // are cleared. The start-of-round trap pass never removes these negative values.
            foreach (Transform aoeObj in setupScript.AOEGroup)
            {
                if (randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe != null && randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe.expiration < 0)
                {
                    if (randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].tokenObj == null && !randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].hasAI)
                    {
                        randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].isOccupied = false;
                    }
                    randomLvl.map[Mathf.RoundToInt(aoeObj.position.x), Mathf.RoundToInt(aoeObj.position.z)].aoe = null;
                    destroyTrapWithAnim(aoeObj.gameObject);
                }
            }
            foreach (Transform trapObj in setupScript.TrapGroup)
            {
                if (randomLvl.map[Mathf.RoundToInt(trapObj.position.x), Mathf.RoundToInt(trapObj.position.z)].trap != null && randomLvl.map[Mathf.RoundToInt(trapObj.position.x), Mathf.RoundToInt(trapObj.position.z)].trap.expiration == -1)
                {
                    randomLvl.map[Mathf.RoundToInt(trapObj.position.x), Mathf.RoundToInt(trapObj.position.z)].trap = null;
                    destroyTrapWithAnim(trapObj.gameObject);
                }
            }
            // A negative moleSharkTimer makes the enemy leave. Its cell is freed, the moleShark
            // model sinks and is then moved far off-map, and all of the enemy's conditions are
            // cleared before checkTags runs.
            if (enemy && enemy.GetComponent(typeof(charStatus)) && ((charStatus)enemy.GetComponent(typeof(charStatus))).moleSharkTimer < 0)
            {
                yield return new WaitForSeconds(1.25f);
                randomLvl.map[Mathf.RoundToInt(enemy.position.x), Mathf.RoundToInt(enemy.position.z)].isOccupied = false;
                randomLvl.map[Mathf.RoundToInt(enemy.position.x), Mathf.RoundToInt(enemy.position.z)].hasAI = false;
                iTween.MoveTo(setupScript.moleShark, iTween.Hash("y", -1, "time", 0.35f, "easeType", "easeInExpo"));
                if (setupScript.moleSharkExitFX)
                {
                    exitFx = (GameObject)UnityEngine.Object.Instantiate(setupScript.moleSharkExitFX, new Vector3(enemy.position.x, -0.001f, enemy.position.z), setupScript.moleSharkExitFX.transform.rotation);
                    UnityEngine.Object.Destroy(exitFx, 6);
                }
                if (setupScript.moleSharkExitAudio)
                {
                    PlaySoundAtLoc(setupScript.moleSharkExitAudio, setupScript.moleShark.transform.position);
                }
                yield return new WaitForSeconds(0.4f);
                setupScript.moleShark.transform.position = new Vector3(-100, 100, -100);
                ((charStatus)enemy.GetComponent(typeof(charStatus))).stopBleeding();
                ((charStatus)enemy.GetComponent(typeof(charStatus))).stopBlocking();
                ((charStatus)enemy.GetComponent(typeof(charStatus))).stopBurning();
                ((charStatus)enemy.GetComponent(typeof(charStatus))).stopCombatAdvantage();
                ((charStatus)enemy.GetComponent(typeof(charStatus))).stopPoison();
                ((charStatus)enemy.GetComponent(typeof(charStatus))).stopStun();
                ((charStatus)enemy.GetComponent(typeof(charStatus))).stopNoMoves();
                ((charStatus)enemy.GetComponent(typeof(charStatus))).stopSkipTurn();
                StartCoroutine_Auto(((charStatus)enemy.GetComponent(typeof(charStatus))).checkTags());
            }
        }

        // If an enemy killed the player, killPlayer runs here and the player never gets the turn
        // back.
        if (myStatus.health <= 0)
        {
            if (myStatus.health < 1)
            {
                killPlayer();
            }
            yield break;
        }
        // The player's own condition damage comes last, after every enemy has finished.
        yield return ((charStatus)playerToken.GetComponent(typeof(charStatus))).doConditionDamage();
        while (!((charStatus)playerToken.GetComponent(typeof(charStatus))).fountainDone)
        {
            yield return new WaitForSeconds(1f);
        }
        if (myStatus.health < 1)
        {
            killPlayer();
        }
        else
        {
            setPlayerTurn();
            myStatus.endTurn();
            // Player stats are saved after every round except on level 22.
            if (setupScript.currentLevel != 22)
            {
                PlayerPrefs.SetInt("health", myStatus.health);
                PlayerPrefs.SetInt("mana", myStatus.mana);
                PlayerPrefs.SetInt("hasExtraMoves", myStatus.hasExtraMoves);
                PlayerPrefs.SetInt("hasBleeding", myStatus.hasBleeding);
                PlayerPrefs.SetInt("hasBlocking", myStatus.hasBlocking);
                PlayerPrefs.SetInt("hasBurning", myStatus.hasBurning);
                PlayerPrefs.SetInt("hasCombatAdvantage", myStatus.hasCombatAdvantage);
                PlayerPrefs.SetInt("hasPoison", myStatus.hasPoison);
                PlayerPrefs.SetInt("hasSkipTurn", myStatus.hasSkipTurn);
                PlayerPrefs.SetInt("hasStunned", myStatus.hasStunned);
                PlayerPrefs.SetInt("hasNoMoves", myStatus.hasNoMoves);
            }
        }
    }
}
