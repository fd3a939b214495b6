using System.IO;
using UnityEngine;
using Xunit;

public class MapTests
{
	static Session At(string scene, int level, int tombLevel = 0, int mute = 0)
	{
		Session s = new Session(Path.GetTempFileName(), 1);
		PlayerPrefs.SetInt("currentLevel", level);
		PlayerPrefs.SetInt("tombLevel", tombLevel);
		PlayerPrefs.SetInt("muteMusic", mute);
		PlayerPrefs.SetInt("muteFX", mute);
		s.Start(scene);
		return s;
	}

	string[] Run(Session s, string line)
	{
		int from = s.Lines.Count;
		s.Run(line);
		return s.Lines.GetRange(from, s.Lines.Count - from).ToArray();
	}

	[Fact]
	public void MapShowsDoneRegionsTheNextOneAndTheTombAndGoesOnToTheChapterPage()
	{
		Session s = At("loadLevel", 7, 8);
		Assert.Equal(new[] { "found no active pathMask0" }, Run(s, "find pathMask0"));
		Assert.Equal(new[] { "found no active loc1" }, Run(s, "find loc1"));
		Assert.Equal(new[] { "found /map/locDone1 at (378, -711, 10)" }, Run(s, "find locDone1"));
		Assert.Equal(new[] { "found /map/highlight2 at (245, -81, 10)" }, Run(s, "find highlight2"));
		Assert.Equal(new[] { "found /map/tomb at (252, -205, 10)" }, Run(s, "find tomb"));
		Assert.Empty(Run(s, "tap 700 0"));
		Assert.Equal("missedClickArea", GameObject.Find("loadLevel").GetComponent<AudioSource>().lastPlayed.name);
		Assert.Equal(new[] { "scene BetweenLevelLoading_Loader", "scene levelStartScreen" }, Run(s, "tap goButton"));
		Assert.Contains("scene Level", Run(s, "tap goButton"));
	}

	[Fact]
	public void ChapterPageShowsTheLevelsArtAndTextAndGoesOnToTheLevel()
	{
		Session s = At("levelStartScreen", 5, 0, 1);
		Assert.True(SoundManager.paused && AudioListener.volume == 0);
		SoundManager.paused = false;
		AudioListener.volume = 1;
		Assert.Equal(new[] { "found /chapterPage/chapter at (0, 700, 10) sprite chapter2" }, Run(s, "find chapter"));
		Assert.Equal(new[] { "found /chapterPage/bg at (0, 0, 10) sprite adventureBook of src/GUI/adventureBook_Monovis" }, Run(s, "find bg"));
		Assert.Equal(new[] { "found /chapterPage/textDesc5 at (0, 0, 10)" }, Run(s, "find textDesc5"));
		Assert.Equal(new[] { "scene levelLoader", "scene Level", "not built yet: Level" }, Run(s, "tap goButton"));
	}
}
