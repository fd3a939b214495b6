using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The level's fights: cards and their targets, casts and their effects, kills, the portal, death
// and traps. Level 1 with seed 1 puts the player at 2 8 and a spider beside it at 3 8.
public class CombatTests
{
	// A saved enemy: its cell, its kind (a minion index, 70 + a miniboss index, 90 the boss) and
	// its health (0: gone).
	static void Npc(int i, float x, float z, float kind, float health)
	{
		Quaternion[] npc = PlayerPrefsX.GetQuaternionArray("npcObj");
		npc[i] = new Quaternion(x, z, kind, health);
		PlayerPrefsX.SetQuaternionArray("npcObj", npc);
	}

	// The level 1 spider's place taken by the boss, an ogre of 30 health.
	static void Ogre() { Npc(1, 3, 8, 90, 100); Npc(2, 3, 8, 1, 0); }

	// The objects of that name on the board (markers not in use wait at 0 100 0).
	static string[] Shown(Session s, string name)
	{
		return s.Type("find " + name).Where(l => l.StartsWith("found /") && !l.Contains("(0, 100, 0)")).ToArray();
	}

	static bool Has(Session s, string name, string under) { return Shown(s, name).Any(l => l.StartsWith("found /" + under + "/" + name)); }

	[Fact]
	public void ACardTappedOrDraggedUpShowsItsTargetsAndDraggedDownLetsGo()
	{
		Session s = Play.Start("Level", "currentLevel=1");
		s.Type("tap card0");
		Assert.Equal(new[] { "found /enemyMarkerGroup/enemyMarker(Clone) at (3, 0.02, 8)" }, Shown(s, "enemyMarker(Clone)"));
		s.Type("tap card2");
		Assert.Equal(new[] { "found /selfMarkerGroup/selfMarker(Clone) at (2, 0.02, 8)" }, Shown(s, "selfMarker(Clone)"));
		Assert.Empty(Shown(s, "enemyMarker(Clone)"));
		s.Type("drag card1 728 182");
		Assert.Equal(new[] { "found /enemyMarkerGroup/enemyMarker(Clone) at (3, 0.02, 8)" }, Shown(s, "enemyMarker(Clone)"));
		s.Type("drag card1 728 40");
		Assert.Empty(Shown(s, "enemyMarker(Clone)").Concat(Shown(s, "selfMarker(Clone)")));
		Assert.NotEmpty(Shown(s, "moveMarker(Clone)"));
	}

	[Fact]
	public void ACastSpendsManaAndDurabilityAndHitsWithTheWeaponAndWithoutManaIsRefused()
	{
		// STUNNING BLOW: 3 mana, 2 damage; the sword adds 1.
		Session s = Play.Start("Level", "currentLevel=1", "weapon=0", "skill1=55");
		s.Type("tap card0", "cell 3 8");
		Assert.Equal("39/40", s.State("mana"));
		Assert.Equal(90, PlayerPrefs.GetInt("skill1_durability"));
		Assert.Contains("enemy: spider(Clone) 3 8 3", s.Type("state"));
		PlayerPrefs.SetInt("mana", 2);
		PlayerPrefs.SetInt("continueGame", 1);
		PlayerPrefs.Save();
		s = Play.Again("Level");
		s.Type("tap card0", "cell 3 8");
		Assert.Equal("2/40", s.State("mana"));
		Assert.Equal(90, PlayerPrefs.GetInt("skill1_durability"));
		Assert.Contains("enemy: spider(Clone) 3 8 3", s.Type("state"));
		Assert.Equal("player", s.State("turn"));
	}

	[Fact]
	public void APotionAndSelfSkillsApplyToThePlayer()
	{
		// SHIELD, BATTLE FOCUS, HEALING POTION, at 30 health.
		Session s = Play.Continued(s => PlayerPrefs.SetInt("health", 30), "currentLevel=1", "skill1=25", "skill2=70");
		s.Type("tap card0", "cell 2 8");
		Assert.True(Has(s, "tag_Block(Clone)", "crusader(Clone)"));
		Assert.Equal("30/40", s.State("health"));
		s.Type("tap card2", "cell 2 8");
		Assert.Equal("35/40", s.State("health"));
		s.Type("tap card1", "cell 2 8");
		Assert.True(Has(s, "tag_CombatAdvantage(Clone)", "crusader(Clone)"));
		Assert.Equal("38/40", s.State("mana"));
		Assert.Equal("player", s.State("turn"));
	}

