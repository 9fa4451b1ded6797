/*
 * Writes the script that creates the quick-rows dxDataGrid once and reconfigures it for each
 * planned case. initializePerformedTestsPlannedCaseQuickRowsGrid builds the grid read-only with no
 * columns. It wires row insert, update and remove to the upsert and remove helpers, and each of
 * those also marks the planned-case detail dirty. performedTestsApplyPlannedCaseQuickRows later
 * replaces the shared performedTestsPlannedCaseQuickRowsData, resets the client-key counter, and
 * pushes the rows, columns and edit permissions into the grid. If apply runs before the grid
 * exists, only the shared state, visibility classes and action buttons are updated.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_PerformedTests_Partials_IndexScriptsPlannedCaseQuickRowsGridPartial), @"mvc.1.0.view", @"/Areas/Project/Views/PerformedTests/Partials/IndexScriptsPlannedCaseQuickRowsGridPartial.cshtml")]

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
    using SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests;

    /// <summary>
    /// Typed to PerformedTestsIndexViewModel, but the output is constant text that reads no model
    /// value.
    /// </summary>
    internal sealed class Areas_Project_Views_PerformedTests_Partials_IndexScriptsPlannedCaseQuickRowsGridPartial : RazorPage<PerformedTestsIndexViewModel>
    {
        /// <summary>
        /// Writes the script as two literal chunks and completes synchronously.
        /// </summary>
        public override Task ExecuteAsync()
        {
            // Separates the script from the output written before it.
            WriteLiteral("\r\n");
            // Each new row gets a negative client key that counts down from -1 (-1, then -2).
            // Apply resets the counter to -1 every time. Rows come from the variant's
            // QuickRowsDataAsDictionary when it is an array, else from the model's, else [].
            // Editing requires HasQuickRowsGrid true, a Fields array, CanEditQuickRows true,
            // readOnly not true and a truthy variant. For example, with readOnly true the grid
            // still shows, but the add and action buttons are hidden and editing and dragging are
            // turned off. onToolbarPreparing empties the toolbar so the built-in edit buttons
            // never appear.
            WriteLiteral(@"
		function initializePerformedTestsPlannedCaseQuickRowsGrid() {
			const gridElement = $('#PerformedTestsPlannedCaseQuickRowsGrid');
			if (gridElement.length <= 0) return;

			gridElement.dxDataGrid({
				dataSource: performedTestsPlannedCaseQuickRowsData,
				keyExpr: performedTestsQuickRowsClientKeyName,
				wordWrapEnabled: true,
				focusedRowEnabled: true,
				columns: [],
				editing: {
					mode: 'cell',
					allowUpdating: false,
					allowAdding: false,
					allowDeleting: false,
					useIcons: true
				},
				rowDragging: {
					allowReordering: false,
					showDragIcons: false,
					onReorder: PerformedTestsPlannedCaseQuickRowsGrid_Reorder
				},
				toolbar: {
					visible: false,
					items: []
				},
				onInitNewRow: function (e) {
					e.data[performedTestsQuickRowsClientKeyName] = performedTestsPlannedCaseQuickRowsNextClientKey--;
					e.data[performedTestsQuickRowsHiddenColumnName] = null;
					getPerformedTestsPlannedCaseQuickInputFields().forEach(function (field) {
						e.data[field.StableNameForGrid] = getPerformedTestsPlannedCaseQuickDefaultValue(field);
					});
				},
				onRowInserted: function (e) {
					upsertPerformedTestsPlannedCaseQuickRowData(e.data);
					performedTestsMarkPlannedCaseDetailDirty();
				},
				onRowUpdated: function (e) {
					upsertPerformedTestsPlannedCaseQuickRowData(e.data);
					performedTestsMarkPlannedCaseDetailDirty();
				},
				onRowRemoved: function (e) {
					removePerformedTestsPlannedCaseQuickRowData(e.key, e.data);
					performedTestsMarkPlannedCaseDetailDirty();
				},
				onToolbarPreparing: function (e) {
					e.toolbarOptions.visible = false;
					e.toolbarOptions.items = [];
				},
				onContentReady: performedTestsEnsurePlannedCaseQuickRowsFocusedRow,
				onFocusedRowChanged: performedTestsUpdatePlannedCaseQuickRowsActionButtons,
				onKeyDown: performedTestsPlannedCaseQuickRowsGridKeyDown,
				noDataText: performedTestsNoDataText,
				showBorders: false,
				showColumnLines: false,
				showRowLines: true,
				sorting: { mode: 'none' },
				filterRow: { visible: false },
				headerFilter: { visible: false },
				searchPanel: { visible: false },
				columnAutoWidth: true
			});
		}

		function performedTestsApplyPlannedCaseQuickRows(model, variant, readOnly) {
			const hasQuickRowsGrid = model &&
				model.HasQuickRowsGrid === true &&
				model.QuickStyle &&
				Array.isArray(model.QuickStyle.Fields);
			const canEditQuickRows = hasQuickRowsGrid &&
				model.CanEditQuickRows === true &&
				readOnly !== true &&
				!!variant;
			const rows = variant && Array.isArray(variant.QuickRowsDataAsDictionary)
				? variant.QuickRowsDataAsDictionary
				: (model && Array.isArray(model.QuickRowsDataAsDictionary) ? model.QuickRowsDataAsDictionary : []);
			const columns = hasQuickRowsGrid
				? createPerformedTestsPlannedCaseQuickRowsColumns(getPerformedTestsPlannedCaseQuickInputFields(), canEditQuickRows)
				: [];
			const grid = $('#PerformedTestsPlannedCaseQuickRowsGrid').dxDataGrid('instance');

			performedTestsPlannedCaseQuickRowsNextClientKey = -1;
			performedTestsPlannedCaseQuickRowsData = normalizePerformedTestsPlannedCaseQuickRowsData(rows);
			$('#PerformedTestsPlannedCaseQuickRowsWrapper').toggleClass('d-none', !hasQuickRowsGrid);
			$('#PerformedTestsPlannedCaseQuickRowsAddButton').toggleClass('d-none', !canEditQuickRows);
			$('#PerformedTestsPlannedCaseQuickRowsActionButtons').toggleClass('d-none', !canEditQuickRows);

			if (!grid) {
				performedTestsUpdatePlannedCaseQuickRowsActionButtons();
				return;
			}

			grid.option({
				dataSource: performedTestsPlannedCaseQuickRowsData,
				columns: columns,
				editing: {
					mode: 'cell',
					allowUpdating: canEditQuickRows,
					allowAdding: canEditQuickRows,
					allowDeleting: canEditQuickRows,
					useIcons: true
				},
				rowDragging: {
					allowReordering: canEditQuickRows,
					showDragIcons: canEditQuickRows,
					onReorder: PerformedTestsPlannedCaseQuickRowsGrid_Reorder
				}
			});
			grid.refresh();
			performedTestsUpdatePlannedCaseQuickRowsActionButtons();
		}
");
            // Nothing is awaited, so a completed task is returned.
            return Task.CompletedTask;
        }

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
        public IHtmlHelper<PerformedTestsIndexViewModel> Html { get; private set; }
    }
}
