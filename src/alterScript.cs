/*
 * Removes the seal and both particle objects immediately when useAlter is called.
 */
using UnityEngine;

[System.Serializable]

public class alterScript : MonoBehaviour {
	
	public GameObject seal;
	public GameObject particles1;
	public GameObject particles2;

	public virtual void useAlter () {
		Destroy( seal, 0 );
		Destroy( particles1, 0 ); 
		Destroy( particles2, 0 ); 
	}
	
}
