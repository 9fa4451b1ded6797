/*
 * Sets the document version, entry counts, text lengths, priority range and input size for the
 * project glossary, and lists the term and scope kinds.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;
using System.Diagnostics.CodeAnalysis;
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Glossary;

public static class ProjectGlossaryContract
{
    public const int DocumentVersion = 1;

    /// <summary>
    /// This is one below long.MaxValue, which leaves room for one increment without overflow.
    /// </summary>
    public const long MaximumRevision = long.MaxValue - 1;

    public const int MaximumProjectEntries = 250;

    public const int MaximumGlobalEntries = 1_000;

    public const int MaximumAliasLength = 160;

    public const int MaximumCanonicalTermLength = 240;

    public const int MaximumDescriptionLength = 1_000;

    public const int MaximumLocaleLength = 16;

    /// <summary>
    /// Priorities span -100 to 100, which is 201 values if both bounds are allowed.
    /// </summary>
    public const int MinimumPriority = -100;

    public const int MaximumPriority = 100;

    public const int MaximumResolutions = 24;

    public const int MaximumInputLength = 20_000;
}

public enum ProjectGlossaryTermKind
{
    Synonym = 1,
    Abbreviation = 2,
    Entity = 3,
    ReleaseTerm = 4,
    Criticality = 5,
    Status = 6,
}

/// <summary>
/// Both glossary enums start at 1, so 0 names no member.
/// </summary>
public enum ProjectGlossaryScopeKind
{
    Global = 1,
    Project = 2,
}
