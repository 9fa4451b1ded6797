/*
 * Emits into the page a script block that adds keyboard shortcuts and builds the widgets for the
 * test-runs list. Enter in the search box runs coreDoFilter, and F9 outside any editor runs
 * reloadGrid while the refresh button is enabled. When the document is ready, the script builds
 * the clone-dialog text boxes, select box and radio group, plus the last-import results grid. The
 * script calls globals it does not declare: coreDoFilter, reloadGrid, the CloneTestRun functions,
 * cloneTestRunModeItems, the bugTracker caption variables, and the grid callbacks declared in the
 * BugTrackerLastImportGrid partial. These must exist when the ready callback runs or a handler
 * fires.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestRuns_Partials_IndexScripts02InitializationPartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestRuns/Partials/IndexScripts02InitializationPartial.cshtml")]
#pragma warning disable 1998

namespace AspNetCoreGeneratedDocument
{
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.Hosting;
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestRuns;

    /// <summary>
    /// Ties this page class to its view path, which is the key the Razor runtime uses to find it.
    /// </summary>
    [RazorCompiledItemMetadata("Identifier", "/Areas/Project/Views/TestRuns/Partials/IndexScripts02InitializationPartial.cshtml")]
    internal sealed class Areas_Project_Views_TestRuns_Partials_IndexScripts02InitializationPartial : RazorPage<TestRunsViewModel>
    {
        /// <summary>
        /// Writes only fixed text and the number 1, never reading the model, so the output is the
        /// same for every request. The method has no await, which is why warning 1998 is disabled
        /// around the file.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Plain Enter only: any modifier (for example Shift+Enter) lets the key through
            // unchanged. keyCode 13 covers browsers without event.key. preventDefault and
            // stopPropagation stop the key's default action and outer handlers from running along
            // with the filter.
            WriteLiteral("\r\n\t\tfunction testRunsSearchPanelTextBoxKeyDown(event) {\r\n\t\t\tif (!event) return;\r\n\r\n\t\t\tconst isEnterKey = event.key === \'Enter\' || event.keyCode === 13;\r\n\t\t\tif (!isEnterKey || event.altKey || event.ctrlKey || event.metaKey || event.shiftKey) return;\r\n\r\n\t\t\tevent.preventDefault();\r\n\t\t\tevent.stopPropagation();\r\n\t\t\tcoreDoFilter();\r\n\t\t}\r\n\r\n\t\tfunction testRunsDocumentRefreshShortcutKeyDown(event) {\r\n\t\t\tif (!testRunsIsRefreshShortcut(event) || testRunsShouldIgnoreDocumentShortcutTarget(event.target)) return;\r\n\r\n\t\t\tconst button = document.getElementById(\'");
            // The refresh button's id sits in its own literal. The F9 handler below treats the
            // button as unavailable if it is missing, has the disabled property, or carries the
            // disabled class.
            WriteLiteral("TestRunsRefreshButton");
            // F9 counts only without modifiers, matched by key name or keyCode 120.
            WriteLiteral(@"');
			if (!button || button.disabled || button.classList.contains('disabled')) return;

			event.preventDefault();
			event.stopPropagation();
			reloadGrid();
		}

		function testRunsIsRefreshShortcut(event) {
			if (!event || event.altKey || event.ctrlKey || event.metaKey || event.shiftKey) return false;

			return event.key === 'F9' || event.keyCode === 120;
		}

		function testRunsShouldIgnoreDocumentShortcutTarget(target) {
			");
            // A target inside a native input, a contenteditable region or a DevExtreme editor
            // wrapper suppresses the F9 shortcut, so the key keeps its normal meaning while the
            // user types. The ready callback attaches the document handlers under jQuery event
            // namespaces, so each can be detached on its own.
            WriteLiteral(@"return target && $(target).closest('input, textarea, select, [contenteditable=""true""], .dx-texteditor, .dx-dropdowneditor').length > 0;
		}

		$(function () {
			const inputField = document.getElementById('SearchPanelTextBox');
			if (inputField) inputField.addEventListener('keydown', testRunsSearchPanelTextBoxKeyDown);
			$(document).on('keydown.testRunsRefreshShortcut', testRunsDocumentRefreshShortcutKeyDown);

			$('#CloneTestRunTestPlanTextBox').dxTextBox({
				readOnly: true,
				onEnterKey: CloneTestRunSaveButton_Click
			});

			$('#CloneTestRunTitleTextBox').dxTextBox({
				valueChangeEvent: 'keyup',
				onEnterKey: CloneTestRunSaveButton_Click,
				onValueChanged: updateCloneTestRunSaveButtonState
			});

			$('#CloneTestRunEnvironmentSelectBox').dxSelectBox({
				acceptCustomValue: false,
				searchEnabled: true,
				onValueChanged: updateCloneTestRunSaveButtonState,
				onEnterKey: CloneTestRunSaveButton_Click
			});

			const cloneTestRunModeRadioGroupElement = $('#CloneT");
            // The clone-mode radio group reads id and text from each cloneTestRunModeItems entry.
            // Any change re-runs updateCloneTestRunSaveButtonState, like the title box and
            // environment box above.
            WriteLiteral("estRunModeRadioGroup');\r\n\t\t\tcloneTestRunModeRadioGroupElement.dxRadioGroup({\r\n\t\t\t\tdataSource: cloneTestRunModeItems,\r\n\t\t\t\tvalueExpr: \'id\',\r\n\t\t\t\tdisplayExpr: \'text\',\r\n\t\t\t\tlayout: \'vertical\',\r\n\t\t\t\tvalue: ");
            // The initial clone mode is the item whose id is 1; if no item has that id, nothing
            // starts selected.
            Write(1);
            // The last-import grid is built only when its host element exists, so the same script
            // works on pages without it.
            WriteLiteral(@",
				onValueChanged: updateCloneTestRunSaveButtonState
			});
			cloneTestRunModeRadioGroupElement.on('keydown', submitCloneTestRunModeFromEnterKey);
			$(document).on('keydown.testRunsCloneDialogShortcuts', testRunsCloneDialogDocumentKeyDown);

			const lastResultGrid = $('#BugTrackerCommentImportLastResultGrid');
			if (lastResultGrid.length) {
				lastResultGrid.dxDataGrid({
					dataSource: bugTrackerCommentImportLastResultItems,
					wordWrapEnabled: true,
					noDataText: bugTrackerLastImportNoRowsText,
					showBorders: false,
					showColumnLines: false,
					rowAlternationEnabled: true,
					columnAutoWidth: true,
					focusedRowEnabled: true,
					searchPanel: {
						visible: true,
						placeholder: bugTrackerLastImportSearchText
					},
					filterRow: {
						visible: false
					},
					headerFilter: {
						visible: false
					},
					groupPanel: {
						visible: false
					},
					grouping: {
						autoExpandAll: true,
						contextMenuEnabled: false
					},
");
            // The first column prefers AlternativeBugID, then BugID, then an empty string. For
            // example, {AlternativeBugID: '', BugID: '42'} shows 42, because the empty string is
            // falsy.
            WriteLiteral(@"					columns: [
						{
							caption: bugTrackerLastImportIssueCaption,
							width: 140,
							calculateCellValue: function (row) {
								return row.AlternativeBugID || row.BugID || '';
							}
						},
						{
							dataField: 'BugTrackerDate',
							caption: bugTrackerLastImportDateCaption,
							width: 160
						},
						{
							dataField: 'BugTrackerReporter',
							caption: bugTrackerLastImportReporterCaption,
							width: 180
						},
						{
							dataField: 'BugTrackerText',
							caption: bugTrackerLastImportTextCaption,
							minWidth: 260
						},
						{
							caption: bugTrackerLastImportOpenCaption,
							width: 110,
							allowSorting: false,
							allowFiltering: false,
							cellTemplate: testRunsBugTrackerLastImportOpenCellTemplate
						}
					],
					paging: {
						enabled: true,
						pageSize: 10
					},
					pager: {
						visible: true,
						showInfo: true,
						showNavigationButtons: true
					},
					onContentReady: ens");
            // onContentReady keeps a visible row focused, so the Enter handler always has a row to
            // resolve after paging or searching.
            WriteLiteral(@"ureTestRunsBugTrackerLastImportFocusedRow,
					onKeyDown: testRunsBugTrackerLastImportGridKeyDown,
					onRowDblClick: testRunsBugTrackerLastImportRowDblClick
				});
			}
		});

		function testRunsCloneDialogDocumentKeyDown(event) {
			if (!testRunsCloneDialogIsPopupVisible() ||
				cloneTestRunIsBusy) {
				return;
			}

			if (testRunsCloneDialogIsCancelShortcut(event)) {
				if ($('#CloneTestRunCancelButton').prop('disabled')) return;

				if (event.preventDefault) event.preventDefault();
				if (event.stopPropagation) event.stopPropagation();
				closeCloneTestRunPopup();
				return;
			}

			if (!testRunsCloneDialogIsSaveShortcut(event) ||
				$('#CloneTestRunSaveButton').prop('disabled')) {
				return;
			}

			if (event.preventDefault) event.preventDefault();
			if (event.stopPropagation) event.stopPropagation();
			CloneTestRunSaveButton_Click();
		}

		function testRunsCloneDialogIsSaveShortcut(event) {
			if (!event || event.altKey || event.shiftKey || (!event.ctrl");
            // The clone-dialog shortcuts act only while the popup is visible and
            // cloneTestRunIsBusy is false. Escape with no modifiers closes the popup unless Cancel
            // is disabled. Ctrl+S or Cmd+S (with no Alt or Shift) saves unless Save is disabled,
            // and preventDefault stops the browser's own save action. The visibility check returns
            // false before asking for the dxPopup instance when the element is absent or not yet a
            // popup.
            WriteLiteral(@"Key && !event.metaKey)) return false;

			const key = (event.key || '').toLowerCase();
			return key === 's' || event.keyCode === 83;
		}

		function testRunsCloneDialogIsCancelShortcut(event) {
			if (!event || event.altKey || event.ctrlKey || event.metaKey || event.shiftKey) return false;

			return event.key === 'Escape' || event.key === 'Esc' || event.keyCode === 27;
		}

		function testRunsCloneDialogIsPopupVisible() {
			const popupElement = $('#CloneTestRunPopup');
			if (!popupElement.length || !popupElement.data('dxPopup')) return false;

			const popup = popupElement.dxPopup('instance');
			return !!popup && popup.option('visible') === true;
		}
");
        }

        /// <summary>
        /// These properties are set by the view activator through RazorInject; ExecuteAsync above
        /// reads none of them.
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

        [RazorInject]
        public IHtmlHelper<TestRunsViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1998
#pragma warning restore 1591
