/*
 * Shows the notice button for the active mini-event and keeps it up to date. Check sets the icon
 * sprite by event type, shows or hides the button, stacks it below whichever other notice button
 * is active and writes the time left. Update then rewrites that time about once a second while an
 * event exists, and OnTap asks the current room to open the event. Check reads the other buttons'
 * activeSelf, so it gives the right position only after those buttons have set their own
 * visibility.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniEventNoticeButtonScript : MonoBehaviour {
	public Image eventIcon;
	public Text expiryText;
	public Sprite miniEventIcon0, miniEventIcon1, miniEventIcon2, miniEventIcon3, miniEventIcon4;
	public SaleNoticeButtonScript saleButton;
	public PvpEventNoticeButtonScript pvpEventNoticeButton;
	public RandomEventNoticeButtonScript randomEventNoticeButton;
	private MainThread mainThread;
    private double elapsedCounter;

	void Awake(){
		mainThread = MainThread.GetInstance ();
	}

	/// <summary>
	/// If the event type matches none of the five constants, the icon keeps its previous sprite.
	/// The position and expiry text are set even when the button has just been hidden.
	/// </summary>
	public void Check(){
		if(mainThread.HasMiniEvent ()){
			AssetManager a = AssetManager.GetInstance ();
            switch (mainThread.GetMiniEventType())
            {
                case MiniEventSceneScript.MINI_EVENT_TYPE_GET_HEROES: eventIcon.sprite = miniEventIcon0; break;
                case MiniEventSceneScript.MINI_EVENT_TYPE_MISSIONS: eventIcon.sprite = miniEventIcon1; break;
                case MiniEventSceneScript.MINI_EVENT_TYPE_TOOLS: eventIcon.sprite = miniEventIcon2; break;
                case MiniEventSceneScript.MINI_EVENT_TYPE_BUILDERS: eventIcon.sprite = miniEventIcon3; break;
                case MiniEventSceneScript.MINI_EVENT_TYPE_RADIO_CALLS: eventIcon.sprite = miniEventIcon4; break;
            }
			gameObject.SetActive (true);
		}else{
			gameObject.SetActive (false);
		}
		// Priority is random event, then PvP, then sale: the button goes 85 units below the first
		// of these that is active. For example, a PvP button at y = -165 puts this one at -250.
		// With none active, it sits at the fixed slot -165.
		if(randomEventNoticeButton.gameObject.activeSelf){
			gameObject.transform.localPosition = new Vector2(-270,randomEventNoticeButton.transform.localPosition.y-85);
		}else if(pvpEventNoticeButton.gameObject.activeSelf){
			gameObject.transform.localPosition = new Vector2(-270,pvpEventNoticeButton.transform.localPosition.y-85);
		}else if(saleButton.gameObject.activeSelf){
			gameObject.transform.localPosition = new Vector2(-270,saleButton.transform.localPosition.y-85);
		}else{
			gameObject.transform.localPosition = new Vector2(-270,-165);
		}
        expiryText.text = MainThread.formatBigTime(MainThread.GetInstance().GetMiniEventTimeLeft(), true);
	}

	public void OnTap(){
		mainThread.GetCurrentRoom().GoToMiniEvent();
	}

    private void Update()
    {
        if (MainThread.GetInstance().HasMiniEvent())
        {
            elapsedCounter += UnityEngine.Time.deltaTime;
            // The counter is reset to 0 rather than reduced by 1, so leftover time is dropped and
            // each refresh comes slightly more than a second after the last. It only accumulates
            // while an event exists.
            if (elapsedCounter > 1)
            {
                elapsedCounter = 0;
                expiryText.text = MainThread.formatBigTime(MainThread.GetInstance().GetMiniEventTimeLeft(), true);
            }
        }
    }
}
