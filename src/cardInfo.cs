/*
 * Defines the serializable data behind a card: cardInfo with nested itemAttribute, aoe and trap
 * records, plus the enums those fields use. New copies come from setClone, which copies values
 * unchanged, or setNewLevelCard, which runs level-dependent amounts through cardScript.lvlBonus.
 * Both write a library label into infoTitle and hand the nested records a level one lower than the
 * card's. isEqualTo compares two cards value by value, and applyWear lowers durability by an
 * amount chosen from trait values stored in PlayerPrefs. A trap can also be overwritten in place
 * with setTrap or reset with clear.
 */
using UnityEngine;

/// <summary>
/// Groups a trap's effects: amounts, condition values, a teleport choice, visuals and sound.
/// cardInfo holds one as spawnTrap, and the methods below copy it, reset it or scale it by level.
/// </summary>
[System.Serializable]

public class trap {
	
	public GameObject graphic;
	public AudioClip soundFX;
	
	public bool onGoodOnly;
	public bool onEvilOnly;
	
	/// <summary>
	/// setNewLevelClone passes the amounts from here through conditionStun to cardScript.lvlBonus;
	/// the other fields are carried over unchanged.
	/// </summary>
	public int directDamage;
	public int healSelf;
	public int manaBoon;
	public int manaDrain;
	public int extraMoves;
	public int noMoves;
	
	public int conditionBleeding;
	public int conditionBlocking;
	public int conditionBurning;
	public int conditionCombatAdvantage;
	public int conditionPoison;
	public int conditionStun;
	
	public GameObject trapParticleEffect; 
	
	public bool removeAllConditions; 
	/// <summary>
	/// None of the copy methods level-scale this value, and clear resets it to Nowhere.
	/// </summary>
	public teleportWhereType teleport;

	/// <summary>
	/// A new trap starts at -1 and clear restores that value; setTrap and both clone methods carry
	/// it over without level scaling.
	/// </summary>
	public int expiration = -1;

	/// <summary>
	/// Overwrites this instance's fields with t's values, so code already holding a reference to
	/// this trap sees the new values. t must be non-null.
	/// </summary>
	public virtual void setTrap( trap t ) {
		this.directDamage = t.directDamage;
		this.soundFX = t.soundFX;
		
		this.onGoodOnly = t.onGoodOnly;
		this.onEvilOnly = t.onEvilOnly;
		this.healSelf = t.healSelf;
		this.manaBoon = t.manaBoon;
		this.manaDrain = t.manaDrain;
		this.extraMoves = t.extraMoves;
		this.noMoves = t.noMoves;
		
		this.conditionBleeding = t.conditionBleeding;
		this.conditionBlocking = t.conditionBlocking;
		this.conditionBurning = t.conditionBurning;
		this.conditionCombatAdvantage = t.conditionCombatAdvantage;
		this.conditionPoison = t.conditionPoison;
		this.conditionStun = t.conditionStun;
		
		this.trapParticleEffect = t.trapParticleEffect;
		
		this.removeAllConditions = t.removeAllConditions;
		this.teleport = t.teleport;

		this.expiration = t.expiration;
	}

	/// <summary>
	/// Returns the trap to the state of a freshly constructed one: references null, flags false,
	/// amounts 0, teleport Nowhere and expiration -1.
	/// </summary>
	public virtual void clear() {
		this.graphic = null;
		this.soundFX = null;
		
		this.onGoodOnly = false;
		this.onEvilOnly = false;
		
		this.directDamage = 0;
		this.healSelf = 0;
		this.manaBoon = 0;
		this.manaDrain = 0;
		this.extraMoves = 0;
		this.noMoves = 0;
 
		this.conditionBleeding = 0;
		this.conditionBlocking = 0;
		this.conditionBurning = 0;
		this.conditionCombatAdvantage = 0;
		this.conditionPoison = 0;
		this.conditionStun = 0;
		
		this.trapParticleEffect = null;
		this.removeAllConditions = false; 
		this.teleport = teleportWhereType.Nowhere; 

		this.expiration = -1;
	}
		
