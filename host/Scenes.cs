// The scenes of the game, as the engine's scene files held them: each setup builds the objects the
// scripts look up or bind, with blank art.
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("splash", delegate { Holder<splashScreen>("splashScreen"); });
		Engine.RegisterScene("levelLoader", delegate { Holder<levelLoader>("levelLoader"); });
		Engine.RegisterScene("BackToMenuLoader", delegate { Holder<backToMenuLoader>("backToMenuLoader"); });
		Engine.RegisterScene("CreditsLoader", delegate { Holder<creditsLoader>("creditsLoader"); });
		Engine.RegisterScene("levelLoading_Loader", delegate { Holder<scenePreLoader>("scenePreLoader").loadScene = "loadLevel"; });
		Engine.RegisterScene("BetweenLevelLoading_Loader", delegate { Holder<scenePreLoader>("scenePreLoader").loadScene = "levelStartScreen"; });
	}

	// An object that carries one script.
	static T Holder<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	// What "state" shows beyond the scene's name.
	public static void State(Action<string> show)
	{
	}
}
