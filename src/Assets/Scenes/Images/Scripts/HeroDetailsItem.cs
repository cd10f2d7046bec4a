/*
 * Shows one reward or hero tile: a positive id shows a hero portrait and rarity frame, and the
 * negative RESOURCE_ constants show a resource picture instead. Tapping opens a hero detail popup
 * or a resource popup under the chosen parent. Instances are pooled in two static lists: InitPool
 * must run before GetInstance, GetInstance moves an instance from pool to actives, and HideUI or
 * Cleanup moves it back. The static CreditResource and GetResourceName use the same amount
 * formulas, so the shown name matches the credited amount while the per-minute rates are
 * unchanged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HeroDetailsItem : MonoBehaviour
{

	/// <summary>
	/// Number of instances InitPool adds whenever the pool holds fewer than this.
	/// </summary>
	public const int POOL_SIZE = 12;
	/// <summary>
	/// Idle, inactive instances parked under the AssetManager object; only allocated by InitPool.
	/// </summary>
	public static ArrayList pool;
	/// <summary>
	/// Instances handed out by GetInstance and not yet hidden.
	/// </summary>
	public static ArrayList actives;

	/// <summary>
	/// Resource ids are negative so they cannot collide with hero ids, which OnTap treats as
	/// positive.
	/// </summary>
	public const int RESOURCE_FOOD = -1;
	public const int RESOURCE_MATERIALS = -2;
	public const int RESOURCE_BLUE_RADIO = -3;
	public const int RESOURCE_GOLDEN_RADIO = -4;
	public const int RESOURCE_BASIC_RADIO = -5;
	public const int RESOURCE_3_GAS = -6;
	public const int RESOURCE_DOG_TAGS = -7;

	public int heroID;

	public Image portrait;
	public Image frame;

	public GameObject parentStage;

	/// <summary>
	/// Not a Unity message; MakeInstance calls it so pooled tiles survive scene loads.
	/// </summary>
	void OnCreate()
	{
		DontDestroyOnLoad(this.gameObject);
	}

	public void SetHeroID(int heroID)
	{
		this.heroID = heroID;
		// Resource ids return early so the HeroDB lookup below runs only for hero ids.
		switch (heroID) {
		case RESOURCE_DOG_TAGS:
		case RESOURCE_3_GAS:
		case RESOURCE_BASIC_RADIO:
		case RESOURCE_GOLDEN_RADIO:
		case RESOURCE_BLUE_RADIO:
		case RESOURCE_MATERIALS:
		case RESOURCE_FOOD:
			SetResourceData(heroID);
			return;
		}

		HeroData heroData = HeroDB.GetInstance().GetHeroData(heroID);

		portrait.sprite = HeroDB.GetHeroPortrait(heroID);
		frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
	}

	/// <summary>
	/// Any resource uses the frame for rarity 1; an id with no case keeps the previous portrait
	/// sprite.
	/// </summary>
	void SetResourceData(int resourceID)
	{
		AssetManager asset = AssetManager.GetInstance();
		switch (resourceID) {
		case RESOURCE_FOOD:
			portrait.sprite = asset.resourceFoodPhoto;
			break;
		case RESOURCE_MATERIALS:
			portrait.sprite = asset.resourceMaterialsPhoto;
			break;
		case RESOURCE_BLUE_RADIO:
			portrait.sprite = asset.resourceBlueRadioPhoto;
			break;
		case RESOURCE_GOLDEN_RADIO:
			portrait.sprite = asset.resourceGoldRadioPhoto;
			break;
		case RESOURCE_BASIC_RADIO:
			portrait.sprite = asset.resourceBasicRadioPhoto;
			break;
		case RESOURCE_3_GAS:
			portrait.sprite = asset.resourceGasPhoto;
			break;
		case RESOURCE_DOG_TAGS:
			portrait.sprite = asset.resourceDogTagsPhoto;
			break;
		}

		frame.sprite = HeroDB.GetHeroFrame(1);
	}

	public void OnTap()
	{
		// Zero and negative ids both take the resource path.
		if (heroID > 0) {
			ShowHeroData();
		} else {
			ShowResourceData();
		}

		AssetManager.PlayClickAltSFX();
	}

	void ShowHeroData()
	{
		HeroDataPopup heroData = HeroDataPopup.GetInstance();
		heroData.SetHeroID(heroID);

		// Without parentStage the popup becomes a sibling of this tile; scale and position are
		// reset after reparenting so the popup is not scaled or offset by its new parent.
		if (parentStage == null) {
			heroData.gameObject.transform.SetParent(this.gameObject.transform.parent.transform);
		} else {
			heroData.gameObject.transform.SetParent(parentStage.transform);
		}
		heroData.transform.localScale = Vector3.one;
		heroData.transform.localPosition = Vector3.zero;

		heroData.Show(null);

		heroData.gameObject.SetActive(true);
	}

	void ShowResourceData()
	{
		AssetManager asset = AssetManager.GetInstance();
		BasicPopupScript popup = BasicPopupScript.GetInstance();
		popup.popupIcon.sprite = asset.iconSuccess;
		popup.popupTitle.text = "FREE RESOURCES";

		switch (heroID) {
		case RESOURCE_FOOD:
			popup.popupSubtitle.text = "GAIN FREE FOOD";
			popup.popupDesc.text = "Gain additional food resources for your survivors.";
			popup.popupPortrait.sprite = asset.foodPhoto;
			break;
		case RESOURCE_MATERIALS:
			popup.popupSubtitle.text = "GAIN FREE MATERIALS";
			popup.popupDesc.text = "Gain additional materials and supplies for construction.";
			popup.popupPortrait.sprite = asset.materialsPhoto;
			break;
		case RESOURCE_BLUE_RADIO:
			popup.popupSubtitle.text = "BLUE RADIO CALL";
			popup.popupDesc.text = "Use it to recruit an UNCOMMON or BETTER survivor in camp.";
			popup.popupPortrait.sprite = asset.blueRadioPhoto;
			break;
		case RESOURCE_GOLDEN_RADIO:
			popup.popupSubtitle.text = "GOLDEN RADIO CALL";
			popup.popupDesc.text = "Use it to recruit a RARE or BETTER survivor in camp.";
			popup.popupPortrait.sprite = asset.goldenRadioPhoto;
			break;
		case RESOURCE_BASIC_RADIO:
			popup.popupSubtitle.text = "BASIC RADIO CALL";
			popup.popupDesc.text = "Use it to recruit a COMMON or BETTER survivor in camp.";
			popup.popupPortrait.sprite = asset.basicRadioPhoto;
			break;
		case RESOURCE_3_GAS:
			popup.popupSubtitle.text = "3 GAS REFILL";
			popup.popupDesc.text = "You need gas in order to start a mission.";
			popup.popupPortrait.sprite = asset.gasPhoto;
			break;
		case RESOURCE_DOG_TAGS:
			popup.popupSubtitle.text = "DOGS TAGS";
			popup.popupDesc.text = "Exchange these items for rewards points.";
			popup.popupPortrait.sprite = asset.resourceDogTagsPhoto;
			break;
		}

		// Same parent choice as ShowHeroData, so both popups sit on one stage.
		if (parentStage == null) {
			popup.gameObject.transform.SetParent(this.gameObject.transform.parent.transform);
		} else {
			popup.gameObject.transform.SetParent(parentStage.transform);
		}
		popup.gameObject.SetActive(true);
		
		popup.Show(null, null);
	}

	/// <summary>
	/// Deactivates and reparents before returning to the pool; the Contains checks keep a repeated
	/// call from adding a duplicate pool entry.
	/// </summary>
	public void HideUI()
	{
		this.gameObject.SetActive(false);
		this.gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

		if (actives.Contains(this)) {
			actives.Remove(this);
		}
		
		if (pool.Contains(this) == false) {
			pool.Add(this);
		}
	}

	/// <summary>
	/// When the pool is empty one new instance is made on demand, so this never returns null once
	/// InitPool has run.
	/// </summary>
	public static HeroDetailsItem GetInstance()
	{
		if (pool.Count < 1) {
			pool.Add(MakeInstance());
		}
		
		HeroDetailsItem instance = (HeroDetailsItem)pool[0];
		pool.Remove(instance);
		actives.Add(instance);
		return instance;
	}
	
	public static HeroDetailsItem MakeInstance()
	{
		AssetManager asset = AssetManager.GetInstance();
		GameObject instanceObj = GameObject.Instantiate(asset.heroDetailsItemPrefab.gameObject);
		HeroDetailsItem instance = instanceObj.GetComponent<HeroDetailsItem>();
		instance.OnCreate();
		
		instance.gameObject.SetActive(false);
		instance.gameObject.transform.SetParent(asset.gameObject.transform);
		return instance;
	}
	
	/// <summary>
	/// Tops up by a full POOL_SIZE, not to POOL_SIZE: with 5 left it adds 12, giving 17.
	/// </summary>
	public static void InitPool()
	{
		if (pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}
		
		if (pool.Count < POOL_SIZE) {
			for(int i = 0; i < POOL_SIZE; i ++) {
				pool.Add(MakeInstance());
			}
		}
	}
	
	/// <summary>
	/// Each entry leaves actives before HideUI, so HideUI's Remove finds nothing; destroyed objects
	/// compare equal to null in Unity and are dropped without being pooled.
	/// </summary>
	public static void Cleanup()
	{
		if (actives == null) {
			return;
		}
		
		while (actives.Count > 0) {
			HeroDetailsItem temp = (HeroDetailsItem)actives[0];
			actives.RemoveAt(0);
			
			if (temp == null || temp.gameObject == null) {
				continue;
			}

			temp.HideUI();
		}
	}

	public void SetSize(float width, float height, float frameWidth, float frameHeight)
	{
		portrait.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
		frame.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(frameWidth, frameHeight);
	}

	public void SetDefaultSize()
	{
		portrait.SetNativeSize();
		frame.SetNativeSize();
	}

	/// <summary>
	/// Food credits at least 5000: 2000 per minute gives 10000, 500 per minute gives 5000.
	/// Materials use 2.5 times the rate with a floor of 2500, so 400 per minute gives 2500. Ids
	/// with no case change nothing.
	/// </summary>
	public static void CreditResource(int resourceID)
	{
		MainThread m = MainThread.GetInstance();

		switch (resourceID) {
		case RESOURCE_FOOD:
			m.AddFood(System.Math.Max(5000, m.GetFoodPerMinute() * 5));
			break;
		case RESOURCE_MATERIALS:
			m.AddMaterials(System.Math.Max(2500, m.GetMaterialPerMinute() * 2.5));
			break;
		case RESOURCE_BLUE_RADIO:
			m.AddItem(102, 1);
			break;
		case RESOURCE_GOLDEN_RADIO:
			m.AddItem(103, 1);
			break;
		case RESOURCE_BASIC_RADIO:
			m.AddItem(101, 1);
			break;
		case RESOURCE_3_GAS:
			m.AddEnergy(3);
			break;
		}
	}

	/// <summary>
	/// Mirrors the amounts in CreditResource; any id without a case gets "Unknown Resource".
	/// </summary>
	public static string GetResourceName(int resourceID)
	{
		MainThread m = MainThread.GetInstance();
		switch (resourceID) {
		case RESOURCE_FOOD:
			return MainThread.formatLongCurrency(System.Math.Max(5000, m.GetFoodPerMinute() * 5)) + " Food";
		case RESOURCE_MATERIALS:
			return MainThread.formatLongCurrency(System.Math.Max(2500, m.GetMaterialPerMinute() * 2.5)) + " Materials";
		case RESOURCE_BLUE_RADIO:
			return "Blue Radio Call";
		case RESOURCE_GOLDEN_RADIO:
			return "Golden Radio Call";
		case RESOURCE_BASIC_RADIO:
			return "Basic Radio Call";
		case RESOURCE_3_GAS:
			return "3 Gas Refill";
		}

		return "Unknown Resource";
	}

}
