/*
 * Loads the named sprite from Resources into this object's SpriteRenderer when enabled, in the
 * editor as well. An empty name leaves the sprite unchanged. On disable it clears the sprite and
 * unloads unused assets.
 */
using UnityEngine;

[ExecuteInEditMode]
public class spriteSwapper : MonoBehaviour {	
	public string path = "src/GUI/";
	public string mySprite;
	
	void OnEnable () {
		if(mySprite != string.Empty)
			((SpriteRenderer)this.GetComponent(typeof(SpriteRenderer))).sprite = Resources.Load(path + mySprite, typeof(Sprite)) as Sprite;
	}
	
	void OnDisable () {
		((SpriteRenderer)this.GetComponent(typeof(SpriteRenderer))).sprite = null;
		Resources.UnloadUnusedAssets();
	}
}
