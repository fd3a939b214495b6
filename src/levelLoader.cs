/*
 * Frees unused assets and memory, then loads the Level scene.
 */
using UnityEngine;

public class levelLoader : MonoBehaviour {
	void Awake()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		
		Application.LoadLevel("Level");
	}
}
