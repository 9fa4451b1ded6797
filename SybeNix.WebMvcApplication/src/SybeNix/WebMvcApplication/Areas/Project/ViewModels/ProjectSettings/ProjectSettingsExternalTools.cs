/*
 * Describes the external tools settings page and its requests. The index model holds permission
 * flags, the tool-calling switch, a guidelines URL and the tool names. List rows hold each tool's
 * script options and usage count. Requests either update the switch or save one tool.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectSettings;

public sealed class ProjectExternalToolsIndexViewModel
{
    public bool CanManageProjectSettings { get; set; }
    public bool CanChangeExternalToolSettings { get; set; }
    public bool IsExternalToolCallingEnabled { get; set; }
    public string ExternalToolCodingGuidelinesUrl { get; set; } = string.Empty;
    public List<ProjectExternalToolNameViewModel> ExistingExternalTools { get; set; } = [];
}

public sealed class ProjectExternalToolNameViewModel
{
    public int Id { get; set; }
    public string Name { get; set; }
}

public sealed class ProjectExternalToolInListViewModel
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string StartupCode { get; set; } = string.Empty;
    public bool ScriptIsCancellable { get; set; }
    public bool KillExternalProgramOnCancel { get; set; }

    public int UsageCount { get; set; }
    /// <summary>
    /// Derived on each read: a tool counts as deletable only while its usage count is zero or
    /// below, so UsageCount 0 gives true and 3 gives false.
    /// </summary>
    public bool CanDelete => this.UsageCount <= 0;
}

public sealed class ProjectExternalToolSettingsUpdateRequest
{
    public bool EnableExternalToolCallingDuringTestRuns { get; set; }
}

public sealed class ProjectExternalToolSaveRequest
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string StartupCode { get; set; }
    public bool ScriptIsCancellable { get; set; }
    public bool KillExternalProgramOnCancel { get; set; }
}
