/// <summary>
/// A lazily made single instance builds survivors: MakeSurvivor hands SurvivorData the given id,
/// class and rarity together with 1, a random index into NAMES and two numbers from
/// MathLibrary.Randomize(0, 99).
/// </summary>
public class SurvivorDB
{
    // first half male, second half female
    public static string[] NAMES = new string[]
    {
        "Jack", "Marcus", "Dwayne", "Carlos", "Tommy", "Hank", "Oliver", "Ray", "Victor", "Eli",
        "Sarah", "Maria", "Lucy", "Rosa", "Megan", "Nina", "Grace", "Tasha", "Ellie", "Hana"
    };

    private static SurvivorDB INSTANCE;

    private SurvivorDB()
    {
    }

    public static SurvivorDB GetInstance()
    {
        if (INSTANCE == null)
        {
            INSTANCE = new SurvivorDB();
        }
        return INSTANCE;
    }

    public SurvivorData MakeSurvivor(string survivorID, int classID, int rarity)
    {
        return new SurvivorData(survivorID, classID, rarity, 1, MathLibrary.Randomize(0, NAMES.Length - 1), MathLibrary.Randomize(0, 99), MathLibrary.Randomize(0, 99));
    }
}
