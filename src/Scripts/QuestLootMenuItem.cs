/*
 * Fills one pooled row of a loot list from a loot ID and a quantity. SetLootID sends fixed IDs to
 * dedicated setters that use a set photo, label and rarity. Every other ID is looked up in the
 * loot database, and a zero quantity gives a dimmed locked row. Every path ends in SetRarity,
 * which writes the name, rarity label and class line and toggles the shimmer. InitPool creates the
 * lists, GetInstance moves rows into actives, HideUI and Cleanup return them, and DestroyPool
 * destroys idle ones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class QuestLootMenuItem : MonoBehaviour {
	// POOLING
	public const int POOL_SIZE = 1;
	/// <summary>
	/// Idle rows ready for GetInstance; both lists stay null until InitPool runs.
	/// </summary>
	public static ArrayList pool;
	public static ArrayList actives;

	// UI COMPONENTS
	public Text lootNameText;
	public Text rarityText;
	public Text classNameText;
	public Image lootIcon;
	public Image powerIcon;
	public Text powerText;
	public Text qtyText;
	public GameObject shimmer;

	// DATA FIELDS
	private int lootID;
	private double qty;
	private LootData data;

	/// <summary>
	/// Tint for a locked loot icon; the white COLOR_ENABLED leaves the sprite's own colors
	/// unchanged.
	/// </summary>
	public static Color COLOR_DISABLED = new Color(0.2f, 0.2f, 0.2f, 1.0f);
	public static Color COLOR_ENABLED = new Color(1, 1, 1, 1);

	/// <summary>
	/// MakeInstance calls this; DontDestroyOnLoad keeps pooled rows alive across scene loads.
	/// </summary>
	private void OnCreate() {
		DontDestroyOnLoad (this.gameObject);
	}

	public void SetLootID(int lootID, double qty) {
		// RESET
		this.lootID = lootID;
		this.qty = qty;
		lootIcon.color = COLOR_ENABLED;

		// PREMIUM ITEMS
		if (lootID == 10106) {
			SetGems (qty);
			return;
		} else if (lootID == 10102) {
			SetRedPlans (qty);
			return;
		} else if (lootID == 10104) {
			SetGreenPlans (qty);
			return;
		} else if (lootID == 10103) {
			SetBluePlans (qty);
			return;
		} else if (lootID == 10105) {
			SetPinkPlans (qty);
			return;
		} else if (lootID == 10101) {
			SetTealPlans (qty);
			return;
		} else if (lootID == 10007) {
			SetBasicRadio (qty);
			return;
		} else if (lootID == 10008) {
			SetBlueRadio (qty);
			return;
		} else if (lootID == 10009) {
			SetGoldenRadio (qty);
			return;
		} else if (lootID == 10010) {
			SetSuperRadio (qty);
			return;
		}

		// NORMAL RESOURCES AND EVENT ITEMS
		if (lootID == -1001) {
			SetFood (qty);
			return;
		} else if (lootID == -1002) {
			SetMaterials (qty);
			return;
		} else if (lootID == 10200) {
			SetEventItemFireworks (qty);
			return;
		} else if (lootID == 10202) {
			SetEventItemSkullRings (qty);
			return;
		} else if (lootID == 10203) {
			SetEventItemCannedCarrots (qty);
			return;
		}

		// LOOT ITEMS
		AssetManager assetManager = AssetManager.GetInstance();
		MainThread mainThread = MainThread.GetInstance();

		// RETRIEVE LOOT DATA
		LootDB db = mainThread.GetLootDB();
		// The data field is assigned only on this path.
		this.data = db.GetLootData(lootID);

		// LOCKED
		if (qty == 0) {
			lootIcon.sprite = LootDB.GetTypeIcon(0, data.lootType);
			lootIcon.color = COLOR_DISABLED;
			qtyText.text = string.Empty;
			SetRarity ("?????", 0, "Unknown");

			powerIcon.gameObject.SetActive(false);
		}

		// NORMAL
		else {
			lootIcon.sprite = LootDB.GetTypeIcon(data.lootRarity, data.lootType);
			lootIcon.color = COLOR_ENABLED;
			// SetRarity below writes the same upper-case name again. The class line takes its
			// color and name from SurvivorData.
			lootNameText.text = data.name.ToUpper();
			qtyText.text = "x" + qty;
			SetRarity(data.name, data.lootRarity, "<color=#" + SurvivorData.GetClassHexColor(data.classID)+">"+SurvivorData.GetClassName(data.classID)+" Tool</color>");

			powerIcon.gameObject.SetActive(true);
			// The power type picks icon and color. Flat powers show baseBonus formatted as
			// currency; percent powers show baseBonus × 100, so 0.05 is shown as 5 with a percent
			// sign.
			if (data.lootPower == LootData.POWER_FOOD_FLAT || data.lootPower == LootData.POWER_FOOD_PERCENT) {
				powerIcon.sprite = assetManager.iconFood;
				powerText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;

				if (data.lootPower == LootData.POWER_FOOD_FLAT) {
					// Food and material flat bonuses are per minute; spy and attack flat bonuses
					// carry no time unit.
					powerText.text = "+" + MainThread.formatShortCurrency(data.baseBonus) + "/min each";
				} else {
					powerText.text = "+" + MainThread.formatTinyCurrency((data.baseBonus*100)) + "% each";
				}
			} else if (data.lootPower == LootData.POWER_MATERIALS_FLAT || data.lootPower == LootData.POWER_MATERIALS_PERCENT) {
				powerIcon.sprite = assetManager.iconMaterial;
				powerText.color = UpgradeSurvivorMenuItem.MATERIALS_COLOR_NORMAL;

				if (data.lootPower == LootData.POWER_MATERIALS_FLAT) {
					powerText.text = "+" + MainThread.formatShortCurrency(data.baseBonus) + "/min each";
				} else {
					powerText.text = "+" + MainThread.formatTinyCurrency((data.baseBonus*100)) + "% each";
				}
			} else if (data.lootPower == LootData.POWER_SPY_POWER_FLAT || data.lootPower == LootData.POWER_SPY_POWER_PERCENT) {
				powerIcon.sprite = assetManager.iconSpy;
				powerText.color = UpgradeSurvivorMenuItem.SP_COLOR_NORMAL;

				if (data.lootPower == LootData.POWER_SPY_POWER_FLAT) {
					powerText.text = "+" + MainThread.formatShortCurrency(data.baseBonus) + " each";
				} else {
					powerText.text = "+" + MainThread.formatTinyCurrency((data.baseBonus*100)) + "% each";
				}
			} else {
				powerIcon.sprite = assetManager.iconAP;
				powerText.color = UpgradeSurvivorMenuItem.AP_COLOR_NORMAL;

				if (data.lootPower == LootData.POWER_ATTACK_POWER_FLAT) {
					powerText.text = "+" + MainThread.formatShortCurrency(data.baseBonus) + " each";
				} else {
					powerText.text = "+" + MainThread.formatTinyCurrency((data.baseBonus*100)) + "% each";
				}
			}
		}
	}

	/// <summary>
	/// The gem count is written without currency formatting, unlike the other fixed setters.
	/// </summary>
	private void SetGems(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().freeGemsPhoto;
		qtyText.text = "x" + qty;
		SetRarity("RED GEMS", 4, "Premium Item");
		powerIcon.gameObject.SetActive(false);
	}

	/// <summary>
	/// The plan setters differ only in photo, title and class line; all use rarity 4, so the
	/// shimmer is on.
	/// </summary>
	private void SetRedPlans(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().redPlanPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("RED TECH PLANS", 4, "Guardian Upgrades");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetPinkPlans(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().pinkPlanPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("PINK TECH PLANS", 4, "Scavenger Upgrades");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetBluePlans(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().bluePlanPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("BLUE TECH PLANS", 4, "Builder Upgrades");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetGreenPlans(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().greenPlanPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("GREEN TECH PLANS", 4, "Harvester Upgrades");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetTealPlans(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().tealPlanPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("TEAL TECH PLANS", 4, "Camp Leader Upgrades");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetFood(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().foodPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("EXTRA Food", 5, "<color=#FF8400>Food Resources</color>");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetMaterials(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().materialsPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("EXTRA MATERIALS", 5, "<color=#00A0FF>Material Resources</color>");
		powerIcon.gameObject.SetActive(false);
	}

	/// <summary>
	/// The radio call setters share the Recruit Survivors line and rarity 4.
	/// </summary>
	private void SetBasicRadio(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().basicRadioPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("BASIC RADIO CALL", 4, "Recruit Survivors");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetBlueRadio(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().blueRadioPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("BLUE RADIO CALL", 4, "Recruit Survivors");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetGoldenRadio(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().goldenRadioPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("GOLDEN RADIO CALL", 4, "Recruit Survivors");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetSuperRadio(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().superRadioPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("SUPER RADIO CALL", 4, "Recruit Survivors");
		powerIcon.gameObject.SetActive(false);
	}

	/// <summary>
	/// The event item setters use rarity 3, which gives the Special label with shimmer.
	/// </summary>
	private void SetEventItemFireworks(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().eventItemFireworksPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("FIREWORKS", 3, "<color=#00A0FF>Event Item</color>");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetEventItemSkullRings(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().eventItemSkullRingPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("SKULL RINGS", 3, "<color=#00A0FF>Reward Item</color>");
		powerIcon.gameObject.SetActive(false);
	}

	private void SetEventItemCannedCarrots(double qty) {
		this.lootIcon.sprite = AssetManager.GetInstance().eventItemCannedCarrotsPhoto;
		qtyText.text = "x" + MainThread.formatShortCurrency(qty);
		SetRarity("CANNED CARROTS", 3, "<color=#00A0FF>Reward Item</color>");
		powerIcon.gameObject.SetActive(false);
	}

	/// <summary>
	/// Takes the first pooled row, building one if the pool is empty, and tracks it as active until
	/// HideUI or Cleanup returns it.
	/// </summary>
	public static QuestLootMenuItem GetInstance() {
		if (pool.Count < 1) {
			pool.Add(QuestLootMenuItem.MakeInstance());
		}

		QuestLootMenuItem instance = (QuestLootMenuItem)pool [0];
		pool.Remove (instance);
		actives.Add (instance);

		return instance;
	}

	private static QuestLootMenuItem MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance ();
		GameObject go = GameObject.Instantiate (assetManager.questLootMenuItemPrefab.gameObject);
		QuestLootMenuItem script = go.GetComponent<QuestLootMenuItem>();
		script.OnCreate ();
		script.gameObject.SetActive (false);
		// The row stays under the asset manager until a popup moves it into its own list.
		script.gameObject.transform.SetParent(assetManager.transform);

		return script;
	}

	public static void InitPool() {
		if (pool == null) {
			pool = new ArrayList ();
			actives = new ArrayList ();
		}

		// With POOL_SIZE 1, this adds one row only when the pool is empty.
		if (pool.Count < POOL_SIZE) {
			for (int i = 0; i < POOL_SIZE; ++i) {
				pool.Add (QuestLootMenuItem.MakeInstance ());
			}
		}
	}

	/// <summary>
	/// Deactivates the row and moves it back under the asset manager. The Contains checks keep
	/// repeated calls from listing it in the pool twice.
	/// </summary>
	public void HideUI() {
		gameObject.SetActive (false);
		gameObject.transform.SetParent (AssetManager.GetInstance ().gameObject.transform);
		if (actives.Contains (this)) {
			actives.Remove (this);
		}
		if (!pool.Contains (this)) {
			pool.Add (this);
		}
	}

	public static void Cleanup() {
		if (actives == null) {
			return;
		}

		// Each entry leaves actives before HideUI runs; destroyed entries are skipped and never
		// reach the pool.
		while (actives.Count > 0) {
			QuestLootMenuItem script = (QuestLootMenuItem)actives [0];
			actives.RemoveAt (0);

			if (script == null || script.gameObject == null) {
				continue;
			}

			script.HideUI ();
		}
	}

	/// <summary>
	/// Destroys only the idle rows in the pool; rows still in actives are left alone.
	/// </summary>
	public static void DestroyPool() {
		if (pool == null) {
			return;
		}

		while (pool.Count > 0) {
			QuestLootMenuItem script = (QuestLootMenuItem)pool [0];
			pool.RemoveAt (0);
			GameObject.Destroy (script.gameObject);
		}
	}

	private void SetRarity(string name, int rarity, string className) {
		// These defaults cover rarity 0 and any value outside 1 to 5: Common color and label,
		// shimmer off.
		string rarityColorHex = LootData.NAME_HEX_COLOR_COMMON;
		string rarityName = "Common";
		shimmer.SetActive (false);

		switch (rarity) {
			// Rarities 2, 3 and 4 turn the shimmer on, while 1 and 5 keep it off. Rarity 5 pairs
			// the Common color with the Extra label.
			case 5:
				rarityColorHex = LootData.NAME_HEX_COLOR_COMMON;
				rarityName = "Extra";
				shimmer.SetActive (false);
				break;

			case 4:
				rarityColorHex = LootData.NAME_HEX_COLOR_BONUS;
				rarityName = "Bonus";
				shimmer.SetActive (true);
				break;

			case 3:
				rarityColorHex = LootData.NAME_HEX_COLOR_SPECIAL;
				rarityName = "Special";
				shimmer.SetActive (true);
				break;

			case 2:
				rarityColorHex = LootData.NAME_HEX_COLOR_RARE;
				rarityName = "Rare";
				shimmer.SetActive (true);
				break;

			case 1:
				rarityColorHex = LootData.NAME_HEX_COLOR_UNCOMMON;
				rarityName = "Uncommon";
				shimmer.SetActive (false);
				break;
		}

		// The rarity label is wrapped in a rich-text color tag built from the chosen hex value.
		lootNameText.text = name.ToUpper();
		rarityText.text = "<color=#" + rarityColorHex + ">" + rarityName.ToUpper() + "</color>";
		classNameText.text = className;
	}

	public int GetLootID() {
		return lootID;
	}

	public double GetQuantity() {
		return qty;
	}
}
