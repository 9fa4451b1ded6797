/*
 * Writes a block of client-side JavaScript that fills the bug tracker import dialog with the
 * projects and search modes available for the current test library item. The loader fetches the
 * project list as JSON, picks a starting project and mode from stored options or simple defaults,
 * and fills the project and mode select boxes. It then hands off to the capability updater, which
 * rebuilds the mode, issue type and stored query editors from the selected project's capabilities.
 * That updater in turn calls the mode-editor toggler. The functions share the response-level
 * capabilities variable and a restoring flag that marks programmatic option changes.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestLibrary_Partials_IndexScriptsBugTrackerImportProjectCapabilitiesPartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestLibrary/Partials/IndexScriptsBugTrackerImportProjectCapabilitiesPartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using SybeNix.RuntimeClientServerShared;
    using global::SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;
    using global::SybeNix.WebMvcApplication.Models;

    /// <summary>
    /// A view page typed to TestLibraryIndexViewModel whose output is fixed text and constant
    /// strings, so the emitted script is the same whatever model is passed.
    /// </summary>
    internal sealed class Areas_Project_Views_TestLibrary_Partials_IndexScriptsBugTrackerImportProjectCapabilitiesPartial : RazorPage<TestLibraryIndexViewModel>
    {
        /// <summary>
        /// Writes the script in one synchronous pass; the mode keys are written with Write between
        /// literal fragments, so the fragments must stay in this order to form valid JavaScript
        /// such as modes.push({ Value: 'ids', Text: ... }).
        /// </summary>
        public override Task ExecuteAsync()
        {
            // The loader returns early when there is no current import item or when
            // beginTestLibraryBugTrackerImportAction refuses; the always handler pairs that begin
            // with finishTestLibraryBugTrackerImportAction and hides the loading panel on success
            // or failure. Project ids go through Number(x || 0) so 7 and "7" match. For example,
            // stored ProjectId 7 is kept if a project 7 is listed; otherwise a single listed
            // project is chosen; otherwise nothing is selected. The restoring flag is cleared in
            // finally even if setting an option throws. A missing project list is reported before
            // a missing mode list.
            WriteLiteral(@"
    var testLibraryBugTrackerImportResponseCapabilities = null;

    function loadTestLibraryBugTrackerImportProjects() {
        if (!testLibraryCurrentBugTrackerImportData) return;
        if (!beginTestLibraryBugTrackerImportAction()) return;

        App.showLoadingPanelSimple();

        $.getJSON(testLibraryBugTrackerImportProjectsUrlTemplate.replace('__id__', testLibraryCurrentBugTrackerImportData.ItemId))
            .done(function (response) {
                if (!response || response.IsSuccess !== true) {
                    showTestLibraryBugTrackerImportMessage(response && response.Message ? response.Message : testLibraryErrorTitle, true);
                    return;
                }

                testLibraryBugTrackerImportResponseCapabilities = response.Capabilities || null;
                const projects = response.Projects || [];
                const storedOptions = loadTestLibraryBugTrackerImportOptions();
                const storedProjectId = Number(storedOptions.ProjectId || 0);
                const initialProjectId = storedProjectId && projects.some(function (project) {
                    return Number(project.ProjectId || 0) === storedProjectId;
                })
                    ? storedProjectId
                    : projects.length === 1 ? projects[0].ProjectId : null;
                const initialProject = projects.find(function (project) {
                    return Number(project.ProjectId || 0) === Number(initialProjectId || 0);
                });
                const initialCapabilities = initialProject && initialProject.Capabilities
                    ? initialProject.Capabilities
                    : response.Capabilities || {};
                const modes = createTestLibraryBugTrackerImportModes(initialCapabilities);
                const initialMode = modes.some(function (mode) {
                    return mode.Value === storedOptions.Mode;
                })
                    ? storedOptions.Mode
                    : modes.length > 0 ? modes[0].Value : null;
                const projectSelect = $('#TestLibraryBugTrackerImportProject').dxSelectBox('instance');
                const modeSelect = $('#TestLibraryBugTrackerImportMode').dxSelectBox('instance');
                testLibraryBugTrackerImportRestoringOptions = true;
                try {
                    if (projectSelect) {
                        projectSelect.option({
                            dataSource: projects,
                            disabled: projects.length <= 0,
                            value: initialProjectId
                        });
                    }

                    if (modeSelect) {
                        modeSelect.option({
                            dataSource: modes,
                            disabled: modes.length <= 0,
                            value: initialMode
                        });
                    }
                } finally {
                    testLibraryBugTrackerImportRestoringOptions = false;
                }
                updateTestLibraryBugTrackerImportCapabilityEditors({ preferredMode: initialMode });
                restoreTestLibraryBugTrackerImportOptions({ restoreProject: false, restoreMode: false });

                if (projects.length <= 0) {
                    showTestLibraryBugTrackerImportMessage(testLibraryBugTrackerImportNoProjectsText, true);
                } else if (modes.length <= 0) {
                    showTestLibraryBugTrackerImportMessage(testLibraryBugTrackerImportNoSearchModeText, true);
                } else {
                    showTestLibraryBugTrackerImportMessage('', false);
                }

                updateTestLibraryBugTrackerImportButtons();
                updateTestLibraryBugTrackerImportProfileButtons();
            })
            .fail(function (xhr) {
                App.handleErrorXHR(xhr);
            })
            .always(function () {
                App.hideLoadingPanel();
                finishTestLibraryBugTrackerImportAction();
            });
    }

    function createTestLibraryBugTrackerImportModes(capabilities) {
        const modes = [];
        const hasCapabilities = capabilities && Object.keys(capabilities).length > 0;
        if (!hasCapabilities || capabilities.CanGetIssuesByIds === true) {
            modes.push({ Value: '");
            // The ids mode is offered when capabilities are null or an empty object, or when
            // CanGetIssuesByIds is true; with capabilities {} only ids and search are produced.
            Write("ids");
            WriteLiteral(@"', Text: testLibraryBugTrackerImportIdsText });
        }
        if (!hasCapabilities || capabilities.CanGetIssuesBySearchText === true) {
            modes.push({ Value: '");
            // The search mode follows the same rule as ids: it is offered by default and dropped
            // only when non-empty capabilities leave CanGetIssuesBySearchText not true.
            Write("search");
            WriteLiteral(@"', Text: testLibraryBugTrackerImportSearchText });
        }
        if (hasCapabilities && capabilities.CanGetIssuesByManualQuery === true) {
            modes.push({ Value: '");
            // The manual query mode needs a non-empty capabilities object with
            // CanGetIssuesByManualQuery strictly true, so it is never offered by default.
            Write("manual");
            WriteLiteral(@"', Text: testLibraryBugTrackerImportManualQueryText });
        }
        if (hasCapabilities && capabilities.CanGetIssuesByStoredQuery === true && Array.isArray(capabilities.StoredQueries) && capabilities.StoredQueries.length > 0) {
            modes.push({ Value: '");
            // The stored query mode also needs StoredQueries to be a non-empty array, so a tracker
            // that allows stored queries but has none saved gets no stored mode.
            Write("stored");
            // Modes come out in the order ids, search, manual, stored, and callers use the first
            // entry as the default when the preferred mode is not available.
            WriteLiteral(@"', Text: testLibraryBugTrackerImportStoredQueryText });
        }

        return modes;
    }

    function getTestLibraryBugTrackerImportSelectedProjectCapabilities() {
        const projectSelect = $('#TestLibraryBugTrackerImportProject').dxSelectBox('instance');
        const selectedProject = projectSelect ? projectSelect.option('selectedItem') : null;
        return selectedProject && selectedProject.Capabilities ? selectedProject.Capabilities : testLibraryBugTrackerImportResponseCapabilities;
    }

    function updateTestLibraryBugTrackerImportCapabilityEditors(options) {
        const capabilities = getTestLibraryBugTrackerImportSelectedProjectCapabilities();
        const modes = createTestLibraryBugTrackerImportModes(capabilities);
        const modeSelect = $('#TestLibraryBugTrackerImportMode').dxSelectBox('instance');
        const modeValues = modes.map(function (mode) { return mode.Value; });
        const preferredMode = options && options.preferredMode ? normalizeTestLibraryBugTrackerImportMode(options.preferredMode) : getTestLibraryBugTrackerImportMode();
        const nextMode = modeValues.indexOf(preferredMode) >= 0
            ? preferredMode
            : modes.length > 0 ? modes[0].Value : '");
            // The preferred mode is the normalized option value or, when none is passed, the
            // current mode. If it is not among the new modes, the first mode wins; for example,
            // preferred ids with modes [search, manual] gives search. With no modes at all, the
            // value falls back to ids while the select is disabled.
            Write("ids");
            // Saves the previous restoring flag and puts it back in finally, so calls made while
            // an outer restore is running leave the flag true. The issue type list always starts
            // with an all-types entry whose Value is ''. The current issue type and stored query
            // are kept only if they still appear in the new lists; otherwise they reset to ''.
            WriteLiteral(@"';
        const wasRestoringOptions = testLibraryBugTrackerImportRestoringOptions;
        testLibraryBugTrackerImportRestoringOptions = true;

        try {
            if (modeSelect) {
                modeSelect.option({
                    dataSource: modes,
                    disabled: modes.length <= 0,
                    value: nextMode
                });
            }

            const issueTypes = capabilities && Array.isArray(capabilities.IssueTypes) ? capabilities.IssueTypes : [];
            const canFilterByType = capabilities && capabilities.CanGetIssuesByType === true && issueTypes.length > 0;
            const typeOptions = [{ Value: '', Text: testLibraryBugTrackerImportAllIssueTypesText }].concat(issueTypes);
            const issueTypeSelect = $('#TestLibraryBugTrackerImportIssueType').dxSelectBox('instance');
            if (issueTypeSelect) {
                const currentIssueType = issueTypeSelect.option('value') || '';
                const nextIssueType = typeOptions.some(function (item) { return item.Value === currentIssueType; }) ? currentIssueType : '';
                issueTypeSelect.option({
                    dataSource: typeOptions,
                    disabled: !canFilterByType,
                    value: nextIssueType
                });
            }
            $('#TestLibraryBugTrackerImportIssueTypeRow').toggleClass('d-none', !canFilterByType);

            const storedQueries = capabilities && Array.isArray(capabilities.StoredQueries) ? capabilities.StoredQueries : [];
            const storedQuerySelect = $('#TestLibraryBugTrackerImportStoredQuery').dxSelectBox('instance');
            if (storedQuerySelect) {
                const currentStoredQuery = storedQuerySelect.option('value') || '';
                const nextStoredQuery = storedQueries.some(function (item) { return item.Value === currentStoredQuery; }) ? currentStoredQuery : '';
                storedQuerySelect.option({
                    dataSource: storedQueries,
                    disabled: storedQueries.length <= 0,
                    value: nextStoredQuery
                });
            }
        } finally {
            testLibraryBugTrackerImportRestoringOptions = wasRestoringOptions;
        }

        updateTestLibraryBugTrackerImportModeEditors();
    }

    function updateTestLibraryBugTrackerImportModeEditors() {
        const isStoredQueryMode = getTestLibraryBugTrackerImportMode() === '");
            // Stored query mode shows the stored query picker in place of the free query box, and
            // the query history stays hidden in that mode or when there are no history entries.
            Write("stored");
            WriteLiteral(@"';
        $('#TestLibraryBugTrackerImportQueryContainer').toggleClass('d-none', isStoredQueryMode);
        $('#TestLibraryBugTrackerImportStoredQueryContainer').toggleClass('d-none', !isStoredQueryMode);
        $('#TestLibraryBugTrackerImportQueryHistoryContainer').toggleClass(
            'd-none',
            isStoredQueryMode || createTestLibraryBugTrackerImportQueryHistoryOptions().length <= 0);
    }
");
            // Nothing is awaited, so a completed task is returned after writing.
            return Task.CompletedTask;
        }

        /// <summary>
        /// These RazorInject properties are set when the page is activated, before ExecuteAsync
        /// runs; the script written above reads none of them.
        /// </summary>
        [RazorInject]
        public IAuthorizationService AuthorizationService { get; private set; }

        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        /// <summary>
        /// The HTML helper is typed to the same view model as the page.
        /// </summary>
        [RazorInject]
        public IHtmlHelper<TestLibraryIndexViewModel> Html { get; private set; }
    }
}
