using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Pickups, loot, equipment, the shop and the inventory of a level. With seed 1 the new level 1 has
// the player at 2 8, a spider at 3 8, chests at 2 7 and 1 8 and a barrel at 4 8.
public class LootTests
{
	const int W = 31;	// randomLvl.maxWidth: a cell's saved token is at z * W + x

	// A level played a turn, left, and continued as btn_Continue starts it, with its saved board
	// changed first: what stands far away is put beside the player.
	static Session Continued(Action<int[], Quaternion[]> change, params string[] saved)
	{
		return Play.Continued(s =>
		{
			s.Type("tap btnRest");
			int[] tokens = PlayerPrefsX.GetIntArray("tokenObj");
			Quaternion[] npcs = PlayerPrefsX.GetQuaternionArray("npcObj");
			change(tokens, npcs);
			PlayerPrefsX.SetIntArray("tokenObj", tokens);
			PlayerPrefsX.SetQuaternionArray("npcObj", npcs);
		}, saved);
	}

	// The tomb that the level named by tombLevel got, moved beside the player (onto the chest at 2 7).
	static Session BesideTheTomb(params string[] saved)
	{
		return Continued((t, n) => { t[Array.IndexOf(t, 93)] = 0; t[7 * W + 2] = 93; }, saved.Concat(new[] { "currentLevel=1", "tombLevel=1" }).ToArray());
	}

	// The text shown by the active object NAME under PARENT.
	static string Text(Session s, string parent, string name)
	{
		string line = s.Type("find " + name).First(l => l.Contains("/" + parent + "/" + name + " "));
		return line.Substring(line.IndexOf(" text \"") + 7).TrimEnd('"');
	}

	[Fact]
	public void AChestShowsItsLootAndATrappedChestFiresItsTrap()
	{
		Session s = Play.Start("Level", "currentLevel=1");
		s.Type("cell 2 7");
		Assert.Equal("BEAR TRAP", Text(s, "lootCard", "title"));
		Assert.Equal(-90, PlayerPrefsX.GetIntArray("tokenObj")[7 * W + 2]);
		s.Type("tap lootDiscardBtn", "tap btnRest", "cell 1 8");
		Assert.Equal("GOLD", Text(s, "lootCard", "title"));
		s.Type("tap lootBtn");
		Assert.Equal("7", s.State("gold"));

		// A continued level rolls its closed chests' traps again: the fourth chest is armed.
		s = Continued((t, n) => { t[26 * W + 4] = 0; t[9 * W + 3] = 90; }, "currentLevel=1");
		string health = s.State("health");
		s.Type("cell 3 9");
		Assert.Equal("found no active lootGUI", s.Type("find lootGUI")[0]);
		Assert.NotEqual(health, s.State("health"));
		Assert.Contains(s.Type("find tag_Poison(Clone)"), l => l.StartsWith("found /crusader(Clone)/"));
	}

	[Fact]
	public void ALootBagAndADecorationEachGiveALootCard()
	{
		Session s = Play.Start("Level", "currentLevel=1");
		s.Type("tap card0", "cell 3 8", "tap card0", "cell 3 8");
		Assert.Contains("found /TreasureGroup/lootBag(Clone) at (3, 0, 8)", s.Type("find lootBag(Clone)"));
		s.Type("cell 3 8");
		Assert.Equal("STUNNING BLOW", Text(s, "lootCard", "title"));
		s.Type("tap lootDiscardBtn");
		Assert.Equal("found no active lootGUI", s.Type("find lootGUI")[0]);
		Assert.Equal("SLASH, ARROW, HEALING POTION", s.State("hand"));
		s.Type("cell 3 8", "cell 4 8");
		Assert.Equal("MANA", Text(s, "lootCard", "title"));
		Assert.Equal(-1, PlayerPrefsX.GetIntArray("tokenObj")[8 * W + 4]);
	}

	[Fact]
	public void TheLootWindowTakesEachCardByItsType()
	{
		// The old run's tomb offers a better belt than the one worn, and a skill.
		Session s = BesideTheTomb("belt=0", "tombBelt=2", "tombSkill1=15");
		Assert.Equal("41/42", s.State("health"));
		s.Type("cell 2 7");
		Assert.Equal("1 OF 2", Text(s, "lootGUI", "lootCardCounter"));
		Assert.Equal("LEATHER BELT", Text(s, "lootCard", "title"));
		s.Type("tap lootBtn");
		Assert.Equal("LEATHER BELT", Text(s, "EquipmentCard", "title"));
		s.Type("tap lootBtn");
		Assert.Equal("belt = 2", s.Type("prefs belt")[0]);
		Assert.Equal("44/44", s.State("health"));
		Assert.Equal("FIREBALL", Text(s, "lootCard", "title"));
		s.Type("tap lootBtn", "tap _card1Btn");
		Assert.Equal("FIREBALL, ARROW, HEALING POTION", s.State("hand"));
		Assert.Equal("skill1 = 15", s.Type("prefs skill1")[0]);
		s.Type("tap btnRest", "cell 1 8");
		Assert.Equal("HEALTH", Text(s, "lootCard", "title"));
		Assert.Equal("41/44", s.State("health"));
		s.Type("tap lootBtn");
		Assert.Equal("44/44", s.State("health"));

		// With seed 307 the chest beside the start of level 1, at 1 3, holds a trait gem.
		s = Play.Start(307, "Level", "currentLevel=1");
		s.Type("cell 1 3");
		Assert.Equal("GEM", Text(s, "lootCard", "title"));
		Assert.Equal(new[] { "traitGem = 1", "traitGemTotal = 1" }, s.Type("tap lootBtn", "prefs traitGem", "prefs traitGemTotal"));
	}

