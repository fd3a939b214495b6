/*
 * Resolves what happens when a token ends up on a map cell, and carries out the player's three
 * kinds of move. trapCheck and aoeCheck read the trap or aoe record stored on the token's cell in
 * randomLvl.map and apply each nonzero field to the token's charStatus. They then poll until its
 * tag delay ends; trapCheck can also teleport the token elsewhere. processMove steps the player,
 * while processMoveSelf and processMoveMelee cast the current card on the player or on a target
 * cell, and each of them that completes hands control to enemyTurn. These routines share
 * randomLvl.map's occupancy flags, playerPos and isPlayersTurn.
 */
using UnityEngine;
using System.Collections;

public partial class playerScript : MonoBehaviour
{
    /// <summary>
    /// Coroutine, so a caller can wait on the whole sequence with yield return
    /// StartCoroutine(trapCheck(t)); it returns only after the effects, any teleport and the
    /// token's tag delay have all finished.
    /// </summary>
    public IEnumerator trapCheck(Transform token)
    {
        if (token == null) print("Null");
        bool useTeleport = false;
        // With no token the cell stays (0,0) because neither block below replaces these defaults.
        int px = 0;
        int py = 0;
        if (token)
        {
            px = Mathf.RoundToInt(token.transform.position.x);
            py = Mathf.RoundToInt(token.transform.position.z);
        }
        // For the player the cell is read from playerPos, where the player's grid position is
        // kept, instead of from the transform.
        if (token && token == this.playerToken.transform)
        {
            px = Mathf.RoundToInt(playerPos.x);
            py = Mathf.RoundToInt(playerPos.y);
        }
        // A trap whose expiration is 0 fires nothing; the coroutine then falls through to the
        // tag-delay wait at the end.
        if (randomLvl.map[px, py].trap != null && randomLvl.map[px, py].trap.expiration != 0)
        {
            // Faction filter: an onEvilOnly trap spares Good-tagged tokens and an onGoodOnly trap
            // spares Evil ones, and yield break ends the coroutine before the tag-delay wait.
            if ((randomLvl.map[px, py].trap.onEvilOnly && token.gameObject.tag == "Good") || (randomLvl.map[px, py].trap.onGoodOnly && token.gameObject.tag == "Evil")) yield break;
            // For expiration -10 the cell's tokenObj is removed and the trap graphic is spawned
            // just above the floor at the cell, parented under TrapGroup and destroyed after 5
            // seconds.
            if (randomLvl.map[px, py].trap.expiration == -10)
            {
                if (randomLvl.map[px, py].tokenObj) Destroy(randomLvl.map[px, py].tokenObj, 0);
                GameObject graphic = (GameObject)Instantiate(randomLvl.map[px, py].trap.graphic, new Vector3(px, 0.01f, py), randomLvl.map[px, py].trap.graphic.transform.rotation);
                graphic.transform.parent = this.setupScript.TrapGroup;
                Destroy(graphic, 5);
            }
            // The sound plays only when the trap has both a sound clip and a graphic.
            if (randomLvl.map[px, py].trap.soundFX && randomLvl.map[px, py].trap.graphic) PlaySoundAtLoc(randomLvl.map[px, py].trap.soundFX, new Vector3(px, 0, py));
            charStatus cs = (charStatus)token.GetComponent(typeof(charStatus));
            trap tr = randomLvl.map[px, py].trap;
            if (tr.trapParticleEffect)
            {
                GameObject pe = tr.trapParticleEffect;
                // The effect is placed a hair below the token so it sits under it, and it is
                // destroyed after 6 seconds.
                pe = (GameObject)Instantiate(pe, new Vector3(token.position.x, token.position.y - 0.001f, token.position.z), pe.transform.rotation);
                Destroy(pe, 6);
            }
            // Each field is applied only when nonzero, except extraMoves, which must be positive;
            // every setter is passed true.
            if (tr.directDamage != 0) cs.subHealth(tr.directDamage);
            if (tr.healSelf != 0) cs.addHealth(tr.healSelf);
            if (tr.manaBoon != 0) cs.addMana(tr.manaBoon);
            if (tr.manaDrain != 0) cs.subMana(tr.manaDrain);
            if (tr.extraMoves > 0) cs.addMoves(tr.extraMoves, true);
            if (tr.noMoves != 0) cs.setNoMoves(tr.noMoves, true);
            if (tr.conditionBleeding != 0) cs.setBleeding(tr.conditionBleeding, true);
            if (tr.conditionBlocking != 0) cs.setBlocking(tr.conditionBlocking, true);
            if (tr.conditionBurning != 0) cs.setBurning(tr.conditionBurning, true);
            if (tr.conditionCombatAdvantage != 0) cs.setCombatAdvantage(tr.conditionCombatAdvantage, true);
            if (tr.conditionPoison != 0) cs.setPoison(tr.conditionPoison, true);
            if (tr.conditionStun != 0) cs.setStun(tr.conditionStun, true);
            // This runs after the condition setters above, so a trap that both sets a condition
            // and removes all leaves that condition cleared. checkTags is started, not awaited.
            if (tr.removeAllConditions)
            {
                cs.stopBleeding();
                cs.stopBlocking();
                cs.stopBurning();
                cs.stopCombatAdvantage();
                cs.stopPoison();
                cs.stopStun();
                cs.stopNoMoves();
                cs.stopSkipTurn();
                StartCoroutine(cs.checkTags());
            }
            // setOnTrap(1) needs a lasting trap (expiration -10 or above 1) whose harmful fields
            // add to more than 0. Example: directDamage 3, everything else 0, expiration 2 gives a
            // sum of 3, so it is set; with expiration 1 it is not. healSelf, manaBoon, extraMoves
            // and blocking are not in the sum.
            if ((tr.expiration == -10 || tr.expiration > 1)) if ((tr.directDamage + tr.manaDrain + tr.noMoves + tr.conditionBleeding + tr.conditionBurning + tr.conditionCombatAdvantage + tr.conditionPoison + tr.conditionStun) > 0) cs.setOnTrap(1);
            // Teleport: the token's renderers and shadows are hidden and doWait is set while a
            // free destination is searched for.
            if (tr.teleport > 0)
            {
                useTeleport = true;
                Renderer[] meshes = null;
                meshes = token.gameObject.GetComponentsInChildren<Renderer>();
                foreach (Renderer rend in meshes)
                {
                    rend.enabled = false;
                    if (rend.gameObject.GetComponent(typeof(FS_ShadowSimple))) ((FS_ShadowSimple)rend.gameObject.GetComponent(typeof(FS_ShadowSimple))).enabled = false;
                }
                cs.doWait = true;
                // The teleport starts from the trap's cell, which for the player is playerPos.
                int newX = px;
                int newY = py;
                int attempts = 0;
                int randX = 0;
                int randY = 0;
                // RoomID 0 gives randRoom = -1, meaning the token is outside a room, and the jump then
                // lands near the token instead.
                int randRoom = randomLvl.map[newX, newY].RoomID - 1;
                // Up to 100 random tries are made. If all of them fail, newX/newY keep the start
                // cell and the token tweens in place.
                while (attempts < 100)
                {
                    if (randRoom > -1)
                    {
                        // The int overload of Random.Range excludes its maximum, so with room x 4
                        // and width 5 the call is Range(4, 8) and yields 4 to 7.
                        randX = Random.Range(randomLvl.rooms[randRoom].x, randomLvl.rooms[randRoom].x + randomLvl.rooms[randRoom].width - 1);
                        randY = Random.Range(randomLvl.rooms[randRoom].y, randomLvl.rooms[randRoom].y + randomLvl.rooms[randRoom].height - 1);
                    }
                    else
                    {
                        // The offset is 1..5 on each axis with a random sign, so the destination
                        // is never on the token's own row or column. A draw off the map is a
                        // failed try.
                        randX = Random.Range(1, 6);
                        if (Random.Range(0, 2) == 0) randX *= -1;
                        randX += Mathf.RoundToInt(token.transform.position.x);
                        randY = Random.Range(1, 6);
                        if (Random.Range(0, 2) == 0) randY *= -1;
                        randY += Mathf.RoundToInt(token.transform.position.z);
                    }
                    // A candidate is kept only if it is on the map, unoccupied, free of AI,
                    // revealed and not perimeter.
                    if (randX >= 0 && randY >= 0 && randX < randomLvl.maxWidth && randY < randomLvl.maxHeight && !randomLvl.map[randX, randY].isOccupied && !randomLvl.map[randX, randY].hasAI && randomLvl.map[randX, randY].isRevealed && !randomLvl.map[randX, randY].isPerimeter)
                    {
                        // The start cell's flags are cleared before the destination is marked.
                        randomLvl.map[newX, newY].isOccupied = false;
                        randomLvl.map[newX, newY].hasAI = false;
                        // Only a token other than the player marks its new cell as holding AI.
                        if (token.gameObject != this.playerToken) randomLvl.map[randX, randY].hasAI = true;
                        randomLvl.map[randX, randY].isOccupied = true;
                        newX = randX;
                        newY = randY;
                        break;
                    }
                    attempts++;
                }
                if (tr.trapParticleEffect)
                {
                    GameObject pe = tr.trapParticleEffect;
                    // A second copy of the effect marks the landing cell.
                    pe = (GameObject)Instantiate(pe, new Vector3(newX, token.position.y - 0.001f, newY), pe.transform.rotation);
                    Destroy(pe, 6);
                }
                // The token has not moved yet, so this reactivates any tokenObj on the cell it is
                // leaving.
                if (randomLvl.map[Mathf.RoundToInt(token.gameObject.transform.position.x), Mathf.RoundToInt(token.gameObject.transform.position.z)].tokenObj) randomLvl.map[Mathf.RoundToInt(token.gameObject.transform.position.x), Mathf.RoundToInt(token.gameObject.transform.position.z)].tokenObj.SetActive(true);
                // The tween and the wait share the 0.55 second length; afterwards the position is
                // set exactly to the target cell, keeping the token's height.
                iTween.MoveTo(token.gameObject, new Vector3(newX, token.position.y, newY), 0.55f);
                yield return new WaitForSeconds(0.55f);
                Vector3 newPos = token.position;
                newPos.x = newX;
                newPos.z = newY;
                token.position = newPos;
                // Keeps the player's grid position in step with the teleported transform.
                if (token == this.playerToken.transform)
                {
                    playerPos.x = newX;
                    playerPos.y = newY;
                }
                // The same renderers are shown again, skipping any that were destroyed during the
                // wait.
                foreach (Renderer rend in meshes)
                {
                    if (rend) rend.enabled = true;
                    if (rend && rend.gameObject.GetComponent(typeof(FS_ShadowSimple))) ((FS_ShadowSimple)rend.gameObject.GetComponent(typeof(FS_ShadowSimple))).enabled = true;
                }
            }
            if (token)
            {
                // Short pause after a trap fires before the tag-delay check.
                yield return new WaitForSeconds(0.2f);
            }
        }
        // Polls every 0.25 seconds while the token exists, is in a tag delay and has health above
        // 0.
        while (token && ((charStatus)token.GetComponent(typeof(charStatus))).doingTagDelay && token.GetComponent(typeof(charStatus)) && ((charStatus)token.GetComponent(typeof(charStatus))).health > 0)
        {
            yield return new WaitForSeconds(0.25f);
        }
        // A teleport adds a further half second after the tag delay ends.
        if (useTeleport && token != null) yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Applies the area effect on the token's cell. It mirrors trapCheck's trap handling but has
    /// no teleport, uses heal instead of healSelf, and has no -10 case.
    /// </summary>
    IEnumerator aoeCheck(Transform c)
    {
        if (c)
        {
            int cx = Mathf.RoundToInt(c.position.x);
            int cy = Mathf.RoundToInt(c.position.z);
            // As in trapCheck, the player's cell comes from playerPos.
            if (c == this.playerToken.transform)
            {
                cx = Mathf.RoundToInt(playerPos.x);
                cy = Mathf.RoundToInt(playerPos.y);
            }
            // Unlike trapCheck there is no expiration test, so any aoe on the cell fires.
            if (randomLvl.map[cx, cy].aoe != null)
            {
                if ((randomLvl.map[cx, cy].aoe.onEvilOnly && c.gameObject.tag == "Good") || (randomLvl.map[cx, cy].aoe.onGoodOnly && c.gameObject.tag == "Evil")) yield break;
                charStatus cs = (charStatus)c.GetComponent(typeof(charStatus));
                aoe ae = randomLvl.map[cx, cy].aoe;
                if (ae.directDamage != 0) cs.subHealth(ae.directDamage);
                if (ae.heal != 0) cs.addHealth(ae.heal);
                if (ae.manaBoon != 0) cs.addMana(ae.manaBoon);
                if (ae.manaDrain != 0) cs.subMana(ae.manaDrain);
                if (ae.extraMoves > 0) cs.addMoves(ae.extraMoves, true);
                // A positive noMoves first calls stopMoves and then setNoMoves.
                if (ae.noMoves > 0) cs.stopMoves();
                if (ae.noMoves != 0) cs.setNoMoves(ae.noMoves, true);
                if (ae.conditionBleeding != 0) cs.setBleeding(ae.conditionBleeding, true);
                if (ae.conditionBlocking != 0) cs.setBlocking(ae.conditionBlocking, true);
                if (ae.conditionBurning != 0) cs.setBurning(ae.conditionBurning, true);
                if (ae.conditionCombatAdvantage != 0) cs.setCombatAdvantage(ae.conditionCombatAdvantage, true);
                if (ae.conditionPoison != 0) cs.setPoison(ae.conditionPoison, true);
                if (ae.conditionStun != 0) cs.setStun(ae.conditionStun, true);
                if (ae.removeAllConditions)
                {
                    cs.stopBleeding();
                    cs.stopBlocking();
                    cs.stopBurning();
                    cs.stopCombatAdvantage();
                    cs.stopPoison();
                    cs.stopStun();
                    cs.stopNoMoves();
                    cs.stopSkipTurn();
                    StartCoroutine(cs.checkTags());
                }
                // Only expiration above 1 counts as lasting here; the harmful-field sum works as
                // in trapCheck.
                if ((ae.expiration > 1)) if (ae.directDamage + ae.manaDrain + ae.noMoves + ae.conditionBleeding + ae.conditionBurning + ae.conditionCombatAdvantage + ae.conditionPoison + ae.conditionStun > 0) cs.setOnTrap(1);
                if (ae.aoeParticleEffect)
                {
                    GameObject pe = ae.aoeParticleEffect;
                    pe = (GameObject)Instantiate(pe, new Vector3(c.position.x, c.position.y - 0.001f, c.position.z), pe.transform.rotation);
                    Destroy(pe, 6);
                }
                yield return new WaitForSeconds(0.2f);
            }
        }
        else
        {
            // With no token nothing is applied and the tag-delay wait is skipped.
            yield break;
        }
        // Same tag-delay polling as at the end of trapCheck.
        while (c && ((charStatus)c.GetComponent(typeof(charStatus))).doingTagDelay && c.GetComponent(typeof(charStatus)) && ((charStatus)c.GetComponent(typeof(charStatus))).health > 0)
        {
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Plain step of the player to loc, rounded to a grid cell; the enemies' turn follows.
    /// </summary>
    IEnumerator processMove(Vector3 loc)
    {
        // A player with health below 1 does not move, and the turn is not passed.
        if (myStatus.health < 1) yield break;
        // When hasExtraMoves is 0, updateExtraMoves(-1) is called before the turn is given up.
        if (myStatus.hasExtraMoves == 0) myStatus.updateExtraMoves(-1);
        this.isPlayersTurn = false;
        bool enemyNear = false;
        // An enemy counts as near when its height is below 80 and it lies within 10 cells on both
        // axes. Example: player at (5,5), enemy at x 14, z 3 gives offsets 9 and 2, so it is near.
        foreach (Transform enemy in this.setupScript.EnemyGroup)
        {
            if (enemy.position.y < 80 && Mathf.Abs(enemy.position.x - playerPos.x) <= 10 && Mathf.Abs(enemy.position.z - playerPos.y) <= 10)
            {
                enemyNear = true;
                break;
            }
        }
        clearMarkerGroups();
        // The old cell is freed before playerPos changes and the new cell is marked after.
        // playerPos holds rounded values, so the int casts pick the same cell.
        randomLvl.map[(int)playerPos.x, (int)playerPos.y].isOccupied = false;
        playerPos = new Vector2(Mathf.RoundToInt(loc.x), Mathf.RoundToInt(loc.z));
        if (tokenMoveAudio) PlaySoundAt(tokenMoveAudio, playerToken);
        randomLvl.map[(int)playerPos.x, (int)playerPos.y].isOccupied = true;
        doMove = true;
        // doMove is set before doMovement is called.
        doMovement();
        // A nearby enemy gets a longer pause before enemyTurn is started; enemyTurn is not
        // awaited.
        if (enemyNear)
            yield return new WaitForSeconds(0.75f);
        else
            yield return new WaitForSeconds(0.25f);
        this.StartCoroutine(enemyTurn());
    }

    /// <summary>
    /// Casts the current card with the player as both target and caster.
    /// </summary>
    IEnumerator processMoveSelf(Vector3 loc)
    {
        if (myStatus.health < 1) yield break;
        // The turn is kept only when the card grants at least one extra move and negTrait is not
        // 4.
        if (((cardScript)this.GetComponent(typeof(cardScript))).uiCard[this.currentCard].card.extraMoves < 1 || negTrait == 4) this.isPlayersTurn = false;
        clearMarkerGroups();
        // The cast needs the player's mana to reach the card's mana cost and the card's durability
        // to be above 0.
        if (((charStatus)this.playerToken.GetComponent(typeof(charStatus))).mana >= ((cardScript)this.GetComponent(typeof(cardScript))).uiCard[this.currentCard].card.mana && ((cardScript)this.GetComponent(typeof(cardScript))).uiCard[this.currentCard].card.durability > 0)
        {
            // Waits for castCard, pauses a second, resets card selection and then starts the
            // enemies' turn.
            yield return this.StartCoroutine(castCard(loc, playerToken, playerToken, 0));
            yield return new WaitForSeconds(1);
            ((userInterface)this.GetComponent(typeof(userInterface))).resetNoCardsSelected();
            this.StartCoroutine(enemyTurn());
        }
        else
        {
            // On a failed cast the markers are reset and the turn is handed back, even if it was
            // cleared above.
            this.StartCoroutine(setMarkers(false));
            this.isPlayersTurn = true;
            // A broken card plays its sound and runs the broken-card tutorial; otherwise the
            // out-of-mana sound plays.
            if (((cardScript)this.GetComponent(typeof(cardScript))).uiCard[this.currentCard].card.durability < 1)
            {
                if (brokenSkillCardAudio) PlaySoundInterface(brokenSkillCardAudio);
                yield return checkTutorial("tutorial_brokenCards");
            }
            else
            {
                if (OutOfManaAudio) PlaySoundInterface(OutOfManaAudio);
            }
        }
    }

    /// <summary>
    /// Casts the current card at the cell under loc, aimed at any enemy on that cell.
    /// </summary>
    IEnumerator processMoveMelee(Vector3 loc)
    {
        int moveX = Mathf.RoundToInt(loc.x);
        int moveZ = Mathf.RoundToInt(loc.z);
        if (myStatus.health < 1) yield break;
        if (((cardScript)this.GetComponent(typeof(cardScript))).uiCard[this.currentCard].card.extraMoves < 1 || negTrait == 4) this.isPlayersTurn = false;
        clearMarkerGroups();
        GameObject enemy = null;
        Transform t = null;
        // The first enemy whose rounded x and z match the target cell becomes the cast's target.
        foreach (Transform child in this.setupScript.EnemyGroup)
        {
            t = child;
            if (Mathf.RoundToInt(t.position.x) == moveX)
                if (Mathf.RoundToInt(t.position.z) == moveZ)
                {
                    enemy = t.gameObject;
                    break;
                }
        }
        // Loot and chest handling runs only when there is no enemy and the cast below can be made.
        if (enemy == null && ((charStatus)this.playerToken.GetComponent(typeof(charStatus))).mana >= ((cardScript)this.GetComponent(typeof(cardScript))).uiCard[this.currentCard].card.mana && ((cardScript)this.GetComponent(typeof(cardScript))).uiCard[this.currentCard].card.durability > 0)
        {
            bool foundToken = false;
            // A death token on the cell gives up one loot per visit. With lootCount 2 the count
            // drops to 1 and the token stays; at 1 the cell is cleared and the token destroyed.
            GameObject[] deathTokens = GameObject.FindGameObjectsWithTag("deathToken");
            foreach (GameObject token in deathTokens)
            {
                t = token.transform;
                if (Mathf.RoundToInt(t.position.x) == moveX)
                    if (Mathf.RoundToInt(t.position.z) == moveZ)
                    {
                        foundToken = true;
                        if (randomLvl.map[moveX, moveZ].lootCount > 1)
                            randomLvl.map[moveX, moveZ].lootCount--;
                        else
                        {
                            randomLvl.map[moveX, moveZ].isOccupied = false;
                            randomLvl.map[moveX, moveZ].tokenObj = null;
                            randomLvl.map[moveX, moveZ].hasAI = false;
                            Destroy(t.gameObject, 0);
                        }
                        break;
                    }
            }
            // With no death token, a chest on the cell is disarmed. chestIndex follows the loop so
            // that chests[chestIndex] is the matched chest.
            if (!foundToken)
            {
                int chestIndex = 0;
                GameObject[] chests = GameObject.FindGameObjectsWithTag("chest");
                foreach (GameObject chest in chests)
                {
                    t = chest.transform;
                    if (Mathf.RoundToInt(t.position.x) == moveX)
                        if (Mathf.RoundToInt(t.position.z) == moveZ)
                        {
                            if (chests[chestIndex].GetComponent(typeof(treasureChestTrap))) ((treasureChestTrap)chests[chestIndex].GetComponent(typeof(treasureChestTrap))).trapSkill = -1;
                            // Changing the tag stops the chest from being found by the chest
                            // search again.
                            chests[chestIndex].tag = "";
                            break;
                        }
                    chestIndex++;
                }
            }
        }
        // The same mana and durability test decides whether the cast happens.
        if (((charStatus)this.playerToken.GetComponent(typeof(charStatus))).mana >= ((cardScript)this.GetComponent(typeof(cardScript))).uiCard[this.currentCard].card.mana && ((cardScript)this.GetComponent(typeof(cardScript))).uiCard[this.currentCard].card.durability > 0)
        {
            // enemy is null when no enemy is on the cell, so the cast then has no target object.
            yield return this.StartCoroutine(castCard(loc, enemy, playerToken, 0));
            yield return new WaitForSeconds(1);
            ((userInterface)this.GetComponent(typeof(userInterface))).resetNoCardsSelected();
            this.StartCoroutine(enemyTurn());
        }
        else
        {
            // Failure path as in processMoveSelf: the markers are reset, the player keeps the turn
            // and the matching sound or tutorial follows.
            this.StartCoroutine(setMarkers(false));
            this.isPlayersTurn = true;
            if (((cardScript)this.GetComponent(typeof(cardScript))).uiCard[this.currentCard].card.durability < 1)
            {
                if (brokenSkillCardAudio) PlaySoundInterface(brokenSkillCardAudio);
                yield return checkTutorial("tutorial_brokenCards");
            }
            else
            {
                if (OutOfManaAudio) PlaySoundInterface(OutOfManaAudio);
            }
        }
    }
}
