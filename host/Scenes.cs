// The scenes of the game, as the engine's scene files held them: each setup builds the objects the
// scripts look up or bind, with blank art.
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("splash", delegate { Holder<splashScreen>("splashScreen"); });
		Engine.RegisterScene("gameStartMenu", Menu);
		Engine.RegisterScene("levelLoader", delegate { Holder<levelLoader>("levelLoader"); });
		Engine.RegisterScene("BackToMenuLoader", delegate { Holder<backToMenuLoader>("backToMenuLoader"); });
		Engine.RegisterScene("CreditsLoader", delegate { Holder<creditsLoader>("creditsLoader"); });
		Engine.RegisterScene("levelLoading_Loader", delegate { Holder<scenePreLoader>("scenePreLoader").loadScene = "loadLevel"; });
		Engine.RegisterScene("BetweenLevelLoading_Loader", delegate { Holder<scenePreLoader>("scenePreLoader").loadScene = "levelStartScreen"; });
		Engine.RegisterScene("loadLevel", MapScene);
		Engine.RegisterScene("levelStartScreen", ChapterScene);
		Engine.RegisterScene("Level", LevelScene);
	}

	// An object that carries one script.
	static T Holder<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	// ---- building blocks of the scene setups ----

	static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// An object that can be touched: a box collider of the given size.
	static GameObject Touchable(string name, Transform parent, float x, float y, float z, float w, float h, float d = 1)
	{
		GameObject go = Obj(name, parent, x, y, z);
		go.AddComponent<BoxCollider>().size = new Vector3(w, h, d);
		return go;
	}

	// A prefab: kept out of the scene, copied by Instantiate.
	static GameObject Prefab(string name)
	{
		return Engine.MakePrefab(new GameObject(name));
	}

	static Camera Cam(string name, string tag, bool orthographic, float size, Vector3 position, Quaternion rotation)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.position = position;
		go.transform.rotation = rotation;
		Camera c = go.AddComponent<Camera>();
		c.orthographic = orthographic;
		c.orthographicSize = size;
		return c;
	}

	// An orthographic camera at the origin whose world units are screen pixels around the centre.
	static Camera PixelCamera(string name, string tag)
	{
		return Cam(name, tag, true, Screen.height / 2f, Vector3.zero, Quaternion.identity);
	}

	static Animation Anim(GameObject go, params string[] clips)
	{
		Animation a = go.AddComponent<Animation>();
		a.clips = Array.ConvertAll(clips, c => new AnimationClip(c, 0.5f));
		if (clips.Length > 0) a.clip = a.clips[0];
		return a;
	}

	static T Art<T>(string name) where T : UnityEngine.Object, new()
	{
		T art = new T();
		art.name = name;
		return art;
	}

	// What "state" shows beyond the scene's name: in a level, the turn, the player, the hand and
	// the enemies.
	public static void State(Action<string> show)
	{
		GameObject code = GameObject.Find("Code");
		playerScript p = code == null ? null : code.GetComponent<playerScript>();
		if (p == null) return;
		charStatus me = p.playerToken == null ? null : p.playerToken.GetComponent<charStatus>();
		show("level: " + code.GetComponent<setupLvl>().currentLevel);
		show("turn: " + (p.isPlayersTurn ? "player" : "enemy"));
		show("player: " + playerScript.playerPos.x + " " + playerScript.playerPos.y);
		if (me != null)
		{
			show("health: " + me.health + "/" + me.maxHealth);
			show("mana: " + me.mana + "/" + me.maxMana);
		}
		show("gold: " + p.gold);
		show("hand: " + string.Join(", ", Array.ConvertAll(code.GetComponent<cardScript>().uiCard, c => c.card == null ? "-" : c.card.title)));
		foreach (Transform e in code.GetComponent<setupLvl>().EnemyGroup)
		{
			charStatus s = e.GetComponent<charStatus>();
			if (s != null && s.health > 0 && e.position.y < 80)
				show("enemy: " + e.name + " " + Mathf.RoundToInt(e.position.x) + " " + Mathf.RoundToInt(e.position.z) + " " + s.health);
		}
	}
}
