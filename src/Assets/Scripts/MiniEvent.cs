// MiniEventSceneScript.MINI_EVENT_TYPE_* ids
public enum MiniEvent
{
    /// <summary>
    /// Starts at 1, so the default value 0 names no event.
    /// </summary>
    QUEST_COMPLETE = 1,
    QUEST_SUCCESS = 2
}
