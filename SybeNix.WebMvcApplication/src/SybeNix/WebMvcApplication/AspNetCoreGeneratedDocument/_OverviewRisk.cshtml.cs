/*
 * Renders the release-risk panel of a release overview as one HTML section. ExecuteAsync reads the
 * model's risk assessment and three ViewData entries. It maps the risk level to a band name that
 * drives both a CSS class and a localized status label. It then lists each assessment reason, and
 * links a reason when its code maps to a metric that one of the report's metric sources lists. The
 * "ReleaseOverviewPdf" flag suppresses both the reason links and the CI status link, and a missing
 * "ReleaseWorkspaceUser" entry adds a closing limits note.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ReleaseReview__OverviewRisk), @"mvc.1.0.view", @"/Areas/Project/Views/ReleaseReview/_OverviewRisk.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    #line default
    #line 1 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview;

    #line default
    #line 2 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    using SybeNix.WebMvcApplication.Localization;

    #line default
    #line 3 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    using RuntimeWebMain.AI.ReleaseRisk;

    #line default
    #line 4 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

    #line default
    #line 5 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"

    #line default
    #line 6 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    using System.Linq;

    #line default
    #line 11 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    using SybeNix.WebMvcApplication.Controllers;

    #line default
    #line 12 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"

    #line default
    #line 13 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.Controllers;

    #line default
    #line 14 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Home;

    #line default
    #line 15 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"

    #line default
    #line 16 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"

    #line default
    #line 17 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"

    #line default

    #line hidden
    // Pairs this type with SHA-256 hashes of its own view source and of the area's _ViewImports,
    // because the imports file also shapes how this view is built.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"317d5d9795061a26d4a8211c554d67d69143b5f6f07df51cfc91cda2ffcc365f", @"/Areas/Project/Views/ReleaseReview/_OverviewRisk.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/ReleaseReview/_OverviewRisk.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Areas_Project_Views_ReleaseReview__OverviewRisk : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview.ReleaseOverviewViewModel>
    #nullable disable
    {
        /// <summary>
        /// Context of the tag helper element currently being rendered. The scope manager's Begin
        /// call sets it, and its End call restores the outer context, so it is only meaningful
        /// between those two calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Receives the rendered asp-route-id attribute text before it is copied into the anchor
        /// tag helper's route values.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// The manager is created lazily, on first use, and bound to the page's start and end
        /// writing-scope methods, so a tag helper's child content is captured into its own buffer
        /// rather than the page output.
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
        /// Replaced with a fresh instance each time the CI status link is rendered, so it carries
        /// no values across renders.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper;
        /// <summary>
        /// Shared static attribute that sets asp-action to "CiStatus". No controller or area is
        /// given, so URL generation for the link uses the current request's ambient route values
        /// for those.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "CiStatus", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 1998
        /// <summary>
        /// Writes the panel top to bottom into the page output. WriteLiteral emits markup as is,
        /// while Write HTML-encodes the localized labels, reason texts and metric names it is
        /// given.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 20 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
  
    // May be null, and several later branches depend on that: the band becomes Unknown, and the
    // reason list and rule footer are replaced by an unavailable message.
    var assessment = Model.RiskAssessment;
    // The "is true" pattern makes a missing key, a null value or any non-bool value count as
    // false, so only an explicit true switches to the PDF layout.
    var pdfProjection = ViewData["ReleaseOverviewPdf"] is true;
    // In PDF mode sources is forced to null, and that alone stops every reason from becoming a
    // link. A null Report has the same effect.
    var sources = pdfProjection ? null : Model.Report?.MetricSources;
    // The "as" cast yields null for a missing or non-string entry, and a null value selects
    // in-page anchor links instead of links to the comparison page.
    var comparisonUrl = ViewData["ComparisonMetricSources"] as string;
    Func<string, string> Label = ReleaseOverviewLocalization.Get;
    // Both a null assessment and a null-free assessment with level Unknown end up in the Unknown
    // band.
    var band = assessment?.Level ?? ProjectReleaseRiskLevel.Unknown;
    // The band name is reused twice below. For example, High yields the class "overview-risk-high"
    // and the label key "RiskStatusHigh". Any enum value not listed here falls back to "Unknown".
    var bandName = band switch
    {
        ProjectReleaseRiskLevel.Clear => "Clear",
        ProjectReleaseRiskLevel.Elevated => "Elevated",
        ProjectReleaseRiskLevel.High => "High",
        _ => "Unknown",
    };

#line default
#line hidden
#nullable disable
            WriteLiteral("<section");
            // Builds the class attribute from two fixed parts and the lowercased band name, giving
            // "overview-risk overview-risk-elevated" for the Elevated band.
            BeginWriteAttribute("class", " class=\"", 774, "\"", 836, 3);
            WriteAttributeValue("", 782, "overview-risk", 782, 13, true);
            WriteAttributeValue(" ", 795, "overview-risk-", 796, 15, true);
#nullable restore
#line 32 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
WriteAttributeValue("", 810, bandName.ToLowerInvariant(), 810, 26, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The heading id must stay identical to the section's aria-labelledby value for the
            // section to keep its accessible name.
            WriteLiteral(" aria-labelledby=\"overviewRiskHeading\">\r\n    <h3 id=\"overviewRiskHeading\">");
#nullable restore
#line 33 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                            Write(Label("RiskTitle"));

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</h3>
    <p class=""overview-risk-status"">
        <svg class=""overview-risk-icon"" viewBox=""0 0 24 24"" aria-hidden=""true"" focusable=""false"" fill=""none"" stroke=""currentColor"" stroke-width=""2"">
            <circle cx=""12"" cy=""12"" r=""10"" />
");
#nullable restore
#line 37 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
            // Chooses one of three icon paths: one for Clear, one for Unknown, and one shared by
            // Elevated and High. The surrounding circle is always drawn.
            if (band == ProjectReleaseRiskLevel.Clear)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <path d=\"m7 12 3 3 7-7\" /> ");
#nullable restore
#line 38 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
            }
            else if (band == ProjectReleaseRiskLevel.Unknown)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <path d=\"M9 8a3 3 0 0 1 6 0c0 2-3 2-3 5M12 16v1\" /> ");
#nullable restore
#line 40 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
            }
            else
            {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <path d=\"M12 6v7M12 16v1\" /> ");
#nullable restore
#line 42 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
            }

#line default
#line hidden
#nullable disable
            WriteLiteral("        </svg>\r\n        <strong>");
#nullable restore
#line 44 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
           // The key is built by concatenation, so the localization must hold exactly four keys:
           // RiskStatusClear, RiskStatusElevated, RiskStatusHigh and RiskStatusUnknown.
           Write(Label("RiskStatus" + bandName));

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong>\r\n    </p>\r\n    <p>");
#nullable restore
#line 46 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
  Write(Label("RiskScope"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n");
#nullable restore
#line 47 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    // A null assessment shows only the unavailable message. The reason list, the rule version and
    // the capture time are all skipped.
    if (assessment is null)
    {

#line default
#line hidden
#nullable disable
            WriteLiteral("        <p>");
#nullable restore
#line 49 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
      Write(Label("RiskUnavailable"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n");
#nullable restore
#line 50 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    }
    else
    {

#line default
#line hidden
#nullable disable
            WriteLiteral("        <ol class=\"overview-risk-reasons\">\r\n");
#nullable restore
#line 53 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
             // Reasons are rendered in the order the assessment holds them. An empty collection
             // still writes an empty ordered list, followed by the footer.
             foreach (var reason in assessment.Reasons)
            {
                // Translates a reason code into the metric name that metric sources use; for
                // example, "Regressions" becomes "Regressed". Any code not listed maps to null and
                // is rendered as plain text.
                var metric = reason.Code switch
                {
                    "Failures" => "Failure",
                    "Regressions" => "Regressed",
                    "MissingTests" => "Missing",
                    "UntestedTests" => "Untested",
                    "MissingEvidence" => "MissingEvidence",
                    _ => null,
                };
                // The visible text comes from both the reason code and its count, so the same code
                // can read differently as its count changes.
                var text = ReleaseOverviewLocalization.RiskReason(reason.Code, reason.Count);

#line default
#line hidden
#nullable disable
            WriteLiteral("                <li>\r\n");
#nullable restore
#line 65 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                     // A link is made only when all three checks pass, and they run left to right:
                     // the code must map to a metric, sources must be present, and at least one
                     // source must list that metric. The lambda is evaluated only when the first
                     // two checks hold.
                     if (metric is not null && sources is not null && sources.Any(source => source.Metrics.Contains(metric)))
                    {
                        // A comparison URL sends the reader to that page, filtered by metric.
                        // Without one, the link jumps to the metric-sources block on the current
                        // page.
                        if (comparisonUrl is not null)
                        {

#line default
#line hidden
#nullable disable
            WriteLiteral("                            <a");
            BeginWriteAttribute("href", " href=\"", 2517, "\"", 2577, 1);
#nullable restore
#line 68 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
// The metric is appended with "&", so comparisonUrl is expected to already carry a query string.
// For example, "R?id=7" becomes "R?id=7&metric=Missing#overviewMetricSources". The dynamic value
// is HTML-encoded when it is written.
WriteAttributeValue("", 2524, $"{comparisonUrl}&metric={metric}#overviewMetricSources", 2524, 53, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">");
#nullable restore
#line 68 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                                                                         Write(text);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\r\n");
#nullable restore
#line 69 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                        }
                        else
                        {

#line default
#line hidden
#nullable disable
            // The data-release-metric attribute carries the mapped metric name next to the in-page
            // anchor.
            WriteLiteral("                            <a href=\"#overviewMetricSources\" data-release-metric=\"");
#nullable restore
#line 71 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                                                                       Write(metric);

#line default
#line hidden
#nullable disable
            WriteLiteral("\">");
#nullable restore
#line 71 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                                                   Write(text);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\r\n");
#nullable restore
#line 72 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                        }
                    }
                    else
                    {

#line default
#line hidden
#nullable disable
#nullable restore
#line 75 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                   // This is the fallback for unmapped codes, for PDF mode, and for metrics that
                   // no source lists.
                   Write(text);

#line default
#line hidden
#nullable disable
#nullable restore
#line 76 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                    }

#line default
#line hidden
#nullable disable
            WriteLiteral("                </li>\r\n");
#nullable restore
#line 78 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
            }

#line default
#line hidden
#nullable disable
            WriteLiteral("        </ol>\r\n        <p class=\"overview-muted overview-small\">");
#nullable restore
#line 80 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                            // Footer for a present assessment. CapturedUtc is
                                            // formatted with "g", the current culture's short date
                                            // and short time.
                                            Write(Label("RiskRuleVersion"));

#line default
#line hidden
#nullable disable
            WriteLiteral(": ");
#nullable restore
#line 80 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                                                            Write(assessment.RuleVersion);

#line default
#line hidden
#nullable disable
            WriteLiteral(" · ");
#nullable restore
#line 80 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                                                                                                 Write(Label("Captured"));

#line default
#line hidden
#nullable disable
            WriteLiteral(": ");
#nullable restore
#line 80 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                                                                                                                 Write(assessment.CapturedUtc.ToString("g"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n");
#nullable restore
#line 81 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    }

#line default
#line hidden
#nullable disable
#nullable restore
#line 83 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
     // The "{ } snapshotId" pattern both tests SnapshotId for null and binds its value. In PDF
     // mode the CI status link is left out.
     if (Model.SnapshotId is { } snapshotId && !pdfProjection)
    {

#line default
#line hidden
#nullable disable
            WriteLiteral("        <p class=\"mb-2\">");
#nullable restore
#line 85 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                    // Opens a tag-helper scope for an anchor element. The lambda writes the
                    // localized link text as child content, and runs only if that content is
                    // requested.
                    __tagHelperExecutionContext = __tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "317d5d9795061a26d4a8211c554d67d69143b5f6f07df51cfc91cda2ffcc365f16667", async() => {
#nullable restore
#line 85 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                             Write(Label("CiStatusTitle"));

#line default
#line hidden
#nullable disable
                }
                );
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                // Any asp-route-* attribute needs the RouteValues dictionary; if it were null,
                // rendering stops with InvalidOperationException rather than dropping the id.
                if (__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues == null)
                {
                    throw new InvalidOperationException(InvalidTagHelperIndexerAssignment("asp-route-id", "Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper", "RouteValues"));
                }
                BeginWriteTagHelperAttribute();
#nullable restore
#line 85 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
#nullable disable
                // The snapshot id is written into the attribute buffer, not the page, and becomes
                // the "id" route value just below.
                WriteLiteral(snapshotId);
#nullable restore
#line 85 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                               __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["id"] = __tagHelperStringValueBuffer;
                __tagHelperExecutionContext.AddTagHelperAttribute("asp-route-id", __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["id"], global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                // Running the tag helper produces the href from the "CiStatus" action and the id
                // route value.
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                // The child content is rendered only if the tag helper left the output content
                // untouched, so the link text is kept.
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // Ends the scope and restores the outer context. Begin and End must stay paired.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("</p>\r\n");
#nullable restore
#line 86 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
    }

#line default
#line hidden
#nullable disable
#nullable restore
#line 89 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
     // The limits note appears whenever the "ReleaseWorkspaceUser" entry is missing or null, in
     // PDF and HTML modes alike.
     if (ViewData["ReleaseWorkspaceUser"] is null)
    {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <p class=\"overview-muted overview-small overview-risk-limits\">");
#nullable restore
#line 90 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                                                         Write(Label("RiskLimits"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</p> ");
#nullable restore
#line 90 "F:\Data\SybeNix\Main\Web\MvcApplication\Areas\Project\Views\ReleaseReview\_OverviewRisk.cshtml"
                                                                                  }

#line default
#line hidden
#nullable disable
            // Closes the section that the band class opened, on every path through the method.
            WriteLiteral("</section>\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The injected helper properties are filled by the view activator before ExecuteAsync
        /// runs, and have private setters so the page cannot replace them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.ReleaseReview.ReleaseOverviewViewModel> Html { get; private set; }
        /// <summary>
        /// One runner per page instance runs every tag helper on this page, here only the CI status
        /// anchor.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
    }
}
#pragma warning restore 1591