	[Fact]
	public void ABurnAfterAPlacedSkillDealsThePlacedSkillAgain()
	{
		// With seed 230 the chest at 1 1 of level 1 holds POISON DART and the one at 2 3 a BURN card.
		Session s = Play.Start(230, "Level", "currentLevel=1");
		s.Type("cell 1 1", "tap lootBtn", "tap _card1Btn");
		Assert.Equal("POISON DART, ARROW, HEALING POTION", s.State("hand"));
		s.Type("cell 2 3");
		Assert.Equal("BURN", Text(s, "lootCard", "title"));
		s.Type("tap lootBtn", "tap _card1Btn");
		Assert.Equal("POISON DART, ARROW, HEALING POTION", s.State("hand"));
	}

	[Fact]
	public void TheAltarBlessesOrCursesAsItsRollSays()
	{
		Session s = Continued((t, n) => t[7 * W + 2] = 91, "currentLevel=1");
		s.Type("tap card0", "cell 3 8");
		Assert.Equal("skill1_durability = 90", s.Type("prefs skill1_durability")[0]);
		Assert.NotEqual("40/40", s.State("health"));
		s.Type("cell 2 7");
		Assert.Equal("40/40", s.State("health"));
		Assert.Equal("skill1_durability = 100", s.Type("prefs skill1_durability")[0]);
		Assert.Equal(-91, PlayerPrefsX.GetIntArray("tokenObj")[7 * W + 2]);

		// After a rest the roll curses: health and mana are halved, and the mana lost, shown after
		// the health lost, is shown in the blue of mana.
		s = Continued((t, n) => t[7 * W + 2] = 91, "currentLevel=1");
		s.Type("tap btnRest", "cell 2 7");
		Assert.Equal("20/40", s.State("mana"));
		TextMesh lost = Engine.SceneObjects.Select(g => g.GetComponent<textFountain>()).Single(f => f != null).number;
		Assert.Equal("-20", lost.text);
		Assert.Equal(new[] { 0f, 0f, 1f }, new[] { lost.renderer.material.color.r, lost.renderer.material.color.g, lost.renderer.material.color.b });
	}

	[Fact]
	public void TheDeathShrineRestoresAndOffersTheOldGearOnce()
	{
		Session s = BesideTheTomb("tombWeapon=0");
		s.Type("tap card0", "cell 3 8");
		Assert.Equal("skill1_durability = 90", s.Type("prefs skill1_durability")[0]);
		s.Type("cell 2 7");
		Assert.Equal("skill1_durability = 100", s.Type("prefs skill1_durability")[0]);
		Assert.Equal("SWORD", Text(s, "lootCard", "title"));
		Assert.Equal("tombLevel = -1", s.Type("prefs tombLevel")[0]);
		s.Type("tap lootDiscardBtn");
		Session again = Play.Again("Level");
		Assert.Contains("log Continue Saved Game!", again.Lines);
		Assert.Equal("found no active tomb(Clone)", again.Type("find tomb(Clone)")[0]);
	}

	[Fact]
	public void TheShopSellsMaximumManaForGoldItHas()
	{
		// Level 3's shopkeeper, moved beside the player; health costs more than the gold there is.
		Session s = Continued((t, n) => { int i = Array.FindIndex(n, q => q.z == 99); n[i].x = 2; n[i].y = 9; },
			"currentLevel=3", "gold=40", "maxhealthbought=100");
		s.Type("cell 2 9");
		Assert.Equal("330", Text(s, "shopGUI", "shopHealthCost"));
		Assert.StartsWith("cannot tap HealthTakeBtn", s.Type("tap HealthTakeBtn")[0]);
		Assert.Equal("40", s.State("gold"));
		s.Type("tap ManaTakeBtn");
		Assert.Equal("10", s.State("gold"));
		Assert.Equal("50/50", s.State("mana"));
		Assert.Equal("maxmanabought = 10", s.Type("prefs maxmanabought")[0]);

		// The shopkeeper of a level left before any turn is there when it is continued.
		Assert.StartsWith("found /EnemyGroup/merchant(Clone) at", Play.Continued(s => { }, "currentLevel=3").Type("find merchant(Clone)")[0]);
	}

	[Fact]
	public void TheInventoryShowsTheWornGearThatCountsInCombat()
	{
		Session s = Play.Start("Level", "currentLevel=1", "weapon=0", "belt=0", "gold=12");
		Assert.Equal("42/42", s.State("health"));
		s.Type("tap bg_char");
		Assert.Equal("SWORD", Text(s, "EquipmentCard", "title"));
		Assert.Equal("12", Text(s, "invGUI", "goldText"));
		s.Type("tap btnBelt");
		Assert.Equal("LEATHER BELT", Text(s, "EquipmentCard", "title"));
		s.Type("tap invBtn", "tap card0", "cell 3 8");
		Assert.Contains("enemy: spider(Clone) 3 8 2", s.Type("state"));
	}
}
