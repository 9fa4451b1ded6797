/*
 * Binds and validates change-impact query parameters and carries the report page's feature flags,
 * query, report and error.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SybeNix.Runtime.Code.BusinessLogic.ChangeImpact;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ChangeImpact;

public sealed class ChangeImpactQuery {
    [Required]
    [RegularExpression("^(requirement|reusable-step)$")]
    public string SourceType { get; set; } = "requirement";

    [StringLength(40)]
    public string? SourceID { get; set; }

    public Guid? BaselineID { get; set; }

    [StringLength(200)]
    public string? Query { get; set; }

    /// <summary>
    /// RegularExpression treats null as valid, so Context is optional, but when given it must be
    /// one of the four values.
    /// </summary>
    [RegularExpression("^(library|template|open-run|open-retest)$")]
    public string? Context { get; set; }

    [Range(1, 200)]
    public int Take { get; set; } = 50;

    [Range(0, 100_000)]
    public int Skip { get; set; }
}

public sealed class ChangeImpactViewModel {
    public bool RequirementsEnabled { get; init; }
    public bool ReusableTestStepsEnabled { get; init; }
    public bool ReferenceBaselinesEnabled { get; init; }
    public ChangeImpactQuery Query { get; init; } = new();
    public ChangeImpactReport? Report { get; init; }
    public string? Error { get; init; }
    public string? BaselineName { get; init; }
}