	/// <summary>
	/// Returns a new trap with this one's values copied as they are, including graphic. GameObject
	/// and AudioClip fields end up pointing at the same objects rather than duplicates.
	/// cardInfo.setClone calls this with the card's level minus one.
	/// </summary>
	public virtual trap setClone( int lvl ) {
		trap clone = new trap();
		clone.directDamage = this.directDamage;
		clone.soundFX = this.soundFX;
		
		clone.graphic = this.graphic;
		clone.onGoodOnly = this.onGoodOnly;
		clone.onEvilOnly = this.onEvilOnly;
		clone.healSelf = this.healSelf;
		clone.manaBoon = this.manaBoon;
		clone.manaDrain = this.manaDrain;
		clone.extraMoves = this.extraMoves;
		clone.noMoves = this.noMoves;
		
		clone.conditionBleeding = this.conditionBleeding;
		clone.conditionBlocking = this.conditionBlocking;
		clone.conditionBurning = this.conditionBurning;
		clone.conditionCombatAdvantage = this.conditionCombatAdvantage;
		clone.conditionPoison = this.conditionPoison;
		clone.conditionStun = this.conditionStun;
		
		clone.trapParticleEffect = this.trapParticleEffect;
		clone.removeAllConditions = this.removeAllConditions;

		clone.teleport = this.teleport;

		clone.expiration = this.expiration;

		return clone;
	}

	/// <summary>
	/// Returns a new trap in which each numeric amount is passed with lvl through
	/// cardScript.lvlBonus. References, the two filters, removeAllConditions, teleport and
	/// expiration are copied unchanged. cardInfo.setNewLevelCard passes the card's level minus one,
	/// so a level 1 card calls this with 0.
	/// </summary>
	public virtual trap setNewLevelClone( int lvl ) {
		trap clone = new trap();
		
		clone.graphic = this.graphic;
		clone.soundFX = this.soundFX;
		
		clone.onGoodOnly = this.onGoodOnly;
		clone.onEvilOnly = this.onEvilOnly;
		
		clone.directDamage = cardScript.lvlBonus( this.directDamage, lvl );
		clone.healSelf = cardScript.lvlBonus( this.healSelf, lvl );
		clone.manaBoon = cardScript.lvlBonus( this.manaBoon, lvl );
		clone.manaDrain = cardScript.lvlBonus( this.manaDrain, lvl );
		clone.extraMoves = cardScript.lvlBonus( this.extraMoves, lvl );
		clone.noMoves = cardScript.lvlBonus( this.noMoves, lvl );
		
		clone.conditionBleeding = cardScript.lvlBonus( this.conditionBleeding, lvl );
		clone.conditionBlocking = cardScript.lvlBonus( this.conditionBlocking, lvl );
		clone.conditionBurning = cardScript.lvlBonus( this.conditionBurning, lvl );
		clone.conditionCombatAdvantage = cardScript.lvlBonus( this.conditionCombatAdvantage, lvl );
		clone.conditionPoison = cardScript.lvlBonus( this.conditionPoison, lvl );
		clone.conditionStun = cardScript.lvlBonus( this.conditionStun, lvl );
		
		clone.trapParticleEffect = this.trapParticleEffect;
		clone.removeAllConditions = this.removeAllConditions;

		clone.teleport = this.teleport;
		clone.expiration = this.expiration;

		return clone;
	}
	
}

/// <summary>
/// Seven integer bonuses stored in cardInfo.itemAttributes, copied by the same pair of clone
/// methods as trap and aoe.
/// </summary>
[System.Serializable]

public class itemAttribute {
	public int attackBonus;
	public int defenseBonus;
	public int maxHealthBonus;
	public int maxManaBonus;

	public int evasionBonus;
	public int healthRegen;
	public int manaRegen;
	
	/// <summary>
	/// Copies the seven values into a new instance; since they are ints, later edits to either side
	/// don't affect the other.
	/// </summary>
	public virtual itemAttribute setClone( int lvl ) {
		itemAttribute clone = new itemAttribute();
		clone.attackBonus = this.attackBonus;
		clone.defenseBonus = this.defenseBonus;
		clone.maxHealthBonus = this.maxHealthBonus;
		clone.maxManaBonus = this.maxManaBonus;
		
		clone.evasionBonus = this.evasionBonus;
		clone.healthRegen = this.healthRegen;
		clone.manaRegen = this.manaRegen;
		
		return clone;
	}
	
	/// <summary>
	/// Same copy, but each value goes through cardScript.lvlBonus with lvl, so the result depends
	/// on lvl only through that helper.
	/// </summary>
	public virtual itemAttribute setNewLevelClone( int lvl ) {
		itemAttribute clone = new itemAttribute();
		clone.attackBonus = cardScript.lvlBonus( this.attackBonus, lvl );
		clone.defenseBonus = cardScript.lvlBonus( this.defenseBonus, lvl );
		clone.maxHealthBonus = cardScript.lvlBonus( this.maxHealthBonus, lvl );
		clone.maxManaBonus = cardScript.lvlBonus( this.maxManaBonus, lvl );
		
		clone.evasionBonus = cardScript.lvlBonus( this.evasionBonus, lvl );
		clone.healthRegen = cardScript.lvlBonus( this.healthRegen, lvl );
		clone.manaRegen = cardScript.lvlBonus( this.manaRegen, lvl );
		
		return clone;
	}
}

