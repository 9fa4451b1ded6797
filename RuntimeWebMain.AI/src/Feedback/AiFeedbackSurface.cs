namespace RuntimeWebMain.AI.Feedback;

/// <summary>Stable conversation surface of the AI result that a feedback observation links to.</summary>
public enum AiFeedbackSurface
{
    /// <summary>WebServer project AI chat.</summary>
    WebChat = 1,
    /// <summary>WebServer AI action validation and dry run. Actions are never applied by feedback.</summary>
    WebAction = 2,
    /// <summary>Model Context Protocol server on the admin port.</summary>
    Mcp = 3,
    ActionBubble = 4,
    ChatRail = 5
}
