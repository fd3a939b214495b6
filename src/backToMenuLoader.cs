/*
 * Frees unused assets and memory, then loads the start menu scene.
 */
using UnityEngine;

public class backToMenuLoader : MonoBehaviour {
	
	void Awake()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
				
		Application.LoadLevel("gameStartMenu");
	}
}
