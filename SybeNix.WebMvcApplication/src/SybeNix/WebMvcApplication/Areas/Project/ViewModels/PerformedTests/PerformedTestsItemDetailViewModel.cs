/*
 * Gathers what the HTML detail page shows for one item: its flags, description, web view columns,
 * image, attributes, environment restrictions, bug tracker settings and permissions. Boolean Show
 * and Can properties sit beside the data they are named for. Every list and array starts empty, so
 * an unset collection enumerates as empty rather than throwing. Only AllowedEnvironmentSettings
 * and ExpectedEditFingerprint are nullable references.
 */
using System;
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Permissions;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests
{
    /// <summary>Dieses Viewmodel wird mit der HTML-Oberfläche übergeben</summary>
    public sealed class PerformedTestsItemDetailViewModel
    {
        public int Id { get; set; }

        public string ItemKind { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public bool CanEdit { get; set; }

        public bool ShowActiveFlag { get; set; }

        public bool IsActive { get; set; }

        public bool IsArchive { get; set; }

        public bool DoParticipateInResultCumulation { get; set; }

        public bool Bold { get; set; }

        public bool ShowPackageFlag { get; set; }

        public bool IsPackage { get; set; }

        public bool EnableBatchFinishTestCases { get; set; }

        public bool EnableInlineFinishTestCases { get; set; }

        public bool DisplayOptionalWebViewColumns { get; set; }

        public string DescriptionHtml { get; set; } = string.Empty;

        /// <summary>
        /// The selected columns and the optional column set are separate arrays, and both default
        /// to empty arrays.
        /// </summary>
        public string[] WebViewColumnsToDisplay { get; set; } = Array.Empty<string>();

        public string[] OptionalWebViewColumns { get; set; } = Array.Empty<string>();

        public bool ShowAttributeStyleDefaults { get; set; }

        /// <summary>
        /// As a plain int, an unset default style reads as 0.
        /// </summary>
        public int DefaultAttributeStyleId { get; set; }

        public List<PerformedTestsSelectItemViewModel> AttributeStyleOptions { get; set; } = new();

        /// <summary>
        /// Null when no environment settings are assigned; unlike the other sections, it has no
        /// empty default.
        /// </summary>
        public PerformedTestsAllowedEnvironmentSettingsViewModel? AllowedEnvironmentSettings { get; set; }

        public string ImageDataUrl { get; set; } = string.Empty;

        public List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.Attribute.AttributeViewModel> DynamicAttributes { get; set; } = new();

        public bool HasObjectAttributesSection { get; set; }

        public bool CanEditObjectAttributes { get; set; }

        public List<PerformedTestsObjectAttributeViewModel> ObjectAttributes { get; set; } = new();

        public List<PerformedTestsObjectAttributeStyleFieldViewModel> AvailableObjectAttributeStyleFields { get; set; } = new();

        public List<PerformedTestsInformationItemViewModel> InformationItems { get; set; } = new();

        public bool ShowBugTrackerConfiguration { get; set; }

        public bool CanEditBugTrackerConfiguration { get; set; }

        /// <summary>
        /// The configured project id and the effective project id are separate values that both
        /// read 0 when unset. The advanced settings come in the same configured and effective pair
        /// of lists.
        /// </summary>
        public int BugTrackerProjectId { get; set; }

        public int BugTrackerEffectiveProjectId { get; set; }

        public string BugTrackerSummaryText { get; set; } = string.Empty;

        public List<string> BugTrackerSupportedAdvancedSettingNames { get; set; } = new();

        public List<TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerAdvancedSettings { get; set; } = new();

        public List<TestLibraryBugTrackerAdvancedSettingViewModel> BugTrackerEffectiveAdvancedSettings { get; set; } = new();

        public bool ShowPermissions { get; set; }

        public bool CanEditPermissions { get; set; }

        public bool AllowPermissionEntail { get; set; }

        public List<PerformedTestsPermissionViewModel> Permissions { get; set; } = new();

        public List<PerformedTestsSelectItemViewModel> PermissionUserGroupOptions { get; set; } = new();

        /// <summary>
        /// The update request has a property with the same name and type, so the value shown here
        /// can be sent back with an edit.
        /// </summary>
        public string? ExpectedEditFingerprint { get; set; }
    }
}
