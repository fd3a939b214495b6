using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	static Session At(string scene, int level, int tombLevel = 0, int mute = 0)
	{
		return Play.Start(scene, "currentLevel=" + level, "tombLevel=" + tombLevel, "muteMusic=" + mute, "muteFX=" + mute);
	}

	[Fact]
	public void MapShowsDoneRegionsTheNextOneAndTheTombAndGoesOnToTheChapterPage()
	{
		Session s = At("loadLevel", 7, 8);
		Assert.Equal(new[] { "found no active pathMask0" }, s.Type("find pathMask0"));
		Assert.Equal(new[] { "found no active loc1" }, s.Type("find loc1"));
		Assert.Equal(new[] { "found /map/locDone1 at (378, -711, 10)" }, s.Type("find locDone1"));
		Assert.Equal(new[] { "found /map/highlight2 at (245, -81, 10)" }, s.Type("find highlight2"));
		Assert.Equal(new[] { "found /map/tomb at (252, -205, 10)" }, s.Type("find tomb"));
		Assert.Empty(s.Type("tap 700 0"));
		Assert.Equal("missedClickArea", GameObject.Find("loadLevel").GetComponent<AudioSource>().lastPlayed.name);
		Assert.Equal(new[] { "scene BetweenLevelLoading_Loader", "scene levelStartScreen" }, s.Type("tap goButton"));
		Assert.Contains("scene Level", s.Type("tap goButton"));
	}

	[Fact]
	public void ChapterPageShowsTheLevelsArtAndTextAndGoesOnToTheLevel()
	{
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
		Session s = Play.Start("levelStartScreen");
		Assert.Equal(new[] { "found /chapterPage/textDesc1 at (0, 0, 10)" }, s.Type("find textDesc1"));
		Assert.EndsWith("adventureBook_Isle", s.Type("find bg")[0]);
	}
}
