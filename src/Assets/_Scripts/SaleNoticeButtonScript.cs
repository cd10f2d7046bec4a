using UnityEngine;

public class SaleNoticeButtonScript : MonoBehaviour {
	public void Check() {
		if(BuyGemsPanel.HasSpecialDeal() || BuyGemsPanel.HasRandomDeal()) {
			gameObject.SetActive(true);
			gameObject.transform.localPosition = new Vector2(-270f, -165f);
		}
		else {
			gameObject.SetActive(false);
		}
	}
	
	public void OnTap() {
		MainThread.GetInstance().GetCurrentRoom().GoToShop();
	}
}
