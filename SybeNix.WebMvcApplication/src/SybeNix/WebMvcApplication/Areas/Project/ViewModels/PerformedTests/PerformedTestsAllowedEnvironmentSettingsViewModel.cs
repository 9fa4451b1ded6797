/*
 * Carries a test case's environment restrictions to the view: available and allowed names, an
 * allow-all switch, an inheritance flag and three capability flags. Both arrays start empty rather
 * than null.
 */
using System;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests
{
    /// <summary>Aktuelle Umgebungseinschränkungen für einen Testfall.</summary>
    public sealed class PerformedTestsAllowedEnvironmentSettingsViewModel
    {
        public string[] EnvironmentNames { get; set; } = Array.Empty<string>();

        public string[] AllowedEnvironmentNames { get; set; } = Array.Empty<string>();

        public bool AllowAll { get; set; }

        public bool InheritsFromParent { get; set; }

        public bool CanConfigure { get; set; }

        public bool CanRevertToParent { get; set; }

        public bool CanResetChildren { get; set; }
    }
}
