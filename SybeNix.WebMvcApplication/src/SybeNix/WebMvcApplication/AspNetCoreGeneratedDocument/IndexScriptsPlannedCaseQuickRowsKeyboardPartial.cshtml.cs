/*
 * Emits a fixed script that drives keyboard and button actions for the planned-case quick-rows
 * dxDataGrid. Editing needs three things: the shared detail state's model must allow quick-row
 * editing, state.canEdit must be true, and the grid wrapper must not be hidden by d-none. Key
 * presses from inputs, buttons, links or editors are skipped. Otherwise Delete deletes the focused
 * row, Alt+ArrowUp or Alt+ArrowDown moves it, and Enter or F2 edits its first editable column. The
 * focused row comes from focusedRowIndex, then focusedRowKey, then the first visible data row, and
 * decides which delete and move buttons are enabled.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_PerformedTests_Partials_IndexScriptsPlannedCaseQuickRowsKeyboardPartial), @"mvc.1.0.view", @"/Areas/Project/Views/PerformedTests/Partials/IndexScriptsPlannedCaseQuickRowsKeyboardPartial.cshtml")]
#pragma warning disable 1998

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    /// <summary>
    /// Partial view for the performed-tests page that writes the quick-rows keyboard script into
    /// the response. It reads nothing from its model.
    /// </summary>
    internal sealed class Areas_Project_Views_PerformedTests_Partials_IndexScriptsPlannedCaseQuickRowsKeyboardPartial
        : RazorPage<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel>
    {
        /// <summary>
        /// Client-side script emitted verbatim. Rows without a client key take the hidden-column
        /// value; otherwise they take the counter, which is decremented after each use, so two new
        /// rows never share a key. Normalizing changes the row objects in place and returns the
        /// same objects.
        /// </summary>
        private const string QuickRowsKeyboardScript = """

		function normalizePerformedTestsPlannedCaseQuickRowsData(rows) {
			return (rows || []).map(function (row) {
				if (!row[performedTestsQuickRowsClientKeyName]) {
					row[performedTestsQuickRowsClientKeyName] = row[performedTestsQuickRowsHiddenColumnName] || performedTestsPlannedCaseQuickRowsNextClientKey--;
				}

				return row;
			});
		}

		function performedTestsCanEditPlannedCaseQuickRows() {
			const state = performedTestsPlannedCaseDetailState;
			const model = state && state.model;
			return !!model &&
				model.HasQuickRowsGrid === true &&
				model.CanEditQuickRows === true &&
				state.canEdit === true &&
				$('#PerformedTestsPlannedCaseQuickRowsWrapper').hasClass('d-none') !== true;
		}

		function performedTestsPlannedCaseQuickRowsGridShouldIgnoreShortcutTarget(target) {
			return $(target)
				.closest('input, textarea, select, button, a, [contenteditable="true"], .dx-texteditor, .dx-dropdowneditor')
				.length > 0;
		}

		function performedTestsPlannedCaseQuickRowsGridMarkShortcutHandled(e) {
			if (!e) return;

			e.handled = true;
			if (e.event) {
				if (typeof e.event.preventDefault === 'function') e.event.preventDefault();
				if (typeof e.event.stopPropagation === 'function') e.event.stopPropagation();
			}
		}

		function performedTestsGetPlannedCaseQuickRowsVisibleDataRows(grid) {
			if (!grid || typeof grid.getVisibleRows !== 'function') return [];

			return grid.getVisibleRows()
				.filter(function (row) {
					return row && row.rowType === 'data';
				});
		}

		function performedTestsGetPlannedCaseQuickRowsFocusedRowIndex(grid) {
			const visibleRows = performedTestsGetPlannedCaseQuickRowsVisibleDataRows(grid);
			if (visibleRows.length <= 0) return -1;

			const focusedRowIndex = grid && typeof grid.option === 'function'
				? grid.option('focusedRowIndex')
				: null;
			if (Number.isInteger(focusedRowIndex) && focusedRowIndex >= 0) {
				const focusedRow = visibleRows.find(function (row) {
					return row && row.rowIndex === focusedRowIndex;
				});
				if (focusedRow) return focusedRowIndex;
			}

			const focusedRowKey = grid && typeof grid.option === 'function'
				? grid.option('focusedRowKey')
				: null;
			if (focusedRowKey !== undefined && focusedRowKey !== null) {
				const focusedRow = visibleRows.find(function (row) {
					return row && row.key === focusedRowKey;
				});
				if (focusedRow) {
					return Number.isInteger(focusedRow.rowIndex)
						? focusedRow.rowIndex
						: visibleRows.indexOf(focusedRow);
				}
			}

			return Number.isInteger(visibleRows[0].rowIndex) ? visibleRows[0].rowIndex : 0;
		}

		function performedTestsGetPlannedCaseQuickRowsFocusedVisibleRow(grid) {
			const visibleRows = performedTestsGetPlannedCaseQuickRowsVisibleDataRows(grid);
			const focusedRowIndex = performedTestsGetPlannedCaseQuickRowsFocusedRowIndex(grid);
			const visibleIndex = visibleRows.findIndex(function (row) {
				return row && row.rowIndex === focusedRowIndex;
			});

			return {
				visibleRows: visibleRows,
				visibleIndex: visibleIndex,
				row: visibleIndex >= 0 ? visibleRows[visibleIndex] : null
			};
		}

		function performedTestsSetPlannedCaseQuickRowsActionButtonState(selector, enabled) {
			$(selector)
				.prop('disabled', enabled !== true)
				.toggleClass('disabled', enabled !== true);
		}

		function performedTestsUpdatePlannedCaseQuickRowsActionButtons() {
			const canEditQuickRows = performedTestsCanEditPlannedCaseQuickRows();
			const grid = $('#PerformedTestsPlannedCaseQuickRowsGrid').dxDataGrid('instance');
			const focusedRow = canEditQuickRows && grid
				? performedTestsGetPlannedCaseQuickRowsFocusedVisibleRow(grid)
				: { visibleRows: [], visibleIndex: -1, row: null };
			const hasFocusedDataRow = !!(focusedRow.row && focusedRow.row.data);

			$('#PerformedTestsPlannedCaseQuickRowsActionButtons').toggleClass('d-none', !canEditQuickRows);
			performedTestsSetPlannedCaseQuickRowsActionButtonState('#PerformedTestsPlannedCaseQuickRowsDeleteButton', hasFocusedDataRow);
			performedTestsSetPlannedCaseQuickRowsActionButtonState(
				'#PerformedTestsPlannedCaseQuickRowsMoveUpButton',
				hasFocusedDataRow && focusedRow.visibleIndex > 0);
			performedTestsSetPlannedCaseQuickRowsActionButtonState(
				'#PerformedTestsPlannedCaseQuickRowsMoveDownButton',
				hasFocusedDataRow && focusedRow.visibleIndex < focusedRow.visibleRows.length - 1);
		}

		function performedTestsGetPlannedCaseQuickRowsFirstEditableDataField(grid) {
			if (!grid || typeof grid.getVisibleColumns !== 'function') return null;

			const editableColumn = grid.getVisibleColumns()
				.find(function (column) {
					return column &&
						column.visible !== false &&
						column.type !== 'buttons' &&
						column.dataField &&
						column.allowEditing !== false;
				});

			return editableColumn ? editableColumn.dataField : null;
		}

		function performedTestsEditPlannedCaseQuickRowsFocusedCell(e) {
			if (!performedTestsCanEditPlannedCaseQuickRows()) return false;

			const grid = e && e.component ? e.component : $('#PerformedTestsPlannedCaseQuickRowsGrid').dxDataGrid('instance');
			if (!grid || typeof grid.editCell !== 'function') return false;

			const focusedRowIndex = performedTestsGetPlannedCaseQuickRowsFocusedRowIndex(grid);
			const dataField = performedTestsGetPlannedCaseQuickRowsFirstEditableDataField(grid);
			if (focusedRowIndex < 0 || !dataField) return false;

			grid.editCell(focusedRowIndex, dataField);
			return true;
		}

		function performedTestsHandlePlannedCaseQuickRowsActionShortcut(e) {
			const event = e && e.event ? e.event : null;
			if (!event || !performedTestsCanEditPlannedCaseQuickRows()) return false;

			const isDeleteKey = event.key === 'Delete' || event.key === 'Del' || event.keyCode === 46;
			if (isDeleteKey) return performedTestsDeletePlannedCaseQuickRowsFocusedRow();

			const isMoveUpKey = event.altKey === true && (event.key === 'ArrowUp' || event.keyCode === 38);
			if (isMoveUpKey) return performedTestsMovePlannedCaseQuickRowsFocusedRow(true);

			const isMoveDownKey = event.altKey === true && (event.key === 'ArrowDown' || event.keyCode === 40);
			if (isMoveDownKey) return performedTestsMovePlannedCaseQuickRowsFocusedRow(false);

			return false;
		}

		function performedTestsEnsurePlannedCaseQuickRowsFocusedRow(e) {
			const grid = e && e.component ? e.component : null;
			if (!grid || typeof grid.option !== 'function') {
				performedTestsUpdatePlannedCaseQuickRowsActionButtons();
				return;
			}

			const focusedRowIndex = grid.option('focusedRowIndex');
			if (Number.isInteger(focusedRowIndex) && focusedRowIndex >= 0) {
				performedTestsUpdatePlannedCaseQuickRowsActionButtons();
				return;
			}

			const visibleRows = performedTestsGetPlannedCaseQuickRowsVisibleDataRows(grid);
			if (visibleRows.length <= 0) {
				performedTestsUpdatePlannedCaseQuickRowsActionButtons();
				return;
			}

			const firstRowIndex = Number.isInteger(visibleRows[0].rowIndex) ? visibleRows[0].rowIndex : 0;
			grid.option('focusedRowIndex', firstRowIndex);
			performedTestsUpdatePlannedCaseQuickRowsActionButtons();
		}

		function performedTestsPlannedCaseQuickRowsGridKeyDown(e) {
			const event = e && e.event ? e.event : null;
			if (!event || performedTestsPlannedCaseQuickRowsGridShouldIgnoreShortcutTarget(event.target)) return;

			if (performedTestsHandlePlannedCaseQuickRowsActionShortcut(e)) {
				performedTestsPlannedCaseQuickRowsGridMarkShortcutHandled(e);
				return;
			}

			const isEditKey = event.key === 'Enter' || event.key === 'F2' || event.keyCode === 13 || event.keyCode === 113;
			if (!isEditKey || !performedTestsCanEditPlannedCaseQuickRows()) return;

			if (performedTestsEditPlannedCaseQuickRowsFocusedCell(e)) {
				performedTestsPlannedCaseQuickRowsGridMarkShortcutHandled(e);
			}
		}

		function getPerformedTestsPlannedCaseQuickRowClientKey(row) {
			return row ? row[performedTestsQuickRowsClientKeyName] : null;
		}

		function upsertPerformedTestsPlannedCaseQuickRowData(row) {
			if (!row) return;

			normalizePerformedTestsPlannedCaseQuickRowsData([row]);
			const key = getPerformedTestsPlannedCaseQuickRowClientKey(row);
			const existingIndex = performedTestsPlannedCaseQuickRowsData.findIndex(function (item) {
				return getPerformedTestsPlannedCaseQuickRowClientKey(item) === key;
			});

			if (existingIndex >= 0) {
				performedTestsPlannedCaseQuickRowsData[existingIndex] = row;
			} else {
				performedTestsPlannedCaseQuickRowsData.push(row);
			}
		}

		function removePerformedTestsPlannedCaseQuickRowData(key, row) {
			const rowKey = key || getPerformedTestsPlannedCaseQuickRowClientKey(row);
			performedTestsPlannedCaseQuickRowsData = performedTestsPlannedCaseQuickRowsData.filter(function (item) {
				return getPerformedTestsPlannedCaseQuickRowClientKey(item) !== rowKey;
			});
		}

		function getPerformedTestsPlannedCaseQuickInputFields() {
			const model = performedTestsPlannedCaseDetailState && performedTestsPlannedCaseDetailState.model;
			return model && model.QuickStyle && Array.isArray(model.QuickStyle.Fields)
				? model.QuickStyle.Fields.filter(function (field) { return field.FieldMainType === performedTestsQuickFieldMainTypeInputGeneric; })
				: [];
		}

""";

        /// <summary>
        /// Writes only literal text, so the output is the same on every request.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Leading line break keeps the script separate from whatever the parent view wrote
            // just before it.
            WriteLiteral("\r\n");
            // Line endings are normalized to CRLF, so the emitted script is the same no matter
            // which line endings the source file was saved with.
            WriteLiteral(QuickRowsKeyboardScript.ReplaceLineEndings("\r\n"));
        }

#nullable restore
        /// <summary>
        /// Filled in by the view engine through RazorInject before rendering. The default!
        /// initializer only satisfies nullable analysis until injection happens.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IAuthorizationService AuthorizationService { get; private set; } = default!;

        /// <summary>
        /// Like the other RazorInject properties, the view engine sets this one before rendering.
        /// The provider turns lambda expressions over the page model into ModelExpression objects,
        /// which tag helpers with a For attribute read. The getter is public but the setter is
        /// private, so only injection can assign it from outside the class.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;

        /// <summary>
        /// Builds URLs from route values and content paths against the current request's routing
        /// data. The emitted script contains no URLs and finds its elements by fixed ids such as
        /// PerformedTestsPlannedCaseQuickRowsGrid. Its output therefore does not depend on the
        /// route of the request.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;

        /// <summary>
        /// Invokes view components by name or type from within a page, writing their rendered HTML
        /// into the response like any other content. Here the output is only the literal script, so
        /// no component runs while this partial renders.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;

        /// <summary>
        /// Serializes .NET values into JSON text for embedding in a page. The emitted script reads
        /// global names such as performedTestsPlannedCaseDetailState,
        /// performedTestsQuickRowsClientKeyName and
        /// performedTestsPlannedCaseQuickRowsNextClientKey, which it never declares, so they must
        /// exist before its functions run. The remove function reassigns
        /// performedTestsPlannedCaseQuickRowsData to a filtered copy, so that name cannot be a
        /// const binding.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;

        /// <summary>
        /// HTML helper typed to PerformedTestsIndexViewModel, the same model type the page itself
        /// declares. Strongly typed helper calls are therefore checked against that model at
        /// compile time. The page activator contextualizes it with the current ViewContext when it
        /// sets the injected properties.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<SybeNix.WebMvcApplication.Areas.Project.ViewModels.PerformedTests.PerformedTestsIndexViewModel> Html { get; private set; } = default!;
#nullable disable
    }
}
#pragma warning restore 1998
#pragma warning restore 1591
