/// <summary>
/// Holds one item's ID, display name and description text.
/// </summary>
public class ItemData
{
	public int itemID;
	public string name;
	public string desc;

	public ItemData(int itemID, string name, string desc)
	{
		this.itemID = itemID;
		this.name = name;
		this.desc = desc;
	}
}
