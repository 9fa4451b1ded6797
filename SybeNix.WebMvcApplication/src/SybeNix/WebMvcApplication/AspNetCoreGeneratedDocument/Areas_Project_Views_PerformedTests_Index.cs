/*
 * Renders the project-area Performed Tests index page from a PerformedTestsIndexViewModel.
 * ExecuteAsync first puts the page title and a saved-views descriptor for the current project into
 * ViewData. It then registers a "Scripts" section whose delegate joins several dozen script
 * partials into a single inline script element, followed by a keyboard partial. The rest of the
 * body is written at once: style partials, the tree list, a run of modal partials, and finally a
 * deferred script tag for status-share.js built through the URL-resolution and script tag helpers.
 * Every partial receives the same Model, and the tag-helper fields are used only by that final
 * script tag.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_PerformedTests_Index), @"mvc.1.0.view", @"/Areas/Project/Views/PerformedTests/Index.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    #line default

    // Two SHA-256 checksums link this class to the Index view and to the area's _ViewImports file,
    // so the Razor hosting layer can compare them with the files to tell whether either has
    // changed.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"b61f239ff7e35ae39f3ee89857ccb3b55878bcedb563f4e7ebd4a85cdbbe822d", @"/Areas/Project/Views/PerformedTests/Index.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/PerformedTests/Index.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Areas_Project_Views_PerformedTests_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel>
    #nullable disable
    #nullable restore
    {
        /// <summary>
        /// Static and shared by every render of this page. The value is read-only, and the same
        /// instance is added to each execution context.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("src", "~/js/status-share.js", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0169
        /// <summary>
        /// Holds the value of the "defer" attribute between BeginWriteTagHelperAttribute and
        /// EndWriteTagHelperAttribute.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Holds the context for the tag that is currently open. Begin sets it for the status-share
        /// script, the runner and Output read it, and End replaces it with whatever the scope
        /// manager returns for the enclosing scope, which is none here because that script tag is
        /// not nested inside another tag helper.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Backing store for the scope manager below. It stays null until a render first reaches
        /// the script tag, and after that the same manager serves every later Begin and End call on
        /// this page instance.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first use so that its callbacks, the page's own StartTagHelperWritingScope
        /// and EndTagHelperWritingScope, are bound to this instance.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    // StartTagHelperWritingScope and EndTagHelperWritingScope are passed as method
                    // groups, so the manager can send page output into a buffer while a tag
                    // helper's body renders and then restore the previous writer.
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Assigned by CreateTagHelper in each ExecuteAsync call, so a render never reuses helper
        /// instances from an earlier one. This helper rewrites the app-relative "~/" src: with a
        /// request path base of /app, "~/js/status-share.js" becomes "/app/js/status-share.js", and
        /// with an empty path base it becomes "/js/status-share.js".
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.UrlResolutionTagHelper __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper;
        /// <summary>
        /// Handles the src and asp-append-version attributes of the status-share script. Its Src
        /// property and the src attribute in the context are both filled from the same static
        /// __tagHelperAttribute_0, so the two always carry the same path.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        /// <summary>
        /// One runner per page instance. It is used for the single script tag helper below.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole page body in source order. DefineSection only stores the Scripts
        /// delegate, so every Write below the section runs before any script partial is rendered.
        /// An exception thrown by any awaited partial ends the render of the whole page.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
#nullable restore

  // Set before any output, because the layout reads Title after this body has finished.
  ViewData["Title"] = Model.AreaTitle;
  // Registers this page's saved-view states. Both legacy keys contain ProjectUniqueId, so two
  // projects never share one stored entry. Changing either string means state stored under the old
  // text is no longer matched.
  ViewData["ProjectSavedViewsPage"] = new SybeNix.WebMvcApplication.Areas.Project.ViewModels.SavedViews.ProjectSavedViewsPageViewModel
  {
    PageId = "performed-tests",
    Title = Model.AreaTitle,
    States = new System.Collections.Generic.List<SybeNix.WebMvcApplication.Areas.Project.ViewModels.SavedViews.ProjectSavedViewStateDescriptorViewModel>
{
      new SybeNix.WebMvcApplication.Areas.Project.ViewModels.SavedViews.ProjectSavedViewStateDescriptorViewModel
      {
        // Key names the state inside the "performed-tests" page, while LegacyStorageKey is built
        // from the project id. For example, a ProjectUniqueId of abc gives
        // "PerformedTestsTreeList:abc:V2". If ProjectUniqueId is null, string concatenation treats
        // it as empty, and the key becomes "PerformedTestsTreeList::V2", which every project
        // without an id would share.
        Key = "tree",
        LegacyStorageKey = "PerformedTestsTreeList:" + Model.ProjectUniqueId + ":V2"
      },
      new SybeNix.WebMvcApplication.Areas.Project.ViewModels.SavedViews.ProjectSavedViewStateDescriptorViewModel
      {
        Key = "dashboard",
        LegacyStorageKey = "garravio.performedTests.dashboardGrid." + Model.ProjectUniqueId
      }
    }
  };

#line default
#line hidden
#nullable disable
            // This newline goes into the body output. The section's content is written later, at
            // the place where the layout renders it.
            WriteLiteral("\r\n");
            // The section body does not run here. It runs only when the layout renders the
            // "Scripts" section, so ViewData values set above are already in place by then.
            DefineSection("Scripts", async() => {
                // Everything from here to the closing tag shares one inline script element, and
                // its statements run in the order written. Each partial in this block must emit
                // bare JavaScript with no script tags of its own. Moving a partial changes when
                // its code runs relative to the others.
                WriteLiteral("\r\n\t<script>\r\n\t\t");
#nullable restore
  
		// URLs, text resources, state and initialization come first, ahead of the modal, tree,
		// attachment and dashboard partials that follow.
		Write(await Html.PartialAsync("Partials/IndexScriptsUrlsPartial", Model));

#line default
#line hidden
#nullable disable
                // Each WriteLiteral between partials emits only newlines and tabs. They sit inside
                // the script element and do not affect how the JavaScript parses.
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// Html.PartialAsync with an explicit model gives the partial a new ViewData that carries
		// this Model. Write outputs the returned IHtmlContent without HTML-encoding it, so quotes
		// and angle brackets in the emitted JavaScript arrive unchanged.
		Write(await Html.PartialAsync("Partials/IndexScriptsTextResourcesPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// Every partial up to the closing tag lands in one script element, so a syntax error in
		// any one of them stops the browser from running any of this element's code. This includes
		// two partials that declare the same top-level let or const name.
		Write(await Html.PartialAsync("Partials/IndexScriptsDashboardTextResourcesPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// Html.PartialAsync throws InvalidOperationException when the named view cannot be
		// located. Renaming or moving any partial file therefore breaks the render of the whole
		// page, not just its script.
		Write(await Html.PartialAsync("Partials/IndexScriptsStatePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// Function declarations are hoisted across the whole script element. Let, const and class
		// bindings cannot be used before their declaration runs, so a partial that runs code at
		// load time can rely only on such bindings declared in partials above it.
		Write(await Html.PartialAsync("Partials/IndexScriptsInitializationPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\r\n\t\t");
#nullable restore
  
		// Partials are awaited one after another, so their text appears in the element in exactly
		// this call order, however long each one takes to render.
		Write(await Html.PartialAsync("Partials/IndexScriptsModalShellPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// Follows the modal-shell partial directly, so any load-time statement here runs after the
		// shell partial's load-time statements have finished.
		Write(await Html.PartialAsync("Partials/IndexScriptsWorkflowModalPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsRunActionModalsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\r\n\t\t");
#nullable restore
  
		// Top-level names declared in any of these partials become page-wide globals. They are
		// also visible to other script elements, such as status-share.js, which loads with defer
		// and therefore runs after this inline script has run.
		Write(await Html.PartialAsync("Partials/IndexScriptsPackageCopyPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPackageCopyKeyboardPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsLinkedItemsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// The later attachment partials in this element (actions, selection, delete, metadata,
		// clipboard and upload) all come after this one, so their load-time code runs after this
		// partial's.
		Write(await Html.PartialAsync("Partials/IndexScriptsAttachmentsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsLibraryAddPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// The variants partial follows the first library-add partial at once. The library-add
		// open-selection, state, actions and submit partials come much further down, after the
		// tree and attachment groups.
		Write(await Html.PartialAsync("Partials/IndexScriptsLibraryAddVariantsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsSynchronizeTestCasesPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsModalPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedDetailModalsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsHtmlEditorsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\r\n\t\t");
#nullable restore
  
		// The last-import grid script sits here among the modal scripts. The bug-tracker status
		// and import-action partials come much later, and the matching modal markup is written
		// into the body, outside this section.
		Write(await Html.PartialAsync("Partials/IndexScriptsBugTrackerLastImportGridPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeCellTemplatesPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeActionSectionsPrimaryPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeActionSectionsSecondaryPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeActionCellPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeActionMenuPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsItemActionBasicsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsItemActionInformationPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeToolbarPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeFilterPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsResultStatusFilterPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// Sits between the result-status filter and the tree selection partials, so its load-time
		// statements run after both filter partials and before any selection partial.
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeNavigationStatePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeSelectionActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeSelectionNavigationPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeSelectionCommandActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeSelectionSearchPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeSelectionLinkActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeSelectionRunActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsReleaseOverviewPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n        ");
#nullable restore
  
		// The indentation written around the next few partials uses spaces instead of tabs. The
		// difference is only whitespace inside the script and has no effect on how it runs.
		Write(await Html.PartialAsync("Partials/IndexScriptsTestStabilityPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n        ");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsAutomationImportsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n        ");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsResultFeedbackPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeSelectionReportingActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeSelectionBugTrackerActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeSelectionStructureActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// The workspace inspector comes after all the tree-selection action partials and before
		// the tree keyboard and clipboard shortcut partials.
		Write(await Html.PartialAsync("Partials/IndexScriptsWorkspaceInspectorPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeKeyboardShortcutsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeClipboardShortcutsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeSelectionToolbarItemsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeToolbarPreparingPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeOpenLinkPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsLinkedItemsActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsAttachmentsActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsAttachmentsSelectionPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsAttachmentsDeletePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsAttachmentsMetadataPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsAttachmentsClipboardPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsAttachmentsUploadPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsLibraryAddOpenSelectionPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsLibraryAddStatePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsLibraryAddActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// The synchronize-test-cases actions and save partials follow each other here, well after
		// the first synchronize partial that was written with the library-add group.
		Write(await Html.PartialAsync("Partials/IndexScriptsSynchronizeTestCasesActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsSynchronizeTestCasesSavePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsInformationDynamicAttributesRenderPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsInformationDynamicAttributesEditorsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsInformationDynamicAttributesValuesPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsInformationDynamicAttributesActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// The library-add submit and modal-navigation partial comes after the dynamic-attribute
		// partials. That places it later than the library-add state and actions partials above.
		Write(await Html.PartialAsync("Partials/IndexScriptsLibraryAddSubmitAndModalNavigationPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsOpenLoadPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsAttachmentsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsRelatedActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsEditorsAndImagesPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsContainerSettingsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsEnvironmentSettingsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsBugTrackerPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsBugTrackerProjectsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsPermissionsGridPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsPermissionsSelectionActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsPermissionsModalActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// The permissions save partial is the last of four permissions partials, after the grid,
		// selection actions and modal actions.
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsPermissionsSavePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsObjectAttributesPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsObjectAttributesStatePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsSaveStatePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// The save-state partial just above comes before these save actions. The planned-case
		// partials below keep the same state-then-actions order, and so do the tree mutation
		// partials further down.
		Write(await Html.PartialAsync("Partials/IndexScriptsBasicsSaveActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedUnitDetailPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedUnitSavePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedCaseDetailOpenApplyPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedCaseDetailRelatedActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedCaseQuickRowsGridPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedCaseQuickRowsKeyboardPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedCaseQuickRowsColumnsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedCaseQuickRowsActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedCaseObjectAttributesPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedCaseObjectAttributesStatePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedCaseSaveStatePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsPlannedCaseSaveActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// The edit-run script and its save partial follow the planned-case save partials. The
		// clipboard and drag-and-drop partials come right after them.
		Write(await Html.PartialAsync("Partials/IndexScriptsEditRunPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsEditRunSavePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsClipboardPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsDragDropAndDuplicateActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsDuplicateModalPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeMutationStatePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsTreeMutationActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// Dashboard actions and details come before IndexScriptsDashboardPartial, and the
		// dashboard state and layout partials come after it. That order decides which load-time
		// statements of each have already run.
		Write(await Html.PartialAsync("Partials/IndexScriptsDashboardActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsDashboardDetailsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsDashboardPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsDashboardStatePartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsDashboardLayoutPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsRunCloneActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// The bug-tracker status and import-action partials come near the end of the element,
		// after the dashboard and run-clone partials.
		Write(await Html.PartialAsync("Partials/IndexScriptsBugTrackerStatusPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		Write(await Html.PartialAsync("Partials/IndexScriptsBugTrackerImportActionsPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n\t\t");
#nullable restore
  
		// This is the last partial inside the script element, so its load-time statements run
		// after those of every other partial in the element.
		Write(await Html.PartialAsync("Partials/IndexScriptsExportAndViewportPartial", Model));

#line default
#line hidden
#nullable disable
                // The inline script is closed before this partial, so DocumentKeyboardPartial
                // writes its own complete markup rather than raw JavaScript.
                WriteLiteral("\r\n\t</script>\r\n\t");
#nullable restore
  
		// Still part of the Scripts section, so it is output where the layout renders that
		// section, directly after the closing script tag. It receives the same Model as the script
		// partials.
		Write(await Html.PartialAsync("Partials/DocumentKeyboardPartial", Model));

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n");
            }
            );
            // Output resumes in the body here, directly after the section definition, because
            // defining a section writes nothing by itself.
            WriteLiteral("\r\n");
#nullable restore
 
	// Styles and the tree list are written straight into the body, so they appear wherever the
	// layout renders the body, not inside the Scripts section.
	Write(await Html.PartialAsync("Partials/IndexStylesTreeAndDialogsPartial", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	// Both style partials come before the tree list in the body, so their markup precedes the tree
	// markup that follows.
	Write(await Html.PartialAsync("Partials/IndexStylesModalAndToolbarPartial", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	// Written between the styles and the modals, and given the same Model as every script partial.
	Write(await Html.PartialAsync("Partials/IndexTreeListPartial", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n\r\n");
#nullable restore
 
	// Modal markup is rendered after the tree list. Together with the script partials, these give
	// the page its dialogs for editing, permissions, cloning, duplicating, archiving, linked
	// items, attachments, library adds, synchronisation, bug-tracker imports and the dashboard.
	Write(await Html.PartialAsync("Partials/BasicsModalPartial", Model));

#line default
#line hidden
#nullable disable
            // Whether these modal elements exist in the DOM when the inline script runs depends on
            // where the layout places the Scripts section relative to the body. This page does not
            // decide that.
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/PlannedUnitDetailModalPartial", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/PlannedCaseDetailModalPartial", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	// Markup partials take the same Model instance as the script partials, so both read the same
	// view-model values within one request.
	Write(await Html.PartialAsync("Partials/WorkflowModalPartial", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/BasicsPermissionModalsPartial", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/CloneAndEditRunModalsPartial", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/DuplicateAndArchiveModalsPartial", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n\r\n");
#nullable restore
 
	// A name ending in ".cshtml" is treated as a path relative to this view's folder and is not
	// searched for through the view locations. The extension-less "Partials/..." names above go
	// through the normal view-location search instead.
	Write(await Html.PartialAsync("Partials/PackageCopyModalPartial.cshtml", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/LinkedItemsModalPartial.cshtml", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/AttachmentsModalPartial.cshtml", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/LibraryAddModalPartial.cshtml", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/SynchronizeTestCasesModalPartial.cshtml", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/BugTrackerLastImportModalPartial.cshtml", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	Write(await Html.PartialAsync("Partials/DashboardModalPartial.cshtml", Model));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	// No "Partials/" prefix, so this name is found through the view-location search. Without an
	// explicit model argument the partial still receives this page's ViewData, including its
	// Model.
	Write(await Html.PartialAsync("_DashboardRetestModal"));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
#nullable restore
 
	// Also passes no model and relies on the view-location search, the same as the retest modal
	// above.
	Write(await Html.PartialAsync("_RunAssignmentHost"));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n");
            // Emitted in the page body after every modal partial, outside the Scripts section.
            // "defer" delays execution until the document has been parsed. The third argument is a
            // unique id for this tag-helper instance and must stay distinct from other ids in this
            // page.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "b61f239ff7e35ae39f3ee89857ccb3b55878bcedb563f4e7ebd4a85cdbbe822d50633", async() => {
            }
            );
            // CreateTagHelper obtains each helper through the page's tag-helper factory, so every
            // render gets a new instance with its services already supplied.
            __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.UrlResolutionTagHelper>();
            // Adding the helper to the context makes the runner call its Init and ProcessAsync. A
            // helper that is created but not added never affects the output.
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
            // The cast is needed because TagHelperAttribute.Value is typed as object. Here it
            // holds the string "~/js/status-share.js" from the static field.
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Src = (string)__tagHelperAttribute_0.Value;
            // Also registering the attribute in the context keeps src in the list of attributes
            // the helpers read and rewrite, so the rendered tag carries the resolved, versioned
            // URL.
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            // asp-append-version appends a query-string hash of the file's content to the URL, so
            // browsers fetch a new copy whenever status-share.js changes.
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.AppendVersion = true;
            // Recorded as a bound attribute. The script tag helper consumes it, and it does not
            // appear in the rendered HTML.
            __tagHelperExecutionContext.AddTagHelperAttribute("asp-append-version", __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.AppendVersion, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            // An empty write scope yields an empty buffer. Together with the Minimized style, this
            // renders a bare "defer" attribute with no value.
            BeginWriteTagHelperAttribute();
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            // Defer is not bound to any helper property, so it is added as a plain HTML attribute
            // and copied to the output unchanged. Html.Raw keeps the buffer from being encoded.
            __tagHelperExecutionContext.AddHtmlAttribute("defer", Html.Raw(__tagHelperStringValueBuffer), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.Minimized);
            // Runs Init on each added helper, then ProcessAsync in ascending Order. The version
            // hash is computed from the file under the web root. If that file is not found, the
            // URL is written without a version.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When no tag helper replaced the content, the original body is rendered, and that
            // body is empty here.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                // The delegate passed to Begin writes nothing, so the element renders as an
                // opening and closing script tag pair with no text between them.
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the start tag with its final attributes, the content and the end tag to the
            // page's current writer. That writer is the body output, because this tag sits outside
            // any section.
            Write(__tagHelperExecutionContext.Output);
            // End pops the scope opened by Begin above. Every Begin must be paired with exactly
            // one End, or later tag helpers on the page would write into the wrong scope.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by property injection when the page is activated, so these properties are null if
        /// the page is constructed directly.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Typed to the page model, so Html.PartialAsync calls without a model argument pass
        /// PerformedTestsIndexViewModel along through ViewData.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel> Html { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; }
    }
}
#pragma warning restore 1591
