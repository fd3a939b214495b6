/*
 * Loads the Level scene as soon as this object starts.
 */
using UnityEngine;


public class splashScreen:MonoBehaviour{
	void Start ()
	{
		Application.LoadLevel("Level");
	}

}
