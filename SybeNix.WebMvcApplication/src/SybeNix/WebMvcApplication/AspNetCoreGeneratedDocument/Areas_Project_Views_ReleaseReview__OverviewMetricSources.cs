/*
 * Renders the metric-sources section of the release overview in one of two modes, chosen by
 * ViewData["ReleaseOverviewPdf"]. For the browser it writes a filter control, marked with the
 * hidden attribute, whose select lists an "all" option plus one option per distinct metric name,
 * and it passes every row to the _OverviewMetricTable partial in a single call. For PDF it caps
 * the rows at pdfCount and splits them into groups of eight, calling the same partial once per
 * group; every group after the first gets the overview-metric-print-next class. Both modes pass
 * the partial the same tuple shape: rows, a PDF flag and Model.HistoricalCopy. Option elements go
 * through OptionTagHelper using the shared tag helper fields, and each tag must be wrapped in a
 * paired Begin and End on the scope manager.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ReleaseReview__OverviewMetricSources), @"mvc.1.0.view", @"/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Text.Encodings.Web;
    using System.Runtime.CompilerServices;
    using System.Security.Claims;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Html;
    using System.Text.Json;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.Extensions.Configuration;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Http.Features;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.Formatters;
    using Microsoft.AspNetCore.Mvc.RazorPages;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.Extensions.DependencyInjection;
    using SybeNix.WebMvcApplication;
    using DevExpress.AspNetCore;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraCharts;
    using SybeNix.WebMvcApplication.Controllers;
    using SybeNix.WebMvcApplication.Models;
    #line (28,1)-(28,20) "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.ViewModels;

    #line default
    #line hidden
    #line (26,1)-(27,16) "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.Controllers;

    #line default
    #line hidden
    #line (14,1)-(29,1) "/Areas/Project/Views/_ViewImports.cshtml"

    #line default
    #line hidden
    #line (1,1)-(13,56) "/Areas/Project/Views/_ViewImports.cshtml"

    #line default
    #line hidden
    #line (17,1)-(25,34) "/Areas/Project/Views/_ViewImports.cshtml"

    #line default
    #line hidden
    #line (18,1)-(23,45) "/Areas/Project/Views/_ViewImports.cshtml"

    #line default
    #line hidden
#nullable restore
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"Sha256", @"cc91d1fc1e30f1662562323dd1ed5c2290f85c0781c11a737b4479b4107fd22a", @"/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Project_Views_ReleaseReview__OverviewMetricSources : Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview.ReleaseOverviewViewModel>
    {
        /// <summary>
        /// Context of the option tag being rendered. Begin replaces it and End restores the outer
        /// one, so it is only valid between that pair.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs the tag helpers attached to the current execution context. One runner is reused for
        /// every option.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Holds the value attribute text that was written between BeginWriteTagHelperAttribute and
        /// EndWriteTagHelperAttribute, until it is copied into the helper.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first use and bound to this page's writing-scope methods, so that tag content
        /// rendered inside Begin/End goes to a buffer and not straight to the response.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Reassigned with a fresh helper from CreateTagHelper for every option; it never carries
        /// state from one option to the next.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;
        /// <summary>
        /// Static, so a single empty value="" attribute instance serves the "all" option in every
        /// render.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("value", "", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        /// <summary>
        /// Computes all values first, then writes the heading and either the empty message or the
        /// mode-specific content. Of the awaits, those in the PDF branch are repeated once per row
        /// group.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 2 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
 // Same lookup delegate shape as the evidence view, but it reads from ReleaseOverviewLocalization.
 Func<string,string> l = SybeNix.WebMvcApplication.Localization.ReleaseOverviewLocalization.Get;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
  // The "is true" pattern enables PDF mode only for a boxed bool true; a missing key, null, false
  // or the string "true" all select browser mode.
  var pdf = ViewData["ReleaseOverviewPdf"] is true;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
  // May be null, which is handled below. Model.Report itself is read without a null check, so it
  // must be set.
  var rows = Model.Report.MetricSources;

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
  // The five comparison names are added to the filter only when a comparison exists, so the filter
  // offers them even if no row lists them.
  var comparisonMetrics = Model.Report.Comparison is null ? Array.Empty<string>() : new[] { "Improved", "Regressed", "NotComparable", "BaseExecuted", "Executed" };

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
 // Normally 200. With more than 200 rows, if rows[199] and rows[200] share a non-null
 // ComparisonKey, the cap drops to 199 so that pair is not split across the cut. For example, with
 // 250 rows whose keys at 199 and 200 are both "k", 199 rows print; if the keys differ or
 // rows[199] has a null key, 200 print. With 200 or fewer rows the cap is 200 and Take keeps them
 // all.
 int pdfCount = rows != null && rows.Count > 200 && rows[199].ComparisonKey != null && rows[199].ComparisonKey == rows[200].ComparisonKey ? 199 : 200;

#line default
#line hidden
#nullable disable
            WriteLiteral("<section id=\"overviewMetricSources\" class=\"overview-metric-sources\" aria-labelledby=\"overviewMetricHeading\">\r\n    <h3 id=\"overviewMetricHeading\">");
#nullable restore
#line 8 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                              Write(l("MetricSources"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</h3>\r\n");
#nullable restore
#line 9 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
    // With null or empty rows, only the "NoMetricSources" message is written, in both modes, with
    // no filter and no table.
    if (rows == null || rows.Count == 0)
    {

#line default
#line hidden
#nullable disable
            WriteLiteral("        <p class=\"overview-muted mb-0\">");
#nullable restore
#line 11 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                                  Write(l("NoMetricSources"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n");
#nullable restore
#line 12 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
    }
    else
    {
        
#line default
#line hidden
#nullable disable
#nullable restore
#line 14 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
         // The filter controls exist only in browser mode; PDF output never contains the select.
         if (!pdf)
        {

#line default
#line hidden
#nullable disable
            WriteLiteral("            <div class=\"mb-3\" data-metric-controls hidden>\r\n                <label for=\"overviewMetricFilter\" class=\"form-label\">");
#nullable restore
#line 16 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                                                                     Write(l("MetricFilter"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</label>\r\n                <div class=\"zt-form-select-chevron-wrapper d-inline-block mw-100\">\r\n                    <select id=\"overviewMetricFilter\" class=\"form-select\"\r\n                            data-initial-metric=\"");
#nullable restore
#line 19 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                                          // The "metric" query value is HTML-encoded into
                                          // data-initial-metric. It is empty when the key is
                                          // absent, and several values come out joined with
                                          // commas.
                                          Write(Context.Request.Query["metric"]);

#line default
#line hidden
#nullable disable
            WriteLiteral("\">\r\n                        ");
            // Begins the "all" option. The lambda writes its label only when the content is
            // requested, either by a helper or by SetOutputContentAsync below.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "cc91d1fc1e30f1662562323dd1ed5c2290f85c0781c11a737b4479b4107fd22a9213", async() => {
#nullable restore
#line 22 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                                                                  Write(l("MetricAll"));

#line default
#line hidden
#nullable disable
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            // The empty string is both the helper's Value and the written attribute, so the "all"
            // option carries value "".
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper replaced the content, the label lambda is run here so it still appears
            // inside the option.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // End must follow each Begin; it pops back to the enclosing context before the next
            // option begins.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
#nullable restore
#line 23 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                         // Takes every row's Metrics plus the comparison names, removes duplicates
                         // with default string equality, and sorts by localized label in the
                         // current culture. BaseExpected and BaseExecuted are looked up as
                         // "MetricBaseExpected" and "MetricBaseExecuted", and all other keys by
                         // their own name. The label expression on the option below uses the same
                         // mapping, so the sort order follows the text that is shown.
                         foreach (var key in rows.SelectMany(row => row.Metrics).Concat(comparisonMetrics).Distinct().OrderBy(metric => l(metric == "BaseExpected" || metric == "BaseExecuted" ? "Metric" + metric : metric), StringComparer.CurrentCulture))
                        {
                            

#line default
#line hidden
#nullable disable
            WriteLiteral("                            ");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "cc91d1fc1e30f1662562323dd1ed5c2290f85c0781c11a737b4479b4107fd22a11036", async() => {
#nullable restore
#line 25 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                                          Write(l(key == "BaseExpected" || key == "BaseExecuted" ? "Metric" + key : key));

#line default
#line hidden
#nullable disable
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            BeginWriteTagHelperAttribute();
#nullable restore
#line 25 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                                                                                              // The option value is the raw key and not its label,
                                                                                              // so a selected filter value matches the Metrics
                                                                                              // names of the rows.
                                                                                              WriteLiteral(key);

#line default
#line hidden
#nullable disable
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = __tagHelperStringValueBuffer;
            // The same buffered string becomes both the helper's Value and the rendered value
            // attribute.
            __tagHelperExecutionContext.AddTagHelperAttribute("value", __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
#nullable restore
#line 26 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                        }

#line default
#line hidden
#nullable disable
            WriteLiteral("                    </select>\r\n                </div>\r\n                <p class=\"overview-muted overview-small mt-2 mb-0\" role=\"status\">");
#nullable restore
#line 29 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                                                                          Write(l("MetricRows"));

#line default
#line hidden
#nullable disable
            WriteLiteral(" <output id=\"overviewMetricRowCount\" for=\"overviewMetricFilter\">");
#nullable restore
#line 29 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                                                                                                                                                                  // The initial count is the full row total, before
                                                                                                                                                                  // any filtering.
                                                                                                                                                                  Write(rows.Count);

#line default
#line hidden
#nullable disable
            WriteLiteral("</output></p>\r\n            </div>\r\n");
#nullable restore
#line 31 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
        }
        else if (rows.Count > 200)
        {

#line default
#line hidden
#nullable disable
            // Reached only in PDF mode with more than 200 rows; it tells the reader that the
            // output is cut.
            WriteLiteral("            <p>");
#nullable restore
#line 33 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
          // The localized text is used as a format string, with {0} filled by pdfCount and {1} by
          // the total, for example 199 and 250 in the shared-key case above.
          Write(string.Format(l("MetricPdfLimit"), pdfCount, rows.Count));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n");
#nullable restore
#line 34 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
        }

#line default
#line hidden
#nullable disable
#nullable restore
#line 35 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
         // A separate if, so in PDF mode the limit notice above and the tables below are both
         // written.
         if (pdf)
        {
            // Chunk yields arrays of at most eight rows and the last one may be shorter: 200 rows
            // make 25 full groups, and 199 make 24 groups of eight plus one of seven.
            var chunks = rows.Take(pdfCount).Chunk(8);
            // Only the first group is written without the follow-on class.
            var first = true;
            foreach (var chunk in chunks)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral("                <div");
            BeginWriteAttribute("class", " class=\"", 2549, "\"", 2603, 1);
#nullable restore
#line 41 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
// A null value as the only part of the attribute leaves the whole class attribute off the first
// div; later groups get overview-metric-print-next.
WriteAttributeValue("", 2557, first ? null : "overview-metric-print-next", 2557, 46, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">\r\n                    ");
#nullable restore
#line 42 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
               // AsEnumerable types the tuple's first element as an enumerable rather than an
               // array, so this call and the browser call pass the same tuple type that the
               // partial expects as its model.
               Write(await Html.PartialAsync("~/Areas/Project/Views/ReleaseReview/_OverviewMetricTable.cshtml", (chunk.AsEnumerable(), true, Model.HistoricalCopy)));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                </div>\r\n");
#nullable restore
#line 44 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                // Set after the first group is written, so every later group receives the class.
                first = false;
            }
        }
        else
        {

#line default
#line hidden
#nullable disable
#nullable restore
#line 48 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
       // Browser mode applies no row cap: all rows go to the partial in one call with the PDF flag
       // false.
       Write(await Html.PartialAsync("~/Areas/Project/Views/ReleaseReview/_OverviewMetricTable.cshtml", (rows.AsEnumerable(), false, Model.HistoricalCopy)));

#line default
#line hidden
#nullable disable
#nullable restore
#line 48 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
                                                                                                    
        }

#line default
#line hidden
#nullable disable
#nullable restore
#line 49 "/Areas/Project/Views/ReleaseReview/_OverviewMetricSources.cshtml"
    }

#line default
#line hidden
#nullable disable
            // Closes the section in every branch, including the empty-rows case.
            WriteLiteral("</section>\r\n");
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Properties filled in by the view activator before rendering; of these, this view's body
        /// reads only Html, for the partial calls.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview.ReleaseOverviewViewModel> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
