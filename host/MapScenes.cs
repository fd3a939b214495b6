// The scenes between levels: the map (loadLevel) and the chapter page (levelStartScreen). Both are
// seen by a pixel camera; their objects sit on a page 10 units in front of it.
using UnityEngine;

public static partial class Scenes
{
	// The seven regions of the map (three levels each), where the go button stands for each.
	static readonly Vector2[] regions = {
		new Vector2(-375, -711), new Vector2(378, -711), new Vector2(245, -81), new Vector2(-372, -251),
		new Vector2(189, 365), new Vector2(473, 717), new Vector2(-313, 815) };

	static GameObject[] Row(string name, Transform page, int n, bool active, params string[] clips)
	{
		GameObject[] row = new GameObject[n];
		for (int i = 0; i < n; i++)
		{
			row[i] = Obj(name + i, page, regions[i].x, regions[i].y);
			row[i].SetActive(active);
			if (clips.Length > 0) Anim(row[i], clips);
		}
		return row;
	}

	// The map: a path mask before each region but the first, a location, done mark and highlight
	// per region (named by index), the tomb marker (off the map until placed) and the go button;
	// a tap on the map's background is a missed tap.
	static void MapScene()
	{
		Camera cam = PixelCamera("Main Camera", "MainCamera");
		Transform page = Obj("map", null, 0, 0, 10).transform;
		Touchable("background", page, 0, 0, 5, Screen.width, Screen.height);
		loadLevel map = Holder<loadLevel>("loadLevel");
		map.mainCamera = cam;
		map.audioSrc = map.gameObject.AddComponent<AudioSource>();
		map.doMissionAudio = Art<AudioClip>("doMission");
		map.closeUpAreaAudio = Art<AudioClip>("closeUpArea");
		map.missedClickAreaAudio = Art<AudioClip>("missedClickArea");
		map.pathMask = Row("pathMask", page, 6, true, "reveal");
		map.loc = Row("loc", page, 7, true, "pulse");
		map.locDone = Row("locDone", page, 6, false);
		map.highlight = Row("highlight", page, 7, false);
		map.tombLoc = Obj("tomb", page, 0, -3000).transform;
		map.goButton = Touchable("goButton", page, 0, 0, 0, 200, 200);
	}

	// The chapter page: the book's background (its art is loaded by the script), the chapter sprite,
	// one description text a level (named by level, shown by the script) and the go button.
	static void ChapterScene()
	{
		Camera cam = PixelCamera("Main Camera", "MainCamera");
		Transform page = Obj("chapterPage", null, 0, 0, 10).transform;
		levelStartScreen screen = Holder<levelStartScreen>("levelStartScreen");
		screen.mainCamera = cam;
		screen.audioSrc = screen.gameObject.AddComponent<AudioSource>();
		screen.startMissionAudio = Art<AudioClip>("startMission");
		screen.bg = Obj("bg", page).AddComponent<tk2dSprite>();
		screen.chapter = Obj("chapter", page, 0, 700).AddComponent<tk2dSprite>();
		screen.chapter.spriteName = "chapter1";
		screen.startGraphic = Obj("startGraphic", page, 0, 400);
		screen.textDesc = new GameObject[21];
		for (int i = 0; i < 21; i++)
		{
			screen.textDesc[i] = Obj("textDesc" + (i + 1), page);
			screen.textDesc[i].SetActive(false);
		}
		screen.goButton = Touchable("goButton", page, 0, -800, 0, 300, 200);
	}
}
