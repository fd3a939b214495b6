/*
 * Each frame turns the object toward the camera around its vertical axis only, ignoring height
 * difference.
 */
using UnityEngine;

[System.Serializable]

public class billBoard : MonoBehaviour {

	// Update is called once per frame
	public virtual void Update () {
		Vector3 targetPos = Camera.main.transform.position - this.transform.position;
		targetPos.x = targetPos.z = 0;
		
		this.transform.LookAt( Camera.main.transform.position - targetPos );
	}
	
}
