/*
 * Drops a tile into place: setReadyForPlacement stores a delay, doPlacement waits it and sets
 * doPlace, then Update lowers the object and finishes by spawning shared particles, making any
 * FS_ShadowSimple static again, playing placeItemAudio and removing this component.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]


public class placeTiles : MonoBehaviour
{
	
	public bool readyForPlace; //has to be ready to do placement
	
	//slight pause interval
	private float placementPause;
	public bool doPlace;
	private Transform myTrans;
	
	private float startPos;
	private float endPos;
	
	public bool slowPlacement;

	
	public virtual void  Start (){
		myTrans = transform;
		// Both ends are offsets from the starting height, so a tile at y=100 falls from 6 to 0.
		startPos = myTrans.position.y - 94;
		endPos = myTrans.position.y - 100;
		if(myTrans.position.y == 0)
			Destroy(this);
	}

	float tParam;
	public virtual void  Update (){
		if(doPlace){
			if(tParam < 1){
				if(tParam == 0 && (FS_ShadowSimple) GetComponent(typeof(FS_ShadowSimple)))
					((FS_ShadowSimple)GetComponent(typeof(FS_ShadowSimple))).isStatic = false;
				
				// tParam reaches 1 in about 0.2 seconds when slow, 0.1 otherwise.
				if(slowPlacement)
					tParam += Time.deltaTime * 5;
				else
					tParam += Time.deltaTime * 10;
				
				float y = Mathf.Lerp(startPos, endPos, tParam);
				Vector3 p = myTrans.position;
				p.y = y;
				myTrans.position = p;
				
			}
			else
			{
				GameObject particleBrick = randomLvl.sPlaceParticles;
				Instantiate(particleBrick, myTrans.position, particleBrick.transform.rotation);
				
				if((FS_ShadowSimple) GetComponent(typeof(FS_ShadowSimple))){
					((FS_ShadowSimple)GetComponent(typeof(FS_ShadowSimple))).isStatic = true;
				}
				if((placeItemAudio) GetComponent(typeof(placeItemAudio))){
					((placeItemAudio)GetComponent(typeof(placeItemAudio))).doSound();
				}
				
				Destroy(this);
			}
		}
	}
	
	public virtual void  setReadyForPlacement ( float  a  ){
		readyForPlace = true; //has to be ready to do placement
		
		//slight pause interval
		placementPause = a;
	}
	
	public virtual IEnumerator doPlacement (){
		// Without setReadyForPlacement this ends at once and doPlace stays false.
		if(readyForPlace){
		yield return new WaitForSeconds(placementPause);
			doPlace = true;
		}
	}
}
