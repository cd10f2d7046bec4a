/*
 * Draws one team slot with the assigned hero's level, XP progress and effective attack-power
 * bonus, or an empty slot. Tapping opens hero details or, for an empty slot, a prompt to assign a
 * hero.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroTeamMemberItem : MonoBehaviour
{

	public Image portrait;
	public Image frame;
	public Image levelBg;
	public Text levelText;
	public Image xpFillBar;
	public Text xpText;
	public Text apText;
	public GameObject apIcon;

	public HeroSceneScript heroScene;

	int heroID;

	public void SetHeroID(int heroID)
	{
		// Ids below 1 draw the empty slot, and SetEmptyHero stores 0, which OnTap checks.
		if (heroID < 1) {
			SetEmptyHero();
			return;
		}
		this.heroID = heroID;

		MainThread mainThread = MainThread.GetInstance();
		HeroData heroData = HeroDB.GetInstance().GetHeroData(heroID);
		portrait.sprite = HeroDB.GetHeroPortrait(heroID);
		frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
		
		// Re-shown because SetEmptyHero hides it.
		levelBg.gameObject.SetActive(true);
		levelBg.sprite = HeroDB.GetHeroLevelBg(heroData.rarity);

		double hero_xp = mainThread.GetHeroXp(heroID);
		double level = HeroData.GetHeroLevel(hero_xp);
		
		double start_xp = 0;
		double end_xp = 1;
		if (level > 0) {
			start_xp = HeroData.GetXPNeeded(level);
			end_xp = HeroData.GetXPNeeded(level + 1);
		}
		if (level < 1) {
			level = 1;
		}
		
		levelText.text = "" + level;
		
		double xp = System.Math.Max(0, end_xp - hero_xp);
		float fillValue = (float)System.Math.Min(1, (hero_xp - start_xp) / (end_xp - start_xp));
		
		if (level >= HeroData.MAX_LEVEL) {
			xpText.text = "" + hero_xp + " Found";
		} else {
			xpText.text = "" + (hero_xp - start_xp) + "/" + (end_xp - start_xp);
		}
		
		xpFillBar.fillAmount = fillValue;

		// Reset every call so green shows only while the team bonus applies.
		apText.color = Color.white;
		double attackPower = heroData.GetAttackPower(1);
		if (hero_xp > 0) {
			attackPower = heroData.GetAttackPower(hero_xp);
		}

		TeamData teamData = mainThread.GetTeamData();
		if (teamData.HasPower(HeroData.POWER_PLUS_TEAM_AP_PERCENT)) {
			attackPower *= (1 + teamData.GetPowerValue(HeroData.POWER_PLUS_TEAM_AP_PERCENT));
			apText.color = Color.green;
		}

		// The team bonus and tech bonuses multiply: base 0.2, team 0.1 and tech total 0.05 give
		// 0.2*1.1*1.05 = 0.231, shown from 23.1.
		attackPower *= 1 + TechData.GetAdditiveBonus(3002) + TechData.GetAdditiveBonus(3007);

		apText.text = "+" + MainThread.formatLongCurrency(attackPower * 100) + "%";
		
		apIcon.SetActive(true);
	}

	void SetEmptyHero()
	{
		heroID = 0;

		AssetManager asset = AssetManager.GetInstance();
		portrait.sprite = asset.starBgCommon;
		frame.sprite = HeroDB.GetHeroFrame(0);

		levelBg.gameObject.SetActive(false);

		xpText.text = string.Empty;
		xpFillBar.fillAmount = 0;

		apIcon.SetActive(false);
	}

	public void OnTap()
	{
		AssetManager.PlayClickAltSFX();

		if (heroID < 1) {
			AssetManager asset = AssetManager.GetInstance();
			BasicPopupScript popup = BasicPopupScript.GetInstance();
			popup.popupIcon.sprite = asset.iconSuccess;
			popup.popupTitle.text = "ASSIGN A HERO";
			popup.popupSubtitle.text = "SELECT A HERO BELOW";
			popup.popupDesc.text = "Assign a hero to this team position to increase your <color=#99D9EA>ATTACK POWER</color>.";
			popup.popupPortrait.sprite = asset.startQuestPhoto;

			// Popups are parented to the hero scene rather than to the slot.
			popup.gameObject.transform.SetParent(heroScene.transform);
			popup.gameObject.SetActive(true);

			popup.Show(null, null);
			return;
		}

		HeroDataPopup heroData = HeroDataPopup.GetInstance();
		heroData.SetHeroID(heroID);
		
		heroData.gameObject.transform.SetParent(heroScene.transform);
		heroData.transform.localScale = Vector3.one;
		heroData.transform.localPosition = Vector3.zero;
		
		heroData.Show(null);

		heroData.gameObject.SetActive(true);
	}

}
