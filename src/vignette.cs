using UnityEngine;

[System.Serializable]

public class vignette : MonoBehaviour {
	
	public Sprite topLeft;

	// Use this for initialization
	public virtual void Start () {
		// Without a tk2dSprite on this object the scale is left as it is.
		tk2dSprite vigSprite = (tk2dSprite)GetComponent( typeof( tk2dSprite ) );
		if ( vigSprite == null ) { return; }
		
		// Screen.height/2 is integer division before the float arithmetic. Example: a height of
		// 1024 gives (512 - 247) / 512 ≈ 0.518. Heights of 495 or less give zero or a negative y
		// scale.
		float mod = ( Screen.height/2 - 247f ) / 512f;
		Vector3 s = this.transform.localScale;
		s.y = mod;
		this.transform.localScale = s;
	}
	
}
