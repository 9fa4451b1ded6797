namespace RuntimeWebMain.AI.Glossary;

/// <summary>Classification of an approved qualified user phrase.</summary>
public enum ProjectGlossaryResolutionKind
{
    /// <summary>Synonym for an existing vocabulary semantics ID.</summary>
    Synonym = 1,
    /// <summary>Short and long form. The long form must not re-use an existing synonym of another identity.</summary>
    Abbreviation = 2,
    /// <summary>Domain term that points to an approved CanonicalTermMap target.</summary>
    Entity = 3,
    /// <summary>Qualified release term that links to a release ID without exposing project data.</summary>
    ReleaseTerm = 4,
    /// <summary>Qualified criticality term that points to an approved CanonicalCriticalityMap identity.</summary>
    Criticality = 5,
    /// <summary>Qualified test status term that points to an approved CanonicalStatusMap identity.</summary>
    Status = 6
}
