using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The static pool and actives here hide BasicPopupScript's, so this popup type keeps its own pool.
/// POOL_SIZE comes from the base class.
/// </summary>
public class NewSurvivorPopup : BasicPopupScript {

	public static new ArrayList pool;
	public static new ArrayList actives;

	public Image portraitFrame;
	public Image portraitFace;
	public Image portraitHair;

	private void OnCreate() {
		DontDestroyOnLoad(this.gameObject);
		Init();
	}

	// shows notification type 4 (new survivor); for type 3 (perks unlocked) MainThread then sets the texts
	public void SetNewSurvivor(SurvivorData data) {
		this.portraitFrame.sprite = data.GetFrameSprite();
		this.portraitFace.sprite = data.GetFaceSprite();
		this.portraitHair.sprite = data.GetHairSprite();
		this.popupIcon.sprite = data.GetClassIcon();

		this.popupTitle.text = "NEW SURVIVOR!";
		this.popupSubtitle.text = data.GetName().ToUpper();
		// The code prepends '#', so GetClassHexColor must return the hex digits without it.
		this.popupDesc.text = "A new <color=#" + SurvivorData.GetClassHexColor(data.classID) + ">" + data.GetClassName().ToUpper() + "</color> has joined your camp.";

		this.dontShowButton.SetActive(true);
		this.dontShowButtonText.text = "Don't show\nagain";
	}

	/// <summary>
	/// Overridden so the popup returns to this class's pool rather than the base class's.
	/// </summary>
	public override void HideUI() {
		// pool
		base.gameObject.SetActive(false);
		base.gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

		if (actives.Contains(this))
			actives.Remove(this);

		if (!pool.Contains(this))
			pool.Add(this);
	}

	///
	/// STATIC FUNCTIONS
	///

	public static new NewSurvivorPopup GetInstance() {
		// expand pool if need be
		if (pool.Count < 1)
			pool.Add(MakeInstance());

		// pluck away from pool
		NewSurvivorPopup result = (NewSurvivorPopup)pool[0];
		pool.Remove(result);
		actives.Add(result);

		return result;
	}

	public static new NewSurvivorPopup MakeInstance() {
		AssetManager am = AssetManager.GetInstance();
		GameObject o = GameObject.Instantiate(am.newSurvivorPopupPrefab.gameObject);

		NewSurvivorPopup newSurvivorPopup = o.GetComponent<NewSurvivorPopup>();
		newSurvivorPopup.OnCreate();

		// pool
		newSurvivorPopup.gameObject.SetActive(false);
		newSurvivorPopup.gameObject.transform.SetParent(am.gameObject.transform);

		return newSurvivorPopup;
	}

	/// <summary>
	/// Must run before GetInstance, HideUI or Cleanup, since the lists are null until then.
	/// </summary>
	public static new void InitPool() {
		if (pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}

		if (pool.Count < POOL_SIZE) {
			for (int i = 0; i < POOL_SIZE; i++)
				pool.Add(MakeInstance());
		}
	}

	public static new void Cleanup() {
		if (actives == null)
			return;

		while (actives.Count > 0) {
			NewSurvivorPopup pop = (NewSurvivorPopup)actives[0];
			actives.RemoveAt(0);
			// Destroyed popups compare equal to null in Unity and are skipped.
			if (pop == null || pop.gameObject == null)
				continue;

			pop.HideUI();
		}
	}

}
