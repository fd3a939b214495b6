/*
 * Checks the level scene in three cases: a freshly built level 1, the tutorial on a first start,
 * and a level that is left and continued. Each test starts a session on its own prefs file and
 * drives it with typed commands. It reads back the "state" lines, the "find" lines and the saved
 * prefs. The continue tests save during one session, then reopen the same prefs file with
 * Play.Again and compare what each session reports.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The level scene: a new level, the tutorial, a continued level.
public class LevelTests
{
	[Fact]
	public void ANewLevelIsBuiltAndTheFirstTurnIsThePlayers()
	{
		Session s = Play.Start("Level", "currentLevel=1");
		Assert.Equal("player", s.State("turn"));
		Assert.Equal("SLASH, ARROW, HEALING POTION", s.State("hand"));
		// The state's "player" value is "x z", so cell[0] indexes the map's first dimension and
		// cell[1] its second.
		string[] cell = s.State("player").Split(' ');
		Assert.Equal(1, randomLvl.map[int.Parse(cell[0]), int.Parse(cell[1])].RoomID);
		// This diagonal move marker sits at height 0.02, one row past the player's second
		// coordinate.
		Assert.Contains(s.Type("find moveDiagMarker(Clone)"), l => l.EndsWith(", 0.02, " + (int.Parse(cell[1]) + 1) + ")"));
		// These checks read the saved board tokens straight from prefs, not from the scene.
		int[] tokens = PlayerPrefsX.GetIntArray("tokenObj");
		Assert.Contains(90, tokens);
		Assert.Contains(91, tokens);
		Assert.Contains(tokens, t => t > 0 && t < 49);
		Assert.Contains(tokens, t => t >= 50 && t < 90);
		Assert.Contains(s.Type("state"), l => l.StartsWith("enemy: "));
		Assert.Contains(s.Type("find door(Clone)"), l => l.Contains(", 0, "));
	}

	[Fact]
	public void TheFirstStartIsTheTutorialWithItsBubbles()
	{
		// An empty prefs file counts as a first start, so splash leads straight to Level at level
		// 0.
		Session s = Play.Start("splash");
		Assert.Equal(new[] { "scene splash", "scene Level" }, Play.Loads(s.Lines.ToArray()));
		Assert.Equal("0", s.State("level"));
		Assert.Equal("2 5", s.State("player"));
		Assert.StartsWith("found /tutorial_move(Clone)", s.Type("find tutorial_move(Clone)")[0]);
	}

	[Fact]
	public void AContinuedLevelIsTheOneLeft()
	{
		Session s = Play.Start("Level", "currentLevel=1");
		// SLASH on the spider at 3 8 leaves it standing; the last number of its enemy line drops
		// to 3.
		s.Type("tap card0", "cell 3 8");
		string[] left = Where(s.Type("state", "find door(Clone)"));
		Assert.Contains("enemy: spider(Clone) 3 8 3", left);
		// Again reopens the same prefs file with seed 1, so the continued level is rebuilt from
		// the save.
		Session again = Play.Again("gameStartMenu");
		Assert.Equal(new[] { "scene levelLoader", "scene Level" }, Play.Loads(again.Type("tap btn_Continue")));
		Assert.Equal(left, Where(again.Type("state", "find door(Clone)")));
	}

	[Fact]
	public void AContinuedLevelHasTheHealthAndManaOfTheTurnLeft()
	{
		// Poisoned by the spider, the player opens the door at 6 7 and throws an arrow (2 mana): the
		// turn comes back after the poison's tick and with the turn's regen.
		Session s = Play.Start("Level", "currentLevel=1");
		s.Type("cell 3 7", "cell 4 7", "cell 5 7", "cell 6 7", "tap card1", "cell 9 6");
		// Both values are read before Again, because the new session replaces the one whose state
		// is compared.
		string[] left = { s.State("health"), s.State("mana") };
		Assert.Equal("25/40", left[0]);
		Session again = Play.Again("gameStartMenu");
		again.Type("tap btn_Continue");
		Assert.Equal(left, new[] { again.State("health"), again.State("mana") });
	}

	// Where the player, the enemies and the doors are.
	static string[] Where(string[] lines)
	{
		// "found" also matches "found no active" lines, so a missing door still counts in the
		// comparison.
		return lines.Where(l => l.StartsWith("player:") || l.StartsWith("enemy:") || l.StartsWith("found")).ToArray();
	}
}
