/*
 * Emits one block of page script that reads and writes the bug tracker import dialog's DevExtreme
 * editors, resets its preview grids and renders status messages. ExecuteAsync writes the text in
 * pieces, inserting the mode names through Write between literal chunks, so the emitted JavaScript
 * compares against 'search' and 'stored'. The functions look up each widget by element id at call
 * time: a missing widget reads as '', 0 or false, and the setters skip it. The query getter and
 * setter route by the current mode, and the preview reset works on page-level variables that these
 * functions share with the rest of the import script.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestLibrary_Partials_IndexScriptsBugTrackerImportRequestStatePartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestLibrary/Partials/IndexScriptsBugTrackerImportRequestStatePartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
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
    /// Razor page that only emits script text. It defines the helpers that reset the import
    /// preview, read and write editor values, and format result messages.
    /// </summary>
    internal sealed class Areas_Project_Views_TestLibrary_Partials_IndexScriptsBugTrackerImportRequestStatePartial : RazorPage<TestLibraryIndexViewModel>
    {
        /// <summary>
        /// The failure formatter keeps only results whose IsSuccess is not true; with none it
        /// returns the response message or the generic error title. Otherwise it lists the message
        /// (or the partial-failure text), a heading, at most eight entries labelled by Key, then
        /// Summary, then '?', and a final line for the rest: eleven failures give eight entries
        /// plus a line with {0} replaced by 3. The message box renders these lines through pre-line
        /// white-space and inserts the message as text; an empty message empties and hides it.
        /// </summary>
        public override Task ExecuteAsync()
        {
            // Returns a promise in both branches so callers can chain. With mappings preserved,
            // pending grid edits are committed first. The current mappings and quick-group field
            // are then captured before the grids are emptied. Setting the quick-group source
            // fields to empty can overwrite the pending field. It is saved beforehand and written
            // back afterwards, so a later preview can restore it.
            WriteLiteral(@"
    function clearTestLibraryBugTrackerImportPreview(options) {
        const preserveMappings = options && options.preserveMappings;
        const preserveMessage = options && options.preserveMessage;
        const clearPreview = function () {
            if (preserveMappings) {
                testLibraryBugTrackerImportPendingMappings = getTestLibraryBugTrackerImportMappings();
                testLibraryBugTrackerImportPendingQuickGroupSourceField = getTestLibraryBugTrackerImportQuickGroupSourceField();
            }
            const pendingQuickGroupSourceField = testLibraryBugTrackerImportPendingQuickGroupSourceField;

            const grid = $('#TestLibraryBugTrackerImportGrid').dxDataGrid('instance');
            if (grid) {
                grid.clearSelection();
                grid.option('dataSource', []);
            }

            const mappingGrid = $('#TestLibraryBugTrackerImportMappingGrid').dxDataGrid('instance');
            if (mappingGrid) {
                mappingGrid.option('dataSource', []);
            }
            testLibraryCurrentBugTrackerImportSourceFields = [];
            testLibraryCurrentBugTrackerImportBaseDestinations = [];
            testLibraryCurrentBugTrackerImportQuickDestinations = [];
            testLibraryBugTrackerImportCanCreateDynamicAttributeFields = false;
            const createDynamicAttributes = $('#TestLibraryBugTrackerImportCreateDynamicAttributes').dxCheckBox('instance');
            if (createDynamicAttributes) {
                createDynamicAttributes.option('disabled', true);
            }
            setTestLibraryBugTrackerImportQuickGroupSourceFields([], [], '');
            testLibraryBugTrackerImportPendingQuickGroupSourceField = pendingQuickGroupSourceField;
            if (!preserveMessage) {
                showTestLibraryBugTrackerImportMessage('', false);
            }
            updateTestLibraryBugTrackerImportButtons();
        };

        if (preserveMappings) {
            return commitTestLibraryBugTrackerImportMappingEdits().then(clearPreview);
        }
        clearPreview();
        return $.when();
    }

    function getTestLibraryBugTrackerImportProjectId() {
        const projectSelect = $('#TestLibraryBugTrackerImportProject').dxSelectBox('instance');
        return projectSelect ? Number(projectSelect.option('value') || 0) : 0;
    }

    function getTestLibraryBugTrackerImportMode() {
        const modeSelect = $('#TestLibraryBugTrackerImportMode').dxSelectBox('instance');
        return normalizeTestLibraryBugTrackerImportMode(modeSelect ? modeSelect.option('value') || '' : '');
    }

    function isTestLibraryBugTrackerImportQueryRequired() {
        return getTestLibraryBugTrackerImportMode() !== '");
            // Only search mode lets the query be left blank. Ids, manual and stored all need one.
            Write("search");
            // Write HTML-encodes its argument, which leaves these plain lowercase words unchanged,
            // so the script compares against exactly 'search'. For example, mode 'ids' makes the
            // query required and mode 'search' does not.
            WriteLiteral(@"';
    }

    function getTestLibraryBugTrackerImportQueryValue() {
        if (getTestLibraryBugTrackerImportMode() === '");
            // The mode is read from the selector on every call, so switching modes changes which
            // editor supplies the query without clearing the value left in the other one.
            Write("stored");
            // In stored mode the query is the selected stored query's value. In every other mode
            // it is the trimmed text area.
            WriteLiteral(@"') {
            return getTestLibraryBugTrackerSelectBoxValue('TestLibraryBugTrackerImportStoredQuery');
        }

        return getTestLibraryBugTrackerTextAreaValue('TestLibraryBugTrackerImportQuery');
    }

    function setTestLibraryBugTrackerImportQueryValue(value) {
        if (getTestLibraryBugTrackerImportMode() === '");
            // The setter mirrors the getter's routing, and null or undefined is written as an
            // empty string rather than passed to the editor.
            Write("stored");
            // Only the editor for the current mode is written, so a saved query has to be restored
            // after the mode selector is set, or it lands in the other editor.
            WriteLiteral(@"') {
            setTestLibraryBugTrackerSelectBoxValue('TestLibraryBugTrackerImportStoredQuery', value || '');
            return;
        }

        setTestLibraryBugTrackerTextAreaValue('TestLibraryBugTrackerImportQuery', value || '');
    }

    function getTestLibraryBugTrackerImportIssueType() {
        return getTestLibraryBugTrackerSelectBoxValue('TestLibraryBugTrackerImportIssueType');
    }

    function getTestLibraryBugTrackerTextAreaValue(id) {
        const editor = $(`#${id}`).dxTextArea('instance');
        return editor ? (editor.option('value') || '').trim() : '';
    }

    function setTestLibraryBugTrackerTextAreaValue(id, value) {
        const editor = $(`#${id}`).dxTextArea('instance');
        if (editor) editor.option('value', value || '');
    }

    function getTestLibraryBugTrackerTextBoxValue(id) {
        const editor = $(`#${id}`).dxTextBox('instance');
        return editor ? (editor.option('value') || '').toString().trim() : '';
    }

    function setTestLibraryBugTrackerTextBoxValue(id, value) {
        const editor = $(`#${id}`).dxTextBox('instance');
        if (editor) editor.option('value', value || '');
    }

    function getTestLibraryBugTrackerSelectBoxValue(id) {
        const editor = $(`#${id}`).dxSelectBox('instance');
        return editor ? (editor.option('value') || '').toString().trim() : '';
    }

    function setTestLibraryBugTrackerSelectBoxValue(id, value) {
        const editor = $(`#${id}`).dxSelectBox('instance');
        if (editor) editor.option('value', value || '');
    }

    function getTestLibraryBugTrackerCheckBoxValue(id) {
        const editor = $(`#${id}`).dxCheckBox('instance');
        return editor ? editor.option('value') === true : false;
    }

    function setTestLibraryBugTrackerCheckBoxValue(id, value) {
        const editor = $(`#${id}`).dxCheckBox('instance');
        if (editor) editor.option('value', value === true);
    }

    function formatTestLibraryBugTrackerImportIssueFailures(response) {
        const failedIssues = (response && response.IssueResults ? response.IssueResults : [])
            .filter(function (item) {
                return item && item.IsSuccess !== true;
            });

        if (failedIssues.length <= 0) {
            return response && response.Message ? response.Message : testLibraryErrorTitle;
        }

        const lines = [
            response.Message || testLibraryBugTrackerImportPartialFailuresText,
            testLibraryBugTrackerImportFailedIssuesText
        ];
        failedIssues.slice(0, 8).forEach(function (item) {
            const label = item.Key || item.Summary || '?';
            lines.push(`- ${label}: ${item.Message || testLibraryErrorTitle}`);
        });
        if (failedIssues.length > 8) {
            lines.push(`- ${testLibraryBugTrackerImportMoreFailuresText.replace('{0}', failedIssues.length - 8)}`);
        }

        return lines.join('\n');
    }

    function showTestLibraryBugTrackerImportMessage(message, isError) {
        const element = $('#TestLibraryBugTrackerImportMessage');
        if (!message) {
            element.empty().addClass('d-none');
            return;
        }

        element
            .toggleClass('alert-danger', isError === true)
            .toggleClass('alert-info', isError !== true)
            .removeClass('d-none')
            .css('white-space', 'pre-line')
            .text(message);
    }

");
            // Nothing in the method awaits, so it returns an already completed task once the whole
            // script has been written to the page output.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Filled from dependency injection by the Razor page activator before ExecuteAsync runs,
        /// like the injected properties below.
        /// </summary>
        [RazorInject]
        public IAuthorizationService AuthorizationService { get; private set; }

        /// <summary>
        /// Builds model expressions for tag helpers bound to TestLibraryIndexViewModel.
        /// </summary>
        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        /// <summary>
        /// Generates URLs from routes and actions for the current request.
        /// </summary>
        [RazorInject]
        public IUrlHelper Url { get; private set; }

        /// <summary>
        /// Invokes view components by name or type.
        /// </summary>
        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        /// <summary>
        /// Serializes objects to JSON for use in script output.
        /// </summary>
        [RazorInject]
        public IJsonHelper Json { get; private set; }

        /// <summary>
        /// Typed to TestLibraryIndexViewModel, matching the model type of the page's base class.
        /// </summary>
        [RazorInject]
        public IHtmlHelper<TestLibraryIndexViewModel> Html { get; private set; }
    }
}
