/*
 * Check shows the special deal's time left, else "SALE!" for a random deal, else hides the button;
 * tapping it opens the shop.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaleNoticeButtonScript : MonoBehaviour {
	public Text expiryText;
	
	public void Check() {
		if(BuyGemsPanel.HasSpecialDeal()) {
			expiryText.text = MainThread.formatBigTime(BuyGemsPanel.GetSpecialDealExpiresIn(), true);
		}
		else if(BuyGemsPanel.HasRandomDeal()) {
			expiryText.text = "SALE!";
		}
		else {
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);
		gameObject.transform.localPosition = new Vector2(-270f, -165f);
	}
	
	public void OnTap() {
		MainThread.GetInstance().GetCurrentRoom().GoToShop();
	}
}
