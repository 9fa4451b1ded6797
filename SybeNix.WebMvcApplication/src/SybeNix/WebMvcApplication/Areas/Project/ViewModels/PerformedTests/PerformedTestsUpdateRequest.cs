/*
 * Carries the edited state of one item back from the HTML page. Nullable Boolean and Int32
 * properties let a field arrive as null, distinct from false or 0. DynamicAttributes,
 * AllowedEnvironmentSettings and the bug tracker fields are also nullable. ObjectAttributes,
 * DeletedObjectAttributeIds and WebViewColumnsToDisplay default to empty lists.
 */
using System;
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests
{
    /// <summary>Dieses Viewmodel wird mit der HTML-Oberfläche übergeben</summary>
    public sealed class PerformedTestsUpdateRequest
    {
        public string? ExpectedEditFingerprint { get; set; }

        public int Id { get; set; }

        public string ItemKind { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public string? DescriptionHtml { get; set; }

        public Boolean? IsActive { get; set; }

        public Boolean? IsArchive { get; set; }

        public Boolean? DoParticipateInResultCumulation { get; set; }

        public Boolean? Bold { get; set; }

        public Boolean? IsPackage { get; set; }

        public Boolean? EnableBatchFinishTestCases { get; set; }

        public Boolean? EnableInlineFinishTestCases { get; set; }

        public Boolean? DisplayOptionalWebViewColumns { get; set; }

        public List<string> WebViewColumnsToDisplay { get; set; } = new();

        public Int32? DefaultAttributeStyleId { get; set; }

        public string? ImageDataUrl { get; set; }

        /// <summary>
        /// ResetImage is a plain bool that defaults to false and is separate from ImageDataUrl,
        /// which may be null.
        /// </summary>
        public Boolean ResetImage { get; set; }

        /// <summary>
        /// A null list differs from an empty one here; ObjectAttributes below starts as an empty
        /// list instead.
        /// </summary>
        public List<PerformedTestsDynamicAttributeSaveValue>? DynamicAttributes { get; set; }

        public List<PerformedTestsObjectAttributeSaveValue> ObjectAttributes { get; set; } = new();

        public List<Int32> DeletedObjectAttributeIds { get; set; } = new();

        public PerformedTestsAllowedEnvironmentSettingsSaveRequest? AllowedEnvironmentSettings { get; set; }

        public Int32? BugTrackerProjectId { get; set; }

        public List<TestLibraryBugTrackerAdvancedSettingViewModel>? BugTrackerAdvancedSettings { get; set; }
    }
}
