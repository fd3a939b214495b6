using System.Linq;
using UnityEngine;
using Xunit;

// The level's turns: moving, taps that do nothing, opening a door, resting, the enemies' turn, extra
// moves. Level 1 with seed 1: the player at 2 8, a spider at 3 8, a door at 6 7, the corridor's
// doors at 1 14 and 3 14 (the boss beyond).
public class MoveTests
{
	[Fact]
	public void AMoveEndsOnTheMarkerAndTheTurnComesBackWithNewMarkers()
	{
		Session s = Play.Start("Level", "currentLevel=1");
		s.Type("cell 2 9");
		Assert.Equal("2 9", s.State("player"));
		Assert.Contains(s.Type("find crusader(Clone)"), l => l.EndsWith("at (2, 0, 9)"));
		Assert.Equal(new Vector2(2, 9), PlayerPrefsX.GetVector2("playerPos", Vector2.zero));
		Assert.Equal("37/40", s.State("health"));
		Assert.Equal("player", s.State("turn"));
		Assert.Contains(s.Type("find moveMarker(Clone)"), l => l.EndsWith("at (2, 0.02, 10)"));
	}

	[Fact]
	public void ATapOffTheMarkersOrOutsideThePlayersTurnDoesNothing()
	{
		// GREEDY, a trait that does nothing at a turn's start; the view turned up a little, so the
		// top of the screen sees no board.
		Session s = Play.Start("Level", "currentLevel=1", "skill3=70", "posTrait=4");
		s.Type("rotate 4");
		string[] before = s.Type("state");
		s.Type("cell 5 8");
		Assert.Equal(before, s.Type("state"));
		// An extra-move turn (BATTLE FOCUS), then the door to the boss: its turn outlasts the command.
		s.Type("cell 2 9", "cell 2 10", "cell 2 11", "cell 2 12", "cell 2 13", "tap card2", "cell 2 13", "cell 3 14");
		Assert.Equal("enemy", s.State("turn"));
		string health = s.State("health");
		// A tap where nothing is seen, raised with no frames after it, so the enemy turn still runs.
		FingerGestures.Tap(new Vector2(768, 2040));
		s.Type("cell 1 14");
		Assert.Contains(s.Type("find door(Clone)"), l => l.EndsWith("at (1, 0, 14)"));
		Assert.Equal(health, s.State("health"));
		// In the player's turn, a drag, and a tap that unzooms a card, where nothing is seen.
		Assert.Empty(s.Type("drag 768 2040 768 1800", "tap card0", "tap card0", "tap 768 2040"));
	}

	[Fact]
	public void OpeningADoorDropsTheNextRoomAndItsEnemiesTakeTheirTurn()
	{
		Session s = Play.Start("Level", "currentLevel=1");
		s.Type("cell 3 7", "cell 4 7", "cell 5 7");
		Assert.Contains(s.Type("find floor(Clone)"), l => l.EndsWith("at (8, 100, 5)"));
		Assert.Contains(s.Type("find goblin(Clone)"), l => l.EndsWith("at (10, 100, 6)"));
		s.Type("tap doorMarker");
		Assert.DoesNotContain(s.Type("find door(Clone)"), l => l.EndsWith("at (6, 0, 7)"));
		Assert.Contains(s.Type("find floor(Clone)"), l => l.EndsWith("at (8, 0, 5)"));
		Assert.Contains("enemy: goblin(Clone) 9 7 8", s.Type("state"));
		Assert.Equal("player", s.State("turn"));
	}

	[Fact]
	public void RestGivesFiveManaAndEndsTheTurn()
	{
		Session s = Play.Start("Level", "currentLevel=1", "continueGame=1", "mana=30");
		Assert.Equal("30/40", s.State("mana"));
		s.Type("tap btnRest");
		Assert.Equal(37, PlayerPrefs.GetInt("mana"));
		Assert.Equal("37/40", s.State("mana"));
		Assert.Equal("37/40", s.State("health"));
		Assert.Equal("player", s.State("turn"));
	}

	[Fact]
	public void AnEnemyCastsItsCardThenStepsTowardThePlayerWhilePoisonTicks()
	{
		Session s = Play.Start("Level", "currentLevel=1");
		s.Type("cell 2 9");
		Assert.Contains(s.Type("find title"), l => l.StartsWith("found /AICardList/enemyCard(Clone)/title") && l.EndsWith("\"SPIT\""));
		Assert.Equal("37/40", s.State("health"));
		Assert.Equal(1, PlayerPrefs.GetInt("hasPoison"));
		s.Type("cell 2 10");
		Assert.Contains("enemy: spider(Clone) 2 9 6", s.Type("state"));
		Assert.Equal("35/40", s.State("health"));
		Assert.Equal("player", s.State("turn"));
	}

	[Fact]
	public void WithExtraMovesLeftTheTurnComesStraightBack()
	{
		Session s = Play.Start("Level", "currentLevel=1", "skill3=70");
		s.Type("tap card2", "cell 2 8");
		Assert.Equal("player", s.State("turn"));
		Assert.Equal("40/40", s.State("health"));
		Assert.Contains(s.Type("find btnRestText"), l => l.EndsWith("text \"结束回合\""));
		s.Type("cell 2 9");
		Assert.Equal("37/40", s.State("health"));
	}
}
