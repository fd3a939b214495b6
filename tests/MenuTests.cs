/*
 * Menu starts gameStartMenu on a fresh prefs file with the given saved pairs. The tests then check
 * printed lines, PlayerPrefs keys and live GameObjects. btn_NewGame opens the trait choice, and
 * traits are chosen by dragging cards onto posCardPlace, negCardPlace or gemUnlockPlace. A card's
 * find line holds its path, position and sprite, so comparing two find lines checks that the card
 * is back where it started.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs of the main menu (gameStartMenu), one test each, typed as a user types them.
public class MenuTests
{
	static Session Menu(params string[] saved) { return Play.Start("gameStartMenu", saved); }

	[Fact]
	public void ContinueIsOffWithoutASavedLevel()
	{
		Session s = Menu();
		// Without a saved currentLevel, Continue shows the disabled sprite and tapping it prints
		// nothing.
		Assert.EndsWith("sprite Logo_Continue_disabled", s.Type("find btn_Continue")[0]);
		Assert.Empty(s.Type("tap btn_Continue"));
		Assert.EndsWith("sprite Logo_Continue", Menu("currentLevel=3").Type("find btn_Continue")[0]);
	}

	[Fact]
	public void NewGameSavesTheChosenTraitsAndGoesToTheMap()
	{
		// A saved run at level 7 with gold. Starting a new game resets currentLevel to 1 and
		// deletes the gold key.
		Session s = Menu("currentVersion=0.7.8.2", "posTrait2=1", "negTrait3=1", "gold=40", "currentLevel=7");
		string[] lines = s.Type("tap btn_NewGame", "drag posTrait2 posCardPlace", "drag negTrait3 negCardPlace", "tap NewCharGoBtn");
		Assert.Equal(new[] { "scene levelLoading_Loader", "scene loadLevel" }, Play.Loads(lines));
		Assert.Equal(new[] { 2, 3, 1 }, new[] { "posTrait", "negTrait", "currentLevel" }.Select(k => PlayerPrefs.GetInt(k)));
		Assert.False(PlayerPrefs.HasKey("gold"));
	}

	[Fact]
	public void ACardDroppedOnTheWrongSlotGoesBack()
	{
		Session s = Menu();
		// at keeps the first printed line, the card's starting find line, to compare with after
		// the drag.
		string at = s.Type("tap btn_NewGame", "find posTrait0")[0];
		s.Type("drag posTrait0 negCardPlace");
		// Dropped on the negative slot, the positive card returns to its start, no error card
		// stays shown and no trait is saved.
		Assert.Equal(new[] { at, "found no active traitCardIncorrect" }, s.Type("find posTrait0", "find traitCardIncorrect"));
		Assert.False(PlayerPrefs.HasKey("posTrait"));
	}

	[Fact]
	public void BackPutsTheTraitChoiceBackToItsStart()
	{
		Session s = Menu();
		string at = s.Type("tap btn_NewGame", "find posTrait0")[0];
		s.Type("drag posTrait0 posCardPlace", "tap Btn_Back", "tap btn_NewGame");
		Assert.Equal(new[] { at, "found no active traitBanner2" }, s.Type("find posTrait0", "find traitBanner2"));
	}

	[Fact]
	public void ATappedCardZoomsAndTheNextTapShrinksIt()
	{
		Session s = Menu();
		string at = s.Type("tap btn_NewGame", "find posTrait0")[0];
		// A tap zooms the card to scale 1 at a fixed spot. A tap anywhere else returns it to its
		// starting line and to scale 0.25.
		Assert.EndsWith("posTrait0 at (0, -250, 5) sprite posTrait0", s.Type("tap posTrait0", "find posTrait0")[0]);
		Assert.Equal(1f, GameObject.Find("posTrait0").transform.localScale.x);
		Assert.Equal(at, s.Type("tap 10 10", "find posTrait0")[0]);
		Assert.Equal(0.25f, GameObject.Find("posTrait0").transform.localScale.x);
	}

	[Fact]
	public void ALockedCardOnTheGemSlotUnlocksItsTrait()
	{
		// Two gems found: each unlock spends one, and then the slot is locked.
		Session s = Menu("traitGem=2");
		string[] lines = s.Type("tap btn_NewGame", "drag posTrait4_empty gemUnlockPlace", "find posTrait4_empty", "find posTrait4");
		// The tap and the drag print nothing, so lines[0] and lines[1] are the two find lines.
		Assert.Equal("found no active posTrait4_empty", lines[0]);
		Assert.EndsWith("/posTraitCardsParent/posTrait4 at (-450, -250, 10) sprite posTrait4", lines[1]);
		s.Type("drag posTrait0 posCardPlace", "drag negTrait5_empty gemUnlockPlace");
		// Each unlock sets its trait key to 1 and spends one gem, so two unlocks take traitGem
		// from 2 to 0.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { PlayerPrefs.GetInt("posTrait4"), PlayerPrefs.GetInt("negTrait5"), PlayerPrefs.GetInt("traitGem") });
		// With no gems left, the unlock slot is hidden and the locked slot is shown.
		Assert.Equal("found no active gemUnlockPlace", s.Type("find gemUnlockPlace")[0]);
		Assert.StartsWith("found /", s.Type("find gemLockPlace")[0]);
	}

	[Fact]
	public void ContinueLoadsTheSavedGame()
	{
		Assert.Equal(new[] { "scene levelLoader", "scene Level" }, Play.Loads(Menu("currentLevel=5").Type("tap btn_Continue")));
	}

	[Fact]
	public void CreditsClearContinueGameAndLoadTheCredits()
	{
		Session s = Menu("currentLevel=5", "continueGame=1");
		Assert.Equal(new[] { "scene CreditsLoader", "scene Level" }, Play.Loads(s.Type("tap btn_Credits")));
		// Going to the credits deletes continueGame rather than setting it to 0.
		Assert.False(PlayerPrefs.HasKey("continueGame"));
	}

	[Fact]
	public void TheStoreAndTwitterButtonsOpenTheirAddresses()
	{
		string[] lines = Menu().Type("tap btn_GameCenter", "tap btn_Twitter", "tap btn_TwitterSolrenia", "tap btn_TwitterWelvalio");
		// The four taps print seven url lines between them. The first is a store link, and the
		// seventh is checked against a fixed address.
		Assert.Equal(7, lines.Count(l => l.StartsWith("url ")));
		Assert.StartsWith("url market://details?id=", lines[0]);
		Assert.Equal("url http://www.twitter.com/sample_artist", lines[6]);
	}

	[Fact]
	public void TutorialAndSettingsOnlyPrint()
	{
		Assert.Equal(new[] { "log Tutorial", "log Settings" }, Menu().Type("tap btn_Tutorial", "tap btn_Settings"));
	}

	[Fact]
	public void StartAppliesTheSavedSettings()
	{
		Menu("currentVersion=0.7.8.2", "muteMusic=1", "muteFX=1", "posTrait3=1");
		// The saved mute flags pause sound, and the menu saves isTablet as 1. A saved posTrait3
		// shows that card, while posTrait4, which has no saved flag, stays absent.
		Assert.True(SoundManager.paused && AudioListener.volume == 0 && PlayerPrefs.GetInt("isTablet") == 1);
		Assert.NotNull(GameObject.Find("posTrait3"));
		Assert.Null(GameObject.Find("posTrait4"));
		SoundManager.paused = false;
		AudioListener.volume = 1;
		// When the saved currentVersion differs, posTrait3 is not shown and the stored version is
		// rewritten to the current one.
		Menu("currentVersion=0.7.7", "posTrait3=1");
		Assert.Null(GameObject.Find("posTrait3"));
		Assert.Equal("0.7.8.2", PlayerPrefs.GetString("currentVersion"));
	}
}
