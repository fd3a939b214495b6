/*
 * Frees unused assets and memory, then loads the scene named in loadScene.
 */
using UnityEngine;

public class scenePreLoader : MonoBehaviour {
	public string loadScene;
	
	void Awake()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
				
		Application.LoadLevel(loadScene);
	}
}