	[Fact]
	public void CardsSetConditionsOnAnEnemy()
	{
		// STUNNING BLOW, POISON DART, FIREBALL on the ogre.
		Session s = Play.Continued(s => Ogre(), "currentLevel=1", "skill1=55", "skill2=20", "skill3=15");
		s.Type("tap card0", "cell 3 8");
		Assert.Equal("40/40", s.State("health"));
		Assert.True(Has(s, "tag_SkipTurn(Clone)", "EnemyGroup/ogre(Clone)"));
		s.Type("tap card1", "cell 3 8");
		Assert.True(Has(s, "tag_Poison(Clone)", "EnemyGroup/ogre(Clone)"));
		s.Type("tap card2", "cell 3 8");
		Assert.True(Has(s, "tag_Burn(Clone)", "EnemyGroup/ogre(Clone)"));
	}

	[Fact]
	public void AnAreaAndASpawnedTrapHitWhoStandsInThem()
	{
		// BLOODLETTING on the empty cell 4 7 beside the ogre, then BEAR TRAP under it.
		Session s = Play.Continued(s => Ogre(), "currentLevel=1", "skill1=65", "skill2=60");
		s.Type("tap card0", "cell 4 7");
		Assert.True(Has(s, "tag_Bleed(Clone)", "EnemyGroup/ogre(Clone)"));
		Assert.Contains("enemy: ogre(Clone) 3 8 27", s.Type("state"));
		s.Type("tap card1", "cell 3 8");
		Assert.Equal(new[] { "found /TrapGroup/trapGraphic(Clone) at (3, 0.02, 8)" }, Shown(s, "trapGraphic(Clone)"));
		Assert.True(Has(s, "tag_NoMove(Clone)", "EnemyGroup/ogre(Clone)"));
	}

	[Fact]
	public void CardsPushAndPullTheEnemyAndTeleportThePlayer()
	{
		// BLINK, SHOVE, GRAPPLE; the spider north of the player.
		Session s = Play.Continued(s => Npc(2, 2, 9, 1, 100), "currentLevel=1", "skill1=30", "skill2=35", "skill3=40");
		s.Type("tap card1", "cell 2 9");
		Assert.Contains("enemy: spider(Clone) 2 11 5", s.Type("state"));
		s.Type("tap card2", "cell 2 11");
		Assert.Contains("enemy: spider(Clone) 2 9 5", s.Type("state"));
		s.Type("tap card0", "cell 4 12");
		Assert.Equal("4 12", s.State("player"));
	}

	[Fact]
	public void APullStopsBeforeWhatStandsOnItsLine()
	{
		// GRAPPLE level 2 (pull 3) from 1 9 on the spider at 5 11: the level's bones at 4 11 stand
		// between, so it stays; from 2 8 its line passes beside them and it lands next to the player.
		Session s = Play.Continued(s => { Npc(2, 5, 11, 1, 100); PlayerPrefsX.SetVector2("playerPos", new Vector2(1, 9)); }, "currentLevel=1", "skill1=41");
		s.Type("tap card0", "cell 5 11");
		Assert.Contains("enemy: spider(Clone) 5 11 6", s.Type("state"));
		s = Play.Continued(s => Npc(2, 5, 11, 1, 100), "currentLevel=1", "skill1=41");
		s.Type("tap card0", "cell 5 11");
		Assert.Contains("enemy: spider(Clone) 3 9 6", s.Type("state"));
	}

	[Fact]
	public void CardsCharmAnEnemyAndRaiseAnAlly()
	{
		// CHARM, RAISE DEAD.
		Session s = Play.Start("Level", "currentLevel=1", "skill1=45", "skill2=50");
		s.Type("tap card0", "cell 3 8");
		Assert.True(Has(s, "convertHalo(Clone)", "EnemyGroup/spider(Clone)"));
		Assert.Equal("40/40", s.State("health"));
		Assert.Equal("Good", GameObject.Find("spider(Clone)").tag);
		s.Type("tap card1", "cell 4 10");
		GameObject ally = GameObject.Find("skeletonAlly(Clone)");
		Assert.Equal("EnemyGroup", ally.transform.parent.name);
		Assert.Equal("Good", ally.tag);
		Assert.True(ally.transform.position.y < 1);
	}

