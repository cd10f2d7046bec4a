/*
 * Pools floating item-drop labels that pop in, rise and then squash away. GetInstance moves an
 * instance from pool to actives, creating one if the pool is empty, and HideUI moves it back.
 * InitPool must run first because it creates both lists. Init starts the rise tween, whose
 * completion calls FadeOut, whose completion calls HideUI.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ItemDropScript : MonoBehaviour {
	// POOLING
	public const int POOL_SIZE = 1;
	public static ArrayList pool;
	public static ArrayList actives;

	// REFERENCES
	public Image itemIcon;
	public Text itemText;

	private TweenHandler tweenHandler;

	private MainThread mainThread;

	/// <summary>
	/// MakeInstance calls this, not Unity, so the tween handler exists only on instances built
	/// through the pool.
	/// </summary>
	private void OnCreate() {
		tweenHandler = new TweenHandler (this.gameObject);
		DontDestroyOnLoad (this.gameObject);
	}

	private void FixedUpdate() {
		tweenHandler.FixedUpdate ();
	}

	public void Init(float posX, float posY, Sprite icon, string text) {
		if (mainThread == null) {
			mainThread = MainThread.GetInstance ();
		}

		itemIcon.sprite = icon;
		itemText.text = text;

		// Starts at zero scale and grows to full in 0.25 s. Meanwhile it rises 50 units over 0.5 s
		// with transition 3, then FadeOut follows.
		tweenHandler.SetPos (posX, posY);
		tweenHandler.SetScale (0, 0, 0);
		tweenHandler.SetTargetScale (1, 1, 1, 0.25f);
		tweenHandler.SetTargetPos (posX, posY + 50);
		tweenHandler.moveDuration = 0.5f;
		tweenHandler.transition = 3;
		tweenHandler.onCompleteCallback = FadeOut;

		this.gameObject.SetActive (true);
	}

	public void Init(float posX, float posY, Sprite icon, string text, float deltaY, float scale, float moveDuration) {
		if (mainThread == null) {
			mainThread = MainThread.GetInstance ();
		}

		itemIcon.sprite = icon;
		itemText.text = text;

		tweenHandler.SetPos (posX, posY);
		tweenHandler.SetScale (0, 0, 0);
		tweenHandler.SetTargetScale (scale, scale, scale, moveDuration);
		tweenHandler.SetTargetPos (posX, posY + deltaY);
		tweenHandler.moveDuration = moveDuration;
		tweenHandler.transition = 3;
		tweenHandler.onCompleteCallback = FadeOut;

		this.gameObject.SetActive (true);
	}

	public void FadeOut() {
		// Shrinks only the vertical scale to zero over 0.5 s, then returns the item to the pool.
		tweenHandler.SetTargetScale (1, 0, 1, 0.5f);
		tweenHandler.onCompleteCallback = HideUI;
	}

	public void HideUI() {
		this.gameObject.SetActive (false);
		// The Contains checks keep a repeated call from adding the item to the pool twice.
		this.gameObject.transform.SetParent (AssetManager.GetInstance ().gameObject.transform);
		if (actives.Contains (this)) {
			actives.Remove (this);
		}
		if (!pool.Contains (this)) {
			pool.Add (this);
		}
	}

	public static ItemDropScript GetInstance() {
		if (pool.Count < 1) {
			pool.Add(ItemDropScript.MakeInstance());
		}

		ItemDropScript instance = (ItemDropScript)pool [0];
		pool.Remove (instance);
		actives.Add (instance);

		return instance;
	}

	public static ItemDropScript MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance ();
		GameObject go = GameObject.Instantiate (assetManager.itemDropPrefab.gameObject);
		ItemDropScript script = go.GetComponent<ItemDropScript>();
		script.OnCreate ();
		script.gameObject.SetActive (false);
		script.gameObject.transform.SetParent(AssetManager.GetInstance ().gameObject.transform);

		return script;
	}

	public static void InitPool() {
		if (pool == null) {
			pool = new ArrayList ();
			actives = new ArrayList ();
		}

		// With POOL_SIZE 1, one instance is made when the pool is empty and none otherwise.
		if (pool.Count < POOL_SIZE) {
			for (int i = 0; i < POOL_SIZE; ++i) {
				pool.Add (ItemDropScript.MakeInstance ());
			}
		}
	}

	public static void Cleanup() {
		if (actives == null) {
			return;
		}

		// Each entry leaves actives before HideUI runs, so HideUI only adds it to the pool.
		// Destroyed entries are dropped without being pooled.
		while (actives.Count > 0) {
			ItemDropScript script = (ItemDropScript)actives [0];
			actives.RemoveAt (0);

			if (script == null || script.gameObject == null) {
				continue;
			}

			script.tweenHandler.Stop ();
			script.HideUI ();
		}
	}
}
