/*
 * Once the animation stops, moves every child to this object's parent, then destroys this object a
 * quarter second later.
 */
using UnityEngine;

[System.Serializable]

public class animParentScript : MonoBehaviour {
	
	public bool isDone;

	// Update is called once per frame
	public virtual void Update () {
	
		if ( !animation.isPlaying && !isDone ) {
			isDone = true;
			int i = 0;
			// Children are collected first so reparenting doesn't disturb the loop.
			Transform[] parts = new Transform[transform.childCount];
			foreach ( Transform c in transform) {
				parts[i] = c;
				i++;
			}
			
			foreach ( Transform p in parts ) {
				p.parent = transform.parent;
			}
			Destroy( gameObject, 250/1000.0f );
		}
		
	}
}
