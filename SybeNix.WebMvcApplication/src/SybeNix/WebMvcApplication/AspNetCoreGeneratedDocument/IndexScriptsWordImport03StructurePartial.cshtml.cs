/*
 * Emits a script block of browser functions that drive the structure tree of a Word import
 * preview. The tree offers select all, select none, expand all, collapse all, and toggling the
 * focused row with the space key. Rows come from the shared
 * requirementsCurrentWordImportPreview.Items, which is treated as empty when missing or not an
 * array. The select, toggle, expand and collapse functions each return early while the shared
 * requirementsWordImportIsBusy flag is exactly true. After a selection change they call
 * updateRequirementWordImportButton and then updateRequirementWordImportStructureActions, so the
 * import button and the four toolbar buttons match the new selection.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_Requirements_Partials_IndexScriptsWordImport03StructurePartial), @"mvc.1.0.view", @"/Areas/Project/Views/Requirements/Partials/IndexScriptsWordImport03StructurePartial.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    /// <summary>
    /// The page is typed on object and never reads a model. The assembly attribute above maps it to
    /// its view path, so the script is written wherever that partial is rendered. The script reads
    /// globals and calls updateRequirementWordImportButton only when a handler runs. Those names
    /// therefore have to exist on the page before any of these handlers fire, not when the script
    /// is parsed.
    /// </summary>
    internal sealed class Areas_Project_Views_Requirements_Partials_IndexScriptsWordImport03StructurePartial : Microsoft.AspNetCore.Mvc.Razor.RazorPage<object>
    {
        /// <summary>
        /// Writes one literal and awaits nothing, so rendering adds the same script every time. In
        /// the toolbar rules, select all is disabled when busy, when there are no items, or once
        /// the selected count reaches the item count (5 items with 5 selected disables it). Select
        /// none needs at least one selection. Expand and collapse are disabled only when busy or
        /// empty. selectRows with false replaces the selection with every item Id, while the toggle
        /// path passes true to keep the existing selection.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
            // The focused item is taken from focusedRowKey. Without a focused key, it falls back
            // to the selected key only when exactly one row is selected, otherwise null. The focus
            // fix-up keeps focus on a visible data row, else moves it to the first visible
            // selected row, else to the first visible row, else null. For example, collapsing
            // parent 3 (selected) hides focused child 7, so focus moves to 3. Expand and collapse
            // use expandAll and collapseAll when present, else walk the nodes that have children.
            // A space key inside links, buttons, inputs or editors is ignored. The event is marked
            // handled only when a toggle happened, so other presses keep their default behaviour.
            WriteLiteral("""
<script>
	function getRequirementWordImportStructureItems() {
		return requirementsCurrentWordImportPreview && Array.isArray(requirementsCurrentWordImportPreview.Items)
			? requirementsCurrentWordImportPreview.Items
			: [];
	}

	function getRequirementWordImportStructureTree() {
		return $('#RequirementWordImportStructureTree').dxTreeList('instance');
	}

	function forEachRequirementWordImportStructureParentNode(tree, action) {
		if (!tree || typeof tree.forEachNode !== 'function') return;

		tree.forEachNode(function (node) {
			if (node && node.key !== null && node.key !== undefined && node.children && node.children.length > 0) {
				action(node.key);
			}
		});
	}

	function updateRequirementWordImportStructureActions() {
		const tree = getRequirementWordImportStructureTree();
		const items = getRequirementWordImportStructureItems();
		const selectedRows = tree ? tree.getSelectedRowsData() || [] : [];
		const hasItems = items.length > 0;
		const hasSelection = selectedRows.length > 0;
		const allSelected = hasItems && selectedRows.length >= items.length;
		const isBusy = requirementsWordImportIsBusy === true;

		$('#RequirementWordImportStructureSelectAllButton').prop('disabled', isBusy || !hasItems || allSelected);
		$('#RequirementWordImportStructureSelectNoneButton').prop('disabled', isBusy || !hasSelection);
		$('#RequirementWordImportStructureExpandAllButton').prop('disabled', isBusy || !hasItems);
		$('#RequirementWordImportStructureCollapseAllButton').prop('disabled', isBusy || !hasItems);
	}

	function selectAllRequirementWordImportStructure() {
		if (requirementsWordImportIsBusy === true) return;

		const tree = getRequirementWordImportStructureTree();
		const items = getRequirementWordImportStructureItems();
		if (!tree || items.length <= 0) return;

		tree.selectRows(items.map(function (item) { return item.Id; }), false);
		updateRequirementWordImportButton();
		updateRequirementWordImportStructureActions();
	}

	function selectNoneRequirementWordImportStructure() {
		if (requirementsWordImportIsBusy === true) return;

		const tree = getRequirementWordImportStructureTree();
		if (!tree) return;

		tree.clearSelection();
		updateRequirementWordImportButton();
		updateRequirementWordImportStructureActions();
	}

	function expandAllRequirementWordImportStructure() {
		if (requirementsWordImportIsBusy === true) return;

		const tree = getRequirementWordImportStructureTree();
		if (!tree) return;

		if (typeof tree.expandAll === 'function') {
			tree.expandAll();
			ensureRequirementWordImportStructureFocusedRow(tree);
			return;
		}

		if (typeof tree.expandRow === 'function') {
			forEachRequirementWordImportStructureParentNode(tree, function (key) {
				tree.expandRow(key);
			});
			ensureRequirementWordImportStructureFocusedRow(tree);
		}
	}

	function collapseAllRequirementWordImportStructure() {
		if (requirementsWordImportIsBusy === true) return;

		const tree = getRequirementWordImportStructureTree();
		if (!tree) return;

		if (typeof tree.collapseAll === 'function') {
			tree.collapseAll();
			ensureRequirementWordImportStructureFocusedRow(tree);
			return;
		}

		if (typeof tree.collapseRow === 'function') {
			forEachRequirementWordImportStructureParentNode(tree, function (key) {
				tree.collapseRow(key);
			});
			ensureRequirementWordImportStructureFocusedRow(tree);
		}
	}

	function requirementWordImportStructureShouldIgnoreShortcutTarget(target) {
		return target && $(target).closest('a, button, input, label, select, textarea, [contenteditable="true"], .dx-texteditor, .dx-dropdowneditor, .dx-button, .dx-link, .dx-checkbox').length > 0;
	}

	function requirementWordImportStructureMarkShortcutHandled(e) {
		if (!e) return;

		e.handled = true;
		if (e.event) {
			if (typeof e.event.preventDefault === 'function') e.event.preventDefault();
			if (typeof e.event.stopPropagation === 'function') e.event.stopPropagation();
		}
	}

	function getRequirementWordImportFocusedStructureItem(tree) {
		if (!tree) return null;

		const items = getRequirementWordImportStructureItems();
		const focusedKey = tree.option ? tree.option('focusedRowKey') : null;
		if (focusedKey !== null && focusedKey !== undefined) {
			return items.find(function (item) { return item && item.Id === focusedKey; }) || null;
		}

		const selectedKeys = tree.getSelectedRowKeys ? tree.getSelectedRowKeys() : [];
		if (!selectedKeys || selectedKeys.length !== 1) return null;

		return items.find(function (item) { return item && item.Id === selectedKeys[0]; }) || null;
	}

	function getRequirementWordImportVisibleStructureRows(tree) {
		return tree && typeof tree.getVisibleRows === 'function'
			? (tree.getVisibleRows() || []).filter(function (row) {
				return row &&
					row.rowType === 'data' &&
					row.key !== null &&
					row.key !== undefined &&
					row.data;
			})
			: [];
	}

	function ensureRequirementWordImportStructureFocusedRow(component) {
		const tree = component || getRequirementWordImportStructureTree();
		if (!tree || typeof tree.option !== 'function') return;

		const visibleRows = getRequirementWordImportVisibleStructureRows(tree);
		const focusedRowKey = tree.option('focusedRowKey');
		const hasVisibleFocusedRow =
			focusedRowKey !== undefined &&
			focusedRowKey !== null &&
			visibleRows.some(function (row) { return row.key === focusedRowKey; });
		if (hasVisibleFocusedRow) return;

		const selectedRowKeys = typeof tree.getSelectedRowKeys === 'function'
			? tree.getSelectedRowKeys()
			: [];
		const selectedRow = visibleRows.find(function (row) {
			return selectedRowKeys.some(function (key) { return key === row.key; });
		});
		const firstRow = selectedRow || visibleRows[0];

		tree.option('focusedRowKey', firstRow ? firstRow.key : null);
	}

	function toggleRequirementWordImportFocusedStructureSelection(tree) {
		if (requirementsWordImportIsBusy === true) return false;
		if (!tree || !requirementsCurrentWordImportPreview) return false;

		const focusedItem = getRequirementWordImportFocusedStructureItem(tree);
		if (!focusedItem) return false;

		const focusedKey = focusedItem.Id;
		const isSelected = tree.isRowSelected ? tree.isRowSelected(focusedKey) : false;
		if (isSelected && tree.deselectRows) {
			tree.deselectRows([focusedKey]);
		} else if (!isSelected && tree.selectRows) {
			tree.selectRows([focusedKey], true);
		} else {
			return false;
		}

		updateRequirementWordImportButton();
		updateRequirementWordImportStructureActions();
		return true;
	}

	function requirementWordImportStructureTreeKeyDown(e) {
		const event = e && e.event ? e.event : null;
		if (!event || requirementWordImportStructureShouldIgnoreShortcutTarget(event.target)) return;

		const isSpaceKey = event.key === ' ' || event.key === 'Spacebar' || event.keyCode === 32;
		if (!isSpaceKey) return;

		if (toggleRequirementWordImportFocusedStructureSelection(e.component)) {
			requirementWordImportStructureMarkShortcutHandled(e);
		}
	}
</script>

""");
        }
    }
}
