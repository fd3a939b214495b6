/*
 * Prepares a credits run inside the Level scene. The player's current values are copied into
 * matching "Holder" keys and replaced with fixed ones. The game is then started as level 22 with
 * isCredits set. Health and mana are set aside and set to 25 only if they exist. Every equipment
 * and skill durability is set aside, with its holder set to 100 if it is missing, and then forced
 * to 100.
 */
using UnityEngine;

public class creditsLoader : MonoBehaviour {
	
	void Awake()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		// A level of 22 or above is not saved, so the holder from an earlier run stays.
		if(PlayerPrefs.HasKey("currentLevel") && PlayerPrefs.GetInt("currentLevel") < 22)
			PlayerPrefs.SetInt("currentLevelHolder",PlayerPrefs.GetInt("currentLevel"));
			
		//Player's health
		if(PlayerPrefs.HasKey("health"))
			PlayerPrefs.SetInt("healthHolder",PlayerPrefs.GetInt("health"));
		else
			PlayerPrefs.DeleteKey("healthHolder");
		
		// Health and mana are reset to 25 for the credits run; a missing value stays missing.
		if(PlayerPrefs.HasKey("health"))
			PlayerPrefs.SetInt("health", 25);	
		
		
		//Player's mana
		if(PlayerPrefs.HasKey("mana"))
			PlayerPrefs.SetInt("manaHolder",PlayerPrefs.GetInt("mana"));
		else
			PlayerPrefs.DeleteKey("manaHolder");
		if(PlayerPrefs.HasKey("mana"))
			PlayerPrefs.SetInt("mana", 25);	
	//Equipment with durability
		//belt
		if(PlayerPrefs.HasKey("belt_durability"))
			PlayerPrefs.SetInt("belt_durabilityHolder",PlayerPrefs.GetInt("belt_durability"));
		else
			PlayerPrefs.SetInt("belt_durabilityHolder",100);
		
		PlayerPrefs.SetInt("belt_durability", 100);
		//chest
		if(PlayerPrefs.HasKey("chest_durability"))
			PlayerPrefs.SetInt("chest_durabilityHolder",PlayerPrefs.GetInt("chest_durability"));
		else
			PlayerPrefs.SetInt("chest_durabilityHolder",100);
		
		PlayerPrefs.SetInt("chest_durability", 100);
		//hands
		if(PlayerPrefs.HasKey("hands_durability"))
			PlayerPrefs.SetInt("hands_durabilityHolder",PlayerPrefs.GetInt("hands_durability"));
		else
			PlayerPrefs.SetInt("hands_durabilityHolder",100);
		
		PlayerPrefs.SetInt("hands_durability", 100);
		//head
		if(PlayerPrefs.HasKey("head_durability"))
			PlayerPrefs.SetInt("head_durabilityHolder",PlayerPrefs.GetInt("head_durability"));
		else
			PlayerPrefs.SetInt("head_durabilityHolder",100);
		
		PlayerPrefs.SetInt("head_durability", 100);
		//feet
		if(PlayerPrefs.HasKey("feet_durability"))
			PlayerPrefs.SetInt("feet_durabilityHolder",PlayerPrefs.GetInt("feet_durability"));
		else
			PlayerPrefs.SetInt("feet_durabilityHolder",100);
		
		PlayerPrefs.SetInt("feet_durability", 100);
		//pants
		if(PlayerPrefs.HasKey("pants_durability"))
			PlayerPrefs.SetInt("pants_durabilityHolder",PlayerPrefs.GetInt("pants_durability"));
		else
			PlayerPrefs.SetInt("pants_durabilityHolder",100);
		
		PlayerPrefs.SetInt("pants_durability", 100);
		//weapon
		if(PlayerPrefs.HasKey("weapon_durability"))
			PlayerPrefs.SetInt("weapon_durabilityHolder",PlayerPrefs.GetInt("weapon_durability"));
		else
			PlayerPrefs.SetInt("weapon_durabilityHolder",100);
		
		PlayerPrefs.SetInt("weapon_durability", 100);
		
		//Equipment collection
		//skill1
		if(PlayerPrefs.HasKey("skill1_durability"))
			PlayerPrefs.SetInt("skill1_durabilityHolder",PlayerPrefs.GetInt("skill1_durability"));
		else
			PlayerPrefs.SetInt("skill1_durabilityHolder",100);
		
		PlayerPrefs.SetInt("skill1_durability", 100);
		//skill2
		if(PlayerPrefs.HasKey("skill2_durability"))
			PlayerPrefs.SetInt("skill2_durabilityHolder",PlayerPrefs.GetInt("skill2_durability"));
		else
			PlayerPrefs.SetInt("skill2_durabilityHolder",100);
		
		PlayerPrefs.SetInt("skill2_durability", 100);
		//skill3
		if(PlayerPrefs.HasKey("skill3_durability"))
			PlayerPrefs.SetInt("skill3_durabilityHolder",PlayerPrefs.GetInt("skill3_durability"));
		else
			PlayerPrefs.SetInt("skill3_durabilityHolder",100);
		
		PlayerPrefs.SetInt("skill3_durability", 100);
		
		//Flag that the credits scene is to be shown
		PlayerPrefs.SetInt("isCredits", 1);
		
		// The Level scene runs as level 22, and the real level is kept in currentLevelHolder.
		PlayerPrefs.SetInt("currentLevel", 22);
		

		Application.LoadLevel("Level");
	}
}
