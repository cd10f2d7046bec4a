/*
 * Shows a hero pack's contents: its name, three rarity bands with odds, and twelve portraits in
 * three groups of four. Portraits come from the HeroDetailsItem pool and are laid out once, on the
 * first call to SetPackID. Init itself runs that first call with pack 0. Show fades and slides the
 * panel in, and the scroll view is sent back to the top shortly afterwards. FixedUpdate drives the
 * tween created during Init.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PackDetailsScript : MonoBehaviour {

	public TokenSceneScript tokenScene;
	public GameObject heroListCanvas;
	public Text packNameLabel;

	public Image rarityLabelBg1;
	public Text rarityLabel1;

	public Image rarityLabelBg2;
	public Text rarityLabel2;

	public Image rarityLabelBg3;
	public Text rarityLabel3;

	public GameObject fpOptions;
	public GameObject eliteOptions;
	public GameObject superOptions;

	public ScrollRect scrollRect;

	/// <summary>
	/// Layout origin and steps for the portrait grid built in Init; INTERVAL_NEXT separates the
	/// three groups vertically.
	/// </summary>
	public const int START_X = -125;
	public const int START_Y = -575;

	public const int INTERVAL_X = 250;
	public const int INTERVAL_Y = -245;
	public const int INTERVAL_NEXT = -550;

	public static Color BAR_COLOR_RESOURCE = MathLibrary.HexToColor("004509F");

	public static Color BAR_COLOR_COMMON = MathLibrary.HexToColor("424242FF");
	public static Color BAR_COLOR_UNCOMMON = MathLibrary.HexToColor("005E5EFF");
	public static Color BAR_COLOR_RARE = MathLibrary.HexToColor("6F4B00FF");
	public static Color BAR_COLOR_LEGENDARY = MathLibrary.HexToColor("391A39FF");

	/// <summary>
	/// Init makes the portraits only once; this flag also stops the call SetPackID(0)→Init from
	/// recursing.
	/// </summary>
	bool bInit = false;
	/// <summary>
	/// Always twelve items once Init has run; index j*4+i maps to group j, which matches the 0–3,
	/// 4–7 and 8–11 ranges used in SetPackID.
	/// </summary>
	List<HeroDetailsItem> heroPortraits = new List<HeroDetailsItem>();

	TweenHandler tweenHandler;

	int packID;

	void Init() {
		if (bInit)
			return;

		// The flag is set before SetPackID(0) below, because SetPackID calls Init again.
		bInit = true;

		this.tweenHandler = new TweenHandler(gameObject);

		HeroDetailsItem.InitPool();

		// make portraits
		for (int j = 0; j < 3; j++)
		for (int i = 0; i < 4; i++) {
			HeroDetailsItem p = HeroDetailsItem.GetInstance();
			p.parentStage = tokenScene.gameObject;

			p.transform.SetParent(heroListCanvas.transform);
			p.transform.localScale = Vector3.one;
			// i%2 picks the column and i/2 the row of a 2×2 block, and each j shifts the block
			// down. For j=1, i=3: x = -125+250 = 125 and y = -575-245-550 = -1370.
			p.transform.localPosition = new Vector2(START_X + (i%2)*INTERVAL_X, START_Y + (i/2)*INTERVAL_Y + INTERVAL_NEXT*j);

			p.SetSize(190f, 190f, 230f, 230f);
			p.gameObject.SetActive(true);

			heroPortraits.Add(p);
		}

		// set to first
		SetPackID(0);
	}

	void FixedUpdate() {
		tweenHandler.FixedUpdate();
	}

	public void SetPackID(int packID) {
		Init();

		this.packID = packID;

		HeroDB heroDb = HeroDB.GetInstance();

		HeroPackData packData = heroDb.GetPackData(packID);

		packNameLabel.text = packData.packName.ToUpper();

		List<int> heroIDs = null;

		// Each case restyles all three bands and shows exactly one of the three option panels. A
		// pack type with no case leaves everything from the previous pack in place.
		switch (packData.type) {
			case HeroPackData.TYPE_FP:
				rarityLabelBg1.color = BAR_COLOR_UNCOMMON;
				rarityLabel1.text = "UNCOMMON HEROES ["+packData.odds1+"]";
				rarityLabel1.color = SurvivorData.NAME_COLOR_UNCOMMON;

				rarityLabelBg2.color = BAR_COLOR_COMMON;
				rarityLabel2.text = "COMMON HEROES ["+packData.odds2+"]";
				rarityLabel2.color = SurvivorData.NAME_COLOR_COMMON;

				rarityLabelBg3.color = BAR_COLOR_RESOURCE;
				rarityLabel3.text = "FREE RESOURCES";
				rarityLabel3.color = Color.green;

				fpOptions.SetActive(true);
				eliteOptions.SetActive(false);
				superOptions.SetActive(false);

				// Each rarity lookup is indexed 0–3, so the pack must list at least four heroes of
				// that rarity.
				heroIDs = heroDb.GetPackHeroes(packID, HeroData.RARITY_UNCOMMON);

				// uncommon heroes
				for (int i = 0; i < 4; i++) {
					heroPortraits[i].SetHeroID(heroIDs[i]);
				}

				heroIDs = heroDb.GetPackHeroes(packID, HeroData.RARITY_COMMON);

				// common heroes
				for (int i = 0; i < 4; i++) {
					heroPortraits[i+4].SetHeroID(heroIDs[i]);
				}

				// The third group in this pack type shows fixed resource rewards instead of
				// heroes.
				heroPortraits[8].SetHeroID(HeroDetailsItem.RESOURCE_FOOD);
				heroPortraits[9].SetHeroID(HeroDetailsItem.RESOURCE_MATERIALS);
				heroPortraits[10].SetHeroID(HeroDetailsItem.RESOURCE_BLUE_RADIO);
				heroPortraits[11].SetHeroID(HeroDetailsItem.RESOURCE_3_GAS);

				break;

			case HeroPackData.TYPE_ELITE:
				rarityLabelBg1.color = BAR_COLOR_RARE;
				rarityLabel1.text = "RARE HEROES ["+packData.odds1+"]";
				rarityLabel1.color = SurvivorData.NAME_COLOR_RARE;

				rarityLabelBg2.color = BAR_COLOR_UNCOMMON;
				rarityLabel2.text = "UNCOMMON HEROES ["+packData.odds2+"]";
				rarityLabel2.color = SurvivorData.NAME_COLOR_UNCOMMON;

				rarityLabelBg3.color = BAR_COLOR_COMMON;
				rarityLabel3.text = "COMMON HEROES";
				rarityLabel3.color = SurvivorData.NAME_COLOR_COMMON;

				fpOptions.SetActive(false);
				eliteOptions.SetActive(true);
				superOptions.SetActive(false);

				heroIDs = heroDb.GetPackHeroes(packID, HeroData.RARITY_RARE);

				// rare heroes
				for (int i = 0; i < 4; i++) {
					heroPortraits[i].SetHeroID(heroIDs[i]);
				}

				heroIDs = heroDb.GetPackHeroes(packID, HeroData.RARITY_UNCOMMON);

				// uncommon heroes
				for (int i = 0; i < 4; i++) {
					heroPortraits[i+4].SetHeroID(heroIDs[i]);
				}

				heroIDs = heroDb.GetPackHeroes(packID, HeroData.RARITY_COMMON);

				// common heroes
				for (int i = 0; i < 4; i++) {
					heroPortraits[i+8].SetHeroID(heroIDs[i]);
				}

				break;

			case HeroPackData.TYPE_SUPER:
				rarityLabelBg1.color = BAR_COLOR_LEGENDARY;
				rarityLabel1.text = "LEGENDARY HEROES ["+packData.odds1+"]";
				rarityLabel1.color = SurvivorData.NAME_COLOR_HEROIC;

				rarityLabelBg2.color = BAR_COLOR_RARE;
				rarityLabel2.text = "RARE HEROES ["+packData.odds2+"]";
				rarityLabel2.color = SurvivorData.NAME_COLOR_RARE;

				rarityLabelBg3.color = BAR_COLOR_UNCOMMON;
				rarityLabel3.text = "UNCOMMON HEROES";
				rarityLabel3.color = SurvivorData.NAME_COLOR_UNCOMMON;

				fpOptions.SetActive(false);
				eliteOptions.SetActive(false);
				superOptions.SetActive(true);

				heroIDs = heroDb.GetPackHeroes(packID, HeroData.RARITY_LEGENDARY);

				// heroic heroes
				for (int i = 0; i < 4; i++) {
					heroPortraits[i].SetHeroID(heroIDs[i]);
				}

				heroIDs = heroDb.GetPackHeroes(packID, HeroData.RARITY_RARE);

				// rare heroes
				for (int i = 0; i < 4; i++) {
					heroPortraits[i+4].SetHeroID(heroIDs[i]);
				}

				heroIDs = heroDb.GetPackHeroes(packID, HeroData.RARITY_UNCOMMON);

				// uncommon heroes
				for (int i = 0; i < 4; i++) {
					heroPortraits[i+8].SetHeroID(heroIDs[i]);
				}

				break;
		}
	}

	/// <summary>
	/// The panel is offset 200 units down and then tweened back to its original position while its
	/// alpha fades from 0 to 1, both over 0.25 s.
	/// </summary>
	public void Show() {
		tweenHandler.transition = 1;
		tweenHandler.moveDuration = 0.25f;

		tweenHandler.DisplacePos(0, -200);
		tweenHandler.GoToOrigPos();

		tweenHandler.SetAlpha(0);
		tweenHandler.SetTargetAlpha(1, 0.25f);

		// Called by name after 0.05 s, so renaming ResetScroll would stop this call without any
		// compile error.
		Invoke("ResetScroll", 0.05f);
	}

	void ResetScroll() {
		// A normalized position of (0, 1) is the top-left of the ScrollRect's content, which puts
		// the first group in view.
		this.scrollRect.normalizedPosition = new Vector2(0, 1);
	}

	public int GetPackID() {
		return packID;
	}
}
