/*
 * Renders the editor for the LDAP role rules of one project configuration, driven by an
 * LdapRoleRulesViewModel. ExecuteAsync writes the markup in order: breadcrumb and heading
 * partials, the optional alerts, a posting form with one fieldset per rule and the add, save and
 * preview buttons, and, when the model carries a preview, a table of per-user outcomes. The a,
 * form and option elements run through tag helpers that share one execution context field, which
 * each Begin replaces and each End restores, so the two calls must stay paired. The model's
 * Snapshot supplies each rule's applied state and the group names the preview shows. The injected
 * Html and Url properties provide the partials, the antiforgery token and the breadcrumb link.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_ProjectUsers_LdapRoleRules), @"mvc.1.0.view", @"/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "/Areas/Project/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Identity

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 2 "/Areas/Project/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Authorization

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 3 "/Areas/Project/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Localization

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 5 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 6 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.Controllers

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 7 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 8 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.ViewModels

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 9 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 10 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.Home

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 11 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 12 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.WebMvcApplication.Areas.Project.ViewModelHelpers.UserManagement

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 13 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 14 "/Areas/Project/Views/_ViewImports.cshtml"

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

#line default
#line hidden
#nullable disable
#nullable restore
#line 17 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 18 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 19 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 20 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 21 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 22 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 23 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 24 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.Runtime

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 25 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 26 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.RuntimeClientServerShared

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 27 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 28 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.Runtime.Code.BusinessLogic

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 29 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.Runtime.Code.BusinessLogic.UserManagement

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 30 "/Areas/Project/Views/_ViewImports.cshtml"
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 31 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 32 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 33 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 34 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 35 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 36 "/Areas/Project/Views/_ViewImports.cshtml"
using Microsoft.Extensions.Configuration

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 37 "/Areas/Project/Views/_ViewImports.cshtml"
using DevExtreme.AspNet.Mvc

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 38 "/Areas/Project/Views/_ViewImports.cshtml"
using Ralvenor.VoyagerLibrary.Core.Tools

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 39 "/Areas/Project/Views/_ViewImports.cshtml"
using Ralvenor.VoyagerLibrary.Core.Logging

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 40 "/Areas/Project/Views/_ViewImports.cshtml"
using DevExpress.XtraCharts

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 41 "/Areas/Project/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
#nullable restore
#line 42 "/Areas/Project/Views/_ViewImports.cshtml"
using DevExpress.XtraReports.Web

#line default
#line hidden
#nullable disable
    ;
#nullable restore
#line 43 "/Areas/Project/Views/_ViewImports.cshtml"
using System.Text.Json

#line default
#line hidden
#nullable disable
    ;
    /// <summary>
    /// Each checksum attribute pairs one source path with its Sha256 checksum: one for this page
    /// and one for the shared imports that supply the using directives above.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"6346b74ca0471e80e69e51861effd9e92fc0c4d3d577175594253e4d994977f7", @"/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Project_Views_ProjectUsers_LdapRoleRules : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement.LdapRoleRulesViewModel>
    {
        /// <summary>
        /// These attribute objects are static and shared by every render of the page. They hold
        /// only fixed values.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("btn btn-outline-secondary"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The back link's action. It is added as a bound attribute, so the anchor helper turns it
        /// into an href and it is not written out as asp-action.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "Index", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The form's method. The form helper reads it, and the attribute is written on the form
        /// tag as method="post".
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Every button in the form submits to this action. The action name is matched against the
        /// current controller and area when the form helper builds the URL.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_3 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "SaveLdapRoleRules", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0169
        /// <summary>
        /// Holds an option's value while it is being written, until it is handed to the option
        /// helper.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Holds the context of the tag helper element being written. It is overwritten by each
        /// Begin and put back by each End, so when an option ends inside the form body the form's
        /// context is current again.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// The scope manager is created on first use and then reused for every tag in the same
        /// render.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Stays null until the property below first reads it.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Lazily creates the manager that tracks nested tag helper elements. It is given the
        /// page's start and end writing-scope methods so each element body can be buffered instead
        /// of going straight to the response.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // The null test runs on each access, but the manager is created only once per page
                // instance.
                if (__backed__tagHelperScopeManager == null)
                {
                    // The two delegates let the manager redirect page writes into a buffer while a
                    // tag body runs and restore the previous writer afterwards.
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                // Every later Begin and End call in the render goes through this same instance.
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Each helper field is reassigned by CreateTagHelper for each element that uses it, so it
        /// only refers to the element currently being written.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper;
        /// <summary>
        /// The form helper that builds the action URL for the rule form.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        /// <summary>
        /// Joined to the same form element as the form helper and run in the same RunAsync call.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        /// <summary>
        /// Replaced for every option inside every rule's select. With three rules and four roles,
        /// twelve option helpers are created in one render.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page from top to bottom. Partials and tag helpers are awaited in place, so
        /// their output lands where they appear.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // l looks up this page's text by key. All labels, hints and button captions go through
            // it.
            Func<string, string> l = SybeNix.WebMvcApplication.Localization.LdapRoleRuleLocalization.Get;
#nullable restore
#line 3 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
            // The title has to be stored before the breadcrumb partial runs, because that partial
            // reads it back through ViewData and casts it to string.
            ViewData["Title"] = l("Title");
            // The option whose value is "None" is dropped, so no rule can be given that role from
            // this list. The filter is lazy and runs again for each rule's select.
            var roles = ProjectUserViewModelHelper.CreateUserRoleOptions().Where(role => role.Value != "None");

#line default
#line hidden
#nullable disable
            // Opens the full-width wrapper that every later section sits in, the preview included.
            // It is closed by the last write of the page.
            WriteLiteral("<div class=\"w-100\">\r\n    ");
#nullable restore
#line 7 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The breadcrumb reads the title back from ViewData. Its parent link is the ProjectUsers Index
// action in the Project area.
Write(await Html.PartialAsync("_ProjectPageBreadcrumb", new ProjectPageBreadcrumb(null, (string)ViewData["Title"], SybeNix.WebMvcApplication.Localization.WebUiRes.UiUsers_Manual, Url.Action("Index", "ProjectUsers", new { Area = "Project" }))));

#line default
#line hidden
#nullable disable
            // Only whitespace between the breadcrumb and the heading.
            WriteLiteral("\r\n    ");
#nullable restore
#line 8 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The heading partial receives the title and the lead text as a tuple.
Write(await Html.PartialAsync("_ProjectPageHeading", (l("Title"), l("Lead"))));

#line default
#line hidden
#nullable disable
            // The configuration name goes into its own paragraph under the heading.
            WriteLiteral("\r\n    <p class=\"mb-4\">");
#nullable restore
#line 9 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                // Write encodes its text. Configuration names, errors, messages and display names
                // are therefore output as text, not markup.
                Write(Model.ConfigurationName);

#line default
#line hidden
#nullable disable
            // Closes the name paragraph and opens the flex row that holds the back link.
            WriteLiteral("</p>\r\n    <div class=\"d-flex flex-wrap gap-2 mb-4\">\r\n        ");
            // Opens the a element. The long string is the element's unique id in the page, and the
            // lambda is its body, which writes the Back text only when the content is asked for.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "6346b74ca0471e80e69e51861effd9e92fc0c4d3d577175594253e4d994977f79128", async() => {
#nullable restore
#line 11 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
            Write(l("Back"));

#line default
#line hidden
#nullable disable
            }
            );
            // The anchor helper is created through the page's activator, so it receives the view
            // context it needs to build URLs.
            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
            // Only helpers added to the context are run by RunAsync.
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
            // The class attribute is plain HTML and passes through to the output unchanged.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // The back link names only the Index action, so its controller comes from the current
            // route.
            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_1.Value;
            // Recording asp-action as a helper attribute keeps it out of the written tag, while
            // the helper still sees it.
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            // Running the anchor helper sets the href from the action and the current route
            // values.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // The tag body fills the content only when no helper has already set it.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the finished a tag with its href, class and Back text.
            Write(__tagHelperExecutionContext.Output);
            // End returns the enclosing context, so after a nested element the outer element's
            // context is active again.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Closes the row that holds the back link.
            WriteLiteral("\r\n    </div>\r\n");
#nullable restore
#line 13 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
     // Error and Message are checked separately, so both alerts can show at once.
     if (Model.Error is not null)
    {

#line default
#line hidden
#nullable disable
            // The warning uses role alert, so assistive technology announces it right away.
            WriteLiteral(" <div class=\"alert alert-warning\" role=\"alert\">");
#nullable restore
#line 13 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                   // The error text is the whole body of the warning
                                                                   // box.
                                                                   Write(Model.Error);

#line default
#line hidden
#nullable disable
            // Closes the warning box. The trailing space keeps it apart from whatever comes next.
            WriteLiteral("</div> ");
#nullable restore
#line 13 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                     }

#line default
#line hidden
#nullable disable
#nullable restore
#line 14 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
     // A null Message writes nothing, and an empty one still writes an empty success box.
     if (Model.Message is not null)
    {

#line default
#line hidden
#nullable disable
            // The success box uses role status, which is announced without interrupting.
            WriteLiteral(" <div class=\"alert alert-success\" role=\"status\">");
#nullable restore
#line 14 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                    // The message text is the whole body of the success
                                                                    // box.
                                                                    Write(Model.Message);

#line default
#line hidden
#nullable disable
            // Closes the success box.
            WriteLiteral("</div> ");
#nullable restore
#line 14 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                        }

#line default
#line hidden
#nullable disable
            // Two hint paragraphs follow the alerts, above the form.
            WriteLiteral("    <p>");
#nullable restore
#line 15 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
  // The admission hint is written as normal body text.
  Write(l("AdmissionHint"));

#line default
#line hidden
#nullable disable
            // The change hint uses the muted text style.
            WriteLiteral("</p>\r\n    <p class=\"text-body-secondary\">");
#nullable restore
#line 16 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                              // The change hint text comes from the same localizer as every other
                              // label.
                              Write(l("ChangeHint"));

#line default
#line hidden
#nullable disable
            // Closes the hint paragraph before the form starts.
            WriteLiteral("</p>\r\n    ");
            // Opens the form. Everything written inside this lambda, the hidden fields, every rule
            // and the buttons, is buffered as the form's content and is written only when the
            // form's output is.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "6346b74ca0471e80e69e51861effd9e92fc0c4d3d577175594253e4d994977f712775", async() => {
                // Whitespace ahead of the antiforgery token, written inside the form's buffer.
                WriteLiteral("\r\n        ");
#nullable restore
#line 18 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
   // The antiforgery token is written inside the form, so every post of it carries the token.
   Write(Html.AntiForgeryToken());

#line default
#line hidden
#nullable disable
                // ConfigurationId and Revision go back unchanged with every post, so the handler
                // receives the configuration and the revision this page was rendered from.
                WriteLiteral("\r\n        <input type=\"hidden\" name=\"ConfigurationId\"");
                // Starts the value attribute with exactly one value. When a single value is null
                // the whole attribute is left out, so a null ConfigurationId posts an empty field
                // rather than the text null.
                BeginWriteAttribute("value", " value=\"", 1561, "\"", 1596, 1);
#nullable restore
#line 19 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The last argument false means the value is HTML-encoded before it goes into the attribute.
WriteAttributeValue("", 1569, Model.Form.ConfigurationId, 1569, 27, false);

#line default
#line hidden
#nullable disable
                // Closing the attribute writes its closing quote after the value.
                EndWriteAttribute();
                // Closes the id field and opens the hidden Revision field.
                WriteLiteral(" />\r\n        <input type=\"hidden\" name=\"Revision\"");
                // The same single-value rule as the field above applies to Revision.
                BeginWriteAttribute("value", " value=\"", 1646, "\"", 1674, 1);
#nullable restore
#line 20 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// Revision is written from the form model, so a post sends back the revision the page showed.
WriteAttributeValue("", 1654, Model.Form.Revision, 1654, 20, false);

#line default
#line hidden
#nullable disable
                // Ends the Revision value attribute.
                EndWriteAttribute();
                // Closes the hidden fields and opens the rules heading.
                WriteLiteral(" />\r\n        <h2 class=\"h5 mb-3\">");
#nullable restore
#line 21 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                      // The heading text comes from the Rules key.
                      Write(l("Rules"));

#line default
#line hidden
#nullable disable
                // Closes the heading. The rule list, or the empty hint, follows it.
                WriteLiteral("</h2>\r\n");
#nullable restore
#line 22 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
         // With no rules, this hint is shown and the rule loop below writes nothing.
         if (Model.Form.Rules.Count == 0)
        {

#line default
#line hidden
#nullable disable
                // The empty hint uses the muted text style.
                WriteLiteral(" <p class=\"text-body-secondary\">");
#nullable restore
#line 22 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                 // The Empty text is written only when the rule count
                                                                 // is zero.
                                                                 Write(l("Empty"));

#line default
#line hidden
#nullable disable
                // Closes the empty hint paragraph.
                WriteLiteral("</p> ");
#nullable restore
#line 22 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                }

#line default
#line hidden
#nullable disable
#nullable restore
#line 23 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
         // Field names use the loop index, as in Rules[0].Id, Rules[1].Id and so on. List binding
         // reads indices from zero upward and stops at the first gap, so the indices must stay
         // zero-based and contiguous. With three rules the names run 0, 1, 2.
         for (var i = 0; i < Model.Form.Rules.Count; i++)
        {
            // The rule is read once per pass, and all of its fields come from the form model, not
            // from the snapshot.
            var rule = Model.Form.Rules[i];
            // A rule shows as applied only if the snapshot holds a rule with the same Id and that
            // entry is marked Applied. A rule missing from the snapshot, such as one just added,
            // shows as pending.
            var applied = Model.Snapshot.Rules.FirstOrDefault(view => view.Rule.Id == rule.Id)?.Applied ?? false;

#line default
#line hidden
#nullable disable
                // Each rule gets its own bordered fieldset, and its legend reads as number,
                // separator and state.
                WriteLiteral("            <fieldset class=\"border rounded p-3 p-lg-4 mb-3\">\r\n                <legend class=\"float-none w-auto px-2 fs-6\">");
#nullable restore
#line 27 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                       // Rule numbers shown to the user start at one, so
                                                       // the first rule reads 1.
                                                       Write(i + 1);

#line default
#line hidden
#nullable disable
                // A middle dot separates the rule number from its state.
                WriteLiteral(" · ");
#nullable restore
#line 27 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                 // Shows the Applied text or the Pending text from
                                                                 // the lookup above.
                                                                 Write(applied ? l("Applied") : l("Pending"));

#line default
#line hidden
#nullable disable
                // Closes the legend and opens the hidden Id input.
                WriteLiteral("</legend>\r\n                <input type=\"hidden\"");
                // The hidden Id keeps each rule's identity across posts. The same Id keys the
                // applied lookup and the Remove button.
                BeginWriteAttribute("name", " name=\"", 2270, "\"", 2289, 3);
                // The name is built from three parts: a literal prefix, the index and a literal
                // suffix. For the third rule i is 2, which gives Rules[2].Id.
                WriteAttributeValue("", 2277, "Rules[", 2277, 6, true);
#nullable restore
#line 28 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index is written as an encoded value, so an int such as 2 becomes the text 2.
WriteAttributeValue("", 2283, i, 2283, 2, false);

#line default
#line hidden
#nullable disable
                // The suffix names the property the binder fills, here the rule's Id.
                WriteAttributeValue("", 2285, "].Id", 2285, 4, true);
                // Ends the name attribute of the hidden Id input.
                EndWriteAttribute();
                // The value attribute holds the single value rule.Id.
                BeginWriteAttribute("value", " value=\"", 2290, "\"", 2306, 1);
#nullable restore
#line 28 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The Id is encoded like every other non-literal value.
WriteAttributeValue("", 2298, rule.Id, 2298, 8, false);

#line default
#line hidden
#nullable disable
                // Ends the value attribute of the hidden Id input.
                EndWriteAttribute();
                // Closes the hidden input and opens the grid row with the four fields.
                WriteLiteral(" />\r\n                <div class=\"row g-3\">\r\n                    <div class=\"col-md-6\"><label");
                // The label's for and the input's id share "ruleGroup" plus the row index, so each
                // label points at its own row. The role, attribute, value and enabled fields
                // follow the same pattern.
                BeginWriteAttribute("for", " for=\"", 2399, "\"", 2418, 2);
                // For the first rule this builds for="ruleGroup0".
                WriteAttributeValue("", 2405, "ruleGroup", 2405, 9, true);
#nullable restore
#line 30 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index is appended to the ruleGroup prefix.
WriteAttributeValue("", 2414, i, 2414, 4, false);

#line default
#line hidden
#nullable disable
                // Ends the for attribute of the group label.
                EndWriteAttribute();
                // Gives the label its form styling.
                WriteLiteral(" class=\"form-label\">");
#nullable restore
#line 30 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                       // The GroupName text is the label's caption.
                                                                                                       Write(l("GroupName"));

#line default
#line hidden
#nullable disable
                // Closes the label and opens the group input.
                WriteLiteral("</label><input");
                // This id must match the label's for above, so both are built from the same prefix
                // and index.
                BeginWriteAttribute("id", " id=\"", 2468, "\"", 2486, 2);
                // The id prefix is ruleGroup, the same prefix as the label's for.
                WriteAttributeValue("", 2473, "ruleGroup", 2473, 9, true);
#nullable restore
#line 30 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The same index as the label's for.
WriteAttributeValue("", 2482, i, 2482, 4, false);

#line default
#line hidden
#nullable disable
                // Ends the id attribute of the group input.
                EndWriteAttribute();
                // Gives the input its form-control styling.
                WriteLiteral(" class=\"form-control\"");
                // For the first rule the name is Rules[0].GroupName.
                BeginWriteAttribute("name", " name=\"", 2508, "\"", 2534, 3);
                // The literal prefix of the group input's name.
                WriteAttributeValue("", 2515, "Rules[", 2515, 6, true);
#nullable restore
#line 30 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index part of the name, taken from the loop.
WriteAttributeValue("", 2521, i, 2521, 2, false);

#line default
#line hidden
#nullable disable
                // The suffix that binds this input to the rule's GroupName.
                WriteAttributeValue("", 2523, "].GroupName", 2523, 11, true);
                // Ends the name attribute of the group input.
                EndWriteAttribute();
                // The current group name fills the input. A null GroupName leaves out the value
                // attribute, so the box starts empty.
                BeginWriteAttribute("value", " value=\"", 2535, "\"", 2558, 1);
#nullable restore
#line 30 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The group name is encoded, so quotes in it cannot end the attribute early.
WriteAttributeValue("", 2543, rule.GroupName, 2543, 15, false);

#line default
#line hidden
#nullable disable
                // Ends the value attribute of the group input.
                EndWriteAttribute();
                // The length limits of 200, 100 and 1000 on these inputs apply in the browser.
                WriteLiteral(" maxlength=\"200\" /></div>\r\n                    <div class=\"col-md-6\"><label");
                // The role label points at ruleRole plus the index.
                BeginWriteAttribute("for", " for=\"", 2634, "\"", 2652, 2);
                // The literal ruleRole prefix.
                WriteAttributeValue("", 2640, "ruleRole", 2640, 8, true);
#nullable restore
#line 31 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index part of the for attribute.
WriteAttributeValue("", 2648, i, 2648, 4, false);

#line default
#line hidden
#nullable disable
                // Ends the for attribute of the role label.
                EndWriteAttribute();
                // Gives the role label its form styling.
                WriteLiteral(" class=\"form-label\">");
#nullable restore
#line 31 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                     // The Role text is the label's caption.
                                                                                                     Write(l("Role"));

#line default
#line hidden
#nullable disable
                // The role field is a plain select, not a select tag helper, so the selected state
                // is set on each option directly.
                WriteLiteral("</label><select");
                // The select's id matches the role label's for.
                BeginWriteAttribute("id", " id=\"", 2698, "\"", 2715, 2);
                // The same ruleRole prefix as the label.
                WriteAttributeValue("", 2703, "ruleRole", 2703, 8, true);
#nullable restore
#line 31 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The same index as the label.
WriteAttributeValue("", 2711, i, 2711, 4, false);

#line default
#line hidden
#nullable disable
                // Ends the id attribute of the select.
                EndWriteAttribute();
                // Gives the select its form-select styling.
                WriteLiteral(" class=\"form-select\"");
                // The select posts as Rules[i].Role. The chosen option's value is what the binder
                // receives.
                BeginWriteAttribute("name", " name=\"", 2736, "\"", 2757, 3);
                // The literal prefix of the select's name.
                WriteAttributeValue("", 2743, "Rules[", 2743, 6, true);
#nullable restore
#line 31 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index part of the select's name.
WriteAttributeValue("", 2749, i, 2749, 2, false);

#line default
#line hidden
#nullable disable
                // The suffix that binds the select to the rule's Role.
                WriteAttributeValue("", 2751, "].Role", 2751, 6, true);
                // Ends the name attribute of the select.
                EndWriteAttribute();
                // Closes the select's start tag. The options are written next.
                WriteLiteral(">");
#nullable restore
#line 31 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                                   // The loop writes one option per role left after the
                                                                                                                   // None filter. If none are left, the select has no
                                                                                                                   // options.
                                                                                                                   foreach (var role in roles)
                {

#line default
#line hidden
#nullable disable
                // A space is written before each option.
                WriteLiteral(" ");
                    // Opens an option element whose body writes the role's display text. The text
                    // is encoded when the body runs.
                    __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "6346b74ca0471e80e69e51861effd9e92fc0c4d3d577175594253e4d994977f722359", async() => {
                Write(
#nullable restore
#line 33 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                         role.Text

#line default
#line hidden
#nullable disable
                );
            }
            );
                    // A new option helper is created for each option and added to that option's
                    // own context.
                    __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
                    // Adds this option's helper to the option's own context, not to the form's.
                    __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
                    // Starts a buffer that captures what is written next as the attribute's text,
                    // not as page output.
                    BeginWriteTagHelperAttribute();
#nullable restore
#line 33 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
              // WriteLiteral writes the role value into the buffer as it is, without encoding.
              WriteLiteral(role.Value);

#line default
#line hidden
#nullable disable
                    // The option value is captured into the buffer, set on the option helper, and
                    // added as an attribute so it appears in the output.
                    __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                    // Setting Value tells the option helper which value this option stands for.
                    __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = __tagHelperStringValueBuffer;
                    // Adds the value attribute to the option's output, using the value from the
                    // buffer.
                    __tagHelperExecutionContext.AddTagHelperAttribute("value", __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                    // Starts the selected attribute with one value, which is added below.
                    BeginAddHtmlAttributeValues(__tagHelperExecutionContext, "selected", 1, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
#nullable restore
#line 33 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The option is marked selected when its value equals the rule's Role rendered with ToString, so
// option values must match that text exactly, including case. A false result leaves the selected
// attribute out. The select around it is plain markup with no select helper, so the option helper
// keeps this attribute as written.
AddHtmlAttributeValue("", 2828, role.Value == rule.Role.ToString(), 2828, 37, false);

#line default
#line hidden
#nullable disable
                    // Ends the selected attribute and hands it to the option's context, which
                    // leaves it out when the single value is false.
                    EndAddHtmlAttributeValues(__tagHelperExecutionContext);
                    // Runs the option helper for this option alone.
                    await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                    // Fills in the option's text only if the helper has not already set its
                    // content.
                    if (!__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        // Runs the option body here, which writes role.Text.
                        await __tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    // Writes the finished option into the buffered form content.
                    Write(__tagHelperExecutionContext.Output);
                    // Ends the option and puts the form's context back, so the form can be
                    // finished after the loop.
                    __tagHelperExecutionContext = __tagHelperScopeManager.End();
                    // A trailing space is written after each option.
                    WriteLiteral(" ");
#nullable restore
#line 33 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                }

#line default
#line hidden
#nullable disable
                // Closes the select and opens the attribute name column.
                WriteLiteral("</select></div>\r\n                    <div class=\"col-md-6\"><label");
                // The attribute label points at ruleAttribute plus the index.
                BeginWriteAttribute("for", " for=\"", 2953, "\"", 2976, 2);
                // The literal ruleAttribute prefix.
                WriteAttributeValue("", 2959, "ruleAttribute", 2959, 13, true);
#nullable restore
#line 35 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index part of the for attribute.
WriteAttributeValue("", 2972, i, 2972, 4, false);

#line default
#line hidden
#nullable disable
                // Ends the for attribute of the attribute label.
                EndWriteAttribute();
                // Gives the attribute label its form styling.
                WriteLiteral(" class=\"form-label\">");
#nullable restore
#line 35 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                          // The Attribute text is the label's caption.
                                                                                                          Write(l("Attribute"));

#line default
#line hidden
#nullable disable
                // Closes the label and opens the attribute input.
                WriteLiteral("</label><input");
                // The input's id matches the attribute label's for.
                BeginWriteAttribute("id", " id=\"", 3026, "\"", 3048, 2);
                // The same ruleAttribute prefix as the label.
                WriteAttributeValue("", 3031, "ruleAttribute", 3031, 13, true);
#nullable restore
#line 35 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The same index as the label.
WriteAttributeValue("", 3044, i, 3044, 4, false);

#line default
#line hidden
#nullable disable
                // Ends the id attribute of the attribute input.
                EndWriteAttribute();
                // Gives the attribute input its form-control styling.
                WriteLiteral(" class=\"form-control\"");
                // Binds this input to Rules[i].AttributeName.
                BeginWriteAttribute("name", " name=\"", 3070, "\"", 3100, 3);
                // The literal prefix of the attribute input's name.
                WriteAttributeValue("", 3077, "Rules[", 3077, 6, true);
#nullable restore
#line 35 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index part of the attribute input's name.
WriteAttributeValue("", 3083, i, 3083, 2, false);

#line default
#line hidden
#nullable disable
                // The suffix that binds the input to the rule's AttributeName.
                WriteAttributeValue("", 3085, "].AttributeName", 3085, 15, true);
                // Ends the name attribute of the attribute input.
                EndWriteAttribute();
                // The attribute name is prefilled from the rule. A null name leaves the value out.
                BeginWriteAttribute("value", " value=\"", 3101, "\"", 3128, 1);
#nullable restore
#line 35 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The attribute name is encoded before it goes into the value.
WriteAttributeValue("", 3109, rule.AttributeName, 3109, 19, false);

#line default
#line hidden
#nullable disable
                // Ends the value attribute of the attribute input.
                EndWriteAttribute();
                // The attribute name field turns off browser autocomplete. The value column's
                // label follows.
                WriteLiteral(" maxlength=\"100\" autocomplete=\"off\" /></div>\r\n                    <div class=\"col-md-6\"><label");
                // The value label points at ruleValue plus the index.
                BeginWriteAttribute("for", " for=\"", 3223, "\"", 3242, 2);
                // The literal ruleValue prefix.
                WriteAttributeValue("", 3229, "ruleValue", 3229, 9, true);
#nullable restore
#line 36 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index part of the for attribute.
WriteAttributeValue("", 3238, i, 3238, 4, false);

#line default
#line hidden
#nullable disable
                // Ends the for attribute of the value label.
                EndWriteAttribute();
                // Gives the value label its form styling.
                WriteLiteral(" class=\"form-label\">");
#nullable restore
#line 36 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                       // The EqualsValue text is the label's caption.
                                                                                                       Write(l("EqualsValue"));

#line default
#line hidden
#nullable disable
                // Closes the label and opens the value input.
                WriteLiteral("</label><input");
                // The input's id matches the value label's for.
                BeginWriteAttribute("id", " id=\"", 3294, "\"", 3312, 2);
                // The same ruleValue prefix as the label.
                WriteAttributeValue("", 3299, "ruleValue", 3299, 9, true);
#nullable restore
#line 36 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The same index as the label.
WriteAttributeValue("", 3308, i, 3308, 4, false);

#line default
#line hidden
#nullable disable
                // Ends the id attribute of the value input.
                EndWriteAttribute();
                // Gives the value input its form-control styling.
                WriteLiteral(" class=\"form-control\"");
                // Binds this input to Rules[i].EqualsValue.
                BeginWriteAttribute("name", " name=\"", 3334, "\"", 3362, 3);
                // The literal prefix of the value input's name.
                WriteAttributeValue("", 3341, "Rules[", 3341, 6, true);
#nullable restore
#line 36 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index part of the value input's name.
WriteAttributeValue("", 3347, i, 3347, 2, false);

#line default
#line hidden
#nullable disable
                // The suffix that binds the input to the rule's EqualsValue.
                WriteAttributeValue("", 3349, "].EqualsValue", 3349, 13, true);
                // Ends the name attribute of the value input.
                EndWriteAttribute();
                // The compared value is prefilled from the rule. A null value leaves the box
                // empty.
                BeginWriteAttribute("value", " value=\"", 3363, "\"", 3388, 1);
#nullable restore
#line 36 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The compared value is encoded before it goes into the value.
WriteAttributeValue("", 3371, rule.EqualsValue, 3371, 17, false);

#line default
#line hidden
#nullable disable
                // Ends the value attribute of the value input.
                EndWriteAttribute();
                // Closes the four-field grid and opens the footer that holds the enabled switch
                // and the Remove button.
                WriteLiteral(" maxlength=\"1000\" autocomplete=\"off\" /></div>\r\n                </div>\r\n                <div class=\"d-flex justify-content-between align-items-center gap-3 mt-3\">\r\n                    <div class=\"form-check\"><input");
                // The checkbox id is ruleEnabled plus the index, which the label below points at.
                BeginWriteAttribute("id", " id=\"", 3602, "\"", 3622, 2);
                // The literal ruleEnabled prefix.
                WriteAttributeValue("", 3607, "ruleEnabled", 3607, 11, true);
#nullable restore
#line 38 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index part of the checkbox id.
WriteAttributeValue("", 3618, i, 3618, 4, false);

#line default
#line hidden
#nullable disable
                // Ends the id attribute of the checkbox.
                EndWriteAttribute();
                // The input is written as a checkbox with the form-check styling.
                WriteLiteral(" class=\"form-check-input\" type=\"checkbox\"");
                // The checkbox and the hidden field after it share the name Rules[i].Enabled.
                BeginWriteAttribute("name", " name=\"", 3664, "\"", 3688, 3);
                // The literal prefix of the checkbox name.
                WriteAttributeValue("", 3671, "Rules[", 3671, 6, true);
#nullable restore
#line 38 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index part of the checkbox name.
WriteAttributeValue("", 3677, i, 3677, 2, false);

#line default
#line hidden
#nullable disable
                // The suffix that binds the checkbox to the rule's Enabled.
                WriteAttributeValue("", 3679, "].Enabled", 3679, 9, true);
                // Ends the name attribute of the checkbox.
                EndWriteAttribute();
                // A checked box posts the text true.
                WriteLiteral(" value=\"true\"");
                // With a single bool value, true writes checked="checked" and false drops the
                // attribute.
                BeginWriteAttribute("checked", " checked=\"", 3702, "\"", 3725, 1);
#nullable restore
#line 38 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The checked attribute is left out when Enabled is false.
WriteAttributeValue("", 3712, rule.Enabled, 3712, 13, false);

#line default
#line hidden
#nullable disable
                // Ends the checked attribute of the checkbox.
                EndWriteAttribute();
                // The hidden "false" field must come after the checkbox with the same name. A
                // checked box posts "true" then "false", and bool binding takes the first value,
                // so the rule stays enabled. An unchecked box posts only "false". Swapping the two
                // inputs would bind every rule as disabled.
                WriteLiteral(" /><input type=\"hidden\"");
                // The hidden partner uses the same name as the checkbox.
                BeginWriteAttribute("name", " name=\"", 3749, "\"", 3773, 3);
                // The literal prefix of the hidden field's name.
                WriteAttributeValue("", 3756, "Rules[", 3756, 6, true);
#nullable restore
#line 38 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The index part of the hidden field's name.
WriteAttributeValue("", 3762, i, 3762, 2, false);

#line default
#line hidden
#nullable disable
                // The suffix that binds the hidden field to the rule's Enabled.
                WriteAttributeValue("", 3764, "].Enabled", 3764, 9, true);
                // Ends the name attribute of the hidden field.
                EndWriteAttribute();
                // Closes the hidden false field and opens the checkbox label.
                WriteLiteral(" value=\"false\" /><label class=\"form-check-label\"");
                // The label's for points at the checkbox, so clicking the text toggles it.
                BeginWriteAttribute("for", " for=\"", 3822, "\"", 3843, 2);
                // The same ruleEnabled prefix as the checkbox.
                WriteAttributeValue("", 3828, "ruleEnabled", 3828, 11, true);
#nullable restore
#line 38 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The same index as the checkbox.
WriteAttributeValue("", 3839, i, 3839, 4, false);

#line default
#line hidden
#nullable disable
                // Ends the for attribute of the checkbox label.
                EndWriteAttribute();
                // Closes the label's start tag before its caption.
                WriteLiteral(">");
#nullable restore
#line 38 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                                            // The Enabled text is the checkbox caption.
                                                                                                                            Write(l("Enabled"));

#line default
#line hidden
#nullable disable
                // Each Remove button is a submit named removeId that carries the rule's Id. Only
                // the clicked button's name and value are posted. A removal therefore sends
                // removeId with no operation value, along with every rule's current fields.
                WriteLiteral("</label></div>\r\n                    <button type=\"submit\" class=\"btn btn-outline-secondary\" name=\"removeId\"");
                // The button's value is the rule's Id, not its index, so the handler is told which
                // rule to drop even when the indices shift.
                BeginWriteAttribute("value", " value=\"", 3965, "\"", 3981, 1);
#nullable restore
#line 39 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// The Id is encoded in the button's value like in the hidden input.
WriteAttributeValue("", 3973, rule.Id, 3973, 8, false);

#line default
#line hidden
#nullable disable
                // Ends the value attribute of the Remove button.
                EndWriteAttribute();
                // Closes the Remove button's start tag before its caption.
                WriteLiteral(">");
#nullable restore
#line 39 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                                            // The Remove text is the button's caption.
                                                                                                                            Write(l("Remove"));

#line default
#line hidden
#nullable disable
                // Closes the Remove button, the footer and the rule's fieldset.
                WriteLiteral("</button>\r\n                </div>\r\n            </fieldset>\r\n");
#nullable restore
#line 42 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
        }

#line default
#line hidden
#nullable disable
                // After the rules, a muted hint paragraph appears whether or not any rules exist.
                WriteLiteral("        <p class=\"text-body-secondary\">");
#nullable restore
#line 43 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                  // The RuleHint text is written inside that paragraph.
                                  Write(l("RuleHint"));

#line default
#line hidden
#nullable disable
                // Add, save and preview share the name operation, and only the clicked one is
                // posted, so its value picks what happens. None of the three sets a type, so each
                // one submits the form.
                WriteLiteral("</p>\r\n        <div class=\"d-flex flex-wrap gap-2 border-top pt-3 mb-4\">\r\n            <button class=\"btn btn-outline-secondary\" name=\"operation\" value=\"add\"");
                // The disabled attribute takes one bool value, which is added below.
                BeginWriteAttribute("disabled", " disabled=\"", 4274, "\"", 4316, 1);
#nullable restore
#line 45 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
// Add is disabled once the form holds 50 rules or more; at 49 it is still enabled. When the test
// is false the disabled attribute is left out.
WriteAttributeValue("", 4285, Model.Form.Rules.Count >= 50, 4285, 31, false);

#line default
#line hidden
#nullable disable
                // Ends the disabled attribute of the Add button.
                EndWriteAttribute();
                // The plus icon is hidden from assistive technology, so only the Add text is read
                // out.
                WriteLiteral("><i class=\"bi bi-plus-lg\" aria-hidden=\"true\"></i> ");
#nullable restore
#line 45 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                             // The Add text is the button's caption.
                                                                             Write(l("Add"));

#line default
#line hidden
#nullable disable
                // Save is the only button with the primary style. Its floppy icon is also hidden
                // from assistive technology.
                WriteLiteral("</button>\r\n            <button class=\"btn btn-primary\" name=\"operation\" value=\"save\"><i class=\"bi bi-floppy\" aria-hidden=\"true\"></i> ");
#nullable restore
#line 46 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                           // The Save text is the button's caption.
                                                                                                           Write(l("Save"));

#line default
#line hidden
#nullable disable
                // Preview carries no icon, only its text.
                WriteLiteral("</button>\r\n            <button class=\"btn btn-outline-secondary\" name=\"operation\" value=\"preview\">");
#nullable restore
#line 47 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                      // The Preview text is the button's caption.
                                                                                      Write(l("Preview"));

#line default
#line hidden
#nullable disable
                // Closes the button row. This is the last output of the form's buffered body.
                WriteLiteral("</button>\r\n        </div>\r\n    ");
            }
            );
            // The form helper is created after the body lambda is defined, but the body is not
            // written until the helpers run.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            // Adds the form helper to the form's context.
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            // This helper lets content queued for the end of the form be written before the
            // closing tag.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            // Both form helpers share one context and are run together by the single RunAsync
            // call.
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The form always posts to SaveLdapRoleRules. Save, add, preview and remove are told
            // apart only by the posted button values.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_2.Value;
            // Records method as a helper attribute of the form.
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_2);
            // Sets the action name the form helper turns into the form's URL.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Action = (string)__tagHelperAttribute_3.Value;
            // Records asp-action as a helper attribute, so it is not written out as is.
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_3);
            // Running the form helpers sets the form's action URL and lets them add content at the
            // end of the form.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // The buffered body, with all the rules, becomes the form's content unless a helper
            // has already set it.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                // Runs the form body here, which writes every rule and button.
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the complete form, hidden fields, rules and buttons included.
            Write(__tagHelperExecutionContext.Output);
            // Ends the form and puts back the outer context, which at this point is none.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // A line break after the form.
            WriteLiteral("\r\n");
#nullable restore
#line 51 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
     // The preview section is rendered only when Preview is set. An empty user list gives a table
     // with headers and no rows.
     if (Model.Preview is not null)
    {

#line default
#line hidden
#nullable disable
                // The section's aria-labelledby names the id of the heading inside it, so the two
                // strings must stay the same.
                WriteLiteral("        <section class=\"border rounded p-3 p-lg-4\" aria-labelledby=\"rolePreviewHeading\">\r\n            <h2 id=\"rolePreviewHeading\" class=\"h5 mb-3\">");
#nullable restore
#line 53 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                    // The PreviewTitle text is the section heading.
                                                    Write(l("PreviewTitle"));

#line default
#line hidden
#nullable disable
                // The preview hint follows the heading in muted text.
                WriteLiteral("</h2><p class=\"text-body-secondary\">");
#nullable restore
#line 53 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                 // The PreviewHint text is the hint paragraph.
                                                                                 Write(l("PreviewHint"));

#line default
#line hidden
#nullable disable
                // The table sits in a scrolling wrapper and has four columns: user, matching
                // rules, groups to add and groups to remove.
                WriteLiteral("</p>\r\n            <div class=\"table-responsive\"><table class=\"table align-middle mb-0\">\r\n                <thead><tr><th scope=\"col\">");
#nullable restore
#line 55 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                    // Header of the user column.
                                                    Write(l("User"));

#line default
#line hidden
#nullable disable
                // Closes the user header and opens the next.
                WriteLiteral("</th><th scope=\"col\">");
#nullable restore
#line 55 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                        // Header of the matching rules column.
                                                                        Write(l("Matches"));

#line default
#line hidden
#nullable disable
                // Closes the matches header and opens the next.
                WriteLiteral("</th><th scope=\"col\">");
#nullable restore
#line 55 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                                  // Header of the groups to add column.
                                                                                                                  Write(l("AddGroups"));

#line default
#line hidden
#nullable disable
                // Closes the add header and opens the last.
                WriteLiteral("</th><th scope=\"col\">");
#nullable restore
#line 55 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                                                                            // Header of the groups to remove column.
                                                                                                                                                            Write(l("RemoveGroups"));

#line default
#line hidden
#nullable disable
                // Closes the header row and opens the body. Each user adds one row.
                WriteLiteral("</th></tr></thead>\r\n                <tbody>");
#nullable restore
#line 56 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                   // Rows follow the order of Preview.Users.
                   foreach (var user in Model.Preview.Users)
                {
                    // Each matching rule id is turned into its group name from the snapshot, so
                    // "Staff" and "Admins" give "Staff, Admins". An id with no snapshot rule
                    // yields null, which string.Join writes as empty text. A single such id
                    // therefore leaves the text empty, and the None label is shown.
                    var matches = string.Join(", ", user.MatchingRuleIds.Select(
                        id => Model.Snapshot.Rules.FirstOrDefault(view => view.Rule.Id == id)?.Rule.GroupName));

#line default
#line hidden
#nullable disable
                // Each user starts a new row.
                WriteLiteral("                    <tr><td>");
#nullable restore
#line 59 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                       // The user's display name fills the first cell.
                       Write(user.DisplayName);

#line default
#line hidden
#nullable disable
                // Closes the name cell and opens the matches cell.
                WriteLiteral("</td><td>");
#nullable restore
#line 59 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                       // A user with no matching rule ids gives an empty joined
                                       // string, which shows as the None text. Two ids that
                                       // resolve to Staff and Admins show as "Staff, Admins".
                                       Write(matches.Length == 0 ? l("None") : matches);

#line default
#line hidden
#nullable disable
                // Closes the matches cell and opens the groups to add cell.
                WriteLiteral("</td><td>");
#nullable restore
#line 59 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                              // Each group id to add is shown by the group name of
                                                                              // the first snapshot rule that targets that group.
                                                                              // When several rules share a group, the first one's
                                                                              // name is used. A group that no rule targets is
                                                                              // shown as its id in text form.
                                                                              Write(user.GroupsToAdd.Count == 0 ? l("None") : string.Join(", ", user.GroupsToAdd.Select(id => Model.Snapshot.Rules.FirstOrDefault(view => view.GroupId == id)?.Rule.GroupName ?? id.ToString())));

#line default
#line hidden
#nullable disable
                // Closes the add cell and opens the groups to remove cell.
                WriteLiteral("</td><td>");
#nullable restore
#line 59 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                                                                                                                                                                                                      // Removals use the same lookup and fallback as
                                                                                                                                                                                                      // additions.
                                                                                                                                                                                                      Write(user.GroupsToRemove.Count == 0 ? l("None") : string.Join(", ", user.GroupsToRemove.Select(id => Model.Snapshot.Rules.FirstOrDefault(view => view.GroupId == id)?.Rule.GroupName ?? id.ToString())));

#line default
#line hidden
#nullable disable
                // Closes the remove cell and the user's row.
                WriteLiteral("</td></tr>\r\n");
#nullable restore
#line 60 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
                }

#line default
#line hidden
#nullable disable
                // Closes the table body, the table, its wrapper and the preview section.
                WriteLiteral("</tbody>\r\n            </table></div>\r\n        </section>\r\n");
#nullable restore
#line 63 "/Areas/Project/Views/ProjectUsers/LdapRoleRules.cshtml"
    }

#line default
#line hidden
#nullable disable
                // Closes the full-width wrapper opened before the breadcrumb. This is the last
                // write of the page.
                WriteLiteral("</div>\r\n");
            }
            #pragma warning restore 1998
            #nullable restore
            /// <summary>
            /// These properties are set before the page runs, and the body reads Url and Html from
            /// them.
            /// </summary>
            [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; }
            /// <summary>
            /// Supplies model expressions for expression-based helpers.
            /// </summary>
            [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
            /// <summary>
            /// Used to build the breadcrumb's link to the users list.
            /// </summary>
            [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
            /// <summary>
            /// Would render view components. Those are invoked through Component.
            /// </summary>
            [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
            /// <summary>
            /// Supplies JSON serialization to the page.
            /// </summary>
            [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
            /// <summary>
            /// Typed to LdapRoleRulesViewModel, so the partials and the antiforgery token are
            /// written with this page's view data.
            /// </summary>
            [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
            public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.UserManagement.LdapRoleRulesViewModel> Html { get; private set; }
        }
    }
#pragma warning restore 1591
