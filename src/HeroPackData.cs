/// <summary>
/// Holds one hero pack's ID, display name, type (one of the TYPE_ constants) and two odds strings,
/// stored as given by the constructor.
/// </summary>
public class HeroPackData
{
    public const int TYPE_FP = 0;
    public const int TYPE_ELITE = 1;
    public const int TYPE_SUPER = 2;

    public int packID;
    public string packName;
    public int type;
    public string odds1;
    public string odds2;

    public HeroPackData(int packID, string packName, int type, string odds1, string odds2)
    {
	    this.packID = packID;
        this.packName = packName; 
        this.type = type;
        this.odds1 = odds1;
        this.odds2 = odds2;
    }
}
