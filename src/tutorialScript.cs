/*
 * Component whose Start and Update are empty, so it adds no behavior.
 */
using UnityEngine;

public class tutorialScript : MonoBehaviour
{
	public virtual void Start()
	{
	}
	
	public virtual void Update()
	{
	}
}
