namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>User-selected minimum conversational context for project chat.</summary>
public enum ProjectAiChatMemoryMode
{
    /// <summary>Select a sufficient profile for the deterministic turn context.</summary>
    Automatic = 0,
    /// <summary>Restore only the resolved project context.</summary>
    Compact = 1,
    /// <summary>Add at most ten safe qualified non-failed user questions.</summary>
    Standard = 2,
    /// <summary>Add at most twenty current-browser-tab questions with outcomes and continuation references.</summary>
    Extended = 3,
    /// <summary>Clamp the independent question count to one through twenty.</summary>
    Custom = 4
}
