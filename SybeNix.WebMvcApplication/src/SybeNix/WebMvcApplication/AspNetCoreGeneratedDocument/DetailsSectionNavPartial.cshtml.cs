/*
 * Renders the in-page section navigation of a test case details view as a column of anchor links.
 * ExecuteAsync first reads Model.Infos, its planned variant and a few page-level model properties
 * into local flags, then writes the nav markup and emits each link only when its flag allows. The
 * attachments link, and the bug tracker link when enabled, embed a count partial rendered by a
 * PartialTagHelper. Those renders share one lazily built scope manager, one runner and one
 * execution-context field, so each Begin must be closed by its End before the next starts. The
 * remaining output is literal HTML with localized, encoded labels.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestCase_Partials_DetailsSectionNavPartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml")]
namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Linq;
    using SybeNix.WebMvcApplication;
    using Resources;
    using Localization = SybeNix.WebMvcApplication.Localization;
    #line default
    #line hidden
    // Each attribute pairs a SHA-256 hash with a source path: the first names this view, the
    // second the area's _ViewImports file it takes directives from.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"5650badc6521177fcf556126a6a6c10988839ff3b694aa8781f31f04e55b91f2", @"/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Areas_Project_Views_TestCase_Partials_DetailsSectionNavPartial : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<global::SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase.TestCaseDetailsViewModel>
    #nullable disable
    {
        /// <summary>
        /// Static and read-only, so one instance serves every render of this page. Its value is the
        /// app-relative path of the attachments count partial in the TestRun views. The same object
        /// is cast to string for the tag helper's Name and also added to the context's attribute
        /// list, so the two never disagree.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute(name: "name", value: "~/Areas/Project/Views/TestRun/Partials/LeftTabStripContentAttachmentsHeaderCountPartial.cshtml", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);

        /// <summary>
        /// Counterpart of the attachments attribute, pointing at the bug tracker count partial,
        /// also in the TestRun views. It is read only inside the bug tracker branch, so on pages
        /// where BugTrackerEnabled is false it plays no part in the render.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute(name: "name", value: "~/Areas/Project/Views/TestRun/Partials/LeftTabStripContentBugTrackerHeaderCountPartial.cshtml", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);

        #line hidden
        /// <summary>
        /// Holds the context of the partial currently being rendered. Each Begin assigns a fresh
        /// context and each End replaces it with what the scope manager hands back, so the field is
        /// only meaningful between those two calls.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// One runner per page instance. RunAsync walks the tag helpers added to the given context
        /// and lets each process the output. It holds no per-tag state, so both partials reuse it.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// The scope manager is created on first use, so it is never built unless a partial is
        /// rendered.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // The attachments count is rendered on every pass through ExecuteAsync, so the
                // first Begin always builds the manager. This check makes the bug tracker partial
                // reuse that manager instead of creating another.
                if (this.__backed__tagHelperScopeManager == null)
                {
                    // The two delegates let the manager push and pop the page's writing scopes, so
                    // output produced inside a tag helper's body goes to that helper's buffer
                    // rather than straight to the response.
                    this.__backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return this.__backed__tagHelperScopeManager;
            }
        }

        /// <summary>
        /// Reassigned by CreateTagHelper before each partial. The bug tracker partial gets a new
        /// instance that replaces the attachments one, which by then has already run and been
        /// written.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the section links in a fixed order: test, test attributes, work-area heading,
        /// attachments, bug tracker, test case, planned attributes, review, description,
        /// prerequisites, steps, expected results, comments, dependencies, information, dashboard,
        /// linked items. Every link's href and data-section-target name the same element id, and
        /// that id must exist on the details page for the link to lead anywhere.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // WriteLiteral copies its text without encoding, so every literal fragment in this
            // method must already be valid HTML.
            WriteLiteral("\r\n");
#nullable restore
#line 3 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"

                                                 // Model.Infos and Model.Infos.Infos must be
                                                 // non-null. Nothing here guards them, and every flag
                                                 // below reads from infos.
                                                 var infos = Model.Infos.Infos;
                                                 // Bug tracker visibility depends only on this
                                                 // setting, not on the planned or quick state.
                                                 var showBugTrackerSection = infos.BugTrackerEnabled;
	                                            // A missing variant counts as planned; only IsQuick
	                                            // == true makes this false. Examples: variant null
	                                            // gives true, IsQuick false gives true, IsQuick true
	                                            // gives false. Every planned-only link below depends
	                                            // on this flag.
	                                            var isPlannedTestCase = infos.PlannedTestCaseVariant?.IsQuick == true ? false : true;
	                                            // pv may be null. Each use below goes through ?. or
	                                            // a null-tolerant check, so a missing variant simply
	                                            // hides the sections that need it.
	                                            var pv = infos.PlannedTestCaseVariant;
		                                        // Only the description goes through IsHtmlEmpty
		                                        // after Trim. A description that is markup with no
		                                        // text gives no link. The three fields below use
		                                        // string.IsNullOrEmpty, so a value of only
		                                        // whitespace still gives them a link.
		                                        var showDescriptionSection = isPlannedTestCase && !SybeNix.Runtime.Code.Helper.SybeNixHtmlHelper.IsHtmlEmpty(pv?.EffectiveInheritedDescription?.Trim());
		                                        // Example: a quick variant with prerequisites text
		                                        // still gets no link, because isPlannedTestCase is
		                                        // false and && stops before the field is read.
		                                        var showPrerequisitesSection = isPlannedTestCase && !string.IsNullOrEmpty(pv?.EffectiveTestCasePrerequisitesDescription);
	                                            // Same test as prerequisites, applied to the test
	                                            // steps text. A null pv turns pv?.Effective… into
	                                            // null, which IsNullOrEmpty treats as empty, so no
	                                            // link is written.
	                                            var showTestStepsSection = isPlannedTestCase && !string.IsNullOrEmpty(pv?.EffectiveTestCaseTestStepsDescription);
	                                            // Mirrors the test steps flag for the expected
	                                            // results text. The three text flags are
	                                            // independent, so any subset of those three links
	                                            // can appear.
	                                            var showExpectedResultsSection = isPlannedTestCase && !string.IsNullOrEmpty(pv?.EffectiveTestCaseExpectedResultsDescription);
	                                            // This does not depend on isPlannedTestCase, so
	                                            // result attributes are linked for quick variants as
	                                            // well. Null Attributes or an empty list hides the
	                                            // link.
	                                            var showResultAttributesSection = pv?.Attributes?.Any() == true;
		                                        // Null PlannedAttributes and an empty list are
		                                        // treated the same: no link.
		                                        var showPlannedAttributesSection = isPlannedTestCase && pv?.PlannedAttributes != null && pv.PlannedAttributes.Count > 0;
		                                        // Only a true HasReviewInfo counts; null pv or a
		                                        // false value hides the review link.
		                                        var showReviewSection = isPlannedTestCase && pv?.HasReviewInfo == true;
	                                            // The badge counts both directions together; a null
	                                            // list adds 0. Example: 2 items in DependsOnMe and 3
	                                            // in DependsOnOthers give 5. This does not depend on
	                                            // isPlannedTestCase, so a quick variant can show it
	                                            // too.
	                                            var dependencyCount = (pv?.DependsOnMe?.Count ?? 0) + (pv?.DependsOnOthers?.Count ?? 0);
		                                        // Both counts are non-negative, so the link is
		                                        // hidden only when both lists are null or empty.
		                                        var showDependencies = dependencyCount > 0;
	                                            // A PlannedTestCaseId of 0 or less hides linked
	                                            // items even when CanShowLinkedItems is true.
	                                            var showLinkedItems = Model.CanShowLinkedItems && Model.PlannedTestCaseId > 0;
		                                        // Taken as is from the model. Unlike the dashboard
		                                        // and linked-items flags, it gets no extra id or
		                                        // count check here.
		                                        var showInformationSection = Model.HasInformationSection;
		                                        // All three parts must hold: the dashboard is
		                                        // allowed, the item id is positive, and the kind is
		                                        // not blank. A zero or negative id, or a null, empty
		                                        // or whitespace kind, hides the link.
		                                        var showDashboardSection = Model.CanShowDashboard && Model.DashboardItemId > 0 && !string.IsNullOrWhiteSpace(Model.DashboardItemKind);

#line default
#line hidden
#nullable disable
            // The nav id and the section-nav classes are shared by the page; links inside are
            // recognised by the nav-link class.
            WriteLiteral("\r\n<div class=\"testcase-details-page-nav-column modal-section-nav-column\">\r\n\t<nav class=\"nav nav-pills flex-row flex-lg-column gap-1 testcase-details-section-nav modal-section-nav\" id=\"TestCaseDetailsSectionNav\"");
            // Opens the aria-label attribute with its prefix and closing quote. The last argument
            // says one value part follows, and the single WriteAttributeValue below supplies it.
            BeginWriteAttribute("aria-label", " aria-label=\"", 2071, "\"", 2113, 1);
#nullable restore
#line 15 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
// The localized aria-label names the nav for assistive technology. The visible heading below is
// aria-hidden so it is not read twice.
WriteAttributeValue("", 2084, Localization.WebUiRes.UiSections_713AC78C, 2084, 29, false);

#line default
#line hidden
#nullable disable
            // Writes the closing quote. It must run before the next literal, which finishes the
            // nav start tag with '>'.
            EndWriteAttribute();
            // The visible heading is a plain div, not a heading element, and sits inside the nav
            // ahead of the first link.
            WriteLiteral(">\r\n\t\t<div class=\"testcase-details-page-nav-heading modal-section-nav-heading\" aria-hidden=\"true\">");
#nullable restore
#line 16 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                  // Write HTML-encodes the resource text, so a
                                                                                                  // translation containing angle brackets or
                                                                                                  // ampersands shows as text instead of markup.
                                                                                                  Write(Localization.WebUiRes.UiContent_8C5DD14D);

#line default
#line hidden
#nullable disable
            // Only this first link is rendered active, with aria-current="location"; every other
            // link starts inactive.
            WriteLiteral("</div>\r\n\t\t<a class=\"nav-link active\" href=\"#TestCaseDetailsTestSection\" data-section-target=\"TestCaseDetailsTestSection\" aria-current=\"location\"><i class=\"bi bi-clipboard-check testcase-details-nav-icon\" aria-hidden=\"true\"></i><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 17 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                      // The primary link has no condition and no secondary
                                                                                                                                                                                                                                                                                                                                                      // class. Its label comes from the TestRun resources
                                                                                                                                                                                                                                                                                                                                                      // and is preceded by an icon.
                                                                                                                                                                                                                                                                                                                                                      Write(TestRunRes.Test);

#line default
#line hidden
#nullable disable
            // Closes the label span and the test link. Everything written after this depends on
            // the flags computed at the top.
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 18 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // Rendered as a subsection of the test link, labelled "Test: Attributes" from two
           // resources.
           if (showResultAttributesSection)
			{

#line default
#line hidden
#nullable disable
            // Subsection links carry the extra testcase-details-page-nav-subsection class and have
            // no icon, which sets them apart from the secondary links with icons.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary testcase-details-page-nav-subsection\" href=\"#TestCaseDetailsResultAttributesSection\" data-section-target=\"TestCaseDetailsResultAttributesSection\"><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 20 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                      Write(TestRunRes.Test);

#line default
#line hidden
#nullable disable
            // The colon and space are literal text written unencoded between two encoded resource
            // strings, so this separator is the same in every language.
            WriteLiteral(": ");
#nullable restore
#line 20 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                        Write(TestRunRes.Attributes);

#line default
#line hidden
#nullable disable
            // Each link ends with a line break, so the emitted links sit one per line in the page
            // source.
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 21 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
            // This heading is always written, even when only the attachments link follows it.
            WriteLiteral("\r\n\t\t<div class=\"testcase-details-page-nav-heading modal-section-nav-heading mt-2\" aria-hidden=\"true\">");
#nullable restore
#line 23 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                               // The work-area label groups the links that follow
                                                                                                               // it. The nav has exactly two headings: this one and
                                                                                                               // the one at its top.
                                                                                                               Write(Localization.WebUiRes.UiWorkAreas_26C57BEC);

#line default
#line hidden
#nullable disable
            // The attachments link has no condition; it appears for every test case, planned or
            // quick.
            WriteLiteral("</div>\r\n\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary\" href=\"#TestCaseDetailsAttachmentsSection\" data-section-target=\"TestCaseDetailsAttachmentsSection\">\r\n\t\t\t<i class=\"bi bi-paperclip testcase-details-nav-icon\" aria-hidden=\"true\"></i>\r\n\t\t\t<span class=\"testcase-details-nav-label\">");
#nullable restore
#line 26 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                              // The label and the count container sit inside the
                                              // same anchor, so clicking the count also jumps to
                                              // the attachments section.
                                              Write(TestRunRes.Attachments);

#line default
#line hidden
#nullable disable
            // The wrapper id is fixed, so this navigation must appear at most once per page to
            // keep HTML ids unique.
            WriteLiteral("</span>\r\n\t\t\t<span id=\"attachment-count-indicator-container\">\r\n\t\t\t\t");
            // Begin opens a writing scope that must be closed by the End call below, before the
            // next partial begins. Unbalanced calls would send later output to the wrong buffer.
            // The body is empty because the tag is self-closing.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "5650badc6521177fcf556126a6a6c10988839ff3b694aa8781f31f04e55b91f212836", async() => {
                // The tag is self-closing, so the child-content callback has nothing to write. If
                // SetOutputContentAsync below runs it, the result is empty content.
                return;
            }
            );
            // CreateTagHelper builds the helper through the page's activator, which supplies its
            // dependencies and the current ViewContext. A new instance is needed per tag because
            // Name and Model are set on it.
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            // Adding the helper to the context is what makes RunAsync process it. Without this,
            // the runner finds no helpers and no partial is rendered.
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
#nullable restore
#line 28 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
// Name and Model must be set before RunAsync, because the partial is resolved and rendered during
// that run.
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;

#line default
#line hidden
#nullable disable
            // Records the name attribute on the context, so it appears in the tag's attribute list
            // alongside the property value set above.
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
#nullable restore
#line 28 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
// The partial gets Model.Infos, not the whole details view model. The shared partials from the
// TestRun views must accept that type, or rendering fails at runtime.
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model = (object)Model.Infos;

#line default
#line hidden
#nullable disable
            // The model attribute is recorded with the same object just assigned to Model, so both
            // the property and the attribute list carry Model.Infos.
            __tagHelperExecutionContext.AddTagHelperAttribute("model", __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            // RunAsync lets PartialTagHelper look up the view by Name and render it with Model
            // into the tag's output. No optional or fallback attribute is set, so a name that
            // cannot be found makes this await throw.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If the partial left the content untouched, the empty child content is used. Output
            // is written either way.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Written before End, while the context still holds this partial's output.
            Write(__tagHelperExecutionContext.Output);
            // End pops this partial's context. The field then holds whatever the manager returns,
            // and the next Begin replaces it before it is read again.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Closes the count container and the attachments anchor. The partial's HTML is the
            // only content of the container.
            WriteLiteral("\r\n\t\t\t</span>\r\n\t\t</a>\r\n");
#nullable restore
#line 31 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // When false, neither the link nor its count container is written, so the
           // bugtracker-count-indicator-container id is absent from the page.
           if (showBugTrackerSection)
			{

#line default
#line hidden
#nullable disable
            // Same structure as the attachments link: an icon, an encoded label, then a span
            // holding the count partial's output.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary\" href=\"#TestCaseDetailsBugTrackerSection\" data-section-target=\"TestCaseDetailsBugTrackerSection\">\r\n\t\t\t\t<i class=\"bi bi-bug testcase-details-nav-icon\" aria-hidden=\"true\"></i>\r\n\t\t\t\t<span class=\"testcase-details-nav-label\">");
#nullable restore
#line 34 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                   Write(TestRunRes.Bugtracker);

#line default
#line hidden
#nullable disable
            // The fixed container id gives the bug tracker count an element distinct from the
            // attachments count container, so the two can be told apart on the page.
            WriteLiteral("</span>\r\n\t\t\t\t<span id=\"bugtracker-count-indicator-container\">\r\n\t\t\t\t\t");
            // Same Begin/End pairing as the attachments count. It lives inside the bug tracker
            // branch, so no scope is opened when the tracker is off.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "5650badc6521177fcf556126a6a6c10988839ff3b694aa8781f31f04e55b91f215505", async() => {
                // Nothing to write here. The partial's own view supplies all the content.
                return;
            }
            );
            // A new helper instance replaces the attachments one in the shared field, so Name and
            // Model from the earlier run are not carried over.
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
#nullable restore
#line 36 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
// Set from the bug tracker attribute, so this run renders the bug tracker count partial and not
// the attachments one.
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_1.Value;

#line default
#line hidden
#nullable disable
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
#nullable restore
#line 36 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
// Same model as the attachments count, so both count partials see the same infos object.
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model = (object)Model.Infos;

#line default
#line hidden
#nullable disable
            __tagHelperExecutionContext.AddTagHelperAttribute("model", __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            // Same run, content check and write as for the attachments count. An exception thrown
            // by the partial skips End below and ends the whole page render.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // This closes the last tag helper scope on the page. No further partials follow.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Closes the count container and the bug tracker anchor inside the branch, so the
            // markup stays balanced whether or not the branch runs.
            WriteLiteral("\r\n\t\t\t\t</span>\r\n\t\t\t</a>\r\n");
#nullable restore
#line 39 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 40 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // The test case link and the planned-only subsections after it (planned attributes,
           // review, description, prerequisites, steps, expected results) all require
           // isPlannedTestCase. A quick variant shows none of them.
           if (isPlannedTestCase)
			{

#line default
#line hidden
#nullable disable
            // A secondary link with an icon. It precedes the planned subsections in the markup,
            // though each of those has its own flag.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary\" href=\"#TestCaseDetailsTestCaseSection\" data-section-target=\"TestCaseDetailsTestCaseSection\"><i class=\"bi bi-card-text testcase-details-nav-icon\" aria-hidden=\"true\"></i><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 42 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                               // TestRunRes.TestCase also serves as the prefix of
                                                                                                                                                                                                                                                                                                                                                                                                                                                                               // the planned attributes label, so changing this
                                                                                                                                                                                                                                                                                                                                                                                                                                                                               // resource changes both texts.
                                                                                                                                                                                                                                                                                                                                                                                                                                                                               Write(TestRunRes.TestCase);

#line default
#line hidden
#nullable disable
            // Closes the test case link inside its branch. For a quick variant, the nav goes
            // straight from the bug tracker or attachments link to the later sections.
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 43 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 44 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // showPlannedAttributesSection already includes isPlannedTestCase, so this block stands
           // on its own and is not nested under the test case branch above.
           if (showPlannedAttributesSection)
			{

#line default
#line hidden
#nullable disable
            // Labelled "Test Case: Attributes" to tell it apart from the result attributes under
            // the test link.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary testcase-details-page-nav-subsection\" href=\"#TestCaseDetailsPlannedAttributesSection\" data-section-target=\"TestCaseDetailsPlannedAttributesSection\"><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 46 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                             Write(TestRunRes.TestCase);

#line default
#line hidden
#nullable disable
            WriteLiteral(": ");
#nullable restore
#line 46 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   Write(TestRunRes.Attributes);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 47 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 48 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // Placed after planned attributes and before description. Only the precomputed flag
           // decides, and no review content is read here.
           if (showReviewSection)
			{

#line default
#line hidden
#nullable disable
            // Both the href and data-section-target name TestCaseDetailsReviewSection. Renaming
            // one without the other makes the two point to different elements.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary testcase-details-page-nav-subsection\" href=\"#TestCaseDetailsReviewSection\" data-section-target=\"TestCaseDetailsReviewSection\"><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 50 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                        // The review label comes from WebUiRes, while the
                                                                                                                                                                                                                                                                                                                                                                                                                                                        // test case and attributes labels come from
                                                                                                                                                                                                                                                                                                                                                                                                                                                        // TestRunRes. Write encodes all of them.
                                                                                                                                                                                                                                                                                                                                                                                                                                                        Write(Localization.WebUiRes.UiReview_6B204D9E);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 51 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 52 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // This is the only link whose flag involves IsHtmlEmpty. That check ran once at the
           // top, so nothing is parsed here.
           if (showDescriptionSection)
			{

#line default
#line hidden
#nullable disable
            // Subsection markup identical to review apart from the target id and the label.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary testcase-details-page-nav-subsection\" href=\"#TestCaseDetailsDescriptionSection\" data-section-target=\"TestCaseDetailsDescriptionSection\"><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 54 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                               Write(Localization.WebUiRes.UiDescription_076F651B);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 55 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 56 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           if (showPrerequisitesSection)
			{

#line default
#line hidden
#nullable disable
            // Prerequisites, steps and expected results follow one another in that order with the
            // same subsection markup. Only the href, the target and the label differ.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary testcase-details-page-nav-subsection\" href=\"#TestCaseDetailsPrerequisitesSection\" data-section-target=\"TestCaseDetailsPrerequisitesSection\"><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 58 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                 Write(Localization.WebUiRes.UiPrerequisites_67238512);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 59 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 60 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // Depends only on the steps flag, so steps can appear without prerequisites and without
           // expected results.
           if (showTestStepsSection)
			{

#line default
#line hidden
#nullable disable
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary testcase-details-page-nav-subsection\" href=\"#TestCaseDetailsTestStepsSection\" data-section-target=\"TestCaseDetailsTestStepsSection\"><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 62 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                   Write(Localization.WebUiRes.UiTestSteps_55691109);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 63 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 64 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // The last of the planned-only subsections. After it come the comments, dependencies,
           // information, dashboard and linked-items links, none of which checks
           // isPlannedTestCase.
           if (showExpectedResultsSection)
			{

#line default
#line hidden
#nullable disable
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary testcase-details-page-nav-subsection\" href=\"#TestCaseDetailsExpectedResultsSection\" data-section-target=\"TestCaseDetailsExpectedResultsSection\"><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 66 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   Write(Localization.WebUiRes.UiExpectedResults_4F95E6DC);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 67 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 68 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // The link shows only when ViewData holds a boxed bool true under "CommentsEnabled". A
           // missing key, a null, or any other type, such as the string "true", hides it.
           if (ViewData["CommentsEnabled"] is bool commentsEnabled && commentsEnabled)
			{

#line default
#line hidden
#nullable disable
            // This link has only the plain nav-link class and no icon, so it is styled differently
            // from the section links around it.
            WriteLiteral("\t\t\t<a class=\"nav-link\" href=\"#ObjectCommentsSection\" data-section-target=\"ObjectCommentsSection\">");
#nullable restore
#line 70 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                          // The title is looked up by a string key at runtime
                                                                                                          // rather than through a typed resource property, so
                                                                                                          // a renamed key is not caught when the project
                                                                                                          // builds.
                                                                                                          Write(Localization.ObjectCommentRes.Get("Title"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\r\n");
#nullable restore
#line 71 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
            // This line break is written whether or not the comments link was, and it only affects
            // whitespace in the page source.
            WriteLiteral("\r\n");
#nullable restore
#line 73 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // Unlike the planned-only links, this branch can run for a quick variant whose pv lists
           // dependencies.
           if (showDependencies)
			{

#line default
#line hidden
#nullable disable
            // Secondary link with an icon, followed by a count span holding the sum computed at
            // the top.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary\" href=\"#TestCaseDetailsDependenciesSection\" data-section-target=\"TestCaseDetailsDependenciesSection\"><i class=\"bi bi-diagram-2 testcase-details-nav-icon\" aria-hidden=\"true\"></i><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 75 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                Write(Localization.WebUiRes.UiDependencies_4BB22E61);

#line default
#line hidden
#nullable disable
            // The badge shows the same sum that decided whether the link appears, so it is never 0
            // here.
            WriteLiteral("</span><span class=\"testcase-details-nav-count\">");
#nullable restore
#line 75 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   // Write formats the int through its string form, so
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   // the badge holds plain digits.
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   Write(dependencyCount);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 76 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 77 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // HasInformationSection alone decides here, so the model must keep it consistent with
           // InformationItems.
           if (showInformationSection)
			{

#line default
#line hidden
#nullable disable
            // Same icon, label and count layout as the dependencies link, but the count comes from
            // the model rather than from a local.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary\" href=\"#TestCaseDetailsInformationSection\" data-section-target=\"TestCaseDetailsInformationSection\"><i class=\"bi bi-info-circle testcase-details-nav-icon\" aria-hidden=\"true\"></i><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 79 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                  Write(Localization.WebUiRes.UiInformation_C711FF13);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span><span class=\"testcase-details-nav-count\">");
#nullable restore
#line 79 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   // The link is gated by HasInformationSection, not by
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   // the item count, so the badge can read 0.
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   // InformationItems must be non-null whenever
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   // HasInformationSection is true, or reading Count
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   // throws.
                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                                   Write(Model.InformationItems.Count);

#line default
#line hidden
#nullable disable
            // Closes the count span and the information anchor inside the branch.
            WriteLiteral("</span></a>\r\n");
#nullable restore
#line 80 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 81 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // The item id and kind only gate the link. Neither value is written into its markup.
           if (showDashboardSection)
			{

#line default
#line hidden
#nullable disable
            // Secondary link with a pie-chart icon. Its href and data-section-target both name
            // TestCaseDetailsDashboardSection.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary\" href=\"#TestCaseDetailsDashboardSection\" data-section-target=\"TestCaseDetailsDashboardSection\"><i class=\"bi bi-pie-chart testcase-details-nav-icon\" aria-hidden=\"true\"></i><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 83 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                 // The label is encoded through Write like the other
                                                                                                                                                                                                                                                                                                                                                                                                                                                                 // WebUiRes labels.
                                                                                                                                                                                                                                                                                                                                                                                                                                                                 Write(Localization.WebUiRes.UiDashboard_D3951D86);

#line default
#line hidden
#nullable disable
            // The server always writes 0 here. A real count has to be written into the element
            // with this id after rendering, and the id must stay unique on the page.
            WriteLiteral("</span><span class=\"testcase-details-nav-count\" id=\"TestCaseDetailsDashboardNavCount\">0</span></a>\r\n");
#nullable restore
#line 84 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
#nullable restore
#line 85 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
           // Linked items come last. CanShowLinkedItems and PlannedTestCaseId decide, not
           // isPlannedTestCase, so a quick variant with a positive id still shows this link.
           if (showLinkedItems)
			{

#line default
#line hidden
#nullable disable
            // Secondary link with a link icon, followed by a count span that has its own fixed id.
            WriteLiteral("\t\t\t<a class=\"nav-link testcase-details-page-nav-secondary modal-section-nav-secondary\" href=\"#TestCaseDetailsLinkedItemsSection\" data-section-target=\"TestCaseDetailsLinkedItemsSection\"><i class=\"bi bi-link-45deg testcase-details-nav-icon\" aria-hidden=\"true\"></i><span class=\"testcase-details-nav-label\">");
#nullable restore
#line 87 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
                                                                                                                                                                                                                                                                                                                                                                                                                                                                    Write(Localization.WebUiRes.UiLinkedItems_5F5BC706);

#line default
#line hidden
#nullable disable
            // Like the dashboard badge, this starts at 0 and is found by its fixed id. Renaming
            // the id detaches whatever fills in the count.
            WriteLiteral("</span><span class=\"testcase-details-nav-count\" id=\"TestCaseDetailsLinkedItemsNavCount\">0</span></a>\r\n");
#nullable restore
#line 88 "/Areas/Project/Views/TestCase/Partials/DetailsSectionNavPartial.cshtml"
			}

#line default
#line hidden
#nullable disable
            // Closes the nav and the column container opened at the start; every conditional link
            // sits between them.
            WriteLiteral("\t</nav>\r\n</div>\r\n");
        }
        #pragma warning restore 1998
        #nullable restore

            /// <summary>
            /// RazorInject marks these properties for the view activator, which fills them from the
            /// request's services before ExecuteAsync runs. The private setters leave that as the
            /// only way they are set.
            /// </summary>
            [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Typed to the same details view model as the page, so helper expressions see Model with
        /// its full type.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestCase.TestCaseDetailsViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
