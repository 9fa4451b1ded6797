/*
 * Writes browser JavaScript that turns a test result object, which may be partial, null or
 * undefined, into a model with a fixed set of fields, fixed types and defaults. The mode falls
 * back to the id of the first entry in projectTestResultsModeItems. The order position is never
 * negative. All bug tracker fields are emptied when HasBugTrackerConfiguration is falsy. A
 * separate helper picks the image to show from the shared image-state variables.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectTestResults_Partials_IndexScriptsModelNormalizationPartial), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectTestResults/Partials/IndexScriptsModelNormalizationPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Authorization;
    using System.Net.Http.Headers;
    using Newtonsoft.Json.Linq;
    using DevExpress.Drawing;
    using DevExpress.Printing;
    using DevExpress.Docs;
    using DevExpress.Pdf;
    using DevExpress.Spreadsheet;
    using SybeNix.Runtime;
    using Microsoft.AspNetCore.Razor.Hosting;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"87961ec632ef7bb2838504eb60e813c512c75f0f136e5595940889b2f2415fcf", @"/Areas/Project/Views/ProjectTestResults/Partials/IndexScriptsModelNormalizationPartial.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/ProjectTestResults/Partials/IndexScriptsModelNormalizationPartial.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Areas_Project_Views_ProjectTestResults_Partials_IndexScriptsModelNormalizationPartial : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line default
        #line hidden
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The order position is parsed with parseInt in base 10: "12abc" gives 12, "-3" gives
            // 0, and "x" with fallback 5 gives 5, or 0 when there is no fallback. The default mode
            // is null when the list is empty or the first id is not numeric. In the mode helper,
            // "2" gives 2 and "abc" gives the default, but '' gives 0, because Number('') is 0 and
            // 0 is finite. Id becomes 0 when it is missing.
            WriteLiteral(@"		function normalizeProjectTestResultOrderPosition(value, fallback) {
			const parsed = Number.parseInt(value, 10);
			if (!Number.isFinite(parsed)) return Math.max(0, fallback || 0);
			return Math.max(0, parsed);
		}

		function getProjectTestResultDefaultMode() {
			if (projectTestResultsModeItems.length <= 0) return null;

			const mode = Number(projectTestResultsModeItems[0].id);
			return Number.isFinite(mode) ? mode : null;
		}

		function normalizeProjectTestResultMode(mode) {
			if (mode === null || mode === undefined) return getProjectTestResultDefaultMode();
			const normalizedMode = Number(mode);
			return Number.isFinite(normalizedMode) ? normalizedMode : getProjectTestResultDefaultMode();
		}

		function normalizeProjectTestResultModel(result) {
			const hasBugTrackerConfiguration = !!(result && result.HasBugTrackerConfiguration);

			return {
				Id: Number(result && result.Id || 0),
				Name: ((result && result.Name) || '').trim(),
				ShortName: ((result && result.ShortName) || '').trim(),
				Mode: normalizeProjectTestResultMode(result && result.Mode)");
            // When no order position can be parsed, a new record (Id of 0 or less) falls back to
            // projectTestResultsDefaultCreateOrderPosition and an existing record falls back to 0.
            // IsSelectableByEndUser is false only when it is exactly false; null, undefined and 0
            // all give true. In the project ids, the trailing || 0 turns NaN into 0.
            WriteLiteral(@",
				OrderPosition: normalizeProjectTestResultOrderPosition(
					result && result.OrderPosition,
					Number(result && result.Id || 0) <= 0 ? projectTestResultsDefaultCreateOrderPosition : 0),
				ImageSrcAsDataUrl: (result && result.ImageSrcAsDataUrl) || '',
				IsSelectableByEndUser: result && result.IsSelectableByEndUser === false ? false : true,
				DescriptionHtml: (result && result.DescriptionHtml) || '',
				TextColor: normalizeProjectTestResultColorValue(result && result.TextColor || ''),
				ChartColor: normalizeProjectTestResultColorValue(result && result.ChartColor || ''),
				HasBugTrackerConfiguration: hasBugTrackerConfiguration,
				BugTrackerSummaryText: hasBugTrackerConfiguration ? ((result && result.BugTrackerSummaryText) || '').trim() : '',
				BugTrackerProjectId: hasBugTrackerConfiguration ? Number(result && result.BugTrackerProjectId || 0) || 0 : 0,
				BugTrackerEffectiveProjectId: hasBugTrackerConfiguration ? Number(result && result.BugTrackerEffectiveProjectId || 0) || 0 ");
            // Adding to bug tracking by default requires a configuration. Both settings lists are
            // [] when there is none. InformationItems is kept as the same array, not copied. The
            // default create model goes through the same normalizer, so create and edit models
            // have the same shape, and Id 0 picks the create order fallback.
            WriteLiteral(@": 0,
				AddToBugTrackingByDefault: hasBugTrackerConfiguration && !!(result && result.AddToBugTrackingByDefault),
				BugTrackerAdvancedSettings: hasBugTrackerConfiguration
					? normalizeProjectTestResultBugTrackerSettings(result && result.BugTrackerAdvancedSettings)
					: [],
				BugTrackerEffectiveAdvancedSettings: hasBugTrackerConfiguration
					? normalizeProjectTestResultBugTrackerSettings(result && result.BugTrackerEffectiveAdvancedSettings)
					: [],
				InformationItems: Array.isArray(result && result.InformationItems) ? result.InformationItems : []
			};
		}

		function getProjectTestResultDefaultCreateModel() {
			return normalizeProjectTestResultModel({
				Id: 0,
				Name: '',
				ShortName: '',
				Mode: getProjectTestResultDefaultMode(),
				OrderPosition: projectTestResultsDefaultCreateOrderPosition,
				ImageSrcAsDataUrl: '',
				IsSelectableByEndUser: true,
				DescriptionHtml: '',
				TextColor: '',
				ChartColor: ''
			});
		}

		function getProjectTestResult");
            // For create, the pending data URL wins, then the fallback. For edit, a set clear flag
            // returns '' even when a fallback exists. Otherwise the pending data URL wins, then
            // the fallback. For example, with the clear flag false and nothing pending, an edit
            // returns fallbackImageSrc.
            WriteLiteral(@"CurrentImageSrc(isCreate, fallbackImageSrc) {
			if (isCreate) {
				return projectTestResultCreateImageDataUrl || fallbackImageSrc || '';
			}

			if (projectTestResultClearImage) {
				return '';
			}

			return projectTestResultImageDataUrl || fallbackImageSrc || '';
		}
");
        }
        #pragma warning restore 1998
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IAuthorizationService AuthorizationService { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
