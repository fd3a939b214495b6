/*
 * Serializable per-card state: object, location index and animation flags; bounces upward, discard
 * count one.
 */
using UnityEngine;
using System;

[Serializable]
public class pCard 
{
	public GameObject obj;
	public bool doUpdatePos;
	public int curLoc;
	public bool doSpin;
	public bool doBounce;
	public bool doBounceUp;
	public int discardCount;
	
	public pCard()
	{
		this.doBounceUp = true;
		this.discardCount = 1;
	}
}
