/*
 * Moves this object's particle renderer onto the Foreground sorting layer at start.
 */
using UnityEngine;


public class moveToForeground:MonoBehaviour{

	void Start ()
	{
		particleSystem.renderer.sortingLayerName 	= "Foreground";
	}

}
