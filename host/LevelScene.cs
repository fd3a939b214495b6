// The level (scene "Level"): the board seen by a perspective main camera, the interface seen by the
// UI camera (tk2dCamera, in pixels: x 0..1536, y 1050..3098, so that its view never takes in the
// board), the object "Code" with the level's scripts, and the prefabs they copy.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The midpoint of the interface range: x (0+1536)/2 = 768 and y (1050+3098)/2 = 2074.
	/// </summary>
	static readonly Vector3 uiCentre = new Vector3(768, 2074, 0);

	static TextMesh Text(string name, Transform parent, float x = 0, float y = 0, string text = "")
	{
		// The text is placed by Obj, and the mesh is returned so callers can store it in a script
		// field.
		TextMesh t = Obj(name, parent, x, y).AddComponent<TextMesh>();
		t.text = text;
		t.gameObject.AddComponent<MeshRenderer>();
		return t;
	}

	static tk2dSprite Sprite(string name, Transform parent, float x = 0, float y = 0, string sprite = "")
	{
		tk2dSprite s = Obj(name, parent, x, y).AddComponent<tk2dSprite>();
		s.spriteName = sprite;
		return s;
	}

	// A button of the interface: a box collider, and its label if it has one.
	static GameObject Button(string name, Transform parent, float x, float y, float z = 0, float w = 200, float h = 120)
	{
		// Passes the position, depth and box size through, defaulting to 200 by 120, with the last
		// argument fixed at 1 for every button.
		return Touchable(name, parent, x, y, z, w, h, 1);
	}

	/// <summary>
	/// Returns the same object, so a creation call can be wrapped and still assigned.
	/// </summary>
	static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

	// The parts of a card face that uiCardInfo fills in.
	static uiCardInfo CardFace(GameObject card)
	{
		Transform t = card.transform;
		// A plain object filled with fresh children of the card, so each face built here has its
		// own parts.
		uiCardInfo ui = new uiCardInfo();
		ui.background = Obj("background", t);
		ui.background.AddComponent<SpriteRenderer>();
		// Hidden at start; only the scripts turn it on.
		ui.brokenIcon = Inactive(Obj("brokenIcon", t));
		ui.art = Obj("art", t, 0, 40);
		ui.art.AddComponent<SpriteRenderer>();
		ui.title = Text("title", t, 0, 120);
		ui.subTitle = Text("subTitle", t, 0, 95);
		ui.desc = Text("desc", t, 0, -60);
		ui.cardLevel = Text("cardLevel", t, 0, -120);
		ui.levelIcon1 = Sprite("levelIcon1", t, -60, -120);
		ui.levelIcon2 = Sprite("levelIcon2", t, 60, -120);
		ui.typeIcon = Sprite("typeIcon", t, -80, 120);
		ui.attNum = new TextMesh[4];
		ui.attIcon = new tk2dSprite[4];
		// The four attribute columns sit at x = -75 + 50*i, which gives -75, -25, 25 and 75, with
		// the icons at y -80 just above their numbers at -95.
		for (int i = 0; i < 4; i++)
		{
			ui.attNum[i] = Text("attNum" + i, t, -75 + 50 * i, -95);
			ui.attIcon[i] = Sprite("attIcon" + i, t, -75 + 50 * i, -80);
		}
		// The mana cost uses a tk2dTextMesh, unlike the other texts on the face, which are
		// TextMesh.
		ui.mana = Obj("mana", t, 80, 120).AddComponent<tk2dTextMesh>();
		// Starts with a blank Skill card of zero mana rather than null.
		ui.card = Card("", "", cardType.Skill, skillType.Melee, 0);
		return ui;
	}

	// A token on the board: the player, an enemy, the shopkeeper. Health and mana show on text
	// meshes above it; enemies think with AIbase and their skills.
	static GameObject Token(string name, int health, int mana, AllegianceType side, params aiskillCard[] skills)
	{
		GameObject go = Prefab(name);
		// Only Good tokens are tagged "Good"; Evil, Swedish, MoleShark and Merchant tokens are all
		// tagged "Evil".
		go.tag = side == AllegianceType.Good ? "Good" : "Evil";
		go.AddComponent<MeshRenderer>();
		charStatus s = go.AddComponent<charStatus>();
		s.maxHealth = health;
		s.maxMana = mana;
		s.allegiance = side;
		// Health shows on the left and mana on the right at height 1.2, with their token meshes
		// just below at 1.1.
		s.healthText = Text("healthText", go.transform, -0.3f, 1.2f);
		s.manaText = Text("manaText", go.transform, 0.3f, 1.2f);
		s.healthToken = Obj("healthToken", go.transform, -0.3f, 1.1f);
		s.healthToken.AddComponent<MeshRenderer>();
		s.manaToken = Obj("manaToken", go.transform, 0.3f, 1.1f);
		s.manaToken.AddComponent<MeshRenderer>();
		// The attribute objects and empty arrays ensure that no charStatus field starts null.
		s.characterAttributes = new itemAttribute();
		s.last_characterAttributes = new itemAttribute();
		s.conditionTagLocations = new Transform[0];
		s.speechBubble = new string[0];
		// The info card is derived from the prefab name, so "goblin" gives the title "GOBLIN" and
		// the art "e_goblin".
		s.charInfoCard = Card(name.ToUpperInvariant(), "e_" + name, cardType.Skill, skillType.Melee, 0);
		// The AI is left off only for a Good token with no skills, which among the tokens built
		// here is only the crusader.
		if (side != AllegianceType.Good || skills.Length > 0) go.AddComponent<AIbase>().skills = skills;
		return go;
	}

	static aiskillCard Skill(aiSkillType type, int index)
	{
		return new aiskillCard { skillType = type, skillIndex = index };
	}

	// A plain object of the board or an effect, with a clip if the code plays one on it.
	static GameObject Thing(string name, int layer = 0, params string[] clips)
	{
		GameObject go = Prefab(name);
		// Tokens and markers keep their prefab layer, while these objects take the layer given, 0
		// unless stated.
		go.layer = layer;
		go.AddComponent<MeshRenderer>();
		if (clips.Length > 0) Anim(go, clips);
		return go;
	}

	// An effect that plays once and hands its children back to its parent (hits and shakes).
	static GameObject Hit(string name)
	{
		// Each hit or shake effect gets the single clip "hit" as well as the animParentScript.
		GameObject go = Thing(name, 0, "hit");
		go.AddComponent<animParentScript>();
		return go;
	}

	static GameObject Marker(string name)
	{
		GameObject go = Prefab(name);
		// A flat 1 by 1 collider, 0.1 deep; the pull collider below reshapes its own.
		go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	static GameObject Bubble(string name)
	{
		GameObject go = Prefab(name);
		speechBubbleScript b = go.AddComponent<speechBubbleScript>();
		// The bubble text goes on a child, whose transform the script holds.
		b.textTrans = Obj("text", go.transform).transform;
		go.AddComponent<MeshRenderer>();
		// Registered under "bubbles/" plus its name, so "boss_taunt" is found as
		// "bubbles/boss_taunt".
		Resources.Register("bubbles/" + name, go);
		return go;
	}

	/// <summary>
	/// Each name here becomes one registered bubble when the scene is built.
	/// </summary>
	static readonly string[] bubbleNames = {
		"tutorial_move", "tutorial_attackCards", "tutorial_healthMana", "tutorial_cameraZoom", "tutorial_cameraRotate",
		"tutorial_cameraPan", "tutorial_inventory", "tutorial_enlargeCards", "tutorial_degradeCards", "tutorial_portal",
		"tutorial_loot", "tutorial_everyplay", "tutorial_brokenCards", "tutorial_newAttackCard", "tutorial_qualityCards",
		"tutorial_gems", "tutorial_death", "tutorial_shop", "tutorial_traits", "tutorial_wildLife", "tutorial_gold",
		"tutorial_conditions", "tutorial_enemyCards", "crusader_Rest", "crusader_NoRest", "trait_breath", "trait_soul",
		"trait_speed", "trait_disorganized", "trait_hypochondriac", "trait_laziness", "trait_coward", "trait_sword",
		"trait_eye", "trait_reward", "boss_taunt" };

	static void LevelScene()
	{
		// ---- cameras ----
		Camera main = Cam("Main Camera", "MainCamera", false, 5, new Vector3(15, 10, 15), Quaternion.Euler(60, 0, 0));
		// Placed 10 units in front of the interface plane at uiCentre and looking along +z. Its
		// size is half the screen height, for example 1024 for a 2048-pixel screen, which is the
		// 2048-unit span of y.
		Camera uiCam = Cam("tk2dCamera", "Untagged", true, Screen.height / 2f, uiCentre + new Vector3(0, 0, -10), Quaternion.identity);
		tk2dCamera tk = uiCam.gameObject.AddComponent<tk2dCamera>();

		// ---- the board ----
		Touchable("ShadowPlain", null, 15, -0.1f, 15, 80, 0.1f, 80);
		// Each group is an empty object at the scene root, and only its transform is kept.
		Func<string, Transform> group = n => Obj(n).transform;
		GameObject doorGroup = Obj("doorGroup");
		// Placed in interface coordinates even though it is not under the UI root.
		Transform aiCards = Obj("AICardList", null, 1350, 2700).transform;

		// ---- the code ----
		GameObject code = Obj("Code");
		// Gets the same 60-degree tilt about x as the main camera.
		code.transform.rotation = Quaternion.Euler(60, 0, 0);
		// Every level script lives on this one object, and the fields below wire each to its
		// groups and prefabs.
		setupLvl setup = code.AddComponent<setupLvl>();
		randomLvl rl = code.AddComponent<randomLvl>();
		playerScript ps = code.AddComponent<playerScript>();
		userInterface ui = code.AddComponent<userInterface>();
		lootInvGUIs loot = code.AddComponent<lootInvGUIs>();
		code.AddComponent<AudioSource>();
		cardScript cs = code.AddComponent<cardScript>();

		setup.myObj = code;
		setup.orthoCam = tk;
		setup.EnemyGroup = group("EnemyGroup");
		setup.TreasureGroup = group("TreasureGroup");
		setup.TrapGroup = group("TrapGroup");
		setup.AOEGroup = group("AOEGroup");
		setup.ExtrasGroup = group("ExtrasGroup");
		setup.destroyLevelGroup = group("destroyLevelGroup");
		// An empty array, so no test enemies are set.
		setup.testEnemies = new GameObject[0];

		rl.tileGroup = Obj("tileGroup");
		rl.wallGroup = Obj("wallGroup");
		rl.extrasGroup = Obj("extrasGroup");
		rl.doorGroup = doorGroup;
		rl.aiCardAnchor = aiCards.gameObject;
		rl.placeParticles = Thing("placeParticles");

		ps.doorGroup = doorGroup.transform;
		ps.AICardList = aiCards;
		ps.moveMarkerGroup = group("moveMarkerGroup");
		ps.selfMarkerGroup = group("selfMarkerGroup");
		ps.enemyMarkerGroup = group("enemyMarkerGroup");
		ps.pickupMarkerGroup = group("pickupMarkerGroup");
		ps.doorMarkerGroup = group("doorMarkerGroup");
		ps.pullColliderGroup = group("pullColliderGroup");
		ps.moveMarker = Marker("moveMarker");
		ps.moveDiagMarker = Marker("moveDiagMarker");
		ps.selfMarker = Marker("selfMarker");
		ps.enemyMarker = Marker("enemyMarker");
		ps.pickupMarker = Marker("pickupMarker");
		ps.pullCollider = Marker("pullCollider");
		// The pull collider is widened to 0.9 by 1 by 0.9, unlike the flat markers.
		ps.pullCollider.GetComponent<BoxCollider>().size = new Vector3(0.9f, 1, 0.9f);
		ps.pullCollider.layer = 8;
		// 1 << 8 is 256, the mask bit of layer 8, which is the layer set on the pull collider just
		// above.
		ps.pullLayerMask = 1 << 8;
		ps.doorMarker = new GameObject[8];
		// Eight flat touch boxes, 1 by 0.1 by 1, start at height 100 under the door marker group,
		// as the AI marker below also does.
		for (int i = 0; i < 8; i++) ps.doorMarker[i] = Touchable("doorMarker", ps.doorMarkerGroup, 0, 100, 0, 1, 0.1f, 1);
		ps.activeAiMarker = Obj("activeAiMarker", null, 0, 100);
		// All seven equipment slots start at -1, which is outside every index of the equipment
		// arrays.
		ps.equipmentBelt = ps.equipmentChest = ps.equipmentHands = ps.equipmentHead = ps.equipmentFeet = ps.equipmentPants = ps.equipmentWeapon = -1;
		ps.blessingFX = Thing("blessingFX");
		ps.bossFX = Thing("bossFX");
		ps.positiveTraitFX = Thing("positiveTraitFX");
		ps.negativeTraitFX = Thing("negativeTraitFX");
		ps.restFX = Thing("restFX");
		ps.endFightRefreshFX = Thing("endFightRefreshFX");
		ps.blockerObjRemovalPfx = Thing("blockerObjRemovalPfx");
		ps.charHitAnim = Hit("charHitAnim");
		ps.charShake1Anim = Hit("charShake1Anim");
		ps.charShake2Anim = Hit("charShake2Anim");
		ps.charShake3Anim = Hit("charShake3Anim");
		ps.charShake4Anim = Hit("charShake4Anim");
		ps.floorCracks = new[] { Thing("floorCrack1"), Thing("floorCrack2") };
		ps.endTile = new[] { Thing("endTile1"), Thing("endTile2"), Thing("endTile3") };
		ps.equipIconPrefab = Thing("equipIcon");
		ps.equipIconPrefab.AddComponent<SpriteRenderer>();
		// The three fields share one empty array.
		ps.characterDeathAudio = ps.defaultTilePlacedAudio = ps.defaultItemPlacedAudio = new AudioClip[0];

		// ---- the interface ----
		Transform root = Obj("UI").transform;
		ui.UICamera = uiCam;
		ui.mainCam = main;
		ui.allowPanning = true;
		// The panels below hang from this anchor, so they are centred on the interface.
		ui.centerScreenAnchor = Obj("centerScreenAnchor", root, uiCentre.x, uiCentre.y);
		ui.redCardSelector = Inactive(Obj("redCardSelector", root));
		ui.greenCardSelector = Inactive(Obj("greenCardSelector", root));
		ui.tapNowhereObj = Thing("tapNowhere");
		// These three arrays and the two below share index i, so slot i's card object, its face
		// and its button belong together.
		ui.card = new pCard[3];
		loot.uiCard = new GameObject[3];
		cs.uiCard = new uiCardInfo[3];
		TextMesh[] btnTexts = new TextMesh[3];
		GameObject[] btns = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// With uiCentre.x = 768, the slots land at x 478, 728 and 978 for i = 0, 1 and 2.
			float x = uiCentre.x - 40 + 250 * (i - 1);
			// The button is placed at 0,0 inside its slot, and the same object serves as
			// ui.card[i], loot.uiCard[i] and the holder of face i.
			GameObject card = Button("card" + i, Obj("cardSlot" + i, root, x, 1182).transform, 0, 0, 0, 220, 300);
			ui.card[i] = new pCard { obj = card };
			loot.uiCard[i] = card;
			cs.uiCard[i] = CardFace(card);
			btns[i] = Inactive(Button("_card" + (i + 1) + "Btn", root, x, 1400, 0.5f));
			btnTexts[i] = Text("text", btns[i].transform);
		}
		loot.card1Btn = btns[0]; loot.card2Btn = btns[1]; loot.card3Btn = btns[2];
		loot.card1BtnText = btnTexts[0]; loot.card2BtnText = btnTexts[1]; loot.card3BtnText = btnTexts[2];
		// The place-card button is the same object as loot's first card button.
		ui.placeCardBtn = btns[0];
		ui.placeCardBtnText = btnTexts[0];

		GameObject top = Obj("topMenu", root);
		ps.topMenu = top;
		loot.topMenuGUI = top.transform;
		// The options button and the next two share the name "Options" and the spot (1400, 3000);
		// only the options button starts active.
		GameObject options = Button("Options", top.transform, 1400, 3000);
		ps.optionsBtn = loot.topMenuOptionsBtn = options;
		loot.topMenuRecordBtn = Inactive(Button("Options", top.transform, 1400, 3000));
		ps.momentBtn = Inactive(Button("Options", top.transform, 1400, 3000));
		Anim(ps.momentBtn, "moment");
		// The moment button holds a reference to the options button.
		ps.momentBtn.AddComponent<momentButton>().optionsBtn = options;
		// Only the rest button's text is stored; the button itself is reached through its child.
		ps.btnRestText = Text("btnRestText", Button("btnRest", top.transform, 1150, 3000).transform);
		Button("bg_char", top.transform, 130, 3000);
		loot.showInvIcon = Obj("showInvIcon", top.transform, 130, 3000);
		loot.levelText = Text("levelText", top.transform, 768, 3050);

		// A full-screen touch box at the interface centre, just in front at z -0.5, hidden until
		// shown.
		loot.darkBG = Inactive(Touchable("darkBackGround", root, uiCentre.x, uiCentre.y, -0.5f, Screen.width, Screen.height, 0.1f));
		// Each panel is a child of the centre anchor at z -2, in front of the dark background.
		Func<string, Transform> panel = n => Obj(n, ui.centerScreenAnchor.transform, 0, 0, -2).transform;

		Transform lootGUI = panel("lootGUI");
		loot.lootGUI = lootGUI.gameObject;
		loot.lootCard = Button("lootCard", lootGUI, 0, 150, 0, 400, 560);
		cs.uiLootCard = CardFace(loot.lootCard);
		loot.lootBtn = Button("lootBtn", lootGUI, -150, -250);
		loot.lootButtonText = Text("text", loot.lootBtn.transform);
		loot.discardBtn = Button("lootDiscardBtn", lootGUI, 150, -250);
		loot.lootCloseBtn = Button("lootCloseBtn", lootGUI, 300, 420);
		loot.lootCardCounter = Text("lootCardCounter", lootGUI, 0, 470);
		// The counter starts hidden while the loot panel itself stays active.
		loot.lootCardCounter.gameObject.SetActive(false);

		Transform invGUI = panel("invGUI");
		loot.invGUI = invGUI.gameObject;
		loot.invCard = Button("EquipmentCard", invGUI, 0, 200, 0, 400, 560);
		cs.uiEquipmentCard = CardFace(loot.invCard);
		loot.invIcon = Sprite("invIcon", invGUI, 0, 520);
		loot.goldText = Text("goldText", invGUI, 0, 470);
		string[] slots = { "btnBelt", "btnChest", "btnFeet", "btnHands", "btnHead", "btnPants", "btnWeapon", "btnPosTrait", "btnNegTrait" };
		loot.invHighlights = new GameObject[slots.Length];
		// The nine slot buttons run from x -640 + 160*i, which gives -640 for the belt and 640 for
		// the negative trait, symmetric about the panel centre.
		for (int i = 0; i < slots.Length; i++)
		{
			GameObject slot = Button(slots[i], invGUI, -640 + 160 * i, -250, 0, 140, 140);
			loot.invHighlights[i] = Inactive(Obj("highlight", slot.transform));
		}
		loot.invCloseBtn = Button("invBtn", invGUI, 0, -450);
		loot.invButtonText = Text("text", loot.invCloseBtn.transform);

		Transform optionsGUI = panel("optionsGUI");
		// Of the panels, only options and shop start inactive; loot, inventory and enemy info are
		// left active here.
		loot.optionsGUI = Inactive(optionsGUI.gameObject);
		Button("optionsBtn", optionsGUI, 0, -550);
		// The sprite added to each options button is what loot stores, and the label is a child of
		// that button.
		loot.optionsMuteMusicBtn = Button("btnMuteMusic", optionsGUI, -300, 400).AddComponent<tk2dSprite>();
		loot.optionsMuteMusicText = Text("text", loot.optionsMuteMusicBtn.transform, 0, 0, "MUSIC ON");
		loot.optionsMuteFXBtn = Button("btnMuteFX", optionsGUI, 0, 400).AddComponent<tk2dSprite>();
		loot.optionsMuteFXText = Text("text", loot.optionsMuteFXBtn.transform, 0, 0, "SOUND ON");
		loot.optionsRestartBtn = Button("btnRestart", optionsGUI, 300, 400).AddComponent<tk2dSprite>();
		loot.optionsRestartText = Text("text", loot.optionsRestartBtn.transform);
		loot.optionsFaceCamBtn = Button("btnFaceCam", optionsGUI, -300, 250).AddComponent<tk2dSprite>();
		loot.optionsFaceCamText = Text("text", loot.optionsFaceCamBtn.transform);
		loot.optionsRecordBtn = Button("btnRecord", optionsGUI, 0, 250);
		// The slider's touch box, 1100 by 500, sits at z 0.5 under content placed at z 1, both at
		// y -150.
		Button("OptionSliderCollider", optionsGUI, 0, -150, 0.5f, 1100, 500);
		ui.optionMenuSliderContent = Obj("OptionsContent", optionsGUI, 0, -150, 1);
		loot.optionHelpSliderParent = Obj("optionHelpSlider", optionsGUI, 0, -150).transform;
		ui.optionMenuSliderPages = Text("optionPages", optionsGUI, 0, -420);

		Transform shopGUI = panel("shopGUI");
		loot.shopGUI = Inactive(shopGUI.gameObject);
		loot.shopHealthBtn = Button("HealthTakeBtn", shopGUI, -200, -250);
		loot.shopManaBtn = Button("ManaTakeBtn", shopGUI, 200, -250);
		loot.shopCloseBtn = Button("shopCloseBtn", shopGUI, 300, 420);
		loot.shopGoldText = Text("shopGoldText", shopGUI, 0, 470);
		loot.shopHealthCost = Text("shopHealthCost", shopGUI, -200, -150);
		loot.shopManaCost = Text("shopManaCost", shopGUI, 200, -150);
		// The two shop cards are touch boxes that no field stores.
		Button("HealthShopCard", shopGUI, -200, 100, 0, 300, 420);
		Button("ManaShopCard", shopGUI, 200, 100, 0, 300, 420);

		Transform eInfoGUI = panel("eInfoGUI");
		loot.eInfoGUI = eInfoGUI.gameObject;
		cs.CharacterInfoCards = CardFace(Button("charInfoCard", eInfoGUI, 0, 100, 0, 400, 560));
		Button("eInfoCloseBtn", eInfoGUI, 300, 420);

		// The gem panel and the banners share the spot (768, 2500) and start hidden.
		loot.gemGUI = Inactive(Obj("gemGUI", root, uiCentre.x, 2500, -1));
		loot.bossBannerGUI = Banner("bossBanner", root);
		loot.cardBlessedBannerGUI = Banner("cardBlessedBanner", root);
		loot.cardCursedBannerGUI = Banner("cardCursedBanner", root);
		loot.deathBannerGUI = Banner("deathBanner", root);
		loot.levelCompleteBannerGUI = Banner("levelCompleteBanner", root);
		loot.miniBossBannerGUI = Banner("miniBossBanner", root);
		loot.manaPotionFX = Thing("manaPotionFX");
		loot.healthPotionFX = Thing("healthPotionFX");
		loot.shopHealthPurchasedFX = Thing("shopHealthPurchasedFX");
		loot.shopManaPurchasedFX = Thing("shopManaPurchasedFX");

		// The tutorial parents sit at z -5, in front of the panels at -2.
		ps.lootTutorialParent2D = Obj("lootTutorial", root, uiCentre.x, uiCentre.y, -5).transform;
		ps.deathTutorialParent2D = Obj("deathTutorial", root, 0, 1050, -5).transform;
		ps.enemyCardTutorialParent2D = Obj("enemyCardTutorial", root, 1100, 2700, -5).transform;
		ps.everyplayTutorialParent2D = Obj("everyplayTutorial", root, 1300, 2900, -5).transform;

		// ---- what the scripts copy and load ----
		ps.spawnTrapAnim = new AnimationClip("TagSpawn", 0.5f);
		// The enemy card is built at the root and made a prefab before its clip, its AIcard and
		// its face are added.
		setup.aiCard = Button("enemyCard", null, 0, 0, 0, 300, 420);
		Engine.MakePrefab(setup.aiCard);
		Anim(setup.aiCard, "aiCard");
		setup.aiCard.AddComponent<AIcard>().cardUI = CardFace(setup.aiCard);
		// Each pickup or placed object below gets its own layer number, none of them the pull
		// layer 8.
		setup.alter = Thing("altar", 14, "AlterAnim");
		setup.alter.AddComponent<alterScript>();
		setup.lgTreasureChest = Thing("chest", 10, "OpenTreasureChest");
		setup.lgTreasureChest.tag = "chest";
		setup.lgTreasureChest.AddComponent<treasureChestTrap>();
		setup.pickupToken = Thing("lootBag", 12);
		setup.pickupToken.tag = "deathToken";
		// The loot bag and the tomb set doPlace; the portal keeps the placeTiles default.
		setup.pickupToken.AddComponent<placeTiles>().doPlace = true;
		setup.playerDeathToken = Thing("tomb", 15);
		setup.playerDeathToken.AddComponent<placeTiles>().doPlace = true;
		setup.exitPortal = Thing("portal", 13);
		setup.exitPortal.AddComponent<placeTiles>();
		// Every condition tag is a layer-0 object with the clip "TagSpawn".
		setup.Tag_Bleed = Thing("tag_Bleed", 0, "TagSpawn");
		setup.Tag_Block = Thing("tag_Block", 0, "TagSpawn");
		setup.Tag_Burn = Thing("tag_Burn", 0, "TagSpawn");
		setup.Tag_CombatAdvantage = Thing("tag_CombatAdvantage", 0, "TagSpawn");
		setup.Tag_Poison = Thing("tag_Poison", 0, "TagSpawn");
		setup.Tag_SkipTurn = Thing("tag_SkipTurn", 0, "TagSpawn");
		setup.Tag_Stun = Thing("tag_Stun", 0, "TagSpawn");
		setup.Tag_NoMoves = Thing("tag_NoMove", 0, "TagSpawn");
		setup.Marker_ExtraMoves = Thing("extraMoves");
		// The counter text is a child of the marker and is wired into moveMarker.
		setup.Marker_ExtraMoves.AddComponent<moveMarker>().countText = Text("count", setup.Marker_ExtraMoves.transform);
		setup.convertHaloPfx = Thing("convertHalo");
		setup.charKilledPfx = Thing("charKilled");
		foreach (string b in bubbleNames) Bubble(b);
		GameObject fountain = Prefab("textFountain");
		fountain.AddComponent<textFountain>().number = Text("number", fountain.transform);
		// Registered by name, as are the two tile resources that LevelData's templates name as
		// "tiles/floor" and "tiles/floorDecorated".
		Resources.Register("textFountain", fountain);
		Resources.Register("tiles/floor", Thing("floor"));
		Resources.Register("tiles/floorDecorated", Thing("floorDecorated"));

		// Runs last on the same three components, so everything above is in place when it adds the
		// data.
		LevelData(setup, ps, cs);
	}

	static GameObject Banner(string name, Transform root)
	{
		// Starts hidden at (768, 2500), at z -3 in front of the panels, with a banners script.
		GameObject go = Inactive(Obj(name, root, uiCentre.x, 2500, -3));
		go.AddComponent<banners>();
		return go;
	}
}
