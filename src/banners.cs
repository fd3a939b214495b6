/*
 * Deactivates this game object five seconds after its first Update while active; disabling clears
 * the flag so re-enabling restarts the timer.
 */
using System;

[Serializable]
public class banners : UnityEngine.MonoBehaviour {
	private bool initialized;
	
	public virtual void OnDisable (){
		this.initialized = false;
	}
	
	public virtual void Update (){
		if (!this.initialized) {
			this.StartCoroutine(this.Initialize());
		}
	}
	
	public virtual System.Collections.IEnumerator  Initialize () {
		// Set before the wait so later frames don't start a second timer.
		this.initialized = true;
		yield return new UnityEngine.WaitForSeconds(5);
		this.gameObject.SetActive(false);
	}
}
