/*
 * On start, halts and clears any attached particle system, then plays it again after a random
 * delay.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]


public class particleRandomStart : MonoBehaviour
{
	
	public virtual void  Start (){
		StartCoroutine(doDelay());
	}
	
	public virtual IEnumerator doDelay (){
		ParticleSystem p = (ParticleSystem) GetComponent(typeof(ParticleSystem));
		if(p != null){
			p.Stop();
			p.Clear();
			
			// The integer range excludes 200, so the delay runs from 0.50 to 1.99 seconds.
			yield return new WaitForSeconds(Random.Range(50,200) * 0.01f);
			p.Play();
			
		}
	}
}
