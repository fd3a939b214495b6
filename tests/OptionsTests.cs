/*
 * Checks the level's options panel and the camera gestures on a new level 1. Each test types the
 * same commands a user would. The options tests follow the panel from the top-menu button through
 * its sliding pages to its close button. They also cover the music and sound toggles, which save
 * to prefs, and the two-tap restart. The camera test tracks the camera's position through pinch,
 * rotate and pan.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The level's options panel and the camera gestures, one test per job, typed as a user types them.
public class OptionsTests
{
	/// <summary>
	/// Saved pairs are applied in order after currentLevel=1, so a caller's own currentLevel would
	/// replace it.
	/// </summary>
	static Session Level(params string[] saved) { return Play.Start("Level", new[] { "currentLevel=1" }.Concat(saved).ToArray()); }

	// The labels of the panel's buttons: music, sound, restart.
	static string[] Labels(Session s) { return s.Type("find text").Select(l => l.Substring(l.IndexOf(" text ") + 6)).ToArray(); }

	[Fact]
	public void OptionsOpensItsPagesSlideAndItsButtonClosesIt()
	{
		Session s = Level();
		// Opening the panel hides the Options button itself; 381 shows it back at its top-menu
		// spot after optionsBtn closes the panel.
		Assert.Equal(new[] { "found no active Options" }, s.Type("tap Options", "find Options"));
		// A drag 300 to the left turns one page.
		s.Type("drag OptionSliderCollider btnMuteMusic");
		// After one page turn the second dot of optionPages is the one drawn in white.
		Assert.Equal(new[] { "found /UI/centerScreenAnchor/optionsGUI/OptionsContent at (-382, 1924, -1)",
			"found /UI/centerScreenAnchor/optionsGUI/optionPages at (768, 1654, -2) text \". <color=white>.</color> . . .\"" }, s.Type("find OptionsContent", "find optionPages"));
		Assert.Equal(new[] { "found no active optionsGUI", "found /UI/topMenu/Options at (1400, 3000, 0)" }, s.Type("tap optionsBtn", "find optionsGUI", "find Options"));
	}

	[Fact]
	public void MusicAndSoundStartAsSavedAndToggle()
	{
		Session s = Level("muteMusic=1", "muteFX=0");
		// muteMusic=1 starts the music paused, while muteFX=0 leaves the listener at full volume.
		Assert.True(SoundManager.paused && AudioListener.volume == 1);
		s.Type("tap Options");
		Assert.Equal(new[] { "\"MUSIC OFF\"", "\"SOUND ON\"" }, Labels(s).Take(2));
		s.Type("tap btnMuteMusic", "tap btnMuteFX");
		Assert.Equal(new[] { "\"MUSIC ON\"", "\"SOUND OFF\"" }, Labels(s).Take(2));
		Assert.True(!SoundManager.paused && AudioListener.volume == 0);
		Assert.Equal(new[] { 0, 1 }, new[] { PlayerPrefs.GetInt("muteMusic"), PlayerPrefs.GetInt("muteFX") });
		// AudioListener.volume is static, so the 0 set by the sound toggle would outlast this
		// session.
		AudioListener.volume = 1;
	}

	[Fact]
	public void RestartAsksAgainThenEndsTheRunAtTheMenu()
	{
		Session s = Level();
		// The first tap only changes the label, so no lines and no scene load come back.
		Assert.Empty(s.Type("tap Options", "tap btnRestart"));
		Assert.Equal("\"真的吗?\"", Labels(s)[2]);
		Assert.Equal(new[] { "scene BackToMenuLoader", "scene gameStartMenu" }, Play.Loads(s.Type("tap btnRestart")));
		// Ending the run deletes currentLevel from prefs, so no saved level remains to continue.
		Assert.False(PlayerPrefs.HasKey("currentLevel"));
	}

	[Fact]
	public void WithoutRecordingTheRecordAndFaceCamButtonsStayHidden()
	{
		Session s = Level();
		// The top menu shows the options button alone: the record and moment buttons stay hidden.
		Assert.Equal(new[] { "found /UI/topMenu/Options at (1400, 3000, 0)" }, s.Type("find Options"));
		Assert.Equal(new[] { "found no active btnRecord", "found no active btnFaceCam" }, s.Type("tap Options", "find btnRecord", "find btnFaceCam"));
	}

	[Fact]
	public void PinchZoomsWithinItsLimitsRotateTurnsAndPanSpringsBack()
	{
		Session s = Level();
		// The camera looks at the player (2 0 8) from 10 away, pitched 60 degrees.
		Assert.Equal(new[] { "found /Main Camera at (2, 5.2, 5)" }, s.Type("pinch 2", "wait 3", "find Main Camera"));
		// Here the offsets are 10 back and 17.32 up, a distance of 20, which is the farthest the
		// pinch reaches.
		Assert.Equal(new[] { "found /Main Camera at (2, 17.32, -2)" }, s.Type("pinch -100", "wait 3", "find Main Camera"));
		// The camera swings around the player and stays 20 from it, since the offsets (-12.08,
		// 6.84, -14.4) have that length.
		Assert.Equal(new[] { "found /Main Camera at (-10.08, 6.84, -6.4)" }, s.Type("rotate 5", "wait 3", "find Main Camera"));
		Transform cam = Camera.main.transform;
		Vector3 at = cam.position;
		s.Type("pan 3000 0");
		// While the pan is held, the camera moves left of its old x.
		Assert.True(cam.position.x < at.x - 0.1f);
		s.Type("wait 3");
		// After three seconds the camera has come back to within 0.001 of where the pan started.
		Assert.True((cam.position - at).magnitude < 0.001f);
	}
}
