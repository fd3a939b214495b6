/*
 * Runs the player's level-reveal, equipment-icon, blessing and trait-effect sequences as Boo.Lang
 * generator classes. Each Enumerator keeps its locals in fields and resumes from _state on every
 * MoveNext. In every routine the first call runs the default branch, Yield(n, value) stores the
 * next state and hands Unity a WaitForSeconds or a bool, and state 1 is the finished state that
 * only returns false. RevealNextAreaRoutine resets self.placeTokenArray and self.tokenIndex before
 * starting placeTile across an area, PlaceTileRoutine appends each revealed cell's token there,
 * and a second later RevealNextAreaRoutine walks that array to drop the tokens in, pausing at
 * bosses. The smaller routines wait, then trigger a shake, portal entry, equipment icon, blessing
 * or trait effect on the same playerScript.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class playerScript : MonoBehaviour
{
    /// <summary>
    /// Reveals map cell (x, y) and schedules its tile, and any token on it, to drop in after a
    /// delay that grows with the cell's distance from playerScript.playerPos.
    /// </summary>
    [System.Serializable]
    internal sealed class PlaceTileRoutine : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal int x;
        internal int y;
        internal playerScript self;
        public PlaceTileRoutine(int x, int y, playerScript self_)
        {
            this.x = x;
            this.y = y;
            self = self_;
        }

        /// <summary>
        /// Each enumeration gets a fresh Enumerator with its own copies of x, y and the self
        /// reference, so the generator object can be started more than once.
        /// </summary>
        public sealed override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(x, y, self);
        }

        [System.Serializable]
        internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            /// <summary>
            /// Axis distances to the player, kept in fields; the larger of the two sets both the
            /// token delay and the tile delay.
            /// </summary>
            internal int distanceX;
            internal int distanceY;
            internal int x;
            internal int y;
            internal playerScript self;
            public Enumerator(int x, int y, playerScript self_)
            {
                this.x = x;
                this.y = y;
                self = self_;
            }

            /// <summary>
            /// Runs one step per call; the switch picks up where the last Yield left off, and the
            /// first call lands in default.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    // States 2 and 3 differ only in which axis set the wait; both release the tile
                    // by setting doPlace on the placeTiles component added before the yield.
                    case 2:
                    case 3:
                        ((placeTiles)randomLvl.map[x, y].tileObj.GetComponent(typeof(placeTiles))).doPlace = true;
                        // YieldDefault(1) parks the enumerator in the finished state, so any later
                        // MoveNext returns false at case 1.
                        YieldDefault(1);
                        return false;
                    default:
                        // Truncated to int after Mathf.Abs, e.g. x = 7 with playerPos.x = 2.6
                        // gives 4.
                        distanceX = (int)Mathf.Abs(x - playerScript.playerPos.x);
                        distanceY = (int)Mathf.Abs(y - playerScript.playerPos.y);
                        // The reveal is recorded twice: on the cell, and in the flat row-major
                        // array at y * maxWidth + x, so with maxWidth 40 cell (3, 2) is slot 83;
                        // RevealNextAreaRoutine saves that flat array to PlayerPrefs.
                        randomLvl.map[x, y].isRevealed = true;
                        randomLvl.isRevealed[y * randomLvl.maxWidth + x] = true;
                        if (randomLvl.map[x, y].tokenObj)
                        {
                            // Appends to the shared token list; RevealNextAreaRoutine resets it to
                            // 40 empty slots with tokenIndex 0 before placing an area, and its
                            // walk stops at the first null, so entries must stay contiguous.
                            self.placeTokenArray[self.tokenIndex] = randomLvl.map[x, y].tokenObj;
                            self.tokenIndex = self.tokenIndex + 1;
                            // The item placement sound is attached once; a token that already has
                            // a placeItemAudio keeps its own clip.
                            if (randomLvl.map[x, y].tokenObj.GetComponent(typeof(placeItemAudio)) == null)
                            {
                                randomLvl.map[x, y].tokenObj.AddComponent(typeof(placeItemAudio));
                                ((placeItemAudio)randomLvl.map[x, y].tokenObj.GetComponent(typeof(placeItemAudio))).setAudio(self.defaultItemPlacedAudio);
                            }

                            // The token's placeTiles gets its delay directly here, while the
                            // tile's delay goes into the WaitForSeconds below.
                            randomLvl.map[x, y].tokenObj.AddComponent(typeof(placeTiles));
                            // Delay is 0.1 s per cell of the larger axis distance plus jitter:
                            // Random.Range(0, 10) returns 0..9, so (r - 5) * 0.01 spans
                            // -0.05..+0.04 s; a token 6 cells away waits 0.55..0.64 s. A tie takes
                            // the else branch, which gives the same base.
                            if (distanceX > distanceY) ((placeTiles)randomLvl.map[x, y].tokenObj.GetComponent(typeof(placeTiles))).setReadyForPlacement(0.1f * distanceX + (UnityEngine.Random.Range(0, 10) - 5) * 0.01f);
                            else ((placeTiles)randomLvl.map[x, y].tokenObj.GetComponent(typeof(placeTiles))).setReadyForPlacement(0.1f * distanceY + (UnityEngine.Random.Range(0, 10) - 5) * 0.01f);
                            // AI tokens are unlinked from the cell once queued; the GameObject
                            // stays in placeTokenArray for the later walk.
                            if (randomLvl.map[x, y].hasAI) randomLvl.map[x, y].tokenObj = null;
                        }

                        // Random.Range(0, 2) returns 0 or 1, so about half the tiles get the
                        // default tile sound, and only if they carry no placeItemAudio yet.
                        if (randomLvl.map[x, y].tileObj.GetComponent(typeof(placeItemAudio)) == null && UnityEngine.Random.Range(0, 2) == 0)
                        {
                            randomLvl.map[x, y].tileObj.AddComponent(typeof(placeItemAudio));
                            ((placeItemAudio)randomLvl.map[x, y].tileObj.GetComponent(typeof(placeItemAudio))).setAudio(self.defaultTilePlacedAudio);
                        }

                        // The tile's placeTiles gets no setReadyForPlacement call; it is released
                        // later through doPlace once the wait ends.
                        randomLvl.map[x, y].tileObj.AddComponent(typeof(placeTiles));
                        // The tile rolls its own jitter, independent of the token's, so a token
                        // and its tile can drop up to 0.09 s apart.
                        if (distanceX <= distanceY)
                        {
                            return Yield(3, new WaitForSeconds(0.1f * distanceY + (UnityEngine.Random.Range(0, 10) - 5) * 0.01f));
                        }

                        return Yield(2, new WaitForSeconds(0.1f * distanceX + (UnityEngine.Random.Range(0, 10) - 5) * 0.01f));
                }
            }
        }
    }
    /// <summary>
    /// Steps from (x, z) into the first unrevealed neighbour, reveals the whole room or corridor it
    /// belongs to plus bordering perimeter cells, then drops the collected tokens in, with banner,
    /// shake and pause for bosses and minibosses.
    /// </summary>
    [System.Serializable]
    internal sealed class RevealNextAreaRoutine : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal int x;
        internal int z;
        internal playerScript self;
        public RevealNextAreaRoutine(int x, int z, playerScript self_)
        {
            this.x = x;
            this.z = z;
            self = self_;
        }

        public sealed override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(x, z, self);
        }

        [System.Serializable]
        internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            /// <summary>
            /// i and j are fields, not locals, so the token walk can stop at a boss, yield, and
            /// continue from the same index on the next MoveNext.
            /// </summary>
            internal int i;
            internal int j;
            /// <summary>
            /// Last AI token reached in the walk, in array order; it is the target of the coward
            /// push.
            /// </summary>
            internal GameObject lastAiToken;
            /// <summary>
            /// Set once a boss or miniboss has been placed; it adds a final 3.5 s wait.
            /// </summary>
            internal bool bossAppeared;
            /// <summary>
            /// Counts Evil-allegiance AI tokens; more than two sets roomMobMoment.
            /// </summary>
            internal int evilCount;
            internal int x;
            internal int z;
            internal playerScript self;
            public Enumerator(int x, int z, playerScript self_)
            {
                this.x = x;
                this.z = z;
                self = self_;
            }

            public override bool MoveNext()
            {
                // bannerTime is cast to int when passed to setBanner, so the banner receives 1,
                // not 1.85.
                float bannerTime = 1.85f;
                // States: default picks and reveals the area, 2 starts the token walk after a 1 s
                // wait, 3 and 4 resume after a boss or miniboss pause, 5 ends after the closing
                // wait, and 1 is finished.
                switch (_state)
                {
                    case 1:
                        return false;
                    case 5:
                        YieldDefault(1);
                        return false;
                    // Counters are reset only here, after the reveal wait; break then falls
                    // through to the token loop below the switch, starting at index 0.
                    case 2:
                        lastAiToken = null;
                        bossAppeared = false;
                        evilCount = 0;
                        i = 0;
                        break;
                    // Boss (3) and miniboss (4) resume the same way: a shake 2.5 s later, effect
                    // and speech bubble, then the drop. i++ happens here because re-entering the
                    // for loop does not run its increment.
                    case 3:
                    case 4:
                        self.StartCoroutine_Auto(self.doBossShake(2.5f));
                        self.doBossEffect(self.placeTokenArray[i].transform);
                        bossAppeared = true;
                        ((charStatus)self.placeTokenArray[i].GetComponent(typeof(charStatus))).doSpeechBubble(6f);
                        lastAiToken = self.placeTokenArray[i];
                        // Boss tokens get doPlacement here rather than at the bottom of the loop,
                        // because the yield cut their iteration short.
                        self.StartCoroutine_Auto(((placeTiles)self.placeTokenArray[i].GetComponent(typeof(placeTiles))).doPlacement());
                        i++;
                        break;
                    default:
                        // Neighbour order is left, right, z-1, z+1; the first cell that is neither
                        // perimeter nor revealed becomes the new (x, z). If all four fail, the
                        // routine ends without revealing anything.
                        if (!randomLvl.map[x - 1, z].isPerimeter && !randomLvl.map[x - 1, z].isRevealed) --x;
                        else if (!randomLvl.map[x + 1, z].isPerimeter && !randomLvl.map[x + 1, z].isRevealed) ++x;
                        else if (!randomLvl.map[x, z - 1].isPerimeter && !randomLvl.map[x, z - 1].isRevealed) --z;
                        else if (!randomLvl.map[x, z + 1].isPerimeter && !randomLvl.map[x, z + 1].isRevealed) ++z;
                        else
                        {
                            return false;
                        }

                        i = default(int);
                        j = default(int);
                        // Only room or corridor cells lead to an area reveal; any other cell
                        // finishes the routine here.
                        if (!randomLvl.map[x, z].isRoom && !randomLvl.map[x, z].isCorridor)
                        {
                            YieldDefault(1);
                            return false;
                        }

                        // After the level-destroy step, entering a room records its RoomID in
                        // destroyRoomID; corridors leave it unchanged.
                        if (self.doneDestroyLevel && randomLvl.map[x, z].isRoom) self.destroyRoomID = randomLvl.map[x, z].RoomID;
                        // Fresh buffer for this area's tokens; PlaceTileRoutine writes into it
                        // through tokenIndex, and it has room for 40.
                        self.placeTokenArray = new GameObject[40];
                        self.tokenIndex = 0;
                        i = 0;
                        // Full map scan: every cell sharing the target's CorridorID (when the
                        // target is a corridor) or RoomID (when it is a room) is placed; && binds
                        // tighter than ||, so the two tests never mix.
                        while (i < randomLvl.maxWidth)
                        {
                            j = 0;
                            for (; j < randomLvl.maxHeight; j++) if (randomLvl.map[x, z].isCorridor && randomLvl.map[i, j].CorridorID == randomLvl.map[x, z].CorridorID || randomLvl.map[x, z].isRoom && randomLvl.map[i, j].RoomID == randomLvl.map[x, z].RoomID)
                                {
                                    self.StartCoroutine_Auto(self.placeTile(i, j));
                                    // Each member cell also places any of its eight neighbours
                                    // that are perimeter and still unrevealed, framing the area
                                    // with its border.
                                    if (randomLvl.map[i - 1, j].isPerimeter && !randomLvl.map[i - 1, j].isRevealed) self.StartCoroutine_Auto(self.placeTile(i - 1, j));
                                    if (randomLvl.map[i + 1, j].isPerimeter && !randomLvl.map[i + 1, j].isRevealed) self.StartCoroutine_Auto(self.placeTile(i + 1, j));
                                    if (randomLvl.map[i, j - 1].isPerimeter && !randomLvl.map[i, j - 1].isRevealed) self.StartCoroutine_Auto(self.placeTile(i, j - 1));
                                    if (randomLvl.map[i, j + 1].isPerimeter && !randomLvl.map[i, j + 1].isRevealed) self.StartCoroutine_Auto(self.placeTile(i, j + 1));
                                    if (randomLvl.map[i - 1, j - 1].isPerimeter && !randomLvl.map[i - 1, j - 1].isRevealed) self.StartCoroutine_Auto(self.placeTile(i - 1, j - 1));
                                    if (randomLvl.map[i + 1, j + 1].isPerimeter && !randomLvl.map[i + 1, j + 1].isRevealed) self.StartCoroutine_Auto(self.placeTile(i + 1, j + 1));
                                    if (randomLvl.map[i + 1, j - 1].isPerimeter && !randomLvl.map[i + 1, j - 1].isRevealed) self.StartCoroutine_Auto(self.placeTile(i + 1, j - 1));
                                    if (randomLvl.map[i - 1, j + 1].isPerimeter && !randomLvl.map[i - 1, j + 1].isRevealed) self.StartCoroutine_Auto(self.placeTile(i - 1, j + 1));
                                }

                            i++;
                        }

                        // The flat reveal array is saved through PlayerPrefsX unless the isCredits
                        // key exists, so a credits run leaves the saved reveal state untouched.
                        if (!PlayerPrefs.HasKey("isCredits")) PlayerPrefsX.SetBoolArray("isRevealed", randomLvl.isRevealed);
                        // The token walk starts 1 s after the tiles were scheduled.
                        return Yield(2, new WaitForSeconds(1f));
                }

                // Walks tokens in insertion order and stops at the first empty slot or at the end
                // of the array.
                for (; i < self.placeTokenArray.Length && self.placeTokenArray[i] != null; i++)
                {
                    // Only tokens with an AIbase affect evilCount, the boss checks and
                    // lastAiToken; all others just get doPlacement.
                    if (self.placeTokenArray[i].GetComponent(typeof(AIbase)) != null)
                    {
                        // Counted before the boss check, so a boss is counted once even though the
                        // loop yields at it.
                        if (((charStatus)self.placeTokenArray[i].GetComponent(typeof(charStatus))).allegiance == AllegianceType.Evil) evilCount++;
                        // A boss defers its own drop: its placeTiles delay becomes 2.5 s,
                        // playBossFight and the boss banner start, and the walk pauses 2.5 s
                        // before resuming in state 3.
                        if (((AIbase)self.placeTokenArray[i].GetComponent(typeof(AIbase))).isBoss)
                        {
                            ((placeTiles)self.placeTokenArray[i].GetComponent(typeof(placeTiles))).setReadyForPlacement(2.5f);
                            self.StartCoroutine_Auto(self.playBossFight());
                            self.StartCoroutine_Auto(self.setBanner(self.lootScript.bossBannerGUI, (int)bannerTime));
                            return Yield(3, new WaitForSeconds(2.5f));
                        }

                        // The miniboss path differs only in its banner and state 4; a token
                        // flagged as both is handled as a boss because that check returns first.
                        if (((AIbase)self.placeTokenArray[i].GetComponent(typeof(AIbase))).isMiniboss)
                        {
                            ((placeTiles)self.placeTokenArray[i].GetComponent(typeof(placeTiles))).setReadyForPlacement(2.5f);
                            self.StartCoroutine_Auto(self.playBossFight());
                            self.StartCoroutine_Auto(self.setBanner(self.lootScript.miniBossBannerGUI, (int)bannerTime));
                            return Yield(4, new WaitForSeconds(2.5f));
                        }

                        // Ordinary AI token; overwritten each time, so the last one in array order
                        // is kept.
                        lastAiToken = self.placeTokenArray[i];
                    }

                    // Every token that is not a boss or miniboss, AI or not, starts its drop with
                    // the delay set in PlaceTileRoutine.
                    self.StartCoroutine_Auto(((placeTiles)self.placeTokenArray[i].GetComponent(typeof(placeTiles))).doPlacement());
                }

                // Reset first, so an area with fewer Evil tokens clears the flag; three Evil
                // tokens give true, two give false.
                self.roomMobMoment = false;
                if (evilCount > 2) self.roomMobMoment = true;
                // With negTrait 1 and at least one AI token placed, the trait fires against
                // lastAiToken, which may be a boss set in state 3 or 4.
                if (self.negTrait == 1 && lastAiToken)
                {
                    self.negativeTraitHit();
                    self.doCowardPush(lastAiToken);
                    self.myStatus.doSpeechBubble("trait_coward");
                }

                // Holds an extra 3.5 s after a boss or miniboss before the routine finishes.
                if (bossAppeared)
                {
                    return Yield(5, new WaitForSeconds(3.5f));
                }

                YieldDefault(1);
                return false;
            }
        }
    }
    /// <summary>
    /// Waits t seconds, then starts the userInterface shake with argument 2; RevealNextAreaRoutine
    /// passes 2.5, so the shake begins 2.5 s after a boss token is released.
    /// </summary>
    [System.Serializable]
    internal sealed class BossShakeRoutine : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal float t;
        internal playerScript self;
        public BossShakeRoutine(float t, playerScript self_)
        {
            this.t = t;
            self = self_;
        }

        public sealed override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(t, self);
        }

        [System.Serializable]
        internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal float t;
            internal playerScript self;
            public Enumerator(float t, playerScript self_)
            {
                this.t = t;
                self = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        self.StartCoroutine_Auto(((userInterface)self.GetComponent(typeof(userInterface))).doShake(2));
                        YieldDefault(1);
                        return false;
                    default:
                        return Yield(2, new WaitForSeconds(t));
                }
            }
        }
    }
    /// <summary>
    /// Defers onEnterPortal by delay seconds; the coroutine it starts runs on its own, and this
    /// routine finishes right after starting it.
    /// </summary>
    [System.Serializable]
    internal sealed class EnterPortalDelayRoutine : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal float delay;
        internal playerScript self;
        public EnterPortalDelayRoutine(float delay, playerScript self_)
        {
            this.delay = delay;
            self = self_;
        }

        public sealed override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(delay, self);
        }

        [System.Serializable]
        internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal float delay;
            internal playerScript self;
            public Enumerator(float delay, playerScript self_)
            {
                this.delay = delay;
                self = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        self.StartCoroutine_Auto(self.onEnterPortal());
                        YieldDefault(1);
                        return false;
                    default:
                        return Yield(2, new WaitForSeconds(delay));
                }
            }
        }
    }
    /// <summary>
    /// Shows an armour icon for tmpCard on the setup script's lastAiCard 1.25 s after starting,
    /// marked broken when that slot's durability is below 1, with a hit or break sound.
    /// </summary>
    [System.Serializable]
    internal sealed class EquipIconRoutine : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal cardInfo tmpCard;
        internal playerScript self;
        public EquipIconRoutine(cardInfo tmpCard, playerScript self_)
        {
            this.tmpCard = tmpCard;
            self = self_;
        }

        public sealed override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(tmpCard, self);
        }

        [System.Serializable]
        internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal GameObject icon;
            internal int durability;
            internal GameObject brokenIcon;
            internal cardInfo tmpCard;
            internal playerScript self;
            public Enumerator(cardInfo tmpCard, playerScript self_)
            {
                this.tmpCard = tmpCard;
                self = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 3:
                        self.PlaySoundInterface(self.armorIconBrokenAudio);
                        YieldDefault(1);
                        return false;
                    case 2:
                        // Spawned far off-screen and moved into view only when it is parented to
                        // the card below.
                        icon = (GameObject)UnityEngine.Object.Instantiate(self.equipIconPrefab, new Vector3(-1000, -1000, -1000), self.equipIconPrefab.transform.rotation);
                        // Card types outside the six armour slots keep the prefab's sprite and
                        // this 100, so they never show as broken.
                        durability = 100;
                        // Each armour type loads its sprite from Resources and reads the player's
                        // current durability for that slot.
                        if (tmpCard.cardType == cardType.Armor_Belt)
                        {
                            ((SpriteRenderer)icon.GetComponent(typeof(SpriteRenderer))).sprite = Resources.Load("src/GUI/armorIcon_belt", typeof(Sprite)) as Sprite;
                            durability = self.equipmentBelt_Durability;
                        }
                        else if (tmpCard.cardType == cardType.Armor_Chest)
                        {
                            ((SpriteRenderer)icon.GetComponent(typeof(SpriteRenderer))).sprite = Resources.Load("src/GUI/armorIcon_chest", typeof(Sprite)) as Sprite;
                            durability = self.equipmentChest_Durability;
                        }
                        else if (tmpCard.cardType == cardType.Armor_Feet)
                        {
                            ((SpriteRenderer)icon.GetComponent(typeof(SpriteRenderer))).sprite = Resources.Load("src/GUI/armorIcon_feet", typeof(Sprite)) as Sprite;
                            durability = self.equipmentFeet_Durability;
                        }
                        else if (tmpCard.cardType == cardType.Armor_Hands)
                        {
                            ((SpriteRenderer)icon.GetComponent(typeof(SpriteRenderer))).sprite = Resources.Load("src/GUI/armorIcon_hands", typeof(Sprite)) as Sprite;
                            durability = self.equipmentHands_Durability;
                        }
                        else if (tmpCard.cardType == cardType.Armor_Head)
                        {
                            ((SpriteRenderer)icon.GetComponent(typeof(SpriteRenderer))).sprite = Resources.Load("src/GUI/armorIcon_head", typeof(Sprite)) as Sprite;
                            durability = self.equipmentHead_Durability;
                        }
                        else if (tmpCard.cardType == cardType.Armor_Pants)
                        {
                            ((SpriteRenderer)icon.GetComponent(typeof(SpriteRenderer))).sprite = Resources.Load("src/GUI/armorIcon_pants", typeof(Sprite)) as Sprite;
                            durability = self.equipmentPants_Durability;
                        }

                        // Durability 0 or below stacks the broken overlay as a child of the icon
                        // at local z -0.1.
                        if (durability < 1)
                        {
                            brokenIcon = (GameObject)UnityEngine.Object.Instantiate(self.equipIconPrefab, new Vector3(-1000, -1000, -1000), self.equipIconPrefab.transform.rotation);
                            ((SpriteRenderer)brokenIcon.GetComponent(typeof(SpriteRenderer))).sprite = Resources.Load("src/GUI/armorIcon_broken", typeof(Sprite)) as Sprite;
                            brokenIcon.transform.parent = icon.transform;
                            brokenIcon.transform.localPosition = new Vector3(0, 0, -0.1f);
                        }

                        // AIcard.equipIcon is replaced only when the card already holds an icon;
                        // otherwise the reference stays unset, though the icon is still parented
                        // below.
                        if (self.setupScript.lastAiCard && self.setupScript.lastAiCard.GetComponent(typeof(AIcard)) && ((AIcard)self.setupScript.lastAiCard.GetComponent(typeof(AIcard))).equipIcon) ((AIcard)self.setupScript.lastAiCard.GetComponent(typeof(AIcard))).equipIcon = icon;
                        // lastAiCard is used directly as the parent Transform; the icon sits at
                        // local (160, -250, -0.5) on it.
                        icon.transform.parent = self.setupScript.lastAiCard;
                        icon.transform.localPosition = new Vector3(160, -250, -0.5f);
                        // Pops in from zero scale over 0.5 s with an elastic overshoot.
                        iTween.ScaleFrom(icon, new Boo.Lang.Hash { { "time", 0.5f }, { "scale", new Vector3(0, 0, 0) }, { "easetype", "easeOutElastic" } });
                        // Intact armour plays the hit sound right away, if one is assigned, and
                        // finishes.
                        if (durability >= 1)
                        {
                            if (self.armorIconHitAudio) self.PlaySoundInterface(self.armorIconHitAudio);
                            YieldDefault(1);
                            return false;
                        }

                        // Broken armour waits 0.25 s, half-way into the pop-in, then plays the
                        // break sound in state 3; with no break clip the routine just ends.
                        if (self.armorIconBrokenAudio)
                        {
                            return Yield(3, new WaitForSeconds(0.25f));
                        }

                        YieldDefault(1);
                        return false;
                    default:
                        // The first call only waits 1.25 s; all icon work happens in state 2.
                        return Yield(2, new WaitForSeconds(1.25f));
                }
            }
        }
    }
    /// <summary>
    /// Restores all seven equipment durabilities to 100 and saves them, then blesses the three
    /// skill cards one at a time at 0.5 s intervals before granting the blessing status, about 2.5
    /// s in all.
    /// </summary>
    [System.Serializable]
    internal sealed class BlessingRoutine : Boo.Lang.GenericGenerator<WaitForSeconds>
    {
        internal playerScript self;
        public BlessingRoutine(playerScript self_)
        {
            self = self_;
        }

        public sealed override IEnumerator<WaitForSeconds> GetEnumerator()
        {
            return new Enumerator(self);
        }

        [System.Serializable]
        internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<WaitForSeconds>, IEnumerator
        {
            internal playerScript self;
            public Enumerator(playerScript self_)
            {
                self = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // Each card pulses from 0.56 scale, is blessed, and its new durability is
                        // saved: card 0 under skill1_durability, card 1 under skill2, card 2 under
                        // skill3.
                        iTween.ScaleFrom(((userInterface)self.GetComponent(typeof(userInterface))).card[0].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
                        ((cardScript)self.GetComponent(typeof(cardScript))).uiCard[0].blessCard();
                        PlayerPrefs.SetInt("skill1_durability", ((cardScript)self.GetComponent(typeof(cardScript))).uiCard[0].card.durability);
                        return Yield(3, new WaitForSeconds(0.5f));
                    case 3:
                        iTween.ScaleFrom(((userInterface)self.GetComponent(typeof(userInterface))).card[1].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
                        ((cardScript)self.GetComponent(typeof(cardScript))).uiCard[1].blessCard();
                        PlayerPrefs.SetInt("skill2_durability", ((cardScript)self.GetComponent(typeof(cardScript))).uiCard[1].card.durability);
                        return Yield(4, new WaitForSeconds(0.5f));
                    case 4:
                        iTween.ScaleFrom(((userInterface)self.GetComponent(typeof(userInterface))).card[2].obj, new Vector3(0.56f, 0.56f, 0.56f), 0.5f);
                        ((cardScript)self.GetComponent(typeof(cardScript))).uiCard[2].blessCard();
                        PlayerPrefs.SetInt("skill3_durability", ((cardScript)self.GetComponent(typeof(cardScript))).uiCard[2].card.durability);
                        return Yield(5, new WaitForSeconds(0.5f));
                    case 5:
                        // getBlessing runs only after all three cards are done, about 2.5 s after
                        // the start.
                        self.myStatus.getBlessing();
                        YieldDefault(1);
                        return false;
                    default:
                        ((userInterface)self.GetComponent(typeof(userInterface))).resetNoCardsSelected();
                        self.shineHolyLight(self.playerToken.transform);
                        // Durabilities are reset before any card animation, so the armour values
                        // are restored even if the sequence stops early.
                        self.equipmentBelt_Durability = 100;
                        self.equipmentChest_Durability = 100;
                        self.equipmentHands_Durability = 100;
                        self.equipmentHead_Durability = 100;
                        self.equipmentFeet_Durability = 100;
                        self.equipmentPants_Durability = 100;
                        self.equipmentWeapon_Durability = 100;
                        // Each slot is written to its own durability key so the restored values
                        // persist.
                        PlayerPrefs.SetInt("belt_durability", self.equipmentBelt_Durability);
                        PlayerPrefs.SetInt("chest_durability", self.equipmentChest_Durability);
                        PlayerPrefs.SetInt("hands_durability", self.equipmentHands_Durability);
                        PlayerPrefs.SetInt("head_durability", self.equipmentHead_Durability);
                        PlayerPrefs.SetInt("feet_durability", self.equipmentFeet_Durability);
                        PlayerPrefs.SetInt("pants_durability", self.equipmentPants_Durability);
                        PlayerPrefs.SetInt("weapon_durability", self.equipmentWeapon_Durability);
                        return Yield(2, new WaitForSeconds(1f));
                }
            }
        }
    }
    /// <summary>
    /// Yields the bool from checkTutorial("tutorial_traits") once, then spawns positiveTraitFX at
    /// go, parented so it follows go.
    /// </summary>
    [System.Serializable]
    internal sealed class PositiveTraitRoutine : Boo.Lang.GenericGenerator<bool>
    {
        internal GameObject go;
        internal playerScript self;
        public PositiveTraitRoutine(GameObject go, playerScript self_)
        {
            this.go = go;
            self = self_;
        }

        public sealed override IEnumerator<bool> GetEnumerator()
        {
            return new Enumerator(go, self);
        }

        [System.Serializable]
        internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<bool>, IEnumerator
        {
            internal GameObject fx;
            internal GameObject go;
            internal playerScript self;
            public Enumerator(GameObject go, playerScript self_)
            {
                this.go = go;
                self = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        fx = (GameObject)UnityEngine.Object.Instantiate(self.positiveTraitFX, go.transform.position, self.positiveTraitFX.transform.rotation);
                        fx.transform.parent = go.transform;
                        // Timed destroy: the effect is removed 4 s after it appears.
                        Destroy(fx, 4);
                        YieldDefault(1);
                        return false;
                    default:
                        // checkTutorial runs on the first MoveNext; its bool is yielded as-is,
                        // which a Unity coroutine treats as a one-frame wait.
                        return Yield(2, self.checkTutorial("tutorial_traits"));
                }
            }
        }
    }
    /// <summary>
    /// Same sequence as PositiveTraitRoutine, but spawns negativeTraitFX.
    /// </summary>
    [System.Serializable]
    internal sealed class NegativeTraitRoutine : Boo.Lang.GenericGenerator<bool>
    {
        internal GameObject go;
        internal playerScript self;
        public NegativeTraitRoutine(GameObject go, playerScript self_)
        {
            this.go = go;
            self = self_;
        }

        public sealed override IEnumerator<bool> GetEnumerator()
        {
            return new Enumerator(go, self);
        }

        [System.Serializable]
        internal sealed class Enumerator : Boo.Lang.GenericGeneratorEnumerator<bool>, IEnumerator
        {
            internal GameObject fx;
            internal GameObject go;
            internal playerScript self;
            public Enumerator(GameObject go, playerScript self_)
            {
                this.go = go;
                self = self_;
            }

            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        fx = (GameObject)UnityEngine.Object.Instantiate(self.negativeTraitFX, go.transform.position, self.negativeTraitFX.transform.rotation);
                        fx.transform.parent = go.transform;
                        Destroy(fx, 4);
                        YieldDefault(1);
                        return false;
                    default:
                        return Yield(2, self.checkTutorial("tutorial_traits"));
                }
            }
        }
    }
}
