namespace RuntimeWebMain.AI.Feedback;

/// <summary>Stable result kind shown to the person. Text and rendering remain UI concerns.</summary>
public enum AiFeedbackResultKind
{
    /// <summary>An analytic chat answer with supporting data and limitations.</summary>
    ChatAnswer = 1,
    /// <summary>A validated project action proposal. Feedback is not applied to the project.</summary>
    ProjectAction = 2,
    Action = 3
}
