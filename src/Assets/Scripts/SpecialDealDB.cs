/*
 * Keeps a fixed table of time-limited purchase deals keyed by deal ID and, on construction, picks
 * the one to offer. The pick skips every deal up to the one whose product ID MainThread reports as
 * last bought. It takes the first remaining deal whose window contains the current time, and
 * otherwise falls back to the last entry. GetInstance creates one instance lazily, so the choice
 * is made once, on first access. GetBannerSprite maps deal IDs to banner sprites from
 * AssetManager, and SpecialDealData is the plain record each entry holds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpecialDealDB {
	/// <summary>
	/// Keys match each entry's dealID.
	/// </summary>
	private Dictionary<int, SpecialDealData> DATABASE = new Dictionary<int, SpecialDealData>();
	private SpecialDealData currentSpecialDeal;
	
	public static SpecialDealDB INSTANCE;
	public SpecialDealDB () {
		// Windows are stored as whole seconds elapsed since DateTime.MinValue and compared
		// directly with MathLibrary.GetNowInSeconds, so both must count from that same origin.
		// Descriptions use Unity rich-text color tags.
		DATABASE.Add(100, new SpecialDealData(100, "com.ixdebex.cotd.deal20171201", Math.Round((new System.DateTime(2017, 12, 3).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 1, 1).Subtract(System.DateTime.MinValue)).TotalSeconds), "Winter Holiday Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary Hero</color> <color=#FFFF00>Idina</color>"
		));

		DATABASE.Add(101, new SpecialDealData(101, "com.ixdebex.cotd.deal20171215", Math.Round((new System.DateTime(2017, 12, 15).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 1, 1).Subtract(System.DateTime.MinValue)).TotalSeconds), "Sgt. Pain's End Of Year Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary Hero</color> <color=#FFFF00>Sgt. Pain</color>"
		));

		DATABASE.Add(102, new SpecialDealData(102, "com.ixdebex.cotd.deal20180101", Math.Round((new System.DateTime(2018, 1, 1).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 1, 11).Subtract(System.DateTime.MinValue)).TotalSeconds), "Dr. Brainz' Gizmo Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary Hero</color> <color=#FFFF00>Dr.Brainz</color>"
		));

		DATABASE.Add(103, new SpecialDealData(103, "com.ixdebex.cotd.deal20180107", Math.Round((new System.DateTime(2018, 1, 11).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 1, 22).Subtract(System.DateTime.MinValue)).TotalSeconds), "Howser's Deadly Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>Lt. Howser</color>"
		));

		DATABASE.Add(104, new SpecialDealData(104, "com.ixdebex.cotd.deal20180115", Math.Round((new System.DateTime(2018, 1, 22).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 2, 1).Subtract(System.DateTime.MinValue)).TotalSeconds), "Lady Deana's Sweet Special",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>Lady Deana</color>"
		));

		DATABASE.Add(105, new SpecialDealData(105, "com.ixdebex.cotd.deal20180201", Math.Round((new System.DateTime(2018, 2, 1).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 2, 15).Subtract(System.DateTime.MinValue)).TotalSeconds), "Number 18's XL Special Deal",
			"1000 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>Number 18</color>"
		));

		DATABASE.Add(106, new SpecialDealData(106, "com.ixdebex.cotd.deal20180215", Math.Round((new System.DateTime(2018, 2, 17).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 2, 27).Subtract(System.DateTime.MinValue)).TotalSeconds), "Venus' Valentine's Special",
			"1000 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>Agent Venus</color>"
		));

		DATABASE.Add(107, new SpecialDealData(107, "com.ixdebex.cotd.deal20180301", Math.Round((new System.DateTime(2018, 3, 2).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 3, 10).Subtract(System.DateTime.MinValue)).TotalSeconds), "El Diablo's Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>El Diablo</color>"
		));

		DATABASE.Add(108, new SpecialDealData(108, "com.ixdebex.cotd.deal20180311", Math.Round((new System.DateTime(2018, 3, 11).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 3, 21).Subtract(System.DateTime.MinValue)).TotalSeconds), "Myra Tona's Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>Myra Tona</color>"
		));

		DATABASE.Add(109, new SpecialDealData(109, "com.ixdebex.cotd.deal20180322", Math.Round((new System.DateTime(2018, 3, 22).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 3, 31).Subtract(System.DateTime.MinValue)).TotalSeconds), "Sgt. Pain's Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>Sgt. Pain</color>"
		));

		DATABASE.Add(110, new SpecialDealData(110, "com.ixdebex.cotd.deal20180401", Math.Round((new System.DateTime(2018, 4, 2).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 4, 10).Subtract(System.DateTime.MinValue)).TotalSeconds), "Dr. Brainz' Gizmo Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary Hero</color> <color=#FFFF00>Dr.Brainz</color>"
		));

		DATABASE.Add(111, new SpecialDealData(111, "com.ixdebex.cotd.deal20180411", Math.Round((new System.DateTime(2018, 4, 11).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 4, 21).Subtract(System.DateTime.MinValue)).TotalSeconds), "Howser's Deadly Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>Lt. Howser</color>"
		));

		DATABASE.Add(112, new SpecialDealData(112, "com.ixdebex.cotd.deal20180422", Math.Round((new System.DateTime(2018, 4, 22).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 4, 30).Subtract(System.DateTime.MinValue)).TotalSeconds), "Lady Deana's Sweet Special",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>Lady Deana</color>"
		));

		DATABASE.Add(113, new SpecialDealData(113, "com.ixdebex.cotd.deal20180501", Math.Round((new System.DateTime(2018, 5, 2).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 5, 10).Subtract(System.DateTime.MinValue)).TotalSeconds), "El Diablo's Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>El Diablo</color>"
		));

		DATABASE.Add(114, new SpecialDealData(114, "com.ixdebex.cotd.deal20180511", Math.Round((new System.DateTime(2018, 5, 11).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 5, 21).Subtract(System.DateTime.MinValue)).TotalSeconds), "Senketsu's Crimson Red Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>Senketsu</color>"
		));

		DATABASE.Add(115, new SpecialDealData(115, "com.ixdebex.cotd.deal20180521", Math.Round((new System.DateTime(2018, 5, 21).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 6, 1).Subtract(System.DateTime.MinValue)).TotalSeconds), "White Rabbit's Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + <color=#FF00FF>Legendary</color> <color=#FFFF00>White Rabbit</color>"
		));

		DATABASE.Add(116, new SpecialDealData(116, "com.ixdebex.cotd.deal20180601", Math.Round((new System.DateTime(2018, 6, 2).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 6, 10).Subtract(System.DateTime.MinValue)).TotalSeconds), "Lady Deana's Sweet Special",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary</color> <color=#FFFF00>Lady Deana</color>"
		));

		DATABASE.Add(117, new SpecialDealData(117, "com.ixdebex.cotd.deal20180611", Math.Round((new System.DateTime(2018, 6, 11).Subtract(System.DateTime.MinValue)).TotalSeconds), Math.Round((new System.DateTime(2018, 6, 21).Subtract(System.DateTime.MinValue)).TotalSeconds), "Dr. Brainz' Gizmo Special Deal",
			"500 <color=#B8B8DCFF>Blue Gems</color> + 1 <color=#FF00FF>Legendary Hero</color> <color=#FFFF00>Dr.Brainz</color>"
		));

		// Fallback kept when no later deal's window contains the current time.
		currentSpecialDeal = DATABASE[117];
		
		// This value has Equals called on it, so it must be non-null; a product ID that matches no
		// entry leaves lastPurchaseID at 0, below every key, so no deal is skipped.
		string lastPurchased = MainThread.GetInstance().GetLastSpecialDealBought();
		int lastPurchaseID = 0;
		foreach (KeyValuePair<int, SpecialDealData> element in DATABASE)
		{
			int dealID = element.Key;
			SpecialDealData dealData = element.Value;
			if(lastPurchased.Equals(dealData.productID))
			{
				lastPurchaseID = dealID;
				break;
			}
		}
		
		double nowSeconds = MathLibrary.GetNowInSeconds();
		// Picks the first enumerated entry above the last purchase whose inclusive window contains
		// now. If deal 109 was bought and now is inside only 109's window, nothing matches and the
		// fallback stays. Where windows overlap or share an endpoint, the first one enumerated
		// wins.
		foreach (KeyValuePair<int, SpecialDealData> element in DATABASE)
		{
			int dealID = element.Key;
			SpecialDealData dealData = element.Value;
			if(dealID <= lastPurchaseID) continue;
			if(nowSeconds >= dealData.startsOn && nowSeconds <= dealData.endsOn) 
			{
				currentSpecialDeal = dealData;
				break;
			}
		}
	}

	/// <summary>
	/// Several deals reuse one banner, and unknown IDs fall back to deal 100's banner.
	/// </summary>
	public Sprite GetBannerSprite(int dealID)
	{
		AssetManager assets = AssetManager.GetInstance();
		switch (dealID)
		{
			case 100: return assets.dealBannerWinter;
			case 101: return assets.dealBannerSgtPain;
			case 102: return assets.dealBannerDrBrainz;
			case 103: return assets.dealBannerLtHowser;
			case 104: return assets.dealBannerLadyDeana;
			case 105: return assets.dealBannerNumber18;
			case 106: return assets.dealBannerAgentVenus;
			case 107: return assets.dealBannerDiablo;
			case 108: return assets.dealBannerMyra;
			case 109: return assets.dealBannerSgtPain;
			case 110: return assets.dealBannerDrBrainz;
			case 111: return assets.dealBannerLtHowser;
			case 112: return assets.dealBannerLadyDeana;
			case 113: return assets.dealBannerDiablo;
			case 114: return assets.dealBannerSenketsu;
			case 115: return assets.dealBannerWhiteRabbit;
			case 116: return assets.dealBannerLadyDeana;
			case 117: return assets.dealBannerDrBrainz;
			default: return assets.dealBannerWinter;
		}
	}
	
	/// <summary>
	/// Creates the database on first call, which also runs the deal selection; later calls return
	/// that same instance.
	/// </summary>
	public static SpecialDealDB GetInstance ()
	{
		if (INSTANCE == null) Init();
		return INSTANCE;
	}
	
	/// <summary>
	/// Does nothing if an instance already exists, so repeated calls keep the original selection.
	/// </summary>
	public static void Init ()
	{
		if (INSTANCE == null) INSTANCE = new SpecialDealDB();
	}

	public SpecialDealData GetCurrentSpecialDeal()
	{
		return currentSpecialDeal;
	}
}

public class SpecialDealData
{
	public int dealID;
	public string productID;
	/// <summary>
	/// startsOn and endsOn are seconds since DateTime.MinValue, and the selection loop treats both
	/// ends as inclusive.
	/// </summary>
	public double startsOn;
	public double endsOn;
	public string title;
	public string desc;
	
	public SpecialDealData (int dealID, string productID, double startsOn, double endsOn, string title, string desc)
	{
		this.dealID = dealID;
		this.productID = productID;
		this.startsOn = startsOn;
		this.endsOn = endsOn;
		this.title = title;
		this.desc = desc;
	}
}
