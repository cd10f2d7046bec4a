/*
 * Animates a pack button into place and opens its pack in the token scene when tapped.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroPackButton : MonoBehaviour
{

	public TokenSceneScript tokenScene;
	public int heroPackID;
	public int delay;

	public TweenHandler tweenHandler;

	void Awake()
	{
		tweenHandler = new TweenHandler(this.gameObject);
	}

	void FixedUpdate()
	{
		tweenHandler.FixedUpdate();
	}

	public void Show()
	{
		tweenHandler.transition = 3;
		// Buttons stagger by their delay index: delay 3 starts after 0.55 seconds.
		tweenHandler.SetDelay(0.25f + delay * 0.1f);
		tweenHandler.moveDuration = 0.25f;
		// Starts 200 units lower and slides back to its original position while fading in over 0.5
		// seconds.
		tweenHandler.DisplacePos(0, -200);
		tweenHandler.GoToOrigPos();

		tweenHandler.SetAlpha(0);
		tweenHandler.SetTargetAlpha(1, 0.5f);
	}

	public void OnTap()
	{
		AssetManager.PlayClickSFX();
		tokenScene.ShowPack(heroPackID);
	}

}
