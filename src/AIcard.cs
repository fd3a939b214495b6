/*
 * A card shown over an AI caster's head that then flies to a slot at the side of the screen. While
 * not moving, Update pins it above the caster by taking the caster's world position through the
 * main camera's viewport and back out through the tk2d camera. setPosition with a caster stores
 * the start point and takes the next slot from the shared randomLvl counter. It then starts
 * slideToSide, which shrinks the card in two steps and switches Update to the arc. hide plays the
 * card's animation backwards and then deactivates it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class AIcard : MonoBehaviour
{
	private Transform				myTrans;
	private Vector3					startPos;
	private Vector3					endPos;
	private bool					doMove			= false;
	private float					tParam			= 0;
	
	public  uiCardInfo				cardUI;
	public	GameObject				equipIcon;
	
	private Camera					mainCamera;
	private tk2dCamera				orthCamera;
	private	Transform				casterTrans;	
	
	private float					trajectoryHeight= 35f;
	
	void Start()
	{	
		myTrans					= transform;
		mainCamera					= Camera.main;
		orthCamera					= (tk2dCamera)GameObject.Find("tk2dCamera").GetComponent(typeof(tk2dCamera));
	}

	void Update()
	{
		if( doMove )
		{	if( tParam < 1.0f )
			{	tParam				+= Time.deltaTime * 3;		
				
				Vector3 vecHolder 		= Vector3.Lerp( startPos, endPos, tParam );
						// tParam goes from 0 to 1 in about a third of a second. The sine term adds
						// a hump that peaks at 35 units at tParam 0.5 and is 0 at both ends.
						// Clamp01 keeps the last step, such as 1.02, from dipping below endPos.
						vecHolder.y 	+= trajectoryHeight * Mathf.Sin( Mathf.Clamp01( tParam ) * Mathf.PI );
				
				myTrans.localPosition 	= vecHolder;
			}
		}
		else if(casterTrans)
			myTrans.position	= NormalizedViewportToWorldPoint(orthCamera, WorldToNormalizedViewportPoint( mainCamera, casterTrans.position + new Vector3(0, 1.4f, 0) ) );
	}
	
	public void setPosition(Vector3 stayPosition)
	{
		startPos		= stayPosition;
		endPos			= stayPosition;
	}
	
	public void setPosition(Vector3 startLoc, Transform cTrans)
	{
		casterTrans			= cTrans;
		startPos			= startLoc;
		// Each card takes the next slot down: the first at y 0, the second at y -70, the third at
		// -140. The counter is raised only after it is read.
		endPos				= new Vector3(0, -70 * randomLvl.aiCardCount, 0.3f);
		randomLvl.aiCardCount++;
		
		StartCoroutine(slideToSide());
	}
	
	public IEnumerator slideToSide()
	{
		yield return new WaitForSeconds(1);	
		
		iTween.ScaleTo(myTrans.gameObject, new Hashtable { {"scale", new Vector3(.25f, .25f, .25f)}, {"time", 0.25f}, {"easeType", "easeInOutCubic"} });

		yield return new WaitForSeconds(1);		
			
		iTween.ScaleTo(transform.gameObject, new Vector3(.1f, .1f, .1f),0.5f);
		
		// The arc starts from where the card was pinned over the caster, not from startLoc.
		startPos	= myTrans.localPosition;
		doMove 		= true;
	}
	
	public IEnumerator hide()
	{
		GameObject						obj				= this.gameObject;
		
		// A negative speed with time set to the clip's end plays the clip in reverse.
		obj.animation["aiCard"].speed					= -1f;
		obj.animation["aiCard"].time					= obj.animation["aiCard"].length;
		obj.animation.Play("aiCard");
		
		yield return new WaitForSeconds(.25f);
		
		obj.SetActive(false);
		
		foreach(Transform child in obj.transform)
		{
			if(child.renderer) child.renderer.enabled = false;		
		}

	yield return new WaitForSeconds(2);
	Destroy(obj);
	
	}
	
	public Vector3 WorldToNormalizedViewportPoint(Camera camera, Vector3 point)
	{
	    point = camera.WorldToViewportPoint(point);
	    if (camera.isOrthoGraphic)
	        point.z = 2.0f * (point.z - camera.nearClipPlane) / (camera.farClipPlane - camera.nearClipPlane) - 1;
	    else
	        point.z = (camera.farClipPlane + camera.nearClipPlane) / (camera.farClipPlane - camera.nearClipPlane) + 1 / point.z * (-2 * camera.farClipPlane * camera.nearClipPlane / (camera.farClipPlane - camera.nearClipPlane));
	    return point;
	}
	
	public Vector3 NormalizedViewportToWorldPoint(tk2dCamera camera, Vector3 point)
	{
		// Only x and y carry over from the main camera, and depth is replaced by a fixed 0.5.
		point.z 		= 0.5f; 
	    return camera.ScreenCamera.ViewportToWorldPoint (point);
	}
}
