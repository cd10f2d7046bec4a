/// <summary>
/// Class ids 1 to 4, matching Utilities' CLASS_HARVESTER to CLASS_SCAVENGER; there is no leader
/// member.
/// </summary>
public enum SurvivorClass
{
    HARVESTER = 1,
    BUILDER = 2,
    GUARDIAN = 3,
    SCAVENGER = 4
}
