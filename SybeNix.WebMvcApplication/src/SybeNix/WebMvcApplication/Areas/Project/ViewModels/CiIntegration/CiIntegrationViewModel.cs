/*
 * Holds the CI integration page model and the bound request for fetching one build from a
 * connection into a test run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.AutomationImports;
using SybeNix.WebMvcApplication.Code.CiIntegration;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.CiIntegration;

public sealed class CiIntegrationViewModel {
    public int TestRunId { get; init; }
    /// <summary>
    /// Connections and Import default to empty instances, so views can read them without null
    /// checks.
    /// </summary>
    public IReadOnlyList<CiProjectConnectionView> Connections { get; init; } = Array.Empty<CiProjectConnectionView>();
    public AutomationImportViewModel Import { get; init; } = new();
    public CiOperation Operation { get; init; }
    public string? Error { get; init; }
}

public sealed class CiFetchRequest {
    public int TestRunId { get; set; }
    public Guid ConnectionId { get; set; }
    /// <summary>
    /// BuildNumber is a long, so build numbers above the int range still bind.
    /// </summary>
    public long BuildNumber { get; set; }
    public Guid ImportId { get; set; }
}
