/*
 * Emits the global JavaScript callbacks that the last-import grid configuration refers to. They
 * render an Open link per row, navigate to a row's TestRunUrl on double-click or Enter, and keep a
 * visible row focused after each content load. Both navigation paths skip events that start on
 * links, buttons, inputs or editors, and rows without a TestRunUrl. The functions must be on the
 * page before the grid is created, because its options name them directly.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestRuns_Partials_IndexScripts03BugTrackerLastImportGridPartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestRuns/Partials/IndexScripts03BugTrackerLastImportGridPartial.cshtml")]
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
    [RazorCompiledItemMetadata("Identifier", "/Areas/Project/Views/TestRuns/Partials/IndexScripts03BugTrackerLastImportGridPartial.cshtml")]
    internal sealed class Areas_Project_Views_TestRuns_Partials_IndexScripts03BugTrackerLastImportGridPartial : RazorPage<TestRunsViewModel>
    {
        public override async Task ExecuteAsync()
        {
            // Rows without TestRunUrl get an empty cell. The caption goes in as a text node, so
            // its text is never parsed as HTML. A double-click that starts on the Open link or
            // another control is ignored, leaving that control's own action to run.
            WriteLiteral("\r\n\t\tfunction testRunsBugTrackerLastImportOpenCellTemplate(container, options) {\r\n\t\t\tconst row = options && options.data ? options.data : null;\r\n\t\t\tif (!row || !row.TestRunUrl) return;\r\n\r\n\t\t\t$(\'<a/>\')\r\n\t\t\t\t.attr(\'href\', row.TestRunUrl)\r\n\t\t\t\t.addClass(\'btn btn-outline-secondary btn-sm\')\r\n\t\t\t\t.append($(\'<i/>\').addClass(\'bi bi-box-arrow-up-right me-1\'))\r\n\t\t\t\t.append(document.createTextNode(bugTrackerLastImportOpenCaption))\r\n\t\t\t\t.appendTo(container);\r\n\t\t}\r\n\r\n\t\tfunction testRunsBugTrackerLastImportRowDblClick(e) {\r\n\t\t\tif (!e || !e.data || !e.data.TestRunUrl || testRunsBugTrackerLastImportShouldIgnoreRowDblClick(e)) return;\r\n\r\n\t\t\twindow.location.href = e.data.TestRunUrl;\r\n\t\t}\r\n\r\n\t\tfunction testRunsBugTrackerLastImportShouldIgnoreRowDblClick(e) {\r\n\t\t\tconst target = e && e.event ? e.event.target : null;\r\n\t\t\treturn testRunsBugTrackerLastImportShouldIgnoreGridShortcutTarget(target);\r\n\t\t}\r\n\r\n\t\tfunction testRunsBugTrackerLastImportShouldIgnoreGridShortcutTarget(target) {\r\n\t\t\treturn target && $(target).closest(\'a, button, ");
            // The key handler calls this mark-handled function: it sets e.handled so the grid
            // skips its own handling of the key, and it stops the browser event. The focused-row
            // lookup uses the component it is given, or else finds the grid by id, and returns
            // null if neither is available.
            WriteLiteral(@"input, label, select, textarea, [contenteditable=""true""], .dx-texteditor, .dx-dropdowneditor, .dx-button, .dx-link').length > 0;
		}

		function testRunsBugTrackerLastImportMarkGridShortcutHandled(e) {
			if (!e) return;

			e.handled = true;
			if (e.event) {
				if (typeof e.event.preventDefault === 'function') e.event.preventDefault();
				if (typeof e.event.stopPropagation === 'function') e.event.stopPropagation();
			}
		}

		function getTestRunsBugTrackerLastImportFocusedRowData(component) {
			const gridHost = $('#BugTrackerCommentImportLastResultGrid');
			const grid = component || (gridHost.length && gridHost.data('dxDataGrid')
				? gridHost.dxDataGrid('instance')
				: null);
			if (!grid) return null;

			const visibleRows = typeof grid.getVisibleRows === 'function'
				? grid.getVisibleRows()
				: [];
			const focusedRowKey = grid.option ? grid.option('focusedRowKey') : null;
			if (focusedRowKey !== undefined && focusedRowKey !== null) {
				const focusedRow = visibleRo");
            // The lookup tries three sources in turn: the focused key matched to a visible data
            // row, then focusedRowIndex within the current page, then exactly one selected row.
            // For example, with index 3 and only 2 visible rows the index is out of range, so one
            // selected row is returned if there is one, otherwise null.
            WriteLiteral(@"ws.find(function (row) {
					return row && row.rowType === 'data' && row.key === focusedRowKey;
				});
				if (focusedRow && focusedRow.data) return focusedRow.data;
			}

			const focusedRowIndex = grid.option ? grid.option('focusedRowIndex') : null;
			if (Number.isInteger(focusedRowIndex) && focusedRowIndex >= 0 && focusedRowIndex < visibleRows.length) {
				const row = visibleRows[focusedRowIndex];
				if (row && row.rowType === 'data') return row.data;
			}

			const selectedRowsData = typeof grid.getSelectedRowsData === 'function'
				? grid.getSelectedRowsData()
				: [];
			return selectedRowsData.length === 1 ? selectedRowsData[0] : null;
		}

		function ensureTestRunsBugTrackerLastImportFocusedRow(e) {
			const grid = e && e.component ? e.component : null;
			if (!grid || typeof grid.option !== 'function') return;

			const visibleRows = typeof grid.getVisibleRows === 'function'
				? grid.getVisibleRows()
				: [];
			const focusedRowKey = grid.option('focusedRowKey');
			const hasVisibleFocusedRow =
				focusedRowKey !== undefined &&
				focusedRowKey !== null &&
				visibleRows.some(function (row) {
					return row && row.rowType === 'data' && row.key === focusedRowKey;
				});
			if (hasVisibleFocusedRow) return;

			const firstDataRow = visibleRows.find(function (row) {
				return row && row.rowType === 'data' && row.key !== undefined && row.key !== null;
			});
			grid.option('focusedRowKey'");
            // If the focused key is not among the visible data rows (for example after a search
            // hides it), focus moves to the first data row with a key, or is cleared to null when
            // the page has none. The Enter handler marks the event handled before navigating.
            WriteLiteral(@", firstDataRow ? firstDataRow.key : null);
		}

		function testRunsBugTrackerLastImportGridKeyDown(e) {
			const event = e && e.event ? e.event : null;
			if (!event || testRunsBugTrackerLastImportShouldIgnoreGridShortcutTarget(event.target)) return;
			if (event.key !== 'Enter' && event.keyCode !== 13) return;

			const row = getTestRunsBugTrackerLastImportFocusedRowData(e.component);
			if (!row || !row.TestRunUrl) return;

			testRunsBugTrackerLastImportMarkGridShortcutHandled(e);
			window.location.href = row.TestRunUrl;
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