/// <summary>
/// Area-effect settings held in cardInfo.areaOfEffect. Compared with trap it adds blockerObject,
/// effectGraphic, burstSize and excludeBurstCenter, names its healing amount heal, and has no
/// sound, teleport or clear method.
/// </summary>
[System.Serializable]
public class aoe {
	public GameObject blockerObject;
	
	public GameObject effectGraphic;
	public bool onGoodOnly;
	public bool onEvilOnly;
	
	public int burstSize;
	public bool excludeBurstCenter;
	
	public int directDamage;
	public int heal;
	public int manaBoon;
	public int manaDrain;
	public int extraMoves;
	public int noMoves;
	
	public int conditionBleeding;
	public int conditionBlocking;
	public int conditionBurning;
	public int conditionCombatAdvantage;
	public int conditionPoison;
	public int conditionStun;
	
	public GameObject aoeParticleEffect;
	
	public bool removeAllConditions;

	/// <summary>
	/// Defaults to -1 like trap.expiration; setAOE and both clone methods carry it over without
	/// level scaling.
	/// </summary>
	public int expiration = -1;

	/// <summary>
	/// Overwrites every field of this instance with t's value in place; t must be non-null.
	/// </summary>
	public virtual void setAOE( aoe t ) {
		this.blockerObject = t.blockerObject;
		
		this.effectGraphic = t.effectGraphic;
		this.onGoodOnly = t.onGoodOnly;
		this.onEvilOnly = t.onEvilOnly;
		
		this.burstSize = t.burstSize;
		this.excludeBurstCenter = t.excludeBurstCenter;
		
		this.directDamage = t.directDamage;
		this.heal = t.heal;
		this.manaBoon = t.manaBoon;
		this.manaDrain = t.manaDrain;
		this.extraMoves = t.extraMoves;
		this.noMoves = t.noMoves;
		
		this.conditionBleeding = t.conditionBleeding;
		this.conditionBlocking = t.conditionBlocking;
		this.conditionBurning = t.conditionBurning;
		this.conditionCombatAdvantage = t.conditionCombatAdvantage;
		this.conditionPoison = t.conditionPoison;
		this.conditionStun = t.conditionStun;
		
		this.aoeParticleEffect = t.aoeParticleEffect; 
		
		this.removeAllConditions = t.removeAllConditions;

		this.expiration = t.expiration;
	}
	
	/// <summary>
	/// Returns a field-for-field copy with no level scaling; object references are shared with the
	/// source.
	/// </summary>
	public virtual aoe setClone( int lvl ) {
		aoe clone = new aoe();
		clone.blockerObject = this.blockerObject;
		
		clone.effectGraphic = this.effectGraphic;
		clone.onGoodOnly = this.onGoodOnly;
		clone.onEvilOnly = this.onEvilOnly;
		
		clone.burstSize = this.burstSize;
		clone.excludeBurstCenter = this.excludeBurstCenter;
		
		clone.directDamage = this.directDamage;
		clone.heal = this.heal;
		clone.manaBoon = this.manaBoon;
		clone.manaDrain = this.manaDrain;
		clone.extraMoves = this.extraMoves;
		clone.noMoves = this.noMoves;
		
		clone.conditionBleeding = this.conditionBleeding;
		clone.conditionBlocking = this.conditionBlocking;
		clone.conditionBurning = this.conditionBurning;
		clone.conditionCombatAdvantage = this.conditionCombatAdvantage;
		clone.conditionPoison = this.conditionPoison;
		clone.conditionStun = this.conditionStun;
		
		clone.aoeParticleEffect = this.aoeParticleEffect;
		
		clone.removeAllConditions = this.removeAllConditions;

		clone.expiration = this.expiration;

		return clone;
	}
	
