/*
 * Reveals map cells around the player in a distance-timed ripple, plays music stingers, pushes the
 * player token one cell away from another object, builds and parks marker pools, advances the
 * saved level counter to pick the next scene, and rebuilds equipment bonuses. doRoomReveal derives
 * cell coordinates from playerPos and hands each unrevealed cell to placeTile, which flags it in
 * both randomLvl.map and the flat randomLvl.isRevealed array. Map cells are indexed [column, row],
 * with the row taken from playerPos.y or from world z. Markers are parked at (0,100,0) instead of
 * being destroyed, and buildEquipmentBonus applies only the change since its last snapshot.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public partial class playerScript : MonoBehaviour
{
    /// <summary>
    /// Reveals one cell and schedules its pop-in. The delay is 0.1 s per step of the larger of the
    /// column and row distances from playerPos, plus an integer jitter from -5 to 4 hundredths. A
    /// cell 3 columns and 1 row away gets 0.3 s plus jitter, so 0.25 to 0.34 s. The coroutine
    /// itself waits that delay before releasing the tile, so a caller that yields on it is held for
    /// the same time.
    /// </summary>
    public virtual IEnumerator placeTile(int x, int y)
    {
        // Mathf.Abs returns a float and the cast truncates it, so a fractional distance from a
        // non-integer playerPos is rounded toward zero.
        int xDis = (int) Mathf.Abs(x - playerPos.x);
        int yDis = (int) Mathf.Abs(y - playerPos.y);
        // Both reveal flags are set before the first yield, so doRoomReveal's isRevealed checks
        // skip this cell from now on, even while its placement is still waiting. The flat array is
        // row-major: cell (4, 2) on a map 10 wide is index 24.
        randomLvl.map[x, y].isRevealed = true;
        randomLvl.isRevealed[y * randomLvl.maxWidth + x] = true;
        // Unity's implicit bool on a GameObject is false for a missing or destroyed object, so
        // cells without a token go straight to the tile steps.
        if (randomLvl.map[x, y].tokenObj)
        {
            // Tokens are appended in reveal order at tokenIndex, which only grows in this method;
            // the index must stay below placeTokenArray's length or the store throws.
            placeTokenArray[tokenIndex] = randomLvl.map[x, y].tokenObj;
            tokenIndex++;
            // The item sound is added only when the token has no placeItemAudio yet, so audio
            // already set up on the token is kept as it is.
            if (randomLvl.map[x, y].tokenObj.GetComponent(typeof(placeItemAudio)) == null)
            {
                randomLvl.map[x, y].tokenObj.AddComponent(typeof(placeItemAudio));
                ((placeItemAudio) randomLvl.map[x, y].tokenObj.GetComponent(typeof(placeItemAudio))).
                    setAudio(defaultItemPlacedAudio);
            }
            // The token gets its delay through setReadyForPlacement, using the same distance
            // formula as the tile but its own random jitter, so a token and its tile can land a
            // few hundredths of a second apart.
            randomLvl.map[x, y].tokenObj.AddComponent(typeof(placeTiles));
            if (xDis > yDis)
                ((placeTiles) randomLvl.map[x, y].tokenObj.GetComponent(typeof(placeTiles))).
                    setReadyForPlacement(0.1f*xDis + (UnityEngine.Random.Range(0, 10) - 5)*0.01f);
            else
                ((placeTiles) randomLvl.map[x, y].tokenObj.GetComponent(typeof(placeTiles))).
                    setReadyForPlacement(0.1f*yDis + (UnityEngine.Random.Range(0, 10) - 5)*0.01f);
            // For a cell that holds an AI, the cell drops its token reference once the token is
            // queued; placeTokenArray still holds the object.
            if (randomLvl.map[x, y].hasAI) randomLvl.map[x, y].tokenObj = null;
        }
        // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1, and about
        // half of the tiles without audio get the placement sound.
        if (randomLvl.map[x, y].tileObj.GetComponent(typeof(placeItemAudio)) == null &&
            UnityEngine.Random.Range(0, 2) == 0)
        {
            randomLvl.map[x, y].tileObj.AddComponent(typeof(placeItemAudio));
            ((placeItemAudio) randomLvl.map[x, y].tileObj.GetComponent(typeof(placeItemAudio))).
                setAudio(defaultTilePlacedAudio);
        }
        // The tile's placeTiles component is added now but is only told to place, through doPlace,
        // after the wait below.
        randomLvl.map[x, y].tileObj.AddComponent(typeof(placeTiles));
        // Equal distances take the row branch, which gives the same base delay; only the freshly
        // drawn jitter differs.
        if (xDis > yDis)
            yield return
                new WaitForSeconds(0.1f*xDis + (UnityEngine.Random.Range(0, 10) - 5)*0.01f);
        else
            yield return
                new WaitForSeconds(0.1f*yDis + (UnityEngine.Random.Range(0, 10) - 5)*0.01f);
        ((placeTiles) randomLvl.map[x, y].tileObj.GetComponent(typeof(placeTiles))).doPlace = true;
    }

    /// <summary>
    /// Reveals cells around playerPos in two passes and waits for each placeTile in turn, so cells
    /// appear one after another, each after its own distance delay. x and z are offsets: the first
    /// pass keeps the column at i and derives two rows from z, x and i, placing a cell only if its
    /// row lies in 0..maxHeight-1 and it is not yet revealed.
    /// </summary>
    public virtual IEnumerator doRoomReveal(int x, int z)
    {
        // The column here is i itself and is bounded only by the loop, from x down to 0, so x must
        // be a valid column index of randomLvl.map.
        for (int i = x; i >= 0; i--)
        {
            // The bound tests run before the (int) cast, so the cast only truncates non-negative
            // values. With x = 2, z = 0 and playerPos.y = 4, the rows visited are 0 and 4 for i =
            // 2, 1 and 5 for i = 1, and 2 and 6 for i = 0, each paired with column i.
            if (z + playerPos.y - x - i >= 0f &&
                z + playerPos.y - x - i <= randomLvl.maxHeight - 1f &&
                !randomLvl.map[i, (int) (z + playerPos.y - x - i)].isRevealed)
                yield return StartCoroutine(placeTile(i, (int) (z + playerPos.y - x - i)));
            if (z + playerPos.y + x - i >= 0f &&
                z + playerPos.y + x - i <= randomLvl.maxHeight - 1f &&
                !randomLvl.map[i, (int) (z + playerPos.y + x - i)].isRevealed)
                yield return StartCoroutine(placeTile(i, (int) (z + playerPos.y + x - i)));
        }
        // With x = 2, z = 0 and playerPos = (3, 4), both branches name the same cell at each step:
        // (5, 2), then (4, 3), then (3, 4). The second branch is skipped each time because
        // placeTile has already set isRevealed.
        for (int i = x; i >= 0; i--)
        {
            // Second pass: the column is i + playerPos.x -/+ z and is checked against maxWidth,
            // and the row z + playerPos.y - i against maxHeight.
            if (i + playerPos.x - z >= 0f &&
                i + playerPos.x - z <= randomLvl.maxWidth - 1f &&
                z + playerPos.y - i >= 0f &&
                z + playerPos.y - i <= randomLvl.maxHeight - 1f &&
                !randomLvl.map[(int) (i + playerPos.x - z), (int) (z + playerPos.y - i)].
                    isRevealed)
                yield return
                    StartCoroutine(
                        placeTile((int) (i + playerPos.x - z), (int) (z + playerPos.y - i)));
            // All four bounds are tested here because both the column and the row depend on
            // playerPos and z.
            if (i + playerPos.x + z >= 0f &&
                i + playerPos.x + z <= randomLvl.maxWidth - 1f &&
                z + playerPos.y - i >= 0f &&
                z + playerPos.y - i <= randomLvl.maxHeight - 1f &&
                !randomLvl.map[(int) (i + playerPos.x + z), (int) (z + playerPos.y - i)].
                    isRevealed)
                yield return
                    StartCoroutine(
                        placeTile((int) (i + playerPos.x + z), (int) (z + playerPos.y - i)));
        }
    }

    /// <summary>
    /// Plays the victory stinger at once, then after a fixed 7 s switches to the level's music,
    /// named by appending levelSound to "levelAudio".
    /// </summary>
    public virtual IEnumerator playLevelVictory()
    {
        SoundManager.PlayImmediately(LevelVictoryAudio, false);
        yield return new WaitForSeconds(7);
        SoundManager.PlayConnection("levelAudio" + levelSound);
    }

    /// <summary>
    /// Follows the same pattern as playLevelVictory, with a 1 s lead-in before the boss stinger;
    /// the music switches to the "BossFight" connection 8 s after the call.
    /// </summary>
    public virtual IEnumerator playBossFight()
    {
        yield return new WaitForSeconds(1);
        SoundManager.PlayImmediately(BossStingerAudio, false);
        yield return new WaitForSeconds(7);
        SoundManager.PlayConnection("BossFight");
    }

    /// <summary>
    /// Waits t seconds, then runs the doShake coroutine of the userInterface component on this same
    /// GameObject. Because it is started on that component, the shake's lifetime follows that
    /// component rather than this one.
    /// </summary>
    public virtual IEnumerator doBossShake(float t)
    {
        yield return new WaitForSeconds(t);
        ((userInterface) (GetComponent(typeof(userInterface)))).StartCoroutine(((userInterface) (GetComponent(typeof(userInterface)))).doShake(2));
    }

    /// <summary>
    /// Plays the level-up stinger after a 0.75 s pause; the level music resumes 7.25 s after the
    /// call.
    /// </summary>
    public virtual IEnumerator playLevelUp()
    {
        yield return new WaitForSeconds(0.75f);
        SoundManager.PlayImmediately(LevelUpAudio, false);
        yield return new WaitForSeconds(6.5f);
        SoundManager.PlayConnection("levelAudio" + levelSound);
    }

    /// <summary>
    /// Moves the player token one cell directly away from the given object, diagonally when both
    /// axes differ. gO must be a GameObject or the cast throws. heading points from the player to
    /// gO, so a positive rounded x means the pusher is on the +x side and the player steps to -x.
    /// Example: pusher at (5,0,3) and player at (4,0,3) give heading (1,0,0) and target cell (3,3).
    /// </summary>
    public virtual void doCowardPush(object gO)
    {
        GameObject go = (GameObject) gO;
        GameObject child = playerToken;
        Vector3 heading = go.transform.position - child.transform.position;
        int movable = 0;
        Vector3 myPos = child.transform.position;
        Vector3 movePos = Vector3.zero;
        // The loop body runs at most once: it either finds a free cell and sets movable to 1 or
        // breaks, so the push is a single step.
        while (movable < 1)
        {
            // Each axis is rounded, so a component within half a cell of zero gives no step on
            // that axis; if both round to zero, the candidate is the player's own cell.
            if (Mathf.RoundToInt(heading.x) > 0)
            {
                myPos.x--;
            }
                else if (Mathf.RoundToInt(heading.x) < 0)
                {
                myPos.x++;
            }
            if (Mathf.RoundToInt(heading.z) > 0)
            {
                myPos.z--;
            }
                else if (Mathf.RoundToInt(heading.z) < 0)
                {
                myPos.z++;
            }
            // A cell is a valid target only if nothing occupies it and it is not on the perimeter;
            // otherwise no move happens.
            if (!randomLvl.map[Mathf.RoundToInt(myPos.x), Mathf.RoundToInt(myPos.z)].isOccupied &&
                !randomLvl.map[Mathf.RoundToInt(myPos.x), Mathf.RoundToInt(myPos.z)].isPerimeter)
            {
                movePos = myPos;
                movable++;
            }
                else
                {
                break;
            }
        }
        // The isOccupied and hasAI flags are cleared on the old cell and set on the target before
        // the tween starts, so map queries see the new position at once while the token takes 1 s
        // to slide there.
        if (movable > 0)
        {
            randomLvl.map[Mathf.RoundToInt(child.transform.position.x), Mathf.RoundToInt(child.transform.position.z)].
                isOccupied = false;
            randomLvl.map[Mathf.RoundToInt(child.transform.position.x), Mathf.RoundToInt(child.transform.position.z)].
                hasAI = false;
            randomLvl.map[Mathf.RoundToInt(movePos.x), Mathf.RoundToInt(movePos.z)].isOccupied = true;
            randomLvl.map[Mathf.RoundToInt(movePos.x), Mathf.RoundToInt(movePos.z)].hasAI = true;
            iTween.MoveTo(child, movePos, 1f);
            // playerPos keeps the map row in y, taken here from world z.
            if (child == playerToken)
            {
                playerPos.x = movePos.x;
                playerPos.y = movePos.z;
            }
        }
    }

    /// <summary>
    /// Activates g after delay whole seconds; the activation happens inside the coroutine, not
    /// during the call that starts it.
    /// </summary>
    public virtual IEnumerator setBanner(GameObject g, int delay)
    {
        yield return new WaitForSeconds(delay);
        g.SetActive(true);
    }

    /// <summary>
    /// Hides the markers by moving them to the parking spot at height 100 used by initMarkers,
    /// rather than disabling or destroying them, so the pools are reused just by repositioning.
    /// </summary>
    public virtual void clearMarkerGroups()
    {
        // The top menu is hidden only when it is not the player's turn; on the player's turn it is
        // left as it is.
        if (!isPlayersTurn)
        {
            topMenu.SetActive(false);
        }
        // The self group is raised to height 100 at its own x and z, while each child below is
        // moved in world space to (0,100,0).
        selfMarkerGroup.transform.position = new Vector3(selfMarkerGroup.transform.position.x, 100, selfMarkerGroup.transform.position.z);
        // Iterating a Transform visits only its direct children.
        foreach (Transform child in selfMarkerGroup)
        {
            child.position = new Vector3(0, 100, 0);
        }
        foreach (Transform child in moveMarkerGroup)
        {
            child.position = new Vector3(0, 100, 0);
        }
        foreach (Transform child in enemyMarkerGroup)
        {
            child.position = new Vector3(0, 100, 0);
        }
        foreach (Transform child in pickupMarkerGroup)
        {
            child.position = new Vector3(0, 100, 0);
        }
        foreach (Transform child in doorMarkerGroup)
        {
            child.position = new Vector3(0, 100, 0);
        }
    }

    /// <summary>
    /// Builds the marker pools, all parked at (0,100,0). selfMarker is replaced by its own
    /// instance, so after this call the field refers to the scene copy rather than the prefab, and
    /// a second call would clone that copy.
    /// </summary>
    public virtual void initMarkers()
    {
        GameObject clone = null;
        //0,100,0 = off the screen
        selfMarker =
            (GameObject)
            Instantiate(selfMarker, new Vector3(0, 100, 0), selfMarker.transform.rotation);
        selfMarker.transform.parent = selfMarkerGroup;
        moveMarkerArray = new GameObject[maxMoveMarker];
        int i = 0;
        // Indices 0, 3, 4 and 5 use the straight moveMarker prefab; the rest use moveDiagMarker.
        // Every fixed rotation is 90 degrees about x, with y angles 180, 90, 180, 0, 90, -90 for
        // indices 0 to 5 and -90 for index 7. Index 6 and any index from 8 up keep the diagonal
        // prefab's own rotation.
        for (; i < maxMoveMarker; i++)
        {
            if (i == 0)
                moveMarkerArray[i] = (GameObject) Instantiate(moveMarker, new Vector3(0, 100, 0), Quaternion.Euler(90, 180, 0));
            else
                if (i == 5)
                moveMarkerArray[i] = (GameObject) Instantiate(moveMarker, new Vector3(0, 100, 0), Quaternion.Euler(90, -90, 0));
            else
                    if (i == 4)
                moveMarkerArray[i] = (GameObject) Instantiate(moveMarker, new Vector3(0, 100, 0), Quaternion.Euler(90, 90, 0));
            else
                        if (i == 3)
                moveMarkerArray[i] = (GameObject) Instantiate(moveMarker, new Vector3(0, 100, 0), Quaternion.Euler(90, 0, 0));
            else
                            if (i == 1)
                moveMarkerArray[i] = (GameObject) Instantiate(moveDiagMarker, new Vector3(0, 100, 0), Quaternion.Euler(90, 90, 0));
            else
                                if (i == 2)
                moveMarkerArray[i] =
                    (GameObject) Instantiate(moveDiagMarker, new Vector3(0, 100, 0), Quaternion.Euler(90, 180, 0));
            else
                                    if (i == 7)
                moveMarkerArray[i] =
                    (GameObject) Instantiate(moveDiagMarker, new Vector3(0, 100, 0), Quaternion.Euler(90, -90, 0));
            else
                moveMarkerArray[i] = (GameObject)Instantiate(moveDiagMarker, new Vector3(0, 100, 0), moveDiagMarker.transform.rotation);
            // Parenting to moveMarkerGroup puts every instance under the reset done by
            // clearMarkerGroups.
            moveMarkerArray[i].transform.parent = moveMarkerGroup;
        }
        enemyMarkerArray = new GameObject[maxEnemyMarker];
        i = 0;
        for (; i < maxEnemyMarker; i++)
        {
            enemyMarkerArray[i] =
                (GameObject) Instantiate(enemyMarker, new Vector3(0, 100, 0), enemyMarker.transform.rotation);
            enemyMarkerArray[i].transform.parent = enemyMarkerGroup;
        }
        pickupMarkerArray = new GameObject[maxPickupMarker];
        i = 0;
        for (; i < maxPickupMarker; i++)
        {
            pickupMarkerArray[i] =
                (GameObject) Instantiate(pickupMarker, new Vector3(0, 100, 0), pickupMarker.transform.rotation);
            pickupMarkerArray[i].transform.parent = pickupMarkerGroup;
        }
        // Each pass creates two pull colliders: one stored in pullColliderArray and one only
        // parented under pullColliderGroup, so the group ends up with twice maxPullCollider
        // children. For maxPullCollider = 4 that is 4 array entries and 8 children.
        pullColliderArray = new GameObject[maxPullCollider];
        i = 0;
        for (; i < maxPullCollider; i++)
        {
            pullColliderArray[i] =
                (GameObject) Instantiate(pullCollider, new Vector3(0, 100, 0), pullCollider.transform.rotation);
            pullColliderArray[i].transform.parent = pullColliderGroup;
            clone =
                (GameObject) Instantiate(pullCollider, new Vector3(0, 100, 0), pullCollider.transform.rotation);
            clone.transform.parent = pullColliderGroup;
        }
    }

    /// <summary>
    /// Waits delay seconds, then starts the parameterless overload as a separate coroutine without
    /// waiting for it, so this one ends right after starting it.
    /// </summary>
    public virtual IEnumerator onEnterPortal(float delay)
    {
        yield return new WaitForSeconds(delay);
        StartCoroutine(onEnterPortal());
    }

    /// <summary>
    /// Advances the saved level counter and loads the scene chosen from the new value.
    /// </summary>
    public virtual IEnumerator onEnterPortal()
    {
        // Without a saved "currentLevel" key, curLvl stays 0, nothing is written, and the final
        // else loads BetweenLevelLoading_Loader.
        int curLvl = 0;
        if (PlayerPrefs.HasKey("currentLevel"))
        {
            curLvl = PlayerPrefs.GetInt("currentLevel") + 1;
            PlayerPrefs.SetInt("currentLevel", curLvl);
        }
        // The continue flag is removed on every portal entry, whatever scene comes next.
        PlayerPrefs.DeleteKey("continueGame");
        // Starts the small Android activity indicator; the scene load follows after the yield
        // below.
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();

        // WaitForSeconds(0) still suspends the coroutine, so the scene load happens on a later
        // frame, after the indicator has been started.
        yield return new WaitForSeconds(0);
        // Every third value from 1 up to 19 loads levelLoading_Loader. Example: a saved 3 becomes
        // 4 and takes this branch, while a saved 4 becomes 5 and falls through to
        // BetweenLevelLoading_Loader.
        if (curLvl == 1 || curLvl == 4 || curLvl == 7 || curLvl == 10 || curLvl == 13 || curLvl == 16 || curLvl == 19)
            Application.LoadLevel("levelLoading_Loader");
        else
            if (curLvl == 22)
        {
            // At 22, the saved level, health, mana and every has* key listed here are removed
            // before the credits load, so later reads of those keys find nothing.
            PlayerPrefs.DeleteKey("currentLevel");
            PlayerPrefs.DeleteKey("currentLevelHolder");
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
            Application.LoadLevel("CreditsLoader");
        }
            else
                if (curLvl == 23)
       {
            // A counter that reaches 23 is written back as 22 before returning to the menu, so the
            // saved value stays at 22.
            PlayerPrefs.SetInt("currentLevel", 22);
            Application.LoadLevel("BackToMenuLoader");
        }
        else
            Application.LoadLevel("BetweenLevelLoading_Loader");
    }

    /// <summary>
    /// Recomputes the seven character bonuses from the starting values plus every counted item,
    /// then applies only the change in max health and max mana since the last call.
    /// </summary>
    public virtual void buildEquipmentBonus()
    {
        // Starting from the base values each time keeps bonuses from accumulating across calls, so
        // repeated calls with the same gear give the same totals.
        myStatus.characterAttributes.attackBonus = startingAttackBonus;
        myStatus.characterAttributes.defenseBonus = startingDefenseBonus;
        myStatus.characterAttributes.maxHealthBonus = startingMaxHealthBonus;
        myStatus.characterAttributes.maxManaBonus = startingMaxManaBonus;
        myStatus.characterAttributes.evasionBonus = startingEvasionBonus;
        myStatus.characterAttributes.healthRegen = startingHealthRegenBonus;
        myStatus.characterAttributes.manaRegen = startingManaRegenBonus;
        // A slot counts only when its index is above -1 and its durability is above 0; an item at
        // durability 0 adds nothing, though its slot index is left as it is. For each attribute,
        // the slots are summed in the order belt, chest, hands, head, feet, pants, weapon, and
        // each item's values come from cScript's card-level table for that slot.
        if (equipmentBelt > -1 && equipmentBelt_Durability > 0)
            myStatus.characterAttributes.attackBonus = myStatus.characterAttributes.attackBonus +
                                                       cScript.equip_BeltCardLevels[equipmentBelt].itemAttributes.
                                                           attackBonus;
        if (equipmentChest > -1 && equipmentChest_Durability > 0)
            myStatus.characterAttributes.attackBonus = myStatus.characterAttributes.attackBonus +
                                                       cScript.equip_ChestCardLevels[equipmentChest].itemAttributes.
                                                           attackBonus;
        if (equipmentHands > -1 && equipmentHands_Durability > 0)
            myStatus.characterAttributes.attackBonus = myStatus.characterAttributes.attackBonus +
                                                       cScript.equip_HandsCardLevels[equipmentHands].itemAttributes.
                                                           attackBonus;
        if (equipmentHead > -1 && equipmentHead_Durability > 0)
            myStatus.characterAttributes.attackBonus = myStatus.characterAttributes.attackBonus +
                                                       cScript.equip_HeadCardLevels[equipmentHead].itemAttributes.
                                                           attackBonus;
        if (equipmentFeet > -1 && equipmentFeet_Durability > 0)
            myStatus.characterAttributes.attackBonus = myStatus.characterAttributes.attackBonus +
                                                       cScript.equip_FeetCardLevels[equipmentFeet].itemAttributes.
                                                           attackBonus;
        if (equipmentPants > -1 && equipmentPants_Durability > 0)
            myStatus.characterAttributes.attackBonus = myStatus.characterAttributes.attackBonus +
                                                       cScript.equip_PantsCardLevels[equipmentPants].itemAttributes.
                                                           attackBonus;
        if (equipmentWeapon > -1 && equipmentWeapon_Durability > 0)
            myStatus.characterAttributes.attackBonus = myStatus.characterAttributes.attackBonus +
                                                       cScript.equip_WeaponCardLevels[equipmentWeapon].itemAttributes.
                                                           attackBonus;
        // Defense repeats the same per-slot test and sum, and max health, max mana, evasion and
        // both regen values below follow the same pattern.
        if (equipmentBelt > -1 && equipmentBelt_Durability > 0)
            myStatus.characterAttributes.defenseBonus = myStatus.characterAttributes.defenseBonus +
                                                        cScript.equip_BeltCardLevels[equipmentBelt].itemAttributes.
                                                            defenseBonus;
        if (equipmentChest > -1 && equipmentChest_Durability > 0)
            myStatus.characterAttributes.defenseBonus = myStatus.characterAttributes.defenseBonus +
                                                        cScript.equip_ChestCardLevels[equipmentChest].itemAttributes.
                                                            defenseBonus;
        if (equipmentHands > -1 && equipmentHands_Durability > 0)
            myStatus.characterAttributes.defenseBonus = myStatus.characterAttributes.defenseBonus +
                                                        cScript.equip_HandsCardLevels[equipmentHands].itemAttributes.
                                                            defenseBonus;
        if (equipmentHead > -1 && equipmentHead_Durability > 0)
            myStatus.characterAttributes.defenseBonus = myStatus.characterAttributes.defenseBonus +
                                                        cScript.equip_HeadCardLevels[equipmentHead].itemAttributes.
                                                            defenseBonus;
        if (equipmentFeet > -1 && equipmentFeet_Durability > 0)
            myStatus.characterAttributes.defenseBonus = myStatus.characterAttributes.defenseBonus +
                                                        cScript.equip_FeetCardLevels[equipmentFeet].itemAttributes.
                                                            defenseBonus;
        if (equipmentPants > -1 && equipmentPants_Durability > 0)
            myStatus.characterAttributes.defenseBonus = myStatus.characterAttributes.defenseBonus +
                                                        cScript.equip_PantsCardLevels[equipmentPants].itemAttributes.
                                                            defenseBonus;
        if (equipmentWeapon > -1 && equipmentWeapon_Durability > 0)
            myStatus.characterAttributes.defenseBonus = myStatus.characterAttributes.defenseBonus +
                                                        cScript.equip_WeaponCardLevels[equipmentWeapon].itemAttributes.
                                                            defenseBonus;
        if (equipmentBelt > -1 && equipmentBelt_Durability > 0)
            myStatus.characterAttributes.maxHealthBonus = myStatus.characterAttributes.maxHealthBonus +
                                                          cScript.equip_BeltCardLevels[equipmentBelt].itemAttributes.
                                                              maxHealthBonus;
        if (equipmentChest > -1 && equipmentChest_Durability > 0)
            myStatus.characterAttributes.maxHealthBonus = myStatus.characterAttributes.maxHealthBonus +
                                                          cScript.equip_ChestCardLevels[equipmentChest].itemAttributes.
                                                              maxHealthBonus;
        if (equipmentHands > -1 && equipmentHands_Durability > 0)
            myStatus.characterAttributes.maxHealthBonus = myStatus.characterAttributes.maxHealthBonus +
                                                          cScript.equip_HandsCardLevels[equipmentHands].itemAttributes.
                                                              maxHealthBonus;
        if (equipmentHead > -1 && equipmentHead_Durability > 0)
            myStatus.characterAttributes.maxHealthBonus = myStatus.characterAttributes.maxHealthBonus +
                                                          cScript.equip_HeadCardLevels[equipmentHead].itemAttributes.
                                                              maxHealthBonus;
        if (equipmentFeet > -1 && equipmentFeet_Durability > 0)
            myStatus.characterAttributes.maxHealthBonus = myStatus.characterAttributes.maxHealthBonus +
                                                          cScript.equip_FeetCardLevels[equipmentFeet].itemAttributes.
                                                              maxHealthBonus;
        if (equipmentPants > -1 && equipmentPants_Durability > 0)
            myStatus.characterAttributes.maxHealthBonus = myStatus.characterAttributes.maxHealthBonus +
                                                          cScript.equip_PantsCardLevels[equipmentPants].itemAttributes.
                                                              maxHealthBonus;
        if (equipmentWeapon > -1 && equipmentWeapon_Durability > 0)
            myStatus.characterAttributes.maxHealthBonus = myStatus.characterAttributes.maxHealthBonus +
                                                          cScript.equip_WeaponCardLevels[equipmentWeapon].itemAttributes.
                                                              maxHealthBonus;
        if (equipmentBelt > -1 && equipmentBelt_Durability > 0)
            myStatus.characterAttributes.maxManaBonus = myStatus.characterAttributes.maxManaBonus +
                                                        cScript.equip_BeltCardLevels[equipmentBelt].itemAttributes.
                                                            maxManaBonus;
        if (equipmentChest > -1 && equipmentChest_Durability > 0)
            myStatus.characterAttributes.maxManaBonus = myStatus.characterAttributes.maxManaBonus +
                                                        cScript.equip_ChestCardLevels[equipmentChest].itemAttributes.
                                                            maxManaBonus;
        if (equipmentHands > -1 && equipmentHands_Durability > 0)
            myStatus.characterAttributes.maxManaBonus = myStatus.characterAttributes.maxManaBonus +
                                                        cScript.equip_HandsCardLevels[equipmentHands].itemAttributes.
                                                            maxManaBonus;
        if (equipmentHead > -1 && equipmentHead_Durability > 0)
            myStatus.characterAttributes.maxManaBonus = myStatus.characterAttributes.maxManaBonus +
                                                        cScript.equip_HeadCardLevels[equipmentHead].itemAttributes.
                                                            maxManaBonus;
        if (equipmentFeet > -1 && equipmentFeet_Durability > 0)
            myStatus.characterAttributes.maxManaBonus = myStatus.characterAttributes.maxManaBonus +
                                                        cScript.equip_FeetCardLevels[equipmentFeet].itemAttributes.
                                                            maxManaBonus;
        if (equipmentPants > -1 && equipmentPants_Durability > 0)
            myStatus.characterAttributes.maxManaBonus = myStatus.characterAttributes.maxManaBonus +
                                                        cScript.equip_PantsCardLevels[equipmentPants].itemAttributes.
                                                            maxManaBonus;
        if (equipmentWeapon > -1 && equipmentWeapon_Durability > 0)
            myStatus.characterAttributes.maxManaBonus = myStatus.characterAttributes.maxManaBonus +
                                                        cScript.equip_WeaponCardLevels[equipmentWeapon].itemAttributes.
                                                            maxManaBonus;
        if (equipmentBelt > -1 && equipmentBelt_Durability > 0)
            myStatus.characterAttributes.evasionBonus = myStatus.characterAttributes.evasionBonus +
                                                        cScript.equip_BeltCardLevels[equipmentBelt].itemAttributes.
                                                            evasionBonus;
        if (equipmentChest > -1 && equipmentChest_Durability > 0)
            myStatus.characterAttributes.evasionBonus = myStatus.characterAttributes.evasionBonus +
                                                        cScript.equip_ChestCardLevels[equipmentChest].itemAttributes.
                                                            evasionBonus;
        if (equipmentHands > -1 && equipmentHands_Durability > 0)
            myStatus.characterAttributes.evasionBonus = myStatus.characterAttributes.evasionBonus +
                                                        cScript.equip_HandsCardLevels[equipmentHands].itemAttributes.
                                                            evasionBonus;
        if (equipmentHead > -1 && equipmentHead_Durability > 0)
            myStatus.characterAttributes.evasionBonus = myStatus.characterAttributes.evasionBonus +
                                                        cScript.equip_HeadCardLevels[equipmentHead].itemAttributes.
                                                            evasionBonus;
        if (equipmentFeet > -1 && equipmentFeet_Durability > 0)
            myStatus.characterAttributes.evasionBonus = myStatus.characterAttributes.evasionBonus +
                                                        cScript.equip_FeetCardLevels[equipmentFeet].itemAttributes.
                                                            evasionBonus;
        if (equipmentPants > -1 && equipmentPants_Durability > 0)
            myStatus.characterAttributes.evasionBonus = myStatus.characterAttributes.evasionBonus +
                                                        cScript.equip_PantsCardLevels[equipmentPants].itemAttributes.
                                                            evasionBonus;
        if (equipmentWeapon > -1 && equipmentWeapon_Durability > 0)
            myStatus.characterAttributes.evasionBonus = myStatus.characterAttributes.evasionBonus +
                                                        cScript.equip_WeaponCardLevels[equipmentWeapon].itemAttributes.
                                                            evasionBonus;
        if (equipmentBelt > -1 && equipmentBelt_Durability > 0)
            myStatus.characterAttributes.healthRegen = myStatus.characterAttributes.healthRegen +
                                                       cScript.equip_BeltCardLevels[equipmentBelt].itemAttributes.
                                                           healthRegen;
        if (equipmentChest > -1 && equipmentChest_Durability > 0)
            myStatus.characterAttributes.healthRegen = myStatus.characterAttributes.healthRegen +
                                                       cScript.equip_ChestCardLevels[equipmentChest].itemAttributes.
                                                           healthRegen;
        if (equipmentHands > -1 && equipmentHands_Durability > 0)
            myStatus.characterAttributes.healthRegen = myStatus.characterAttributes.healthRegen +
                                                       cScript.equip_HandsCardLevels[equipmentHands].itemAttributes.
                                                           healthRegen;
        if (equipmentHead > -1 && equipmentHead_Durability > 0)
            myStatus.characterAttributes.healthRegen = myStatus.characterAttributes.healthRegen +
                                                       cScript.equip_HeadCardLevels[equipmentHead].itemAttributes.
                                                           healthRegen;
        if (equipmentFeet > -1 && equipmentFeet_Durability > 0)
            myStatus.characterAttributes.healthRegen = myStatus.characterAttributes.healthRegen +
                                                       cScript.equip_FeetCardLevels[equipmentFeet].itemAttributes.
                                                           healthRegen;
        if (equipmentPants > -1 && equipmentPants_Durability > 0)
            myStatus.characterAttributes.healthRegen = myStatus.characterAttributes.healthRegen +
                                                       cScript.equip_PantsCardLevels[equipmentPants].itemAttributes.
                                                           healthRegen;
        if (equipmentWeapon > -1 && equipmentWeapon_Durability > 0)
            myStatus.characterAttributes.healthRegen = myStatus.characterAttributes.healthRegen +
                                                       cScript.equip_WeaponCardLevels[equipmentWeapon].itemAttributes.
                                                           healthRegen;
        if (equipmentBelt > -1 && equipmentBelt_Durability > 0)
            myStatus.characterAttributes.manaRegen = myStatus.characterAttributes.manaRegen +
                                                     cScript.equip_BeltCardLevels[equipmentBelt].itemAttributes.
                                                         manaRegen;
        if (equipmentChest > -1 && equipmentChest_Durability > 0)
            myStatus.characterAttributes.manaRegen = myStatus.characterAttributes.manaRegen +
                                                     cScript.equip_ChestCardLevels[equipmentChest].itemAttributes.
                                                         manaRegen;
        if (equipmentHands > -1 && equipmentHands_Durability > 0)
            myStatus.characterAttributes.manaRegen = myStatus.characterAttributes.manaRegen +
                                                     cScript.equip_HandsCardLevels[equipmentHands].itemAttributes.
                                                         manaRegen;
        if (equipmentHead > -1 && equipmentHead_Durability > 0)
            myStatus.characterAttributes.manaRegen = myStatus.characterAttributes.manaRegen +
                                                     cScript.equip_HeadCardLevels[equipmentHead].itemAttributes.
                                                         manaRegen;
        if (equipmentFeet > -1 && equipmentFeet_Durability > 0)
            myStatus.characterAttributes.manaRegen = myStatus.characterAttributes.manaRegen +
                                                     cScript.equip_FeetCardLevels[equipmentFeet].itemAttributes.
                                                         manaRegen;
        if (equipmentPants > -1 && equipmentPants_Durability > 0)
            myStatus.characterAttributes.manaRegen = myStatus.characterAttributes.manaRegen +
                                                     cScript.equip_PantsCardLevels[equipmentPants].itemAttributes.
                                                         manaRegen;
        if (equipmentWeapon > -1 && equipmentWeapon_Durability > 0)
            myStatus.characterAttributes.manaRegen = myStatus.characterAttributes.manaRegen +
                                                     cScript.equip_WeaponCardLevels[equipmentWeapon].itemAttributes.manaRegen;
        // Max health moves by the difference between the new and last bonus, and current health by
        // the same amount. Example: a last bonus of 5 and a new one of 8 turn maxHealth 100 and
        // health 50 into 103 and 53; removing that item later brings the bonus to 0 and takes 8
        // off both.
        if (myStatus.characterAttributes.maxHealthBonus != myStatus.last_characterAttributes.maxHealthBonus)
        {
            myStatus.maxHealth = myStatus.maxHealth + (myStatus.characterAttributes.maxHealthBonus -
                                                       myStatus.last_characterAttributes.maxHealthBonus);
            // Max health cannot drop below 1 here, however much bonus was lost.
            if (myStatus.maxHealth < 1)
                myStatus.maxHealth = 1;
            myStatus.setHealth(myStatus.health + myStatus.characterAttributes.maxHealthBonus -
                               myStatus.last_characterAttributes.maxHealthBonus);
            // Health is also floored at 1, so a negative delta from removed gear cannot take
            // health to 0 through this path.
            if (myStatus.health < 1)
                myStatus.setHealth(1);
        }
        if (myStatus.characterAttributes.maxManaBonus != myStatus.last_characterAttributes.maxManaBonus)
        {
            myStatus.maxMana = myStatus.maxMana + (myStatus.characterAttributes.maxManaBonus -
                                                   myStatus.last_characterAttributes.maxManaBonus);
            // Max mana below 1 is set to 0, so mana's floor is 0 where health's is 1; current mana
            // is shifted by the same delta, with no floor applied in this method.
            if (myStatus.maxMana < 1)
                myStatus.maxMana = 0;
            myStatus.setMana(myStatus.mana + (myStatus.characterAttributes.maxManaBonus -
                                              myStatus.last_characterAttributes.maxManaBonus));
        }
        // The snapshot from setClone(0) becomes the baseline for the next call's deltas; without
        // it, the same change would be applied again on every call.
        myStatus.last_characterAttributes = myStatus.characterAttributes.setClone(0);
    }
}
