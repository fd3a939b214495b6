using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs of the main menu (gameStartMenu), one test each, typed as a user types them.
public class MenuTests
{
	// The menu on a prefs file of its own; each "KEY=VALUE" is what a user's earlier runs left saved.
	static Session Menu(params string[] saved)
	{
		Session s = new Session(Path.GetTempFileName(), 1);
		foreach (string[] kv in saved.Select(p => p.Split('=')))
		{
			int n;
			if (int.TryParse(kv[1], out n)) PlayerPrefs.SetInt(kv[0], n); else PlayerPrefs.SetString(kv[0], kv[1]);
		}
		s.Start("gameStartMenu");
		return s;
	}

	static string[] Run(Session s, params string[] commands)
	{
		int from = s.Lines.Count;
		foreach (string c in commands) s.Run(c);
		return s.Lines.Skip(from).ToArray();
	}

	static string[] Loads(string[] lines) { return lines.Where(l => l.StartsWith("scene ")).ToArray(); }

	[Fact]
	public void ContinueIsOffWithoutASavedLevel()
	{
		Session s = Menu();
		Assert.EndsWith("sprite Logo_Continue_disabled", Run(s, "find btn_Continue")[0]);
		Assert.Empty(Run(s, "tap btn_Continue"));
		Assert.EndsWith("sprite Logo_Continue", Run(Menu("currentLevel=3"), "find btn_Continue")[0]);
	}

	[Fact]
	public void NewGameSavesTheChosenTraitsAndGoesToTheMap()
	{
		Session s = Menu("currentVersion=0.7.8.2", "posTrait2=1", "negTrait3=1", "gold=40", "currentLevel=7");
		string[] lines = Run(s, "tap btn_NewGame", "drag posTrait2 posCardPlace", "drag negTrait3 negCardPlace", "tap NewCharGoBtn");
		Assert.Equal(new[] { "scene levelLoading_Loader", "scene loadLevel" }, Loads(lines));
		Assert.Equal(new[] { 2, 3, 1 }, new[] { "posTrait", "negTrait", "currentLevel" }.Select(k => PlayerPrefs.GetInt(k)));
		Assert.False(PlayerPrefs.HasKey("gold"));
	}

	[Fact]
	public void ACardDroppedOnTheWrongSlotGoesBack()
	{
		Session s = Menu();
		string at = Run(s, "tap btn_NewGame", "find posTrait0")[0];
		Run(s, "drag posTrait0 negCardPlace");
		Assert.Equal(new[] { at, "found no active traitCardIncorrect" }, Run(s, "find posTrait0", "find traitCardIncorrect"));
		Assert.False(PlayerPrefs.HasKey("posTrait"));
	}

	[Fact]
	public void BackPutsTheTraitChoiceBackToItsStart()
	{
		Session s = Menu();
		string at = Run(s, "tap btn_NewGame", "find posTrait0")[0];
		Run(s, "drag posTrait0 posCardPlace", "tap Btn_Back", "tap btn_NewGame");
		Assert.Equal(new[] { at, "found no active traitBanner2" }, Run(s, "find posTrait0", "find traitBanner2"));
	}

	[Fact]
	public void ATappedCardZoomsAndTheNextTapShrinksIt()
	{
		Session s = Menu();
		string at = Run(s, "tap btn_NewGame", "find posTrait0")[0];
		Assert.EndsWith("posTrait0 at (0, -250, 5) sprite posTrait0", Run(s, "tap posTrait0", "find posTrait0")[0]);
		Assert.Equal(1f, GameObject.Find("posTrait0").transform.localScale.x);
		Assert.Equal(at, Run(s, "tap 10 10", "find posTrait0")[0]);
		Assert.Equal(0.25f, GameObject.Find("posTrait0").transform.localScale.x);
	}

	[Fact]
	public void ALockedCardOnTheGemSlotUnlocksItsTrait()
	{
		Session s = Menu();
		string[] lines = Run(s, "tap btn_NewGame", "drag posTrait4_empty gemUnlockPlace", "find posTrait4_empty", "find posTrait4");
		Assert.Equal("found no active posTrait4_empty", lines[0]);
		Assert.EndsWith("/posTraitCardsParent/posTrait4 at (-450, -250, 10) sprite posTrait4", lines[1]);
		Run(s, "drag posTrait0 posCardPlace", "drag negTrait5_empty gemUnlockPlace");
		Assert.Equal(new[] { 1, 1 }, new[] { PlayerPrefs.GetInt("posTrait4"), PlayerPrefs.GetInt("negTrait5") });
	}

	[Fact]
	public void ContinueLoadsTheSavedGame()
	{
		Assert.Equal(new[] { "scene levelLoader", "scene Level" }, Loads(Run(Menu("currentLevel=5"), "tap btn_Continue")));
	}

	[Fact]
	public void CreditsClearContinueGameAndLoadTheCredits()
	{
		Session s = Menu("currentLevel=5", "continueGame=1");
		Assert.Equal(new[] { "scene CreditsLoader", "scene Level" }, Loads(Run(s, "tap btn_Credits")));
		Assert.False(PlayerPrefs.HasKey("continueGame"));
	}

	[Fact]
	public void TheStoreAndTwitterButtonsOpenTheirAddresses()
	{
		string[] lines = Run(Menu(), "tap btn_GameCenter", "tap btn_Twitter", "tap btn_TwitterSolrenia", "tap btn_TwitterWelvalio");
		Assert.Equal(7, lines.Count(l => l.StartsWith("url ")));
		Assert.Equal("url market://details?id=com.Veldefen.CardDungeon/", lines[0]);
		Assert.Equal("url http://www.twitter.com/sample_artist", lines[6]);
	}

	[Fact]
	public void TutorialAndSettingsOnlyPrint()
	{
		Assert.Equal(new[] { "log Tutorial", "log Settings" }, Run(Menu(), "tap btn_Tutorial", "tap btn_Settings"));
	}

	[Fact]
	public void StartAppliesTheSavedSettings()
	{
		Menu("currentVersion=0.7.8.2", "muteMusic=1", "muteFX=1", "posTrait3=1");
		Assert.True(SoundManager.paused && AudioListener.volume == 0 && PlayerPrefs.GetInt("isTablet") == 1);
		Assert.NotNull(GameObject.Find("posTrait3"));
		Assert.Null(GameObject.Find("posTrait4"));
		SoundManager.paused = false;
		AudioListener.volume = 1;
		Menu("currentVersion=0.7.7", "posTrait3=1");
		Assert.Null(GameObject.Find("posTrait3"));
		Assert.Equal("0.7.8.2", PlayerPrefs.GetString("currentVersion"));
	}
}
