// The main menu (gameStartMenu): the buttons, the two trait pages with their cards and locked twins,
// the drop slots and the gem slot that startMenu and traitCardSlot bind, with blank art. World units
// are screen pixels (both cameras are pixel cameras at the origin); the trait menu sits one screen
// width (1536) to the right of the main menu, and the negative page one more to the right.
using UnityEngine;

public static partial class Scenes
{
	// As many traits as the game reads: posTrait 0..10 and negTrait 0..5 (playerScript, cardInfo).
	const int PositiveTraits = 11, NegativeTraits = 6;

	static void Menu()
	{
		PixelCamera("Main Camera", "MainCamera");
		startMenu m = Obj("startMenu").AddComponent<startMenu>();
		m.UICamera = PixelCamera("UICamera", "Untagged");
		m.audioSrc = m.gameObject.AddComponent<AudioSource>();
		m.traitUnlockFX = Prefab("traitUnlockFX");

		m.menuParent = Obj("menuParent", null, 0, 0, 10);
		Transform main = (m.mainMenu = Obj("mainMenu", m.menuParent.transform)).transform;
		string[] buttons = { "btn_NewGame", "btn_Continue", "btn_Tutorial", "btn_Settings", "btn_GameCenter", "btn_Credits" };
		for (int i = 0; i < buttons.Length; i++)
		{
			GameObject b = Touchable(buttons[i], main, 0, 400 - 160 * i, 0, 400, 120);
			if (i == 1) m.btnContinue = b.AddComponent<tk2dSprite>();
		}
		m.btnContinue.spriteName = "Logo_Continue";
		m.leftBottomAnchor = Obj("leftBottomAnchor", main, -768, -1024).transform;
		m.twitterBtn = Touchable("btn_Twitter", m.leftBottomAnchor, 120, 100, 0, 140, 140).transform;
		Touchable("btn_TwitterSolrenia", m.leftBottomAnchor, 300, 100, 0, 140, 140);
		Touchable("btn_TwitterWelvalio", m.leftBottomAnchor, 480, 100, 0, 140, 140);

		Transform trait = (m.traitMenu = Obj("traitMenu", m.menuParent.transform, 1536)).transform;
		Touchable("Btn_Back", trait, -620, 920, 0, 160, 120);
		m.traitBanner1 = Obj("traitBanner1", trait, 0, 820);
		m.traitBanner2 = Obj("traitBanner2", trait, 0, 820);
		m.traitBanner2.SetActive(false);
		m.traitBannerShieldObj = Obj("traitBannerShield", trait, 0, 700);
		m.newPosTrait = Obj("newPosTrait", trait, -300, 820);
		m.newNegTrait = Obj("newNegTrait", trait, 300, 820);
		m.newPosTrait.SetActive(false);
		m.newNegTrait.SetActive(false);
		m.traitCardCorrect = Obj("traitCardCorrect", trait);
		m.traitCardIncorrect = Obj("traitCardIncorrect", trait);
		m.traitCardCorrect.SetActive(false);
		m.traitCardIncorrect.SetActive(false);

		m.cardHolders = Obj("cardHolders", trait, 0, 434.04f);
		m.posCardPlace = Slot(m, "posCardPlace", m.cardHolders, -360, 0, "posTraitCard", out m.posTraitPos);
		m.negCardPlace = Slot(m, "negCardPlace", m.cardHolders, 360, 0, "negTraitCard", out m.negTraitPos);
		m.posTraitHide = Obj("posTraitHide", m.cardHolders.transform, -360, 0, -1);
		m.negTraitHide = Obj("negTraitHide", m.cardHolders.transform, 360, 0, -1);
		m.posTraitHide.SetActive(false);

		m.traitCardsParent = Obj("traitCardsParent", trait, 0, -250);
		m.positiveTraits = Page(m, "pos", 0, PositiveTraits, out m.posTraitCardsParent, out m.positiveTraits_empty);
		m.negativeTraits = Page(m, "neg", 1536, NegativeTraits, out m.negTraitCardsParent, out m.negativeTraits_empty);

		m.gemUnlockPlace = Slot(m, "gemUnlockPlace", m.traitMenu, 0, -850, "lockedTraitCard", out m.lockedTraitPos);
		m.gemCountTxt = Obj("gemCountTxt", m.gemUnlockPlace.transform, 200, 0).AddComponent<TextMesh>();
		m.gemLockPlace = Obj("gemLockPlace", trait, 0, -850);
		m.gemLockPlace.SetActive(false);

		m.traitAcceptSection = Obj("traitAcceptSection", trait, 1536, -250);
		Touchable("NewCharGoBtn", m.traitAcceptSection.transform, 0, -150, 0, 400, 160);
	}

	// A drop slot: a trigger with a Rigidbody, deep enough to meet a dragged card (startMenu holds it at
	// depth 1.009, the scene lies at 10), and the spot a card goes to.
	static GameObject Slot(startMenu m, string name, GameObject parent, float x, float y, string accepted, out Transform spot)
	{
		GameObject go = Obj(name, parent.transform, x, y);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(200, 260, 20);
		box.isTrigger = true;
		go.AddComponent<Rigidbody>();
		traitCardSlot s = go.AddComponent<traitCardSlot>();
		s.tagAccepted = accepted;
		s.traitCardCorrect = m.traitCardCorrect;
		s.traitCardIncorrect = m.traitCardIncorrect;
		spot = Obj(name + "Spot", go.transform).transform;
		return go;
	}

	// A page of trait cards in a grid four wide, and their locked twins (inactive) at the same spots.
	static GameObject[] Page(startMenu m, string side, float x, int n, out GameObject page, out GameObject[] locked)
	{
		page = Obj(side + "TraitCardsParent", m.traitCardsParent.transform, x);
		Transform lockedParent = Obj(side + "LockedTraitCards", page.transform).transform;
		GameObject[] cards = new GameObject[n];
		locked = new GameObject[n];
		for (int i = 0; i < n; i++)
		{
			float cx = -450 + 300 * (i % 4), cy = 300 - 300 * (i / 4);
			cards[i] = Card(side + "Trait" + i, page.transform, cx, cy, side + "TraitCard");
			locked[i] = Card(side + "Trait" + i + "_empty", lockedParent, cx, cy, "lockedTraitCard");
			locked[i].SetActive(false);
		}
		return cards;
	}

	// A trait card: at a quarter of its full size, as the menu shows it.
	static GameObject Card(string name, Transform parent, float x, float y, string tag)
	{
		GameObject go = Touchable(name, parent, x, y, 0, 600, 840);
		go.tag = tag;
		go.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
		go.AddComponent<SpriteRenderer>().sprite = Art<Sprite>(name);
		return go;
	}
}
