/*
 * Renders the project-area page where a user picks results of one test run, fills in feedback
 * details, previews the result and exports it. ExecuteAsync writes the page top to bottom into a
 * wrapper div: a stylesheet link, breadcrumb, heading, back link, an optional warning and an
 * optional run-operation picker. When Model.Selection is set, it renders a POST form that posts to
 * Preview. When Model.Preview is also set, the form gains a preview section and two export buttons
 * that post the same fields to Export. Every input is refilled from Model.Request, so the user's
 * entries and hidden identifiers carry over each round trip.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ResultFeedback_Index), @"mvc.1.0.view", @"/Areas/Project/Views/ResultFeedback/Index.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.ModelBinding;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.Extensions.Localization;
    using BugTrackerApi;
    using RuntimeWebMain.Services;
    using SybeNix.WebMvcApplication;
    using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestRuns;
    using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.ResultFeedback;
    using SybeNix.WebMvcApplication.Localization;
    using SybeNix.WebMvcApplication.Code.Http;
    #line default
    #line hidden
#nullable restore
    #line 1 "/Areas/Project/Views/_ViewImports.cshtml"
    using System.Security.Claims;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 2 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
    #line 3 "/Areas/Project/Views/_ViewImports.cshtml"
    using DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 4 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
    #line 5 "/Areas/Project/Views/_ViewImports.cshtml"
    using Microsoft.AspNetCore.Http.Extensions;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 6 "/Areas/Project/Views/_ViewImports.cshtml"
    using DevExtreme.AspNet.Data;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 7 "/Areas/Project/Views/_ViewImports.cshtml"
    using DevExtreme.AspNet.Mvc;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 8 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
    #line 9 "/Areas/Project/Views/_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authentication;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 10 "/Areas/Project/Views/_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authentication.Cookies;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 11 "/Areas/Project/Views/_ViewImports.cshtml"
    using Microsoft.AspNetCore.Http.Extensions;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 12 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
    #line 13 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
    #line 14 "/Areas/Project/Views/_ViewImports.cshtml"
    using System.Net.Http;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 15 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
    #line 16 "/Areas/Project/Views/_ViewImports.cshtml"
    using System.Threading.Tasks;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 17 "/Areas/Project/Views/_ViewImports.cshtml"
    using Microsoft.AspNetCore.Authorization;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 18 "/Areas/Project/Views/_ViewImports.cshtml"
    using Ralvenor.VoyagerLibrary.Core.Logging;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 1 "/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml"
using Microsoft.AspNetCore.Html;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 4 "/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml"
using DevExpress.XtraReports;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 5 "/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml"
using DevExpress.XtraPrinting;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 6 "/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
    #line 7 "/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
    #line 13 "/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
    #line 21 "/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
    #line 22 "/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Code;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 23 "/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.Code;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 157 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.ResultFeedback;

#line default
#line hidden
#nullable disable
#nullable restore
    #line 158 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
using SybeNix.WebMvcApplication.Code.Http;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// Ties this page class to SHA-256 checksums of the view and of both import files whose using
    /// directives it pulls in.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"de0fc8d5d86880decec4ae6d95fc0ee5dfaec446404d7c5b66006e9ee8564961", @"/Areas/Project/Views/ResultFeedback/Index.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"2aff792f43ca090039adf525d914aff034eafca474622bb907483c9dabaa03f2", @"/Areas/Project/Views/ResultFeedback/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/ResultFeedback/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Project_Views_ResultFeedback_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.ResultFeedback.ResultFeedbackViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Builds the response in document order, so the written HTML matches the view's markup
        /// order exactly. It awaits partial views and the tag-helper runs, which is why it is
        /// async. Control branches on three model values: Error, Selection and Preview. It also
        /// branches on one ViewData entry, RunOperationSelection. Each branch either writes its
        /// markup or skips it entirely. No branch ends the page early, so the closing wrapper div
        /// is always written.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
 // l is a short alias for ResultFeedbackLocalization.Get and is used for nearly every label below.
 // Title is stored in ViewData so the breadcrumb can read it back later. request is captured once
 // from Model.Request and is dereferenced later without a null check. The controller must
 // therefore supply a non-null Request whenever Selection is set, since the back link and the form
 // read from it then.
 Func<string, string> l = ResultFeedbackLocalization.Get; ViewData["Title"] = l("Title"); ViewData["WantFluidContainer"] = true; var request = Model.Request; 
#line default
#line hidden
#nullable disable
            // Opens a tag-helper scope for the self-closing stylesheet link. Its child-content
            // delegate is empty because a link element has no body.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("link", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "de0fc8d5d86880decec4ae6d95fc0ee5dfaec446404d7c5b66006e9ee85649617560", async() => {
            }
            );
            // UrlResolutionTagHelper turns the leading "~/" in the href into a path relative to
            // the application's base path.
            __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.UrlResolutionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper);
            // LinkTagHelper is registered after the URL resolver in the same context, and both run
            // against this one link element.
            __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.LinkTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper);
            // rel="stylesheet" is passed through as a plain HTML attribute, not as a tag-helper
            // property, so it is copied to the output unchanged.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // The href comes from the shared static attribute for the page's stylesheet, cast from
            // its stored object value.
            __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper.Href = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            // AppendVersion makes LinkTagHelper add a file-version query string to the href. A
            // changed stylesheet then gets a new URL, so browsers do not keep serving a cached
            // copy.
            __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper.AppendVersion = true;
            __tagHelperExecutionContext.AddTagHelperAttribute("asp-append-version", __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper.AppendVersion, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            // Runs every tag helper added to the current context, in the order they were added.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper replaced the element's content, the child content is rendered into the
            // output. For this link that child content is empty.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished link element. End then closes the scope and hands back the
            // enclosing context, which must happen before the next Begin opens the form's scope.
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Opens the result-feedback wrapper. Every branch below writes inside it, and the
            // wrapper is closed at the end of ExecuteAsync.
            WriteLiteral("\r\n<div class=\"result-feedback\">\r\n    ");
#nullable restore
#line 18 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
// The breadcrumb reads Title and PerformedTestsTitle back from ViewData. A missing entry casts to
// null, but a non-string value there would throw InvalidCastException. Its link points to the
// PerformedTests Index action in the Project area.
Write(await Html.PartialAsync("_ProjectPageBreadcrumb", new ProjectPageBreadcrumb(null, (string)ViewData["Title"], (string)ViewData["PerformedTestsTitle"], Url.Action("Index", "PerformedTests", new { Area = "Project" }))));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n    ");
#nullable restore
#line 19 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
// The heading partial receives a two-string tuple: the localized title and lead text.
Write(await Html.PartialAsync("_ProjectPageHeading", (l("Title"), l("Lead"))));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n    <div class=\"d-flex flex-wrap gap-2 mb-4\">\r\n        <a class=\"btn btn-outline-secondary\"");
            // Starts the back link's href attribute. Its single value is chosen in the next
            // statement.
            BeginWriteAttribute("href", " href=\"", 731, "\"", 871, 1);
#nullable restore
#line 23 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
// Without a selection, the back link goes to the performed-tests list. With one, it goes to that
// run's details page. For example, TestRunId 42 yields "~/project/TestRun/details/42", which
// Url.Content resolves against the application's base path.
WriteAttributeValue("", 738, Model.Selection is null ? Url.Content("~/project/performed-tests") : Url.Content("~/project/TestRun/details/" + request.TestRunId), 738, 133, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("><i class=\"bi bi-arrow-left\" aria-hidden=\"true\"></i> ");
#nullable restore
#line 23 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                                                                                                                                                                                         // The back button's label comes from the shared
                                                                                                                                                                                                                                                                                         // WebResources strings rather than the page-specific
                                                                                                                                                                                                                                                                                         // localizer.
                                                                                                                                                                                                                                                                                         Write(WebResources.ButtonBack);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\r\n    </div>\r\n");
#nullable restore
#line 25 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
     // The warning box appears only when the model carries an Error. Write HTML-encodes that text,
     // so markup inside it is shown literally.
     if (Model.Error is not null) { 
#line default
#line hidden
#nullable disable
            WriteLiteral(" <div class=\"alert alert-warning\" role=\"alert\">");
#nullable restore
#line 25 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                       Write(Model.Error);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div> ");
#nullable restore
#line 25 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                     }

#line default
#line hidden
#nullable disable
#nullable restore
#line 26 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
     // The operation picker is rendered only when the ViewData entry exists and is an
     // IReadOnlyList of SelectListItem. A missing entry or one of another type skips the partial
     // silently.
     if (ViewData["RunOperationSelection"] is IReadOnlyList<SelectListItem> options) { 
#line default
#line hidden
#nullable disable
#nullable restore
#line 26 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                              // Hands the matched list straight to the _RunOperationSelection
                              // partial as its model.
                              Write(await Html.PartialAsync("_RunOperationSelection", options));

#line default
#line hidden
#nullable disable
#nullable restore
#line 26 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                                      }

#line default
#line hidden
#nullable disable
#nullable restore
#line 27 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
     // Everything from here to the form's end depends on a selection. Without one, the page shows
     // only the header parts, the back link and any warning or picker.
     if (Model.Selection is not null) { 
#line default
#line hidden
#nullable disable
            WriteLiteral("        ");
            // Opens the form's tag-helper scope. The delegate holds the whole form body and writes
            // into the buffered scope, so the form tag helpers below can wrap it.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "de0fc8d5d86880decec4ae6d95fc0ee5dfaec446404d7c5b66006e9ee856496113195", async() => {
                WriteLiteral("\r\n            ");
#nullable restore
#line 29 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
       // Emits the antiforgery hidden field inside the form, so each Preview and Export post sends
       // the token along with its fields.
       Write(Html.AntiForgeryToken());

#line default
#line hidden
#nullable disable
                // TestRunId travels as a hidden field, so each post names the same run that the
                // current page shows.
                WriteLiteral("\r\n            <input type=\"hidden\" name=\"TestRunId\"");
                BeginWriteAttribute("value", " value=\"", 1534, "\"", 1560, 1);
#nullable restore
#line 30 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
WriteAttributeValue("", 1542, request.TestRunId, 1542, 18, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // ExpectedFingerprint is written back exactly as it arrived in Request. The server
                // therefore receives the same value on every Preview or Export post.
                WriteLiteral(" />\r\n            <input type=\"hidden\" name=\"ExpectedFingerprint\"");
                BeginWriteAttribute("value", " value=\"", 1625, "\"", 1661, 1);
#nullable restore
#line 31 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
WriteAttributeValue("", 1633, request.ExpectedFingerprint, 1633, 28, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" />\r\n            <section class=\"feedback-section mb-4\" aria-labelledby=\"feedbackSelectionHeading\">\r\n                <h2 id=\"feedbackSelectionHeading\" class=\"h5 mb-3\">");
#nullable restore
#line 33 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                            // Section headings and hints all come from the
                                                            // localizer. A missing key shows whatever
                                                            // ResultFeedbackLocalization.Get returns for it.
                                                            Write(l("Select"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</h2>\r\n                <p class=\"mb-1\">");
#nullable restore
#line 34 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                          // The run title is HTML-encoded by Write, like every other model value
                          // on the page.
                          Write(Model.Selection.TestRunTitle);

#line default
#line hidden
#nullable disable
                WriteLiteral("</p>\r\n                <p class=\"text-body-secondary\">");
#nullable restore
#line 35 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                          Write(l("SelectHint"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</p>\r\n");
#nullable restore
#line 36 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                 // With zero results, a localized empty message replaces the table. The details
                 // section and Preview button still render, so the form can be posted with no
                 // result selected.
                 if (Model.Selection.Results.Count == 0) { 
#line default
#line hidden
#nullable disable
                WriteLiteral(" <p>");
#nullable restore
#line 36 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                             Write(l("Empty"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</p> ");
#nullable restore
#line 36 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                            } else { 
#line default
#line hidden
#nullable disable
                // Starts the results table. The column headings written next are repeated on each
                // cell as data-label values.
                WriteLiteral(@"                    <div class=""table-responsive feedback-results"">
                        <table class=""table align-middle mb-0"">
                            <thead><tr><th scope=""col"">");
#nullable restore
#line 39 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                              Write(l("TestCase"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</th><th scope=\"col\">");
#nullable restore
#line 39 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                     Write(l("Variant"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</th><th scope=\"col\">");
#nullable restore
#line 39 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                                 Write(l("Result"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</th><th scope=\"col\">");
#nullable restore
#line 39 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                                                               Write(l("FinishedUtc"));

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</th></tr></thead>
                            <tbody>
");
#nullable restore
#line 41 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                 // One table row is written for each result. Their order is the
                                 // order of Model.Selection.Results.
                                 foreach (var row in Model.Selection.Results) { 
#line default
#line hidden
#nullable disable
                // Every checkbox shares the name ResultItemIds, so model binding gathers all
                // checked values into one collection. Unchecked boxes are not posted at all.
                WriteLiteral(@"                                <tr><td><div class=""form-check"">
                                    <input class=""form-check-input"" type=""checkbox""");
                // The id is "feedbackResult" followed by the item id. For example, item 17 gives
                // "feedbackResult17". The label's for attribute repeats this, so clicking the
                // label toggles the box, and ids stay unique only while ResultItemIds are unique.
                BeginWriteAttribute("id", " id=\"", 2726, "\"", 2764, 2);
                WriteAttributeValue("", 2731, "feedbackResult", 2731, 14, true);
#nullable restore
#line 43 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
WriteAttributeValue("", 2745, row.ResultItemId, 2745, 19, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" name=\"ResultItemIds\"");
                BeginWriteAttribute("value", " value=\"", 2786, "\"", 2811, 1);
#nullable restore
#line 43 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
// The checkbox value is the result item id, and that id is what the server receives for each
// checked row.
WriteAttributeValue("", 2794, row.ResultItemId, 2794, 17, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // Because the only value is a bool, Razor omits the checked attribute entirely
                // when it is false and writes checked="checked" when it is true. Earlier choices
                // stay ticked after a post, provided request.ResultItemIds is non-null.
                BeginWriteAttribute("checked", " checked=\"", 2812, "\"", 2873, 1);
#nullable restore
#line 43 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
WriteAttributeValue("", 2822, request.ResultItemIds.Contains(row.ResultItemId), 2822, 51, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" />\r\n                                    <label class=\"form-check-label\"");
                BeginWriteAttribute("for", " for=\"", 2946, "\"", 2985, 2);
                WriteAttributeValue("", 2952, "feedbackResult", 2952, 14, true);
#nullable restore
#line 44 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
WriteAttributeValue("", 2966, row.ResultItemId, 2966, 19, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(">");
#nullable restore
#line 45 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                   Write(row.TestCase);

#line default
#line hidden
#nullable disable
                WriteLiteral(" ");
#nullable restore
#line 45 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                  // Quick results get an extra localized marker after
                                                                                                  // the test-case name inside the label.
                                                                                                  if (row.IsQuick) { 
#line default
#line hidden
#nullable disable
                WriteLiteral(" <span class=\"text-body-secondary\">· ");
#nullable restore
#line 45 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                                                 Write(l("Quick"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span> ");
#nullable restore
#line 45 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                                                                             } 
#line default
#line hidden
#nullable disable
                // Each cell repeats its column heading in data-label. A stylesheet can then show
                // the heading next to the value when the table is not laid out as columns.
                WriteLiteral("</label>\r\n                                </div></td><td data-label=\"");
#nullable restore
#line 46 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                               Write(l("Variant"));

#line default
#line hidden
#nullable disable
                WriteLiteral("\">");
#nullable restore
#line 46 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                               Write(row.Variant);

#line default
#line hidden
#nullable disable
                WriteLiteral("</td><td data-label=\"");
#nullable restore
#line 46 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                             Write(l("Result"));

#line default
#line hidden
#nullable disable
                WriteLiteral("\">");
#nullable restore
#line 46 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                 Write(row.Result);

#line default
#line hidden
#nullable disable
                WriteLiteral("</td><td data-label=\"");
#nullable restore
#line 46 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                 Write(l("FinishedUtc"));

#line default
#line hidden
#nullable disable
                WriteLiteral("\" class=\"text-nowrap\">");
#nullable restore
#line 46 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                        // "g" formats FinishedUtc as the current culture's
                                                                                                        // short date and time. A null time shows an em dash
                                                                                                        // so the cell is never blank.
                                                                                                        Write(row.FinishedUtc?.ToString("g") ?? "—");

#line default
#line hidden
#nullable disable
                WriteLiteral("</td></tr>\r\n");
#nullable restore
#line 47 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                } 
#line default
#line hidden
#nullable disable
                // Closes the table markup opened in the non-empty branch.
                WriteLiteral("                            </tbody>\r\n                        </table>\r\n                    </div>\r\n");
#nullable restore
#line 51 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                } 
#line default
#line hidden
#nullable disable
                WriteLiteral("            </section>\r\n            <section class=\"feedback-section mb-4\" aria-labelledby=\"feedbackDetailsHeading\">\r\n                <h2 id=\"feedbackDetailsHeading\" class=\"h5 mb-3\">");
#nullable restore
#line 53 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                             Write(l("Details"));

#line default
#line hidden
#nullable disable
                // Opens the details section. Each field's label is tied to its input by id.
                WriteLiteral("</h2>\r\n                <div class=\"row g-3\">\r\n                    <div class=\"col-md-6\"><label class=\"form-label\" for=\"feedbackRecipient\">");
#nullable restore
#line 55 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                           Write(l("Recipient"));

#line default
#line hidden
#nullable disable
                // The recipient field is refilled from Request. Its maxlength of 1000 is enforced
                // only by the browser.
                WriteLiteral("</label><input id=\"feedbackRecipient\" class=\"form-control\" name=\"Recipient\"");
                BeginWriteAttribute("value", " value=\"", 3904, "\"", 3930, 1);
#nullable restore
#line 55 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
WriteAttributeValue("", 3912, request.Recipient, 3912, 18, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The external-reference field follows the same pattern as the recipient, with its
                // own 1000-character browser limit.
                WriteLiteral(" maxlength=\"1000\" autocomplete=\"off\" /></div>\r\n                    <div class=\"col-md-6\"><label class=\"form-label\" for=\"feedbackReference\">");
#nullable restore
#line 56 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                            Write(l("ExternalReference"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</label><input id=\"feedbackReference\" class=\"form-control\" name=\"ExternalReference\"");
                BeginWriteAttribute("value", " value=\"", 4176, "\"", 4210, 1);
#nullable restore
#line 56 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
WriteAttributeValue("", 4184, request.ExternalReference, 4184, 26, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The subject input allows 300 characters in the browser.
                WriteLiteral(" maxlength=\"1000\" /></div>\r\n                    <div class=\"col-12\"><label class=\"form-label\" for=\"feedbackSubject\">");
#nullable restore
#line 57 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                      Write(l("Subject"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</label><input id=\"feedbackSubject\" class=\"form-control\" name=\"Subject\"");
                BeginWriteAttribute("value", " value=\"", 4411, "\"", 4435, 1);
#nullable restore
#line 57 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
WriteAttributeValue("", 4419, request.Subject, 4419, 16, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" maxlength=\"300\" /></div>\r\n                    <div class=\"col-12\"><label class=\"form-label\" for=\"feedbackMessage\">");
#nullable restore
#line 58 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                      Write(l("Message"));

#line default
#line hidden
#nullable disable
                // The message is written as the textarea's encoded body, not as a value attribute.
                // Text with angle brackets or quotes is refilled without breaking the markup.
                WriteLiteral("</label><textarea id=\"feedbackMessage\" class=\"form-control\" name=\"Message\" rows=\"4\" maxlength=\"20000\">");
#nullable restore
#line 58 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                                                                        Write(request.Message);

#line default
#line hidden
#nullable disable
                // The checkbox posts "true" only when ticked. When unticked, nothing is sent, so a
                // bool IncludeResultText binds to its default false.
                WriteLiteral("</textarea></div>\r\n                </div>\r\n                <div class=\"form-check mt-3\"><input class=\"form-check-input\" type=\"checkbox\" id=\"feedbackIncludeText\" name=\"IncludeResultText\" value=\"true\"");
                // Same conditional checked rule as the result boxes: false omits the attribute,
                // true marks the box checked.
                BeginWriteAttribute("checked", " checked=\"", 4880, "\"", 4916, 1);
#nullable restore
#line 59 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
WriteAttributeValue("", 4890, request.IncludeResultText, 4890, 26, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(" /><label class=\"form-check-label\" for=\"feedbackIncludeText\">");
#nullable restore
#line 59 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                                                                                                                                                                  Write(l("IncludeResultText"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</label></div>\r\n                <p class=\"text-body-secondary mt-2\">");
#nullable restore
#line 60 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                              // The privacy hint sits between the options and the
                                              // Preview button.
                                              Write(l("PrivacyHint"));

#line default
#line hidden
#nullable disable
                // The Preview button has no formaction, so it posts to the form's own action, the
                // Preview endpoint.
                WriteLiteral("</p>\r\n                <button type=\"submit\" class=\"btn btn-primary\"><i class=\"bi bi-eye\" aria-hidden=\"true\"></i> ");
#nullable restore
#line 61 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                         Write(l("Preview"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</button>\r\n            </section>\r\n");
#nullable restore
#line 63 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                 // The property pattern matches only a non-null Preview and binds it to preview
                 // for the rest of the section.
                 if (Model.Preview is { } preview) { 
#line default
#line hidden
#nullable disable
                WriteLiteral("                <section class=\"feedback-section mb-4\" aria-labelledby=\"feedbackPreviewHeading\">\r\n                    <h2 id=\"feedbackPreviewHeading\" class=\"h5 mb-3\">");
#nullable restore
#line 65 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                 Write(l("PreviewTitle"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</h2>\r\n                    <p class=\"text-body-secondary\">");
#nullable restore
#line 66 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                              Write(l("PreviewHint"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</p>\r\n                    <dl class=\"row mb-3\">\r\n                        <dt class=\"col-sm-3\">");
#nullable restore
#line 68 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                         Write(l("Recipient"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</dt><dd class=\"col-sm-9\">");
#nullable restore
#line 68 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                    // The preview shows the values it holds, not the raw
                                                                    // inputs above, so both can be compared on screen.
                                                                    Write(preview.Recipient);

#line default
#line hidden
#nullable disable
                WriteLiteral("</dd>\r\n                        <dt class=\"col-sm-3\">");
#nullable restore
#line 69 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                         Write(l("Subject"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</dt><dd class=\"col-sm-9\">");
#nullable restore
#line 69 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                   Write(preview.Subject);

#line default
#line hidden
#nullable disable
                WriteLiteral("</dd>\r\n                        <dt class=\"col-sm-3\">");
#nullable restore
#line 70 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                         Write(l("ExternalReference"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</dt><dd class=\"col-sm-9\">");
#nullable restore
#line 70 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                             Write(preview.ExternalReference);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"</dd>
                    </dl>
                    <div class=""feedback-text mb-3"">");
#nullable restore
#line 72 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                              // The message is encoded into a div. Line breaks are
                                              // shown only if the stylesheet for feedback-text
                                              // preserves whitespace.
                                              Write(preview.Message);

#line default
#line hidden
#nullable disable
                WriteLiteral("</div>\r\n                    <p class=\"fw-semibold\">");
#nullable restore
#line 73 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                      // The localized SelectionCount text is used as a composite
                                      // format string with the result count as argument {0}. For
                                      // example, a pattern "{0} selected" with 3 results gives "3
                                      // selected". A pattern that refers to {1} or higher throws
                                      // FormatException.
                                      Write(string.Format(l("SelectionCount"), preview.Results.Count));

#line default
#line hidden
#nullable disable
                WriteLiteral("</p>\r\n");
#nullable restore
#line 74 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                     // Lists each result in the preview's own collection, which may differ from
                     // the rows ticked in the table.
                     foreach (var row in preview.Results) { 
#line default
#line hidden
#nullable disable
                WriteLiteral(@"                        <article class=""feedback-result mb-3"">
                            <h3 class=""h6 mb-2"">");
#nullable restore
#line 76 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                         Write(row.TestCase);

#line default
#line hidden
#nullable disable
                WriteLiteral("</h3>\r\n                            <p class=\"mb-2\">");
#nullable restore
#line 77 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                       Write(row.Variant);

#line default
#line hidden
#nullable disable
                WriteLiteral(" <span class=\"text-body-secondary\">·</span> ");
#nullable restore
#line 77 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                            Write(row.Result);

#line default
#line hidden
#nullable disable
                WriteLiteral("</p>\r\n");
#nullable restore
#line 78 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                             // Whether full result text is shown depends on
                             // request.IncludeResultText, not on a value inside preview.
                             if (request.IncludeResultText) { 
#line default
#line hidden
#nullable disable
                WriteLiteral(" <div class=\"feedback-text\">");
#nullable restore
#line 78 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                         Write(row.ResultText);

#line default
#line hidden
#nullable disable
                WriteLiteral("</div> ");
#nullable restore
#line 78 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                           } 
#line default
#line hidden
#nullable disable
                WriteLiteral("                            <p class=\"text-body-secondary small mb-0 mt-2\">");
#nullable restore
#line 79 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                       Write(l("FinishedUtc"));

#line default
#line hidden
#nullable disable
                WriteLiteral(": ");
#nullable restore
#line 79 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                       // A null FinishedUtc writes nothing after the colon
                                                                                       // here, unlike the table, which shows an em dash.
                                                                                       Write(row.FinishedUtc?.ToString("g"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</p>\r\n                        </article>\r\n");
#nullable restore
#line 81 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                } 
#line default
#line hidden
#nullable disable
                // Both export buttons submit this same form. Their formaction replaces the Preview
                // action, and name="format" posts "html" or "xlsx" alongside every other field,
                // the hidden ones included.
                WriteLiteral("                    <div class=\"d-flex flex-wrap gap-2 mt-3\">\r\n                        <button type=\"submit\" class=\"btn btn-primary\" name=\"format\" value=\"html\"");
                BeginWriteAttribute("formaction", " formaction=\"", 6967, "\"", 7079, 1);
#nullable restore
#line 83 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
// The export URL uses the Export action with route values built from the injected
// FeedbackSettings, just as the form's Preview action does.
WriteAttributeValue("", 6980, Url.Action("Export", "ResultFeedback", SybeNix.WebMvcApplication.Code.Http.ExploratoryTestingNavigation.RouteValues(FeedbackSettings, null)), 6980, 99, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral("><i class=\"bi bi-file-earmark-text\" aria-hidden=\"true\"></i>");
#nullable restore
#line 83 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                                                                                                                                                      Write(l("Html"));

#line default
#line hidden
#nullable disable
                // The spreadsheet button targets the same Export URL and differs only in the
                // format value it submits.
                WriteLiteral("</button>\r\n                        <button type=\"submit\" class=\"btn btn-outline-secondary\" name=\"format\" value=\"xlsx\"");
                BeginWriteAttribute("formaction", " formaction=\"", 7266, "\"", 7378, 1);
#nullable restore
#line 84 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
WriteAttributeValue("", 7279, Url.Action("Export", "ResultFeedback", SybeNix.WebMvcApplication.Code.Http.ExploratoryTestingNavigation.RouteValues(FeedbackSettings, null)), 7279, 99, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral("><i class=\"bi bi-file-earmark-spreadsheet\" aria-hidden=\"true\"></i>");
#nullable restore
#line 84 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                                                                                                                                                                                                                                                                       Write(l("Xlsx"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</button>\r\n                    </div>\r\n                    <p class=\"text-body-secondary mt-3 mb-0\">");
#nullable restore
#line 86 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                                                        // The closing notice is a localized string shown
                                                        // under the export buttons.
                                                        Write(l("NoSend"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</p>\r\n                </section>\r\n");
#nullable restore
#line 88 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
                }

#line default
#line hidden
#nullable disable
                WriteLiteral("        ");
            }
            );
            // FormTagHelper renders the form element. RenderAtEndOfFormTagHelper writes any
            // content queued for the end of the form before the closing tag.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The method is fixed to post, which the ResultItemIds collection and antiforgery
            // field rely on to reach the server in the request body.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_2.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_2);
            // Begins building the action attribute from one dynamic value. That value is an
            // explicit URL, so FormTagHelper keeps it rather than computing one from routing
            // attributes.
            BeginAddHtmlAttributeValues(__tagHelperExecutionContext, "action", 1, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
#nullable restore
#line 27 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
// The action is the Preview endpoint, with route values from
// ExploratoryTestingNavigation.RouteValues for the injected settings and a null second argument.
AddHtmlAttributeValue("", 1343, Url.Action("Preview", "ResultFeedback", SybeNix.WebMvcApplication.Code.Http.ExploratoryTestingNavigation.RouteValues(FeedbackSettings, null)), 1343, 100, false);

#line default
#line hidden
#nullable disable
            EndAddHtmlAttributeValues(__tagHelperExecutionContext);
            // Runs both form helpers on the buffered body. Then, as with the link, it writes the
            // element and closes the scope.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
#nullable restore
#line 89 "/Areas/Project/Views/ResultFeedback/Index.cshtml"
        }

#line default
#line hidden
#nullable disable
            // Closes the wrapper div. This runs on every path, whether or not a selection was
            // shown.
            WriteLiteral("</div>\r\n");
        }
        #pragma warning restore 1998
#nullable restore
        /// <summary>
        /// Injected settings, used only to build the route values for the Preview and Export URLs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public RuntimeWebMain.Services.IAppSettings FeedbackSettings { get; private set; } = default!;
#nullable disable
#nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; } = default!;
#nullable disable
#nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
#nullable disable
#nullable restore
        /// <summary>
        /// URL helper behind the back link, the breadcrumb link and the form and button actions.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
#nullable disable
#nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
#nullable disable
#nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
#nullable disable
#nullable restore
        /// <summary>
        /// HTML helper typed to ResultFeedbackViewModel. It renders the partials and the
        /// antiforgery field.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute] public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.ResultFeedback.ResultFeedbackViewModel> Html { get; private set; } = default!;
#nullable disable
        /// <summary>
        /// One runner instance serves both tag-helper elements on the page, the link and the form.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #nullable restore
        #line hidden
        #nullable disable
        /// <summary>
        /// Holds the context for the element currently being processed. Begin and End reassign it,
        /// so it must not be read after the element's scope has ended.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #nullable restore
        #line hidden
        #nullable disable
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Backing field for the lazily created scope manager, which stays null until first use.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first access and then reused. It is bound to the page's Start and End
        /// writing-scope methods, so child content renders into a buffer instead of straight to the
        /// response.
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
        /// The helper fields are filled by CreateTagHelper just before each use and hold only the
        /// instance for the element currently being rendered.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.UrlResolutionTagHelper __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.LinkTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        /// <summary>
        /// Static, so every render of this page shares these three attribute objects rather than
        /// allocating new ones. The rel value is an HtmlString, so it is written without encoding.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("rel", new global::Microsoft.AspNetCore.Html.HtmlString("stylesheet"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The stylesheet path starts with "~/", which the URL resolution helper turns into an
        /// application-relative URL.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("href", "~/css/result-feedback.css", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Stored as a plain string and assigned to FormTagHelper.Method, which fixes the form to
        /// POST.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
    }
}
#pragma warning restore 1591
