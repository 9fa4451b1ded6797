/*
 * Writes jQuery-based browser JavaScript that turns a test result's information items into headed
 * definition lists, one list per group. Groups appear in the order their first item appears. When
 * there are no items the section is hidden.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectTestResults_Partials_IndexScriptsInformationPartial), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectTestResults/Partials/IndexScriptsInformationPartial.cshtml")]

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
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"dfcdcdc2b435a3894165f1a87d167cb957d3e9b696c4a731073c8787da6b6835", @"/Areas/Project/Views/ProjectTestResults/Partials/IndexScriptsInformationPartial.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/ProjectTestResults/Partials/IndexScriptsInformationPartial.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Areas_Project_Views_ProjectTestResults_Partials_IndexScriptsInformationPartial : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line default
        #line hidden
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The host is emptied first so that repeated calls replace the old content instead of
            // adding to it. The section is hidden when items is not an array or is empty. Grouping
            // uses a linear search on the name. Items with no Group go under
            // projectTestResultsStandardGroupText, so an item whose Group equals that text joins
            // the ungrouped items. For example, [A in g1, B with no group, C in g1] gives g1
            // holding A and C, then the standard group holding B.
            WriteLiteral(@"		function renderProjectTestResultInformation(items) {
			const section = $('#ProjectTestResultInformationSection');
			const host = $('#ProjectTestResultInformationList');
			host.empty();

			if (!Array.isArray(items) || items.length <= 0) {
				section.addClass('d-none');
				return;
			}

			const groups = [];
			items.forEach(function (item) {
				const groupName = item.Group || projectTestResultsStandardGroupText;
				let group = groups.find(function (entry) { return entry.name === groupName; });
				if (!group) {
					group = { name: groupName, items: [] };
					groups.push(group);
				}
				group.items.push(item);
			});

			groups.forEach(function (group) {
				$('<h3>')
					.addClass('project-test-result-information-group h6 mt-3 mb-2')
					.text(group.name)
					.appendTo(host);

				const list = $('<dl>')
					.addClass('project-test-result-information-list mb-0')
					.appendTo(host);

				group.items.forEach(function (item) {
					const key = $('<dt>')
						.a");
            // Group names, keys and values are set with text(), so they are shown literally and
            // never parsed as HTML. A tooltip is added only when ToolTip is truthy. Because the
            // fallback uses ||, a Value of '' or 0 is also shown as projectTestResultsNoDataText.
            // The section is shown only after all groups are built.
            WriteLiteral(@"ddClass('project-test-result-information-key text-body-secondary')
						.text(item.Key || '')
						.appendTo(list);

					if (item.ToolTip) key.attr('title', item.ToolTip);

					$('<dd>')
						.addClass('project-test-result-information-value')
						.text(item.Value || projectTestResultsNoDataText)
						.appendTo(list);
				});
			});

			section.removeClass('d-none');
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
