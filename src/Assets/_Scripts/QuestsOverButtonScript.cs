/*
 * Every CHECK_TIMEOUT seconds, Update calls Check, which reveals the quests-over button once
 * ExploreScript reports finished quests, growing it from scale 0 to 1 over 0.25 through the tween.
 * Once shown it stays until Hide, because Check returns early while the container is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestsOverButtonScript : MonoBehaviour {
	public const int CHECK_TIMEOUT = 2;
	
	public GameObject questsOverButtonContainer;
	
	private TweenHandler tweenHandler;
	
	private MainThread mainThread;
	private float counter;
	
	private void Awake() {
		tweenHandler = new TweenHandler(gameObject);
	}
	
	private void Start() {
		mainThread = MainThread.GetInstance();
		questsOverButtonContainer.SetActive(false);
	}
	
	private void FixedUpdate() {
		tweenHandler.FixedUpdate();
	}
	
	private void Update() {
		try {
			counter += Time.deltaTime;
			if(counter >= CHECK_TIMEOUT) {
				// Resetting to zero rather than subtracting 2 drops whatever time ran past the
				// timeout.
				counter = 0f;
				Check();
			}
		}
		catch(System.Exception) {
		}
	}
	
	private void Check() {
		if(questsOverButtonContainer.activeSelf) {
			return;
		}
		if(ExploreScript.HasQuestsOver()) {
			tweenHandler.SetScale(0f, 0f, 0f);
			tweenHandler.SetTargetScale(1f, 1f, 1f, 0.25f);
			questsOverButtonContainer.SetActive(true);
		}
	}
	
	public void OnTap() {
		mainThread.GetCurrentRoom().GoToQuests();
	}
	
	public void Hide() {
		questsOverButtonContainer.SetActive(false);
	}
}
