/*
 * Keeps a single, lazily built table that maps the game's integer item IDs to store product ID
 * strings. IapData.GetLocalizedPrice looks up forward through GetProductID. GetItemID searches the
 * other way by scanning values, so a product string can be turned back into an item ID.
 */
using System.Collections.Generic;

public class IapDB
{
	public static IapDB INSTANCE;
	
	/// <summary>
	/// Keys must be unique, because Dictionary.Add throws if the constructor adds a key twice.
	/// </summary>
	private Dictionary<int, string> DATABASE = new Dictionary<int, string>();

	public IapDB()
	{
		DATABASE.Add(IapData.ITEM_GEMS_70, "com.ixdebex.cotd.gems70");
		DATABASE.Add(IapData.ITEM_GEMS_200, "com.ixdebex.cotd.gems200");
		DATABASE.Add(IapData.ITEM_GEMS_440, "com.ixdebex.cotd.gems440");
		DATABASE.Add(IapData.ITEM_GEMS_1000, "com.ixdebex.cotd.gems1000");
		DATABASE.Add(IapData.ITEM_GEMS_2700, "com.ixdebex.cotd.gems2700");
		DATABASE.Add(IapData.ITEM_GEMS_6000, "com.ixdebex.cotd.gems6000");
		DATABASE.Add(IapData.ITEM_GEMS_SALE_1, "com.ixdebex.cotd.sale1");
		DATABASE.Add(IapData.ITEM_GEMS_SALE_2, "com.ixdebex.cotd.sale2");
		DATABASE.Add(IapData.ITEM_GEMS_SALE_3, "com.ixdebex.cotd.sale3");

        // IDs from 100 upward are deal products; IapData.Process treats any item ID of 100 or more
        // as a special-deal purchase.
        DATABASE.Add(100, "com.ixdebex.cotd.deal20171201");
        DATABASE.Add(101, "com.ixdebex.cotd.deal20171215");
        DATABASE.Add(102, "com.ixdebex.cotd.deal20180101");
        DATABASE.Add(103, "com.ixdebex.cotd.deal20180107");
        DATABASE.Add(104, "com.ixdebex.cotd.deal20180115");
        DATABASE.Add(105, "com.ixdebex.cotd.deal20180201");
        DATABASE.Add(106, "com.ixdebex.cotd.deal20180215");
        DATABASE.Add(107, "com.ixdebex.cotd.deal20180301");
        DATABASE.Add(108, "com.ixdebex.cotd.deal20180311");
        DATABASE.Add(109, "com.ixdebex.cotd.deal20180322");
        DATABASE.Add(110, "com.ixdebex.cotd.deal20180401");
        DATABASE.Add(111, "com.ixdebex.cotd.deal20180411");
        DATABASE.Add(112, "com.ixdebex.cotd.deal20180422");
        DATABASE.Add(113, "com.ixdebex.cotd.deal20180501");
        DATABASE.Add(114, "com.ixdebex.cotd.deal20180511");
        DATABASE.Add(115, "com.ixdebex.cotd.deal20180521");
        DATABASE.Add(116, "com.ixdebex.cotd.deal20180601");
        DATABASE.Add(117, "com.ixdebex.cotd.deal20180611");
	}

	public Dictionary<int, string> GetProductList()
	{
		return this.DATABASE;
	}
	
	public static IapDB GetInstance()
	{
		if(IapDB.INSTANCE == null)
		{
			IapDB.INSTANCE = new IapDB();
		}
		
		return INSTANCE;
	}
	
	/// <summary>
	/// Linear scan with exact, case-sensitive matching. It returns the first key whose string
	/// matches, or -1 when none does, including for a null productID.
	/// </summary>
	public int GetItemID(string productID)
	{
		foreach (KeyValuePair<int, string> kvp in DATABASE)
        {
            int key = kvp.Key;
            string value = kvp.Value;
			
			if(string.Equals(productID, value, System.StringComparison.Ordinal))
			{
				return key;
			}
		}
		
		return -1;
	}
	
	public string GetProductID(int itemID)
	{
		// Unlike GetItemID there is no sentinel: an unknown itemID makes the indexer throw
		// KeyNotFoundException.
		return DATABASE[itemID];
	}
}
