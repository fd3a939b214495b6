// The level's game data as the engine's inspector held it: the card library (cardScript), the
// enemies with their skills, and a template for every level the game reaches (setupLvl).
using System;
using UnityEngine;

public static partial class Scenes
{
	static cardInfo Card(string title, string art, cardType type, skillType skill, int mana, Action<cardInfo> set = null)
	{
		cardInfo c = new cardInfo { title = title, infoTitle = title, subTitle = "", art = art, description = "", cardType = type, skillType = skill, mana = mana };
		c.itemAttributes = new itemAttribute();
		c.areaOfEffect = new aoe();
		c.spawnTrap = new trap();
		// With no callback the card keeps only the values given here, as the blank faces and token
		// info cards do.
		if (set != null) set(c);
		return c;
	}

	// Five levels of each card, numbered as cardInfo.setNewLevelCard numbers them (card*5 + level-1).
	static cardInfo[] Levels(cardInfo[] cards)
	{
		// Each input card yields five entries, so the sixteen skill cards give 80 and each
		// single-card equipment array gives 5.
		cardInfo[] levels = new cardInfo[cards.Length * 5];
		// For i = 7, i / 5 = 1 and i % 5 + 1 = 3, so entry 7 is card 1 at level 3, matching card*5
		// + level-1 = 1*5 + 2.
		for (int i = 0; i < levels.Length; i++) levels[i] = cards[i / 5].setNewLevelCard(i % 5 + 1, i / 5);
		return levels;
	}

	static cardInfo Loot(string title, string art, int kind)
	{
		// Loot costs no mana and is typed Potion; the kind number is carried in the card's level
		// field.
		return Card(title, art, cardType.Loot, skillType.Potion, 0, c => c.level = kind);
	}

	static cardInfo[] Traits(cardType type, params string[] titles)
	{
		// The art name is "c_" plus the lower-cased title with spaces kept, so "NIMBLE" becomes
		// "c_nimble" and "AIR BREATHER" becomes "c_air breather".
		return Array.ConvertAll(titles, t => Card(t, "c_" + t.ToLowerInvariant(), type, skillType.Potion, 0));
	}

