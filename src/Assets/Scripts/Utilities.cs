/// <summary>
/// Class id constants: 0 for the leader, and 1 to 4 as in SurvivorClass.
/// </summary>
public class Utilities
{
    public const int CLASS_LEADER = 0;
    public const int CLASS_HARVESTER = 1;
    public const int CLASS_BUILDER = 2;
    public const int CLASS_GUARDIAN = 3;
    public const int CLASS_SCAVENGER = 4;
}