	/// <summary>
	/// Passes the effect amounts and condition values through cardScript.lvlBonus with lvl.
	/// burstSize, excludeBurstCenter, the filters, references, removeAllConditions and expiration
	/// are copied unchanged, so the burst size here does not depend on level.
	/// </summary>
	public virtual aoe setNewLevelClone( int lvl ) {
		aoe clone = new aoe();
		
		clone.blockerObject = this.blockerObject;
		clone.effectGraphic = this.effectGraphic;
		clone.onGoodOnly = this.onGoodOnly;
		clone.onEvilOnly = this.onEvilOnly;
		
		clone.burstSize = this.burstSize;
		clone.excludeBurstCenter = this.excludeBurstCenter;
		
		clone.directDamage = cardScript.lvlBonus( this.directDamage, lvl );
		clone.heal = cardScript.lvlBonus( this.heal, lvl );
		clone.manaBoon = cardScript.lvlBonus( this.manaBoon, lvl );
		clone.manaDrain = cardScript.lvlBonus( this.manaDrain, lvl );
		clone.extraMoves = cardScript.lvlBonus( this.extraMoves, lvl );
		clone.noMoves = cardScript.lvlBonus( this.noMoves, lvl );
		
		clone.conditionBleeding = cardScript.lvlBonus( this.conditionBleeding, lvl );
		clone.conditionBlocking = cardScript.lvlBonus( this.conditionBlocking, lvl );
		clone.conditionBurning = cardScript.lvlBonus( this.conditionBurning, lvl );
		clone.conditionCombatAdvantage = cardScript.lvlBonus( this.conditionCombatAdvantage, lvl );
		clone.conditionPoison = cardScript.lvlBonus( this.conditionPoison, lvl );
		clone.conditionStun = cardScript.lvlBonus( this.conditionStun, lvl );
		
		clone.aoeParticleEffect = this.aoeParticleEffect;
		
		clone.removeAllConditions = this.removeAllConditions;

		clone.expiration = this.expiration;

		return clone;
	}
}

/// <summary>
/// One card definition: display text, card and skill type, item bonuses, and skill effects on the
/// user, on other characters, on an area or through a spawned trap. Fields whose comments mark them
/// for players or enemies only are still copied and compared like all the others.
/// </summary>
[System.Serializable]

public class cardInfo {
	/// <summary>
	/// The clone methods rebuild this label, and a value stored here is carried forward only into a
	/// level 1 clone's label.
	/// </summary>
	[HideInInspector]
	public string infoTitle; //used for entry in card library
    
	public string title;
	public string subTitle;
	
	public string art;
	public string description;
	
	/// <summary>
	/// Both enums' first members are Skill and Melee, the same values the constructor sets
	/// explicitly.
	/// </summary>
	public cardType cardType;
	public skillType skillType;
	/// <summary>
	/// itemAttributes, areaOfEffect and spawnTrap must be non-null before setClone, setNewLevelCard
	/// or isEqualTo runs, since those methods read through them; the constructor leaves them unset.
	/// </summary>
	public itemAttribute itemAttributes;

	public bool onGoodOnly; //aoe/trap values - do not apply to cards in hand
	public bool onEvilOnly; //aoe/trap values - do not apply to cards in hand
	
	//Character values
	public int mana;	//for all characters
	public int directDamage; //for all characters
	public int healSelf; //for all characters
	public int manaBoon; //for all characters
	public int extraMoves; //for player only
	public int noMoves; //for player only
    public int skipTurn; //for player only
	public aoe areaOfEffect;
	
	//Enemy values
	public int healOther; //for enemies only
	public int conditionBleeding; //for enemies only
	public int conditionBlocking; //for enemies only
	public int conditionBurning; //for enemies only
	public int conditionCombatAdvantage; //for enemies only
	public int conditionPoison; //for enemies only
	public int conditionStun; //for enemies only
	public bool removeAllConditions; //for enemies only - usually for healOther skills
	public bool useCorpse;
	public bool useChest;
	public teleportWhereType teleport;
	public int push;
	public int pull;
	public GameObject spawnAlly; //for enemies only
	public GameObject spawnEnemy; //for enemies only
	public trap spawnTrap;
	public int convertEnemy; //for players only
	
	public GameObject skillParticleEffect; //used for all characters
	
	//Shared Values
	public cameraShakeSize cameraShake; //used for all character skills
	
	public AudioClip soundFX;

	/// <summary>
	/// The constructor sets 1, and both clone methods store here the lvl argument they were given.
	/// </summary>
	public int level;

	/// <summary>
	/// Starts at 100 and is copied as is by both clone methods. applyWear lowers it and never takes
	/// it below 0.
	/// </summary>
	public int durability; //max 100 for each card

	/// <summary>
	/// Apart from the four values set here, strings, nested records and object references start
	/// null and numbers start at 0.
	/// </summary>
	public cardInfo() {
		this.cardType = cardType.Skill;
		this.skillType = skillType.Melee;
		this.level = 1;
		this.durability = 100;
	}

