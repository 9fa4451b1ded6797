/*
 * Holds a posted save of allowed environment settings: three flags and a list of names that starts
 * empty rather than null.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

public sealed class PerformedTestsAllowedEnvironmentSettingsSaveRequest
{
    public bool RevertToParent { get; set; }

    public bool ResetChildren { get; set; }

    public bool AllowAll { get; set; }

    public List<string> AllowedEnvironmentNames { get; set; } = new List<string>();
}