	[Fact]
	public async Task KillingTheLastMinibossOfAContinuedLevelOpensThePortal()
	{
		// Level 2's two orc chiefs beside the player, low on health.
		Session s = Play.Continued(s => { Npc(1, 3, 8, 70, 2); Npc(2, 2, 9, 71, 2); Npc(3, 1, 8, 0, 0); }, "currentLevel=2", "weapon=0");
		s.Type("tap card0", "cell 3 8");
		Assert.Equal(0, PlayerPrefsX.GetQuaternionArray("npcObj")[1].w);
		Assert.Equal(new[] { "found /TreasureGroup/lootBag(Clone) at (3, 0, 8)" }, Shown(s, "lootBag(Clone)"));
		Assert.Empty(Shown(s, "portal(Clone)"));

		// With every cell of the room taken the portal waits, and the game goes on, until one is free.
		roomInfo room = randomLvl.rooms[randomLvl.map[2, 9].RoomID - 1];
		tileInfo[] taken = Enumerable.Range(room.x, room.width).SelectMany(x => Enumerable.Range(room.y, room.height).Select(z => randomLvl.map[x, z])).Where(t => !t.isOccupied).ToArray();
		foreach (tileInfo t in taken) t.isOccupied = true;
		Task kill = Task.Run(() => s.Type("tap card0", "cell 2 9", "tap card0", "cell 2 9"));
		Assert.Same(kill, await Task.WhenAny(kill, Task.Delay(TimeSpan.FromSeconds(60))));
		Assert.DoesNotContain(s.Type("state"), l => l.StartsWith("enemy: orcChief"));
		Assert.Empty(Shown(s, "portal(Clone)"));
		foreach (tileInfo t in taken) t.isOccupied = false;
		s.Type("wait 1");
		Assert.Single(Shown(s, "portal(Clone)"));
		Assert.True(GameObject.Find("Code").GetComponent<playerScript>().doneDestroyLevel);
	}

	[Fact]
	public void ThePortalTakesTheNextLevelToItsScene()
	{
		Session s = Play.Continued(s => {
			int[] tokens = PlayerPrefsX.GetIntArray("tokenObj");
			tokens[9 * randomLvl.maxWidth + 2] = 94;
			PlayerPrefsX.SetIntArray("tokenObj", tokens);
		}, "currentLevel=3");
		Assert.Equal(new[] { "scene levelLoading_Loader", "scene loadLevel" }, Play.Loads(s.Type("cell 2 9")));
		Assert.Equal(4, PlayerPrefs.GetInt("currentLevel"));
	}

	[Fact]
	public void DyingWipesTheRunKeepsTheTombAndGoesBackToTheMenu()
	{
		Session s = Play.Continued(s => PlayerPrefs.SetInt("health", 1), "currentLevel=1", "weapon=0");
		Assert.Equal(new[] { "scene BackToMenuLoader", "scene gameStartMenu" }, Play.Loads(s.Type("tap card1", "cell 3 8", "wait 10")));
		Assert.False(PlayerPrefs.HasKey("currentLevel") || PlayerPrefs.HasKey("weapon"));
		Assert.Equal(1, PlayerPrefs.GetInt("tombLevel"));
		Assert.Equal(0, PlayerPrefs.GetInt("tombWeapon"));
	}

	[Fact]
	public void SteppingOnATrapAppliesIt()
	{
		// The poison trap of level 1 at 4 9, the spider gone.
		Session s = Play.Continued(s => Npc(2, 3, 8, 1, 0), "currentLevel=1");
		s.Type("cell 3 8", "cell 4 9");
		Assert.Equal("4 9", s.State("player"));
		Assert.Equal(1, PlayerPrefs.GetInt("hasPoison"));
		Assert.True(Has(s, "tag_Poison(Clone)", "crusader(Clone)"));
	}
}
