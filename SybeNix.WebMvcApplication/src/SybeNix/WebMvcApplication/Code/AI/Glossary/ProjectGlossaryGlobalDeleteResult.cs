/*
 * Outcome of a global glossary delete, where the two flags separate success, a revision conflict,
 * and a missing entry.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Glossary;

public sealed record ProjectGlossaryGlobalDeleteResult(bool IsSuccess, bool IsConflict, long CurrentRevision)
{
    public static ProjectGlossaryGlobalDeleteResult Success() =>
        new(true, false, -1);

    public static ProjectGlossaryGlobalDeleteResult Conflict(long revision) =>
        new(false, true, revision);

    /// <summary>
    /// Both flags false with revision -1 marks the missing case, unlike Conflict.
    /// </summary>
    public static ProjectGlossaryGlobalDeleteResult Missing() =>
        new(false, false, -1);
}
