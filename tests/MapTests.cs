/*
 * Tests for the world map (loadLevel), the chapter page (levelStartScreen) and how a run reaches
 * them or comes back to the menu. Each test starts a session on a fresh prefs file with saved
 * KEY=VALUE pairs, types commands and checks the lines they print, the scene loads that Play.Loads
 * keeps, or PlayerPrefs. Play.Again reopens the same prefs file, so anything a test saves before
 * calling it is what the restarted program reads.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	/// <summary>
	/// Opens SCENE with a saved level. The single MUTE value sets both muteMusic and muteFX.
	/// </summary>
	static Session At(string scene, int level, int tombLevel = 0, int mute = 0)
	{
		return Play.Start(scene, "currentLevel=" + level, "tombLevel=" + tombLevel, "muteMusic=" + mute, "muteFX=" + mute);
	}

	[Fact]
	public void MapShowsDoneRegionsTheNextOneAndTheTombAndGoesOnToTheChapterPage()
	{
		// With level 7 and tombLevel 8, region 1 shows its done marker in place of loc1, region 2
		// is highlighted and the tomb is placed.
		Session s = At("loadLevel", 7, 8);
		Assert.Equal(new[] { "found no active pathMask0" }, s.Type("find pathMask0"));
		Assert.Equal(new[] { "found no active loc1" }, s.Type("find loc1"));
		Assert.Equal(new[] { "found /map/locDone1 at (378, -711, 10)" }, s.Type("find locDone1"));
		Assert.Equal(new[] { "found /map/highlight2 at (245, -81, 10)" }, s.Type("find highlight2"));
		Assert.Equal(new[] { "found /map/tomb at (252, -205, 10)" }, s.Type("find tomb"));
		// A tap that hits nothing prints no lines and only plays the missedClickArea sound on
		// loadLevel's AudioSource.
		Assert.Empty(s.Type("tap 700 0"));
		Assert.Equal("missedClickArea", GameObject.Find("loadLevel").GetComponent<AudioSource>().lastPlayed.name);
		Assert.Equal(new[] { "scene BetweenLevelLoading_Loader", "scene levelStartScreen" }, s.Type("tap goButton"));
		// This second goButton tap is on the chapter page. The check only needs Level among the
		// loads it prints.
		Assert.Contains("scene Level", s.Type("tap goButton"));

		// Inside a region (level 5) too, the regions before it are done and its area is highlighted.
		s = At("loadLevel", 5);
		Assert.Equal(new[] { "found no active loc0" }, s.Type("find loc0"));
		Assert.Equal(new[] { "found /map/locDone0 at (-375, -711, 10)" }, s.Type("find locDone0"));
		Assert.Equal(new[] { "found /map/highlight1 at (378, -711, 10)" }, s.Type("find highlight1"));
	}

	[Fact]
	public void ChapterPageShowsTheLevelsArtAndTextAndGoesOnToTheLevel()
	{
		// With mute set to 1, the menu's saved settings pause SoundManager and zero the listener
		// volume. Both are statics that outlive the session, so they are reset to keep later tests
		// unmuted.
		Session s = At("levelStartScreen", 5, 0, 1);
		Assert.True(SoundManager.paused && AudioListener.volume == 0);
		SoundManager.paused = false;
		AudioListener.volume = 1;
		Assert.Equal(new[] { "found /chapterPage/chapter at (0, 700, 10) sprite chapter2" }, s.Type("find chapter"));
		Assert.Equal(new[] { "found /chapterPage/bg at (0, 0, 10) sprite adventureBook of src/GUI/adventureBook_Monovis" }, s.Type("find bg"));
		Assert.Equal(new[] { "found /chapterPage/textDesc5 at (0, 0, 10)" }, s.Type("find textDesc5"));
		Assert.Equal(new[] { "scene levelLoader", "scene Level" }, Play.Loads(s.Type("tap goButton")));
	}

	[Fact]
	public void ChapterPageWithoutASavedLevelShowsTheFirst()
	{
		// No saved prefs at all, so the page falls back to level 1's text and art.
		Session s = Play.Start("levelStartScreen");
		Assert.Equal(new[] { "found /chapterPage/textDesc1 at (0, 0, 10)" }, s.Type("find textDesc1"));
		Assert.EndsWith("adventureBook_Isle", s.Type("find bg")[0]);
	}

	[Fact]
	public void ANewGameGoesOverTheMapAndTheChapterPageIntoLevelOne()
	{
		Session s = Play.Start("gameStartMenu");
		// All six commands run in one Type call, so lines holds the whole path from the menu to
		// the level.
		string[] lines = s.Type("tap btn_NewGame", "drag posTrait0 posCardPlace", "drag negTrait0 negCardPlace", "tap NewCharGoBtn", "tap goButton", "tap goButton");
		Assert.Equal(new[] { "scene levelLoading_Loader", "scene loadLevel", "scene BetweenLevelLoading_Loader", "scene levelStartScreen", "scene levelLoader", "scene Level" }, Play.Loads(lines));
		Assert.Equal(new[] { "1", "player", "SLASH, ARROW, HEALING POTION" }, new[] { "level", "turn", "hand" }.Select(k => s.State(k)));
	}

	[Fact]
	public void TheCreditsParkTheRunAndContinueBringsItBack()
	{
		// The state of a level 1 run, recorded before the restart, must come back unchanged after
		// Continue.
		string[] left = Play.Start("Level", "currentLevel=1").Type("state");
		Session s = Play.Again("gameStartMenu");
		Assert.Equal(new[] { "scene CreditsLoader", "scene Level" }, Play.Loads(s.Type("tap btn_Credits")));
		Assert.Equal("22", s.State("level"));
		// The parked run's level 1 is held in currentLevelHolder while the credits play as level
		// 22.
		Assert.Equal(new[] { 1, 1 }, new[] { "currentLevelHolder", "isCredits" }.Select(k => PlayerPrefs.GetInt(k)));
		Assert.Equal(new[] { "scene BackToMenuLoader", "scene gameStartMenu" }, Play.Loads(s.Type("tap Options", "tap btnRestart", "tap btnRestart")));
		Assert.Equal(new[] { "scene levelLoader", "scene Level" }, Play.Loads(s.Type("tap btn_Continue")));
		Assert.Equal(left, s.Type("state"));
	}

	[Fact]
	public void DeathAndTheCreditsPortalLeadBackToTheMenuWithContinueAsSaved()
	{
		string[] back = { "scene BackToMenuLoader", "scene gameStartMenu" };
		Session s = Play.Start("Level", "currentLevel=1");
		// Leaving a level with no parked run back to the menu leaves Continue disabled.
		Assert.Equal(back, Play.Loads(s.Type("tap Options", "tap btnRestart", "tap btnRestart")));
		Assert.EndsWith("sprite Logo_Continue_disabled", s.Type("find btn_Continue")[0]);
		// A level 22 left with its portal open beside the player, while a run is parked at level 5.
		Play.Start("Level", "currentLevel=22");
		int[] tokens = PlayerPrefsX.GetIntArray("tokenObj");
		// tokenObj is a flat grid, row by row of randomLvl.maxWidth cells, so cell (3, 8) is at 8
		// * maxWidth + 3.
		tokens[8 * randomLvl.maxWidth + 3] = 94;
		PlayerPrefsX.SetIntArray("tokenObj", tokens);
		PlayerPrefs.SetInt("continueGame", 1);
		PlayerPrefs.SetInt("currentLevelHolder", 5);
		// The changed prefs are written to the file before Play.Again reads it.
		PlayerPrefs.Save();
		s = Play.Again("Level");
		// Tapping that cell leads back to the menu, and Continue then shows as enabled.
		Assert.Equal(back, Play.Loads(s.Type("cell 3 8")));
		Assert.EndsWith("sprite Logo_Continue", s.Type("find btn_Continue")[0]);
	}
}
