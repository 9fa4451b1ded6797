/*
 * Carries page state and bound form data for importing automation results into a test run.
 * AutomationImportViewModel is an init-only page model gathering context, inbox, preview, outcome,
 * review flags and a message or error. AutomationImportUpload brings the file with its source and
 * build labels. The two map requests send a token with either a list of case-to-variant rows or
 * one external case id to map or unmap at project level.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.AutomationImports;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.AutomationImports;

public sealed class AutomationImportViewModel {
    public AutomationImportContext? Context { get; init; }
    public AutomationImportInboxPage? Inbox { get; init; }
    public string? UploadSource { get; init; }
    public AutomationImportPreview? Preview { get; init; }
    public AutomationImportOutcome? Outcome { get; init; }
    public bool MappingReviewed { get; init; }
    public bool AllowProjectMappingActions { get; init; }
    public string? Message { get; init; }
    public string? Error { get; init; }
}

public sealed class AutomationImportUpload {
    public int TestRunId { get; set; }
    public IFormFile? File { get; set; }
    [MaxLength(200)] public string Source { get; set; } = "";
    [MaxLength(200)] public string BuildId { get; set; } = "";
    public Guid ImportId { get; set; }
}

public sealed class AutomationImportMapRequest {
    [MaxLength(256)] public string Token { get; set; } = "";
    public List<AutomationImportMapRow> Rows { get; set; } = new();
}

public sealed class AutomationImportProjectMappingRequest {
    [Required]
    [MaxLength(256)]
    public string Token { get; set; } = "";

    [Required]
    [MaxLength(2048)]
    public string ExternalCaseId { get; set; } = "";

    /// <summary>
    /// BindRequired makes an absent Remove a model-state error rather than a silent false.
    /// </summary>
    [BindRequired]
    public bool Remove { get; set; }
}

public sealed class AutomationImportMapRow {
    [MaxLength(2048)]
    public string ExternalCaseId { get; set; } = "";
    public int? PlannedVariantId { get; set; }
    public int? ResultDefinitionId { get; set; }
}