	/// <summary>
	/// Fills the card library, the enemy and special tokens and the 23 level templates into the
	/// three components that LevelScene has just put on "Code". It runs last there, after the tile
	/// resources that the templates name are registered.
	/// </summary>
	static void LevelData(setupLvl setup, playerScript ps, cardScript cs)
	{
		// These effect graphics are made once and shared: fire is used by both FIREBALL and STOMP.
		GameObject fire = Thing("AoE_Fire", 0, "TagSpawn"), blood = Thing("AoE_Blood", 0, "TagSpawn"), gas = Thing("AoE_Gas", 0, "TagSpawn");
		GameObject trapGraphic = Thing("trapGraphic", 0, "TagSpawn"), blinkFX = Thing("blinkFX");
		// The ally is Good but has a skill, so Token still gives it an AIbase.
		GameObject ally = Token("skeletonAlly", 6, 0, AllegianceType.Good, Skill(aiSkillType.Primary, 0));

		// ---- the player's skills: level 1 of cards 0, 1 and 2 are the starting hand ----
		cs.skillCards = new[] {
			Card("SLASH", "s_slash", cardType.Skill, skillType.Melee, 0, c => c.directDamage = 3),
			Card("ARROW", "s_arrow", cardType.Skill, skillType.Range, 2, c => c.directDamage = 2),
			Card("HEALING POTION", "s_potion", cardType.Skill, skillType.Potion, 0, c => c.healSelf = 5),
			Card("FIREBALL", "s_fireball", cardType.Skill, skillType.Magic, 6, c => { c.directDamage = 3; c.conditionBurning = 2; c.areaOfEffect.burstSize = 1; c.areaOfEffect.directDamage = 1; c.areaOfEffect.effectGraphic = fire; }),
			Card("POISON DART", "s_dart", cardType.Skill, skillType.Range, 2, c => { c.directDamage = 1; c.conditionPoison = 3; }),
			Card("SHIELD", "s_shield", cardType.Skill, skillType.Potion, 3, c => c.conditionBlocking = 2),
			Card("BLINK", "s_blink", cardType.Skill, skillType.Magic, 4, c => { c.teleport = teleportWhereType.TargetTile; c.skillParticleEffect = blinkFX; }),
			Card("SHOVE", "s_shove", cardType.Skill, skillType.Melee, 2, c => { c.directDamage = 1; c.push = 2; }),
			Card("GRAPPLE", "s_grapple", cardType.Skill, skillType.Range, 3, c => c.pull = 2),
			Card("CHARM", "s_charm", cardType.Skill, skillType.Magic, 8, c => c.convertEnemy = 3),
			Card("RAISE DEAD", "s_raise", cardType.Skill, skillType.Magic, 8, c => c.spawnAlly = ally),
			Card("STUNNING BLOW", "s_stun", cardType.Skill, skillType.Melee, 3, c => { c.directDamage = 2; c.conditionStun = 1; c.skipTurn = 2; }),
			Card("BEAR TRAP", "s_trap", cardType.Skill, skillType.Range, 3, c => { c.spawnTrap.graphic = trapGraphic; c.spawnTrap.directDamage = 3; c.spawnTrap.noMoves = 2; c.spawnTrap.expiration = 5; }),
			Card("BLOODLETTING", "s_blood", cardType.Skill, skillType.Magic, 5, c => { c.areaOfEffect.burstSize = 1; c.areaOfEffect.directDamage = 2; c.areaOfEffect.conditionBleeding = 2; c.areaOfEffect.effectGraphic = blood; }),
			Card("BATTLE FOCUS", "s_focus", cardType.Skill, skillType.Potion, 2, c => { c.conditionCombatAdvantage = 2; c.extraMoves = 1; }),
			Card("SLEEP", "s_sleep", cardType.Skill, skillType.Magic, 4, c => c.noMoves = 2) };
		// Built from the finished skillCards array, so adding a card there adds five level entries
		// here without other changes.
		cs.skillCardLevels = Levels(cs.skillCards);
		// In the Levels numbering, 0, 5 and 10 are card*5 + 0 for cards 0, 1 and 2, which is level
		// 1 of each.
		cs.playerStartingSkills = new[] { 0, 5, 10 };
		// An empty array rather than null, so nothing starts unlocked.
		cs.unlockedDeck = new int[0];

		// ---- equipment, one card a slot ----
		cs.equip_BeltCards = new[] { Card("LEATHER BELT", "a_belt", cardType.Armor_Belt, skillType.Melee, 0, c => c.itemAttributes.maxHealthBonus = 2) };
		cs.equip_ChestCards = new[] { Card("CHAINMAIL", "a_chest", cardType.Armor_Chest, skillType.Melee, 0, c => c.itemAttributes.defenseBonus = 1) };
		cs.equip_FeetCards = new[] { Card("BOOTS", "a_feet", cardType.Armor_Feet, skillType.Melee, 0, c => c.itemAttributes.evasionBonus = 1) };
		cs.equip_HandsCards = new[] { Card("GAUNTLETS", "a_hands", cardType.Armor_Hands, skillType.Melee, 0, c => c.itemAttributes.attackBonus = 1) };
		cs.equip_HeadCards = new[] { Card("HELMET", "a_head", cardType.Armor_Head, skillType.Melee, 0, c => c.itemAttributes.defenseBonus = 1) };
		cs.equip_PantsCards = new[] { Card("GREAVES", "a_pants", cardType.Armor_Pants, skillType.Melee, 0, c => c.itemAttributes.maxManaBonus = 2) };
		cs.equip_WeaponCards = new[] { Card("SWORD", "w_sword", cardType.Weapon, skillType.Melee, 0, c => { c.directDamage = 1; c.itemAttributes.attackBonus = 1; }) };
		// Each slot has one card, so each of these level arrays holds exactly five entries,
		// indexes 0 to 4.
		cs.equip_BeltCardLevels = Levels(cs.equip_BeltCards);
		cs.equip_ChestCardLevels = Levels(cs.equip_ChestCards);
		cs.equip_FeetCardLevels = Levels(cs.equip_FeetCards);
		cs.equip_HandsCardLevels = Levels(cs.equip_HandsCards);
		cs.equip_HeadCardLevels = Levels(cs.equip_HeadCards);
		cs.equip_PantsCardLevels = Levels(cs.equip_PantsCards);
		cs.equip_WeaponCardLevels = Levels(cs.equip_WeaponCards);

		// ---- loot (its level is its kind: 1 gold, 2 health, 3 mana, 4 burn, 5 gem) and traits ----
		cs.lootCards = new[] { Loot("GOLD", "l_gold", 1), Loot("HEALTH", "l_health", 2), Loot("MANA", "l_mana", 3), Loot("BURN", "l_burn", 4) };
		// The gem has its own one-element array, apart from lootCards, with kind 5.
		cs.gemCard = new[] { Loot("GEM", "l_gem", 5) };
		// Eleven names, the same count as PositiveTraits in the menu scene.
		cs.characterBonusCards = Traits(cardType.CharacterBonus, "AIR BREATHER", "EAGLE EYE", "NIMBLE", "SCHOLAR", "GREEDY", "TOUGH",
			"SOUL EATER", "SWIFT", "STURDY", "SWORDSMAN", "CAREFUL");
		// Six names, the same count as NegativeTraits in the menu scene.
		cs.characterFlawCards = Traits(cardType.CharacterFlaw, "RUDE", "COWARD", "DISORGANIZED", "HYPOCHONDRIAC", "LAZY", "CLUMSY");

		// ---- the enemies' skills and the enemies ----
		GameObject minion = Token("skeletonMinion", 5, 0, AllegianceType.Evil, Skill(aiSkillType.Primary, 0));
		// The minion above must already exist, because RAISE SKELETON stores it. Read against this
		// order, the skill indexes below fall within 0 to 8; for example, the spider's 1 is SPIT
		// and the ogre's 7 is STOMP.
		cs.enemySkillCards = new[] {
			Card("BITE", "e_bite", cardType.Skill, skillType.Melee, 0, c => c.directDamage = 2),
			Card("SPIT", "e_spit", cardType.Skill, skillType.Range, 0, c => { c.directDamage = 1; c.conditionPoison = 2; }),
			Card("BONE ARROW", "e_arrow", cardType.Skill, skillType.Range, 0, c => c.directDamage = 2),
			Card("DARK BOLT", "e_bolt", cardType.Skill, skillType.Magic, 3, c => { c.directDamage = 2; c.conditionBurning = 1; }),
			Card("RAISE SKELETON", "e_raise", cardType.Skill, skillType.Magic, 5, c => c.spawnEnemy = minion),
			Card("POISON GAS", "e_gas", cardType.Skill, skillType.Magic, 0, c => { c.areaOfEffect.burstSize = 1; c.areaOfEffect.directDamage = 1; c.areaOfEffect.conditionPoison = 2; c.areaOfEffect.effectGraphic = gas; }),
			Card("SLAM", "e_slam", cardType.Skill, skillType.Melee, 0, c => { c.directDamage = 4; c.conditionStun = 1; c.cameraShake = cameraShakeSize.Medium; }),
			Card("STOMP", "e_stomp", cardType.Skill, skillType.Potion, 4, c => { c.areaOfEffect.burstSize = 1; c.areaOfEffect.excludeBurstCenter = true; c.areaOfEffect.onGoodOnly = true; c.areaOfEffect.directDamage = 2; c.areaOfEffect.effectGraphic = fire; }),
			Card("ROAR", "e_roar", cardType.Skill, skillType.Potion, 4, c => { c.healSelf = 3; c.conditionCombatAdvantage = 2; }) };
		// The numbers after the name are maximum health and then maximum mana, so the goblin has 8
		// and 10.
		GameObject goblin = Token("goblin", 8, 10, AllegianceType.Evil, Skill(aiSkillType.Primary, 0));
		GameObject spider = Token("spider", 6, 10, AllegianceType.Evil, Skill(aiSkillType.Primary, 0), Skill(aiSkillType.Secondary, 1));
		GameObject skeleton = Token("skeleton", 10, 10, AllegianceType.Evil, Skill(aiSkillType.Primary, 0), Skill(aiSkillType.Secondary, 2));
		GameObject cultist = Token("cultist", 8, 20, AllegianceType.Evil, Skill(aiSkillType.Primary, 3), Skill(aiSkillType.Tertiary, 4));
		GameObject rat = Token("rat", 4, 0, AllegianceType.Swedish, Skill(aiSkillType.Primary, 0));
		GameObject chief = Token("orcChief", 20, 20, AllegianceType.Evil, Skill(aiSkillType.Primary, 6), Skill(aiSkillType.Secondary, 8));
		GameObject ogre = Token("ogre", 30, 30, AllegianceType.Evil, Skill(aiSkillType.Primary, 6), Skill(aiSkillType.Secondary, 7));
		// The chained assignment gives the chief and the ogre one shared array, replacing the
		// empty one that Token set; its entry matches the bubble registered as
		// "bubbles/boss_taunt".
		chief.GetComponent<charStatus>().speechBubble = ogre.GetComponent<charStatus>().speechBubble = new[] { "boss_taunt" };
		// The Merchant and MoleShark sides are not Good, so each token here still gets an AIbase,
		// and the merchant's has an empty skill list.
		setup.moleShark = Token("moleShark", 15, 0, AllegianceType.MoleShark, Skill(aiSkillType.Primary, 0));
		setup.shopKeep = Token("merchant", 20, 0, AllegianceType.Merchant);
		// The player is Good with no skills, so it gets no AIbase.
		ps.playerToken = Token("crusader", 40, 40, AllegianceType.Good);

		// ---- the levels: 0 the tutorial, 1-21 the adventure, 22 the credits ----
		GameObject wall = Thing("wall"), door = Thing("door");
		// Only the door gets a collider; the wall prefab has none.
		door.AddComponent<BoxCollider>();
		// The decorations and traps arrays are shared by reference by every template that uses
		// them.
		GameObject[] decorations = { Thing("barrel"), Thing("crate"), Thing("bones") };
		trap[] traps = {
			new trap { graphic = trapGraphic, directDamage = 2 },
			new trap { graphic = trapGraphic, conditionPoison = 2 },
			new trap { graphic = trapGraphic, teleport = teleportWhereType.RandomTile } };
		// Indexes 0 to 22, the tutorial, the twenty-one adventure levels and the credits.
		setup.levelTemplates = new levelTemplate[23];
		for (int lvl = 0; lvl < 23; lvl++)
		{
			// Levels 0, 22 and every odd level are boss levels, 13 in all; the even levels 2 to 20
			// (ten levels) get two chiefs and no Boss instead.
			bool boss = lvl % 2 == 1 || lvl == 0 || lvl == 22;
			// Minion bands by level: 0 goblin only, 1 to 7 goblin and spider, 8 to 14 skeleton,
			// spider and rat, and 15 to 22 skeleton, cultist and rat. The tutorial also gets no
			// decorated tiles, traps or chest trap skills, and every other level gets the single
			// chest entry 5.
			setup.levelTemplates[lvl] = new levelTemplate {
				minions = lvl == 0 ? new[] { goblin } : lvl < 8 ? new[] { goblin, spider } : lvl < 15 ? new[] { skeleton, spider, rat } : new[] { skeleton, cultist, rat },
				miniBosses = boss ? new GameObject[0] : new[] { chief, chief },
				Boss = boss ? ogre : null,
				standardFloorTilesRes = new[] { "tiles/floor" },
				decorativeFloorTilesRes = lvl == 0 ? new string[0] : new[] { "tiles/floorDecorated" },
				walls = new[] { wall },
				// The tutorial's doors are its spare crusaders, who stand in when the player falls.
				doors = new[] { lvl == 0 ? ps.playerToken : door },
				decorations = decorations,
				enviromentTraps = lvl == 0 ? new trap[0] : traps,
				trapDecorations = new GameObject[0],
				chestTrapSkills = lvl == 0 ? new int[0] : new[] { 5 } };
		}
	}
}
