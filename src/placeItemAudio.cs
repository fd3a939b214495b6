/*
 * Plays a placement clip with linear falloff from 5 to 20 units, reusing an existing AudioSource
 * or adding a temporary one; setAudio picks a random clip only when none is assigned.
 */
using UnityEngine;

[System.Serializable]


public class placeItemAudio : MonoBehaviour
{
	
	
	public AudioClip itemPlacedAudio;
	
	public virtual void  doSound (){
		if(itemPlacedAudio){
			bool cleanUpSource = true;
			AudioSource source = null;
			if((AudioSource) GetComponent(typeof(AudioSource))== null){
				source = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
			} else {
				source = (AudioSource) GetComponent(typeof(AudioSource));
				cleanUpSource = false;
			}
			source.clip = itemPlacedAudio;
			source.pitch = 1;
			source.minDistance = 5;
			source.maxDistance = 20;
			source.rolloffMode =  AudioRolloffMode.Linear;
			source.pitch = 1;
			source.Play();
			// Only a source added here is destroyed, 0.1 seconds after the clip's length, so an
			// existing source is left in place.
			if(cleanUpSource)
				Destroy(source,itemPlacedAudio.length+0.1f);
		}
	}
	
	public virtual void  setAudio (AudioClip[] a){
		if(itemPlacedAudio==null && a.Length > 0)
			itemPlacedAudio = a[Random.Range(0, a.Length)];	
	}
}
