/*
 * Hero data popup whose assign button, ignored during the hero scene's back cooldown, passes the
 * hero to the scene's assign options; hiding only deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroAssignPopup : HeroDataPopup
{
    public HeroSceneScript heroScene;

    public void OnAssign()
    {
        if (heroScene.backCounter > 0)
        {
            return;
        }

        heroScene.ShowAssignOptions(heroID, heroData.name);

        AssetManager.PlayClickSFX();
    }
    public override void HideUI()
	{
		this.gameObject.SetActive(false);
	}
}