	/// <summary>
	/// Copy at level 1 with index 0.
	/// </summary>
	public virtual cardInfo setClone() {
		return setClone( 1, 0 );
	}

	/// <summary>
	/// Copy at the given level with index 0, so the number in the infoTitle label is lvl - 1.
	/// </summary>
	public virtual cardInfo setClone( int lvl ) {
		return setClone( lvl, 0 );
	}
	
	/// <summary>
	/// Builds a copy in which every effect value keeps its value; only infoTitle and level depend
	/// on the arguments. Nested records get new instances through their own setClone.
	/// </summary>
	public virtual cardInfo setClone( int lvl, int index ) {
		cardInfo clone = new cardInfo();
		// Level 1 extends the existing infoTitle; other levels start from title with leading
		// spaces. The bracketed number is index*5 + lvl - 1. Example: infoTitle "Slash" at index
		// 2, lvl 1 gives "Slash 1 (10)", and lvl 3 gives "     Slash 3 (12)". Levels 1 to 5 under
		// one index give consecutive numbers.
		if ( lvl == 1 ) {
		clone.infoTitle = infoTitle + " " + lvl + " (" + ( (index*5) + lvl - 1) + ")";
		} else {
		clone.infoTitle = "     " + title + " " + lvl + " (" + ( (index*5) + lvl - 1) + ")";
		}
		// Lowered so the nested calls get one less than the card's level. level is restored below
		// as lvl + 1: an argument of 3 passes 2 to the nested records and stores 3.
		lvl--;
		clone.title = this.title;
		clone.subTitle = this.subTitle;
		
		clone.art = this.art;
		clone.description = this.description;
		
		clone.cardType = this.cardType;
		clone.skillType = this.skillType;
		// A new itemAttribute instance, so edits to the clone's bonuses don't reach this card.
		clone.itemAttributes = this.itemAttributes.setClone( lvl );
		
		clone.onGoodOnly = this.onGoodOnly;
		clone.onEvilOnly = this.onEvilOnly;
		
		clone.mana = this.mana;
		clone.directDamage = this.directDamage;
		clone.healSelf = this.healSelf;
		clone.manaBoon = this.manaBoon;
		clone.extraMoves = this.extraMoves; 
		clone.noMoves = this.noMoves; 
		clone.skipTurn = this.skipTurn; 
		clone.areaOfEffect = this.areaOfEffect.setClone( lvl );
		
		clone.healOther = this.healOther;
		clone.conditionBleeding = this.conditionBleeding;
		clone.conditionBlocking = this.conditionBlocking;
		clone.conditionBurning = this.conditionBurning;
		clone.conditionCombatAdvantage = this.conditionCombatAdvantage;
		clone.conditionPoison = this.conditionPoison;
		clone.conditionStun = this.conditionStun;
		clone.removeAllConditions = this.removeAllConditions;
		clone.useCorpse = this.useCorpse;
		clone.useChest = this.useChest;
		clone.teleport = this.teleport;
		clone.push = this.push;
		clone.pull = this.pull;
		// spawnAlly, spawnEnemy, skillParticleEffect and soundFX are assigned by reference, so
		// both cards point at the same objects.
		clone.spawnAlly = this.spawnAlly;
		clone.spawnEnemy = this.spawnEnemy;
		clone.spawnTrap = this.spawnTrap.setClone( lvl );
		clone.convertEnemy = this.convertEnemy;
		
		clone.skillParticleEffect = this.skillParticleEffect;
		
		clone.cameraShake = this.cameraShake;
		
		clone.soundFX = this.soundFX;
		
		clone.level = lvl + 1;
       
		clone.durability = this.durability;
       
		return clone;
	}
	
