using RuntimeWebMain.AI.QualityLenses;

namespace SybeNix.Runtime.Code.BusinessLogic.QualityLenses;

/// <summary>The project chat's texts for a lens prepared from an answer: the shared quality-lens texts.</summary>
public static class ProjectQualityLensLocalization
{
    public static string InvalidRequest => QualityLensLocalization.InvalidRequest;
    public static string RequestConflict => QualityLensLocalization.RequestConflict;
    public static string PrepareFailed => QualityLensLocalization.PrepareFailed;
}
