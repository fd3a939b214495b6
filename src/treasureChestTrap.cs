/*
 * Holds a chest's trap skill, -1 unless set; Start does nothing.
 */
using UnityEngine;

public class treasureChestTrap : MonoBehaviour
{
	public int trapSkill;
	
	public treasureChestTrap()
	{
		this.trapSkill = -1;
	}
	
	public virtual void Start()
	{
	}
}