	/// <summary>
	/// Uses the same label and level handling as setClone( lvl, index ), but passes level-dependent
	/// amounts through cardScript.lvlBonus with the lowered lvl, and the nested records use their
	/// setNewLevelClone. mana, the flags, teleport, references, cameraShake and durability are
	/// copied unchanged, so the mana value is the same at every level.
	/// </summary>
	public virtual cardInfo setNewLevelCard( int lvl, int index ) {
		cardInfo clone = new cardInfo();
		if ( lvl == 1 ) {
		clone.infoTitle = infoTitle + " " + lvl + " (" + ( (index*5) + lvl - 1) + ")";
		} else {
		clone.infoTitle = "     " + title + " " + lvl + " (" + ( (index*5) + lvl - 1) + ")";
		}
		// From here lvl is one less than the argument: level 1 passes 0 to every lvlBonus call,
		// and level 4 passes 3.
		lvl--;
		
		clone.title = this.title;
		clone.subTitle = this.subTitle;

		clone.art = this.art;
		clone.description = this.description;
		
		clone.cardType = this.cardType;
		clone.skillType = this.skillType;
		clone.itemAttributes = this.itemAttributes.setNewLevelClone( lvl );
		
		clone.onGoodOnly = this.onGoodOnly;
		clone.onEvilOnly = this.onEvilOnly;
		
		clone.mana = this.mana;
		clone.directDamage = cardScript.lvlBonus( this.directDamage, lvl );
		clone.healSelf = cardScript.lvlBonus( this.healSelf, lvl );
		clone.manaBoon = cardScript.lvlBonus( this.manaBoon, lvl );
		clone.extraMoves = cardScript.lvlBonus( this.extraMoves, lvl ); 
		clone.noMoves = cardScript.lvlBonus( this.noMoves, lvl );
		clone.skipTurn = cardScript.lvlBonus( this.skipTurn, lvl ); 
		clone.areaOfEffect = this.areaOfEffect.setNewLevelClone( lvl );
		
		clone.healOther = cardScript.lvlBonus( this.healOther, lvl );
		clone.conditionBleeding = cardScript.lvlBonus( this.conditionBleeding, lvl );
		clone.conditionBlocking = cardScript.lvlBonus( this.conditionBlocking, lvl );
		clone.conditionBurning = cardScript.lvlBonus( this.conditionBurning, lvl );
		clone.conditionCombatAdvantage = cardScript.lvlBonus( this.conditionCombatAdvantage, lvl );
		clone.conditionPoison = cardScript.lvlBonus( this.conditionPoison, lvl );
		clone.conditionStun = cardScript.lvlBonus( this.conditionStun, lvl );
		clone.removeAllConditions = this.removeAllConditions;
		clone.useCorpse = this.useCorpse;
		clone.useChest = this.useChest;
		clone.teleport = this.teleport;
		// push, pull and convertEnemy are scaled as well, while teleport and removeAllConditions
		// are not.
		clone.push = cardScript.lvlBonus( this.push, lvl );
		clone.pull = cardScript.lvlBonus( this.pull, lvl );
		clone.spawnAlly = this.spawnAlly;
		clone.spawnEnemy = this.spawnEnemy;
		clone.spawnTrap = this.spawnTrap.setNewLevelClone( lvl );
		clone.convertEnemy = cardScript.lvlBonus( this.convertEnemy, lvl );
		
		clone.skillParticleEffect = this.skillParticleEffect;
		
		clone.cameraShake = this.cameraShake;
		
		clone.soundFX = this.soundFX;
		
		// Restores the argument, so the returned card reports the level it was asked for.
		clone.level = lvl + 1;
       
		clone.durability = this.durability;
       
		return clone;
	}

