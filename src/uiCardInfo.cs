/*
 * Draws one card onto a set of scene objects that are wired in from outside. setCard stores the
 * result of c.setClone in the card field. It fills the title, level badge, art and description,
 * picks a background template from the card type and wear state, sets the type icon, and ends by
 * calling doAttributes to fill the numbered attribute slots. getCardDurabilityState turns a
 * durability number into a wear state from 0 to 5, and both setCard and applyWear use that state
 * to choose torn templates and to toggle brokenIcon and levelIcon2. blessCard and applyWear work
 * on the stored card field rather than the caller's object, so setCard must have run first.
 */
using System;
using UnityEngine;

/// <summary>
/// Unity serializes this plain class inside whatever component holds it, so the object and mesh
/// references below are assigned in the Inspector rather than created here.
/// </summary>
[Serializable]
public class uiCardInfo
{
	/// <summary>
	/// Its SpriteRenderer receives the template that setCard picks from the card type and wear
	/// state; applyWear updates it too, but only for Skill cards.
	/// </summary>
	public GameObject background;
	/// <summary>
	/// Optional: every use is null-checked. It is shown only at wear state 5 and hidden in every
	/// other branch that touches it.
	/// </summary>
	public GameObject brokenIcon;
	/// <summary>
	/// Title and subtitle are copied straight from the card, with no token replacement.
	/// </summary>
	public TextMesh title;
	public TextMesh subTitle;
	public GameObject art;
	public TextMesh desc;
	public TextMesh cardLevel;
	/// <summary>
	/// Both level icons get the same circle sprite for the card's level. levelIcon2 is also hidden
	/// at wear states 3 to 5, so its visibility depends on the durability branch that runs after
	/// the level block.
	/// </summary>
	public tk2dSprite levelIcon1;
	public tk2dSprite levelIcon2;
	/// <summary>
	/// Visible only for Skill and Weapon cards; for those, the sprite is chosen from skillType.
	/// </summary>
	public tk2dSprite typeIcon;
	/// <summary>
	/// Parallel with attIcon: slot i pairs a number with an icon. doAttributes fills slots from 0
	/// upward and then clears the rest up to index 3, so both arrays need at least four entries.
	/// </summary>
	public TextMesh[] attNum;
	public tk2dSprite[] attIcon;
	/// <summary>
	/// A tk2d text mesh, so doAttributes must call Commit after changing text or maxChars for the
	/// change to show.
	/// </summary>
	public tk2dTextMesh mana;
	
	/// <summary>
	/// Holds the result of setClone, not the caller's object. Durability writes in setCard,
	/// blessCard and applyWear all land here.
	/// </summary>
	public cardInfo card;
	public int cardIndexNum = -1;
	public bool isBlessed;