	/// <summary>
	/// Value comparison used in place of ==. It returns false at once when either title is the
	/// empty string; otherwise it checks each listed field without stopping at the first
	/// difference. infoTitle is not compared, so two copies that differ only in their library label
	/// count as equal. c and both sides' nested records must be non-null.
	/// </summary>
	public virtual bool isEqualTo( cardInfo c ) {
		// A null title does not equal string.Empty, so only a literal empty title on either card
		// causes this early false.
		if ( ( c.title == string.Empty ) || ( title == string.Empty ) ) { return false; }

		bool isEqualTo = true;
		if ( c.title != this.title ) { isEqualTo = false; }
		if ( c.subTitle != this.subTitle ) { isEqualTo = false; }

		if ( c.art != this.art ) { isEqualTo = false; }
		if ( c.description != this.description ) { isEqualTo = false; }

		if ( c.cardType != this.cardType ) { isEqualTo = false; }
		if ( c.skillType != this.skillType ) { isEqualTo = false; }
		// Nested records are compared field by field rather than by reference, so separately made
		// copies can still match.
		if ( c.itemAttributes.attackBonus != this.itemAttributes.attackBonus ) { isEqualTo = false; }
		if ( c.itemAttributes.defenseBonus != this.itemAttributes.defenseBonus ) { isEqualTo = false; }
		if ( c.itemAttributes.maxHealthBonus != this.itemAttributes.maxHealthBonus ) { isEqualTo = false; }
		if ( c.itemAttributes.maxManaBonus != this.itemAttributes.maxManaBonus ) { isEqualTo = false; }
		if ( c.itemAttributes.evasionBonus != this.itemAttributes.evasionBonus ) { isEqualTo = false; }
		if ( c.itemAttributes.healthRegen != this.itemAttributes.healthRegen ) { isEqualTo = false; }
		if ( c.itemAttributes.manaRegen != this.itemAttributes.manaRegen ) { isEqualTo = false; }

		if ( c.onGoodOnly != this.onGoodOnly ) { isEqualTo = false; }
		if ( c.onEvilOnly != this.onEvilOnly ) { isEqualTo = false; }

		if ( c.mana != this.mana ) { isEqualTo = false; }
		if ( c.directDamage != this.directDamage ) { isEqualTo = false; }
		if ( c.healSelf != this.healSelf ) { isEqualTo = false; }
		if ( c.manaBoon != this.manaBoon ) { isEqualTo = false; }
		if ( c.extraMoves != this.extraMoves ) { isEqualTo = false; }
		if ( c.noMoves != this.noMoves ) { isEqualTo = false; }
		if ( c.skipTurn != this.skipTurn ) { isEqualTo = false; }
		if ( c.areaOfEffect.blockerObject != this.areaOfEffect.blockerObject ) { isEqualTo = false; }
		if ( c.areaOfEffect.effectGraphic != this.areaOfEffect.effectGraphic ) { isEqualTo = false; }
		if ( c.areaOfEffect.burstSize != this.areaOfEffect.burstSize ) { isEqualTo = false; }
		if ( c.areaOfEffect.excludeBurstCenter != this.areaOfEffect.excludeBurstCenter ) { isEqualTo = false; }
		if ( c.areaOfEffect.directDamage != this.areaOfEffect.directDamage ) { isEqualTo = false; }
		if ( c.areaOfEffect.heal != this.areaOfEffect.heal ) { isEqualTo = false; }
		if ( c.areaOfEffect.manaBoon != this.areaOfEffect.manaBoon ) { isEqualTo = false; }
		if ( c.areaOfEffect.manaDrain != this.areaOfEffect.manaDrain ) { isEqualTo = false; }
		if ( c.areaOfEffect.extraMoves != this.areaOfEffect.extraMoves ) { isEqualTo = false; }
		if ( c.areaOfEffect.noMoves != this.areaOfEffect.noMoves ) { isEqualTo = false; }
		if ( c.areaOfEffect.conditionBleeding != this.areaOfEffect.conditionBleeding ) { isEqualTo = false; }
		if ( c.areaOfEffect.conditionBlocking != this.areaOfEffect.conditionBlocking ) { isEqualTo = false; }
		if ( c.areaOfEffect.conditionBurning != this.areaOfEffect.conditionBurning ) { isEqualTo = false; }
		if ( c.areaOfEffect.conditionCombatAdvantage != this.areaOfEffect.conditionCombatAdvantage ) { isEqualTo = false; }
		if ( c.areaOfEffect.conditionPoison != this.areaOfEffect.conditionPoison ) { isEqualTo = false; }
		if ( c.areaOfEffect.conditionStun != this.areaOfEffect.conditionStun ) { isEqualTo = false; }
		if ( c.areaOfEffect.aoeParticleEffect != this.areaOfEffect.aoeParticleEffect ) { isEqualTo = false; }
		if ( c.areaOfEffect.removeAllConditions != this.areaOfEffect.removeAllConditions ) { isEqualTo = false; }
		if ( c.areaOfEffect.expiration != this.areaOfEffect.expiration ) { isEqualTo = false; }

		if ( c.healOther != this.healOther ) { isEqualTo = false; }
		if ( c.conditionBleeding != this.conditionBleeding ) { isEqualTo = false; }
		if ( c.conditionBlocking != this.conditionBlocking ) { isEqualTo = false; }
		if ( c.conditionBurning != this.conditionBurning ) { isEqualTo = false; }
		if ( c.conditionCombatAdvantage != this.conditionCombatAdvantage ) { isEqualTo = false; }
		if ( c.conditionPoison != this.conditionPoison ) { isEqualTo = false; }
		if ( c.conditionStun != this.conditionStun ) { isEqualTo = false; }
		if ( c.removeAllConditions != this.removeAllConditions ) { isEqualTo = false; }
		if ( c.useCorpse != this.useCorpse ) { isEqualTo = false; }
		if ( c.useChest != this.useChest ) { isEqualTo = false; }
		if ( c.teleport != this.teleport ) { isEqualTo = false; }
		if ( c.push != this.push ) { isEqualTo = false; }
		if ( c.pull != this.pull ) { isEqualTo = false; }
		// GameObject and AudioClip fields use UnityEngine.Object equality, so both cards must
		// refer to the same object.
		if ( c.spawnAlly != this.spawnAlly ) { isEqualTo = false; }
		if ( c.spawnEnemy != this.spawnEnemy ) { isEqualTo = false; }
		if ( c.spawnTrap.graphic != this.spawnTrap.graphic ) { isEqualTo = false; }
		if ( c.spawnTrap.directDamage != this.spawnTrap.directDamage ) { isEqualTo = false; }
		if ( c.spawnTrap.healSelf != this.spawnTrap.healSelf ) { isEqualTo = false; }
		if ( c.spawnTrap.manaBoon != this.spawnTrap.manaBoon ) { isEqualTo = false; }
		if ( c.spawnTrap.manaDrain != this.spawnTrap.manaDrain ) { isEqualTo = false; }
		if ( c.spawnTrap.extraMoves != this.spawnTrap.extraMoves ) { isEqualTo = false; }
		if ( c.spawnTrap.noMoves != this.spawnTrap.noMoves ) { isEqualTo = false; }
		if ( c.spawnTrap.conditionBleeding != this.spawnTrap.conditionBleeding ) { isEqualTo = false; }
		if ( c.spawnTrap.conditionBlocking != this.spawnTrap.conditionBlocking ) { isEqualTo = false; }
		if ( c.spawnTrap.conditionBurning != this.spawnTrap.conditionBurning ) { isEqualTo = false; }
		if ( c.spawnTrap.conditionCombatAdvantage != this.spawnTrap.conditionCombatAdvantage ) { isEqualTo = false; }
		if ( c.spawnTrap.conditionPoison != this.spawnTrap.conditionPoison ) { isEqualTo = false; }
		if ( c.spawnTrap.conditionStun != this.spawnTrap.conditionStun ) { isEqualTo = false; }
		if ( c.spawnTrap.trapParticleEffect != this.spawnTrap.trapParticleEffect ) { isEqualTo = false; }
		if ( c.spawnTrap.removeAllConditions != this.spawnTrap.removeAllConditions ) { isEqualTo = false; }
		if ( c.spawnTrap.expiration != this.spawnTrap.expiration ) { isEqualTo = false; }
		if ( c.convertEnemy != this.convertEnemy ) { isEqualTo = false; }

		if ( c.skillParticleEffect != this.skillParticleEffect ) { isEqualTo = false; }
		if ( c.cameraShake != this.cameraShake ) { isEqualTo = false; }
		if ( c.soundFX != this.soundFX ) { isEqualTo = false; }

		// level and durability are compared too, so the same card at another level or after
		// applyWear compares unequal.
		if ( c.level != this.level ) { isEqualTo = false; }
		if ( c.durability != this.durability ) { isEqualTo = false; }
		return isEqualTo;
	}

	/// <summary>
	/// Lowers durability by 10 per call, 5 less when the PlayerPrefs value posTrait is 10 and 5
	/// more when negTrait is 5. A missing key reads as 0 and changes nothing. Example: with both
	/// set, wear is 10, so 100 drops to 90; with only negTrait set, wear is 15, so a durability of
	/// 10 clamps to 0 instead of -5.
	/// </summary>
	public virtual void applyWear() {
		int wear = 10;
		if ( PlayerPrefs.GetInt( "posTrait" ) == 10 ) { wear -= 5; }
		if ( PlayerPrefs.GetInt( "negTrait" ) == 5 ) { wear += 5; }
		durability -= wear;
		if ( durability < 0 ) { durability = 0; }
	}

}

/// <summary>
/// Stored in cardInfo.cardType; Skill, the first member, is also the value the constructor sets.
/// </summary>
public enum cardType { Skill, Weapon, Armor_Belt, Armor_Chest, Armor_Feet, Armor_Hands, Armor_Head, Armor_Pants, Loot, CharacterBonus, CharacterFlaw }

/// <summary>
/// Melee is the first member, matching the constructor's explicit value.
/// </summary>
public enum skillType { Melee, Range, Magic, Potion }

/// <summary>
/// Nowhere is the first member, so it is the value of an unset teleport field and the one
/// trap.clear restores.
/// </summary>
public enum teleportWhereType { Nowhere, TargetTile, RandomTile, SwapPlacesWithTarget }

// An unset field (None) shakes nothing and shows the plain hit.
public enum cameraShakeSize { None, Small, Medium, Large, SuperSized }