	/// <summary>
	/// Passes -100 as a marker value. Any durability below 0 makes setCard keep the durability
	/// already stored on the cloned card instead of overwriting it.
	/// </summary>
	public virtual void setCard( cardInfo c )
	{
		setCard( c, -100 );
	}
	/// <summary>
	/// Steps run in order: store the clone, fill text and level, load art, expand description
	/// tokens, resolve the wear state, pick the background and layout, set the type icon, then fill
	/// attributes. A durability of 0 or more is written into the clone before the wear state is
	/// derived from it.
	/// </summary>
	public virtual void setCard( cardInfo c, int durability )
	{
		// Cloning comes first because the durability branch further down writes into card, not
		// into c.
		card = c.setClone( c.level );
		
		isBlessed = false;
		
		title.text = c.title;
		subTitle.text = c.subTitle;  
		
		// cardLevel is treated as optional, and the whole block is skipped when it is unassigned.
		// The level icons are then left as they were, whatever the card type.
		if (cardLevel)
		{
			//loot and trait cards show no level
			if (c.cardType == cardType.Loot || c.cardType == cardType.CharacterBonus || c.cardType == cardType.CharacterFlaw)
			{
				this.cardLevel.gameObject.SetActive(false);
				this.levelIcon1.gameObject.SetActive(false);
				this.levelIcon2.gameObject.SetActive(false);
			}
			else
			{
				this.cardLevel.gameObject.SetActive(true);
				this.levelIcon1.gameObject.SetActive(true);
				this.levelIcon2.gameObject.SetActive(true);
					
				// The label comes from getLevelName, which maps levels 2 to 5 to fixed labels and
				// uses one fallback label for any other value.
				cardLevel.text = getLevelName(c.level);
				
				// Levels 2 to 5 map to the Common, Fine, Superior and Elite circles. Any other
				// level, for example 0, 1 or 6, falls through to the Poor circle, matching
				// getLevelName's fallback.
				if (c.level == 2)
				{
					this.levelIcon1.spriteId = this.levelIcon1.GetSpriteIdByName("circle_Common");
					this.levelIcon2.spriteId = this.levelIcon2.GetSpriteIdByName("circle_Common");
				}
				else if (c.level == 3)
				{
					this.levelIcon1.spriteId = this.levelIcon1.GetSpriteIdByName("circle_Fine");
					this.levelIcon2.spriteId = this.levelIcon2.GetSpriteIdByName("circle_Fine");
				}
				else if (c.level == 4)
				{
					this.levelIcon1.spriteId = this.levelIcon1.GetSpriteIdByName("circle_Superior");
					this.levelIcon2.spriteId = this.levelIcon2.GetSpriteIdByName("circle_Superior");
				}
				else if (c.level == 5)
				{
					this.levelIcon1.spriteId = this.levelIcon1.GetSpriteIdByName("circle_Elite");
					this.levelIcon2.spriteId = this.levelIcon2.GetSpriteIdByName("circle_Elite");
				}
				else
				{
					this.levelIcon1.spriteId = this.levelIcon1.GetSpriteIdByName("circle_Poor");
					this.levelIcon2.spriteId = this.levelIcon2.GetSpriteIdByName("circle_Poor");
				}
			}
		}
		// When art is null or empty, the art renderer is not touched, so the sprite from the
		// previously shown card stays visible.
		if(!System.String.IsNullOrEmpty(c.art)){ 
			// The first character picks the Resources folder. This is safe here because the string
			// was just checked to be non-empty.
			string artPrefix = c.art.Substring(0,1);
			Sprite sprite=null;
			// Prefixes e and m load from cardArtEnemies, while s, l, a, w and c load from cardArt.
			// Any other prefix, or a name that fails to load, leaves sprite null, and the
			// assignment below then clears the art renderer.
			if(artPrefix=="s") sprite =  Resources.Load("src/cardArt/"+ c.art, typeof(Sprite)) as Sprite;
			else if(artPrefix=="e") sprite =  Resources.Load("src/cardArtEnemies/"+ c.art, typeof(Sprite)) as Sprite;
			else if(artPrefix=="m") sprite =  Resources.Load("src/cardArtEnemies/"+ c.art, typeof(Sprite)) as Sprite;
			else if(artPrefix=="l") sprite =  Resources.Load("src/cardArt/"+ c.art, typeof(Sprite)) as Sprite;
			else if(artPrefix=="a") sprite =  Resources.Load("src/cardArt/"+ c.art, typeof(Sprite)) as Sprite;
			else if(artPrefix=="w") sprite =  Resources.Load("src/cardArt/"+ c.art, typeof(Sprite)) as Sprite;
			else if(artPrefix=="c") sprite =  Resources.Load("src/cardArt/"+ c.art, typeof(Sprite)) as Sprite;
			((SpriteRenderer)art.GetComponent( typeof( SpriteRenderer ) )).sprite = sprite;
		}
		
		// Each ^token in the description is replaced by the matching card number. Replace is
		// ordinal and case-sensitive, so a token must match exactly, including the capital A in
		// combatAdvantage. Tokens not listed here stay in the text as written.
		string descString = c.description;
		// The leading caret keeps the plain tokens from matching inside the longer aoe and trap
		// tokens. For example, "^aoedirectdamage" does not contain "^directdamage", so the order
		// of these calls does not change the result.
		descString = descString.Replace( "^directdamage", c.directDamage.ToString() );
		descString = descString.Replace( "^manaboon", c.manaBoon.ToString() );
		descString = descString.Replace( "^healself", c.healSelf.ToString() );
		descString = descString.Replace( "^extramoves", c.extraMoves.ToString() );
		descString = descString.Replace( "^nomoves", c.noMoves.ToString() );
		descString = descString.Replace( "^skipturn", c.skipTurn.ToString() );
		descString = descString.Replace( "^healother", c.healOther.ToString() );
		descString = descString.Replace( "^conditionbleeding", c.conditionBleeding.ToString() );
		descString = descString.Replace( "^conditionblocking", c.conditionBlocking.ToString() );
		descString = descString.Replace( "^conditionburning", c.conditionBurning.ToString() );
		descString = descString.Replace( "^conditioncombatAdvantage", c.conditionCombatAdvantage.ToString() );
		descString = descString.Replace( "^conditionpoison", c.conditionPoison.ToString() );
		descString = descString.Replace( "^conditionstun", c.conditionStun.ToString() );
		descString = descString.Replace( "^push", c.push.ToString() );
		descString = descString.Replace( "^pull", c.pull.ToString() );
		descString = descString.Replace( "^convertenemy", c.convertEnemy.ToString() );
		// Attack, defense and evasion bonuses are shown doubled, the same way doAttributes shows
		// them. For example, attackBonus 3 appears as 6 in both places, while the health, mana and
		// regen values are shown as stored.
		descString = descString.Replace( "^attackbonus", ( c.itemAttributes.attackBonus * 2 ).ToString() );
		descString = descString.Replace( "^defensebonus", ( c.itemAttributes.defenseBonus * 2 ).ToString() );
		descString = descString.Replace( "^maxhealthbonus", c.itemAttributes.maxHealthBonus.ToString() );
		descString = descString.Replace( "^maxmanabonus", c.itemAttributes.maxManaBonus.ToString() );
		descString = descString.Replace( "^evasionbonus", ( c.itemAttributes.evasionBonus * 2 ).ToString() );
		descString = descString.Replace( "^healthregen", c.itemAttributes.healthRegen.ToString() );
		descString = descString.Replace( "^manaregen", c.itemAttributes.manaRegen.ToString() );
		
		// Area-of-effect values come from c.areaOfEffect. Note that the heal token here is
		// ^aoeheal, not ^aoehealself.
		descString = descString.Replace( "^aoedirectdamage", c.areaOfEffect.directDamage.ToString() );
		descString = descString.Replace( "^aoemanaboon", c.areaOfEffect.manaBoon.ToString() );
		descString = descString.Replace( "^aoeheal", c.areaOfEffect.heal.ToString() );
		descString = descString.Replace( "^aoeextramoves", c.areaOfEffect.extraMoves.ToString() );
		descString = descString.Replace( "^aoenomoves", c.areaOfEffect.noMoves.ToString() );
		descString = descString.Replace( "^aoeconditionbleeding", c.areaOfEffect.conditionBleeding.ToString() );
		descString = descString.Replace( "^aoeconditionblocking", c.areaOfEffect.conditionBlocking.ToString() );
		descString = descString.Replace( "^aoeconditionburning", c.areaOfEffect.conditionBurning.ToString() );
		descString = descString.Replace( "^aoeconditioncombatAdvantage", c.areaOfEffect.conditionCombatAdvantage.ToString() );
		descString = descString.Replace( "^aoeconditionpoison", c.areaOfEffect.conditionPoison.ToString() );
		descString = descString.Replace( "^aoeconditionstun", c.areaOfEffect.conditionStun.ToString() );
		
		// Trap values come from c.spawnTrap, which has a manaDrain token that the plain and aoe
		// sets lack.
		descString = descString.Replace( "^trapdirectdamage", c.spawnTrap.directDamage.ToString() );
		descString = descString.Replace( "^trapmanaboon", c.spawnTrap.manaBoon.ToString() );
		descString = descString.Replace( "^trapmanadrain", c.spawnTrap.manaDrain.ToString() );
		descString = descString.Replace( "^traphealself", c.spawnTrap.healSelf.ToString() );
		descString = descString.Replace( "^trapextramoves", c.spawnTrap.extraMoves.ToString() );
		descString = descString.Replace( "^trapnomoves", c.spawnTrap.noMoves.ToString() );
		descString = descString.Replace( "^trapconditionbleeding", c.spawnTrap.conditionBleeding.ToString() );
		descString = descString.Replace( "^trapconditionblocking", c.spawnTrap.conditionBlocking.ToString() );
		descString = descString.Replace( "^trapconditionburning", c.spawnTrap.conditionBurning.ToString() );
		descString = descString.Replace( "^trapconditioncombatAdvantage", c.spawnTrap.conditionCombatAdvantage.ToString() );
		descString = descString.Replace( "^trapconditionpoison", c.spawnTrap.conditionPoison.ToString() );
		descString = descString.Replace( "^trapconditionstun", c.spawnTrap.conditionStun.ToString() );
		desc.text = descString;
		
		// From here on, durability holds the wear state, not raw durability. For example,
		// setCard(c, 55) stores 55 on the clone and gets state 2, so a Skill card shows the Torn2
		// template with levelIcon2 visible.
		if (durability > -1)
		{
			card.durability = durability;
			durability = getCardDurabilityState( durability );
			
		}
		else
		{
			// No durability was passed (the -100 marker from the one-argument overload), so the
			// state is derived from whatever the clone already carries.
			durability = getCardDurabilityState(card.durability);
		}
		
		
		// Card types not handled below leave backgroundSprite null, which clears the background sprite.
		Sprite backgroundSprite = null;
		// Skill, Weapon and armor share one wear mapping: states 1 and 2 keep levelIcon2 visible,
		// states 3 and 4 hide it, state 5 hides it and shows brokenIcon, and state 0 uses the full
		// _2x template.
		if (c.cardType == cardType.Skill) //main skill
		{
			if (durability == 1)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_Torn1", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			else if (durability == 2)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_Torn2", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			else if (durability == 3)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_Torn3", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else if (durability == 4)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_Torn4", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else if (durability == 5)
			{
				// State 5 (durability 0 or less) has no template of its own. It reuses Torn4 and
				// marks the card with brokenIcon instead.
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_Torn4", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( true );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else
			{
				// State 0 (durability above 80) gets the undamaged template and shows levelIcon2
				// again, undoing any hiding from an earlier card.
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_2x", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			
			// Only the x position changes; y and z are kept from the current transform. Equipment
			// layouts place desc at -122.29 and art at 33.1, while loot and trait cards use -190.9
			// and -0.08.
			desc.transform.localPosition = new Vector3( -122.29f, desc.transform.localPosition.y, desc.transform.localPosition.z );
			art.transform.localPosition = new Vector3( 33.1f, art.transform.localPosition.y, art.transform.localPosition.z );
		}
		else if (c.cardType == cardType.Weapon)
		{
			// Same wear mapping as the Skill branch, using the Weapon templates.
			if (durability == 1)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateWeaponCards_Torn1", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			else if (durability == 2)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateWeaponCards_Torn2", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			else if (durability == 3)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateWeaponCards_Torn3", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else if (durability == 4)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateWeaponCards_Torn4", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else if (durability == 5)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateWeaponCards_Torn4", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( true );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateWeaponCards_2x", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			
			desc.transform.localPosition = new Vector3( -122.29f, desc.transform.localPosition.y, desc.transform.localPosition.z );
			art.transform.localPosition = new Vector3( 33.1f, art.transform.localPosition.y, art.transform.localPosition.z );
		}
		else if (c.cardType == cardType.Loot)
		{
			// Loot ignores wear. It hides brokenIcon but does not touch levelIcon2, which the
			// level block has already hidden for this type when cardLevel is assigned.
			if (brokenIcon) brokenIcon.SetActive( false );
			backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateLootCards_2x", typeof( Sprite ) ) as Sprite;
			desc.transform.localPosition = new Vector3( -190.9f, desc.transform.localPosition.y, desc.transform.localPosition.z );
			art.transform.localPosition = new Vector3( -0.08f, art.transform.localPosition.y, art.transform.localPosition.z );
			// Blanked again here even though the level object was already deactivated for loot.
			cardLevel.text = string.Empty;
		}
		else if (c.cardType == cardType.Armor_Belt
  		    || c.cardType == cardType.Armor_Chest || c.cardType == cardType.Armor_Feet
		    || c.cardType == cardType.Armor_Head || c.cardType == cardType.Armor_Hands
  			|| c.cardType == cardType.Armor_Pants)
		{
			//armor
			if (durability == 1)
			{
				// All six armor slot types share the Armor templates and the same wear mapping as
				// skills and weapons.
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateArmorCards_Torn1", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			else if (durability == 2)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateArmorCards_Torn2", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			else if (durability == 3)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateArmorCards_Torn3", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else if (durability == 4)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateArmorCards_Torn4", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else if (durability == 5)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateArmorCards_Torn4", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( true );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateArmorCards_2x", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			
			desc.transform.localPosition = new Vector3( -122.29f, desc.transform.localPosition.y, desc.transform.localPosition.z );
			art.transform.localPosition = new Vector3( 33.1f, art.transform.localPosition.y, art.transform.localPosition.z );
		}
		else if (c.cardType == cardType.CharacterBonus)
		{
			//trait bonus
			if (brokenIcon) brokenIcon.SetActive( false );
			// Trait bonus cards use the loot layout offsets and ignore durability.
			backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateClassBonus_2x", typeof( Sprite ) ) as Sprite;
			desc.transform.localPosition = new Vector3( -190.9f, desc.transform.localPosition.y, desc.transform.localPosition.z );
			art.transform.localPosition = new Vector3( -0.08f, art.transform.localPosition.y, art.transform.localPosition.z );
			cardLevel.text = string.Empty;
		}
		else if (c.cardType == cardType.CharacterFlaw)
		{
			//trait flaw
			if (brokenIcon) brokenIcon.SetActive( false );
			// Trait flaw cards match the bonus branch except for the template.
			backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateClassFlaw_2x", typeof( Sprite ) ) as Sprite;
			desc.transform.localPosition = new Vector3( -190.9f, desc.transform.localPosition.y, desc.transform.localPosition.z );
			art.transform.localPosition = new Vector3( -0.08f, art.transform.localPosition.y, art.transform.localPosition.z );
			cardLevel.text = string.Empty;
		}
		
		// Runs for every card type. A type not handled above, or a template that fails to load,
		// assigns null and clears the background.
		background.GetComponent< SpriteRenderer >().sprite = backgroundSprite;
		
		// A skillType outside these four leaves typeIcon with whatever sprite it had before, but
		// the icon is still made visible.
		if (c.cardType == cardType.Skill || c.cardType == cardType.Weapon)//main skill or weapon
		{
			if (c.skillType == skillType.Melee)
				this.typeIcon.spriteId = this.typeIcon.GetSpriteIdByName( "icon_TypeAdjacent" );
			else if (c.skillType == skillType.Range)
				this.typeIcon.spriteId = this.typeIcon.GetSpriteIdByName( "icon_TypeLineOfSight" );
			else if (c.skillType == skillType.Magic)
				this.typeIcon.spriteId = this.typeIcon.GetSpriteIdByName( "icon_TypeAnywhere" );
			else if (c.skillType == skillType.Potion)
				this.typeIcon.spriteId = this.typeIcon.GetSpriteIdByName( "icon_TypeSelf" );
			this.typeIcon.gameObject.SetActive( true );
		}
		else this.typeIcon.gameObject.SetActive( false );
		
		
		doAttributes( c );
	}
	
	/// <summary>
	/// Only Skill, Weapon and armor cards get a mana value and attribute slots. Each effect above
	/// zero takes the next free slot in a fixed order, and every slot left over up to index 3 is
	/// then blanked and hidden.
	/// </summary>
	public virtual void doAttributes( cardInfo c )
	{
		int numberOfAttributes = 0;
		// Any other card type, such as loot or a trait, skips straight to hiding mana, with
		// numberOfAttributes still 0, so all four slots are cleared.
		if (c.cardType == cardType.Skill || c.cardType == cardType.Weapon
			|| c.cardType == cardType.Armor_Belt
  		    || c.cardType == cardType.Armor_Chest || c.cardType == cardType.Armor_Feet
		    || c.cardType == cardType.Armor_Head || c.cardType == cardType.Armor_Hands
  			|| c.cardType == cardType.Armor_Pants)
		{
			this.mana.text = c.mana.ToString();
			// maxChars is set to the exact length of the value, so 12 allows two characters, and
			// Commit then rebuilds the mesh with the new text.
			this.mana.maxChars = c.mana.ToString().Length;
			this.mana.Commit();
			this.mana.gameObject.SetActive( true );
			
			numberOfAttributes = 0;
			// The slot appears only when the card's own value is above zero, but the number shown
			// adds the aoe and trap amounts. For example, directDamage 2, aoe 3 and trap 0 show 5,
			// while directDamage 0 with aoe 4 shows no damage slot.
			if (c.directDamage > 0)
			{
				attNum[numberOfAttributes].text = ( c.directDamage + c.areaOfEffect.directDamage + c.spawnTrap.directDamage ).ToString();
				// The damage icon depends on skillType: Range and Magic get their own icons, and
				// every other type uses the generic damage icon.
				if (c.skillType == skillType.Range) this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_Range" );
				else if (c.skillType == skillType.Magic) this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_magic" );
				else this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_damage" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			
			if (c.healSelf > 0)
			{
				// Heal sums the card's healSelf with the aoe heal and the trap healSelf.
				attNum[numberOfAttributes].text = ( c.healSelf + c.areaOfEffect.heal + c.spawnTrap.healSelf ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_heal" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.manaBoon > 0)
			{
				attNum[numberOfAttributes].text = ( c.manaBoon + c.areaOfEffect.manaBoon + c.spawnTrap.manaBoon ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_manaPlus" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			// Burst size is shown on its own, with no card or trap value added.
			if (c.areaOfEffect.burstSize > 0)
			{
				attNum[numberOfAttributes].text = ( c.areaOfEffect.burstSize ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_burstIcon" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			
			// The conditions (poison, bleeding, burning, blocking, combat advantage, stun) follow
			// the same rule as damage: gated on the card's own value, displayed as card plus aoe
			// plus trap.
			if (c.conditionPoison > 0)
			{
				attNum[numberOfAttributes].text = ( c.conditionPoison + c.areaOfEffect.conditionPoison + c.spawnTrap.conditionPoison ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_damagePoison" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.conditionBleeding > 0)
			{
				attNum[numberOfAttributes].text = ( c.conditionBleeding + c.areaOfEffect.conditionBleeding + c.spawnTrap.conditionBleeding ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_damageBleeding" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.conditionBurning > 0)
			{
				attNum[numberOfAttributes].text = ( c.conditionBurning + c.areaOfEffect.conditionBurning + c.spawnTrap.conditionBurning ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_fire" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			
			if (c.extraMoves > 0)
			{
				attNum[numberOfAttributes].text = ( c.extraMoves + c.areaOfEffect.extraMoves + c.spawnTrap.extraMoves ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_Move" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			// noMoves and skipTurn show only the card's value, and both use the NoMove icon, so
			// they look the same apart from the number.
			if (c.noMoves > 0)
			{
				attNum[numberOfAttributes].text = ( c.noMoves ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_NoMove" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.skipTurn > 0)
			{
				attNum[numberOfAttributes].text = ( c.skipTurn ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_NoMove" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.conditionBlocking > 0)
			{
				attNum[numberOfAttributes].text = ( c.conditionBlocking + c.areaOfEffect.conditionBlocking + c.spawnTrap.conditionBlocking ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_shield" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.conditionCombatAdvantage > 0)
			{
				attNum[numberOfAttributes].text = ( c.conditionCombatAdvantage + c.areaOfEffect.conditionCombatAdvantage + c.spawnTrap.conditionCombatAdvantage ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_CombatAdv" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.healOther > 0)
			{
				attNum[numberOfAttributes].text = ( c.healOther + c.areaOfEffect.heal + c.spawnTrap.healSelf ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_healOther" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.conditionStun > 0)
			{
				attNum[numberOfAttributes].text = ( c.conditionStun + c.areaOfEffect.conditionStun + c.spawnTrap.conditionStun ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_Stun" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			
			// Push and pull show the card's value alone.
			if (c.push > 0)
			{
				attNum[numberOfAttributes].text = ( c.push ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_Push" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.pull > 0)
			{
				attNum[numberOfAttributes].text = ( c.pull ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_Pull" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			// spawnAlly is a flag, so its slot always shows 1 when set.
			if (c.spawnAlly)
			{
				attNum[numberOfAttributes].text = "1";
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_Spawn" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			//add up weapon/armor/wear attributes
			if (c.itemAttributes.attackBonus > 0)
			{
				// Item attributes are signed, so both branches fill a slot and only the icon
				// differs. Attack is doubled for display: attackBonus -2 shows -4 with the
				// Negative icon, and 0 shows nothing.
				attNum[numberOfAttributes].text = ( c.itemAttributes.attackBonus * 2 ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_attackBonus_Positive" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			else if (c.itemAttributes.attackBonus < 0)
			{
				attNum[numberOfAttributes].text = ( c.itemAttributes.attackBonus * 2 ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_attackBonus_Negative" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.itemAttributes.defenseBonus > 0)
			{
				// Defense is doubled the same way: defenseBonus -1 shows -2 with the Negative
				// icon.
				attNum[numberOfAttributes].text = ( c.itemAttributes.defenseBonus * 2 ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_defenseBonus_Positive" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			else if (c.itemAttributes.defenseBonus < 0)
			{
				attNum[numberOfAttributes].text = ( c.itemAttributes.defenseBonus * 2 ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_defenseBonus_Negative" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.itemAttributes.maxHealthBonus > 0)
			{
				// Max health is shown as stored, not doubled, unlike attack, defense and evasion.
				attNum[numberOfAttributes].text = c.itemAttributes.maxHealthBonus.ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_healthBonus_Positive" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			else if (c.itemAttributes.maxHealthBonus < 0)
			{
				attNum[numberOfAttributes].text = c.itemAttributes.maxHealthBonus.ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_healthBonus_Negative" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.itemAttributes.maxManaBonus > 0)
			{
				// Max mana bonus is shown undoubled, with a Positive or Negative icon by sign.
				attNum[numberOfAttributes].text = c.itemAttributes.maxManaBonus.ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_MaxManaBonus_Positive" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			else if (c.itemAttributes.maxManaBonus < 0)
			{
				attNum[numberOfAttributes].text = c.itemAttributes.maxManaBonus.ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_MaxManaBonus_Negative" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.itemAttributes.evasionBonus > 0)
			{
				// Evasion is the third doubled attribute, so evasionBonus 2 shows 4.
				attNum[numberOfAttributes].text = ( c.itemAttributes.evasionBonus * 2 ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_evasionBonus_Positive" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			else if (c.itemAttributes.evasionBonus < 0)
			{
				attNum[numberOfAttributes].text = ( c.itemAttributes.evasionBonus * 2 ).ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_evasionBonus_Negative" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.itemAttributes.healthRegen > 0)
			{
				// Health regen and mana regen below are shown as stored, with the icon chosen by
				// sign.
				attNum[numberOfAttributes].text = c.itemAttributes.healthRegen.ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_healthRegenBonus_Positive" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			else if (c.itemAttributes.healthRegen < 0)
			{
				attNum[numberOfAttributes].text = c.itemAttributes.healthRegen.ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_healthRegenBonus_Negative" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			if (c.itemAttributes.manaRegen > 0)
			{
				attNum[numberOfAttributes].text = c.itemAttributes.manaRegen.ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_manaRegenBonus_Positive" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
			else if (c.itemAttributes.manaRegen < 0)
			{
				attNum[numberOfAttributes].text = c.itemAttributes.manaRegen.ToString();
				this.attIcon[numberOfAttributes].spriteId = this.attIcon[numberOfAttributes].GetSpriteIdByName( "icon_manaRegenBonus_Negative" );
				this.attIcon[numberOfAttributes].gameObject.SetActive( true );
				numberOfAttributes++;
			}
		}
		else
		{
			// Cards outside the equipment types show no mana number at all.
			this.mana.gameObject.SetActive( false );
		}
		
		//set all the others to off
		for( int j = numberOfAttributes; j < 4; j++ )//loop up to 4 since max attributes currently shown is 4
		{
			// Clears the text and hides the icon for each slot from the first unused index through
			// index 3, so a card with fewer attributes than the one shown before leaves no stale
			// slots behind.
			attNum[j].text = string.Empty;
			attIcon[j].gameObject.SetActive( false );
		}
	}
	
	
	
	/// <summary>
	/// Sets the stored card's durability to 100, above the 80 threshold, so the full redraw through
	/// setCard lands on wear state 0 and the undamaged template. The one-argument overload is used
	/// so that setCard reads this stored value.
	/// </summary>
	public virtual void blessCard()
	{
		this.card.durability = 100;
		this.setCard( this.card );
	}
	/// <summary>
	/// Lets the card change its own durability, then refreshes only the background, brokenIcon and
	/// levelIcon2. Text, layout and attributes are left as setCard drew them.
	/// </summary>
	public virtual void applyWear()
	{
		card.applyWear();
		// Reads durability after card.applyWear has run, so the state reflects the wear just
		// applied.
		int durabilityState = getCardDurabilityState( card.durability );
		// Only Skill cards are redrawn here. Weapon and armor cards keep their old background
		// until setCard runs again.
		if (card.cardType == cardType.Skill)
		{
			Sprite backgroundSprite = null;//main only
			// Same state-to-template mapping as the Skill branch in setCard; a change there has to
			// be made here as well.
			if (durabilityState == 1)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_Torn1", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			else if (durabilityState == 2)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_Torn2", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			else if (durabilityState == 3)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_Torn3", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else if (durabilityState == 4)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_Torn4", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else if (durabilityState == 5)
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_Torn4", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( true );
				this.levelIcon2.gameObject.SetActive( false );
			}
			else
			{
				backgroundSprite = Resources.Load( "src/cardGUI_Sprites/TemplateMainCards_2x", typeof( Sprite ) ) as Sprite;
				if (brokenIcon) brokenIcon.SetActive( false );
				this.levelIcon2.gameObject.SetActive( true );
			}
			// Unlike setCard, this assignment runs only inside the Skill branch, so other card
			// types never get a null background from this method.
			this.background.GetComponent< SpriteRenderer >().sprite = backgroundSprite;
		}
	}
	//0 = full durability
	//1 = torn1
	//2 = torn2
	//3 = torn3
	//4 = torn4
	//5 = broken
	public virtual int getCardDurabilityState( int a )
	{
		// Bands are exclusive at the lower edge: 81 or more gives 0, 61 to 80 gives 1, 41 to 60
		// gives 2, 21 to 40 gives 3, 1 to 20 gives 4, and 0 or any negative value gives 5. For
		// example, exactly 80 is state 1 and exactly 20 is state 4.
		if (a > 80) a = 0;
		else if (a > 60) a = 1;
		else if (a > 40) a = 2; 
		else if (a > 20) a = 3;
		else if (a > 0) a = 4;
		else a = 5;
		return a;
	}
	
	
	
	public virtual string getLevelName( int a )
	{
		// Levels 2 to 5 each get a fixed label, and every other value, including 0, 1 and anything
		// above 5, gets the last label, in line with the Poor circle chosen in setCard.
		return a == 2 ? "普通" : a == 3 ? "良好" : a == 4 ? "优质" : a == 5 ? "精英" : "低劣";
	}
}
