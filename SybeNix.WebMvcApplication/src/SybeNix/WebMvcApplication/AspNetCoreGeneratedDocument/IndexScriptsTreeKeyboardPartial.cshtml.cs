/*
 * Emits the keyboard handling for the test-library tree as browser script. testLibraryTreeKeyDown
 * is the single entry point: it tries handlers in a fixed order and stops at the first one that
 * claims the key. A handler claims a key by returning true, and handlers that act call
 * testLibraryMarkTreeShortcutHandled to set e.handled and cancel the browser default. Handlers
 * that work on the current row read it through testLibraryGetTreeKeyboardNavigationRow, and
 * several refuse while testLibraryTreeActionIsBusy is true.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestLibrary_Partials_IndexScriptsTreeKeyboardPartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestLibrary/Partials/IndexScriptsTreeKeyboardPartial.cshtml")]
namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Dynamic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
using SybeNix.WebMvcApplication.Areas.Project.ViewModels.TestLibrary;

#line default
#line hidden
    using Microsoft.AspNetCore.Diagnostics;
    using Microsoft.AspNetCore.StaticFiles;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Routing;
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"74339391c7c025c53c0bbbcaa0f3c1790da176df2c6eb007e5377fee0d39dba5", @"/Areas/Project/Views/TestLibrary/Partials/IndexScriptsTreeKeyboardPartial.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/TestLibrary/Partials/IndexScriptsTreeKeyboardPartial.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Project_Views_TestLibrary_Partials_IndexScriptsTreeKeyboardPartial : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<TestLibraryIndexViewModel>
    {
    #pragma warning disable 1998
    override public async System.Threading.Tasks.Task ExecuteAsync()
    {
        // refreshSelectedTestLibraryItems reloads the whole tree, but only when something is
        // selected, and otherwise returns false. Visible rows are narrowed to data rows whose key
        // is not null, undefined or '', and ensureTestLibraryTreeFocusedRow focuses the first of
        // them only when no keyboard row exists yet.
        WriteLiteral(@"
		function refreshSelectedTestLibraryItems() {
			if (getEffectiveSelectedTestLibraryTreeRows().length <= 0) return false;

			refreshTestLibraryTree();
			return true;
		}

		function getTestLibraryVisibleTreeDataRows(treeList) {
			return treeList && typeof treeList.getVisibleRows === 'function'
				? (treeList.getVisibleRows() || [])
					.filter(function (row) { return row && row.rowType === 'data' && row.key !== null && row.key !== undefined && row.key !== ''; })
				: [];
		}

		function ensureTestLibraryTreeFocusedRow(e) {
			const treeList = e && e.component ? e.component : getTestLibraryTreeListInstance();
			if (!treeList || typeof treeList.option !== 'function') return;
			if (testLibraryGetTreeKeyboardNavigationRow(treeList)) return;

			const firstDataRow = getTestLibraryVisibleTreeDataRows(treeList)[0];
			if (firstDataRow) treeList.option('focusedRowKey', firstDataRow.key);
		}

		function ensureTestLibraryInitialTreeSelection(e) {
			if (testLibraryInitialTreeSelectio");
        // Initial selection is skipped while a URL focus is pending, so the address's item wins
        // over the first row. An existing selection only triggers selection-changed handling.
        // Otherwise the first data row is focused and selected with preserve set to false. The
        // flag stays unset when no data row exists yet, so a later call can retry.
        WriteLiteral(@"nApplied === true || testLibraryPendingFocusTreeItemId) return;

			const treeList = e && e.component ? e.component : getTestLibraryTreeListInstance();
			if (!treeList || typeof treeList.selectRows !== 'function') return;

			const selectedKeys = typeof treeList.getSelectedRowKeys === 'function'
				? (treeList.getSelectedRowKeys() || [])
				: [];
			if (selectedKeys.length > 0) {
				testLibraryInitialTreeSelectionApplied = true;
				testLibraryTreeSelectionChanged();
				return;
			}

			const firstDataRow = getTestLibraryVisibleTreeDataRows(treeList)[0];
			if (!firstDataRow) return;

			testLibraryInitialTreeSelectionApplied = true;
			if (typeof treeList.option === 'function') {
				treeList.option('focusedRowKey', firstDataRow.key);
			}
			treeList.selectRows([firstDataRow.key], false);
		}

		function runAfterTestLibraryTreeSelectionToggle(selection) {
			if (selection && typeof selection.done === 'function') {
				selection.done(updateTestLibrarySelectionToolbarButtons);
");
        // A selection call may return a jQuery-style deferred (done) or a promise (then, handled
        // on success and failure alike). The toolbar update runs after either, or at once for any
        // other result. Keys are compared as strings, so 5 and '5' match.
        WriteLiteral(@"				return;
			}

			if (selection && typeof selection.then === 'function') {
				selection.then(updateTestLibrarySelectionToolbarButtons, updateTestLibrarySelectionToolbarButtons);
				return;
			}

			updateTestLibrarySelectionToolbarButtons();
		}

		function toggleFocusedTestLibraryTreeSelection(treeList) {
			if (!treeList || typeof treeList.selectRows !== 'function' || typeof treeList.deselectRows !== 'function') return false;

			const current = testLibraryGetTreeKeyboardNavigationRow(treeList);
			if (!current || !current.key) return false;

			const selectedKeys = typeof treeList.getSelectedRowKeys === 'function'
				? treeList.getSelectedRowKeys()
				: [];
			const isSelected = selectedKeys.some(function (key) { return String(key) === String(current.key); });
			const selectionMode = typeof treeList.option === 'function' ? treeList.option('selection.mode') : '';
			const preserveSelection = selectionMode === 'multiple';
			const selection = isSelected
				? treeList.deselect");
        // In 'multiple' mode, selecting keeps the other selected rows; in any other mode, it
        // replaces them. Space counts only with no modifiers, outside editable targets and when no
        // action is busy, and ' ', 'Spacebar' and keyCode 32 are all accepted.
        WriteLiteral(@"Rows([current.key])
				: treeList.selectRows([current.key], preserveSelection);

			if (typeof treeList.option === 'function') {
				treeList.option('focusedRowKey', current.key);
			}

			runAfterTestLibraryTreeSelectionToggle(selection);
			return true;
		}

		function handleTestLibraryTreeSelectionSpace(e, event) {
			if (!event || event.ctrlKey === true || event.metaKey === true || event.altKey === true || event.shiftKey === true) return false;
			if (event.key !== ' ' && event.key !== 'Spacebar' && event.keyCode !== 32) return false;
			if (testLibraryIsTreeShortcutEditableTarget(event.target)) return false;
			if (testLibraryTreeActionIsBusy === true) return false;

			return toggleFocusedTestLibraryTreeSelection(e && e.component ? e.component : getTestLibraryTreeListInstance());
		}

		function openFocusedTestLibraryTreeItemWithEnter(e, event) {
			if (testLibraryIsTreeShortcutEditableTarget(event.target)) return false;

			const treeList = e && e.component ? e.component : getTe");
        // Enter opens details under the same rule as a double click, using Title or '' as the
        // modal title. The action-menu shortcut needs a rendered row containing a
        // .test-library-row-action-link, which it focuses before clicking.
        WriteLiteral(@"stLibraryTreeListInstance();
			const current = testLibraryGetTreeKeyboardNavigationRow(treeList);
			const data = current && current.data ? current.data : null;
			if (!testLibraryCanOpenTreeItemWithDoubleClick(data)) return false;

			testLibraryOpenDetailsModal(getTestLibraryDetailsUrl(data), data.Title || '');
			testLibraryMarkTreeShortcutHandled(e, event);
			return true;
		}

		function openFocusedTestLibraryTreeActionMenu(e, event) {
			if (!testLibraryIsTreeContextMenuShortcut(event) || testLibraryIsTreeShortcutEditableTarget(event.target)) return false;

			const treeList = e && e.component ? e.component : getTestLibraryTreeListInstance();
			const current = testLibraryGetTreeKeyboardNavigationRow(treeList);
			const rowElement = getTestLibraryTreeNavigationRowElement(treeList, current);
			const actionButton = rowElement ? $(rowElement).find('.test-library-row-action-link').get(0) : null;
			if (!actionButton) return false;

			if (typeof actionButton.focus === 'function') action");
        // The menu key is ContextMenu (keyCode 93) or Shift+F10 (keyCode 121), with Ctrl, Alt and
        // Meta all up. The row index comes from the navigation row or its row property, and
        // anything that is not a non-negative integer gives null.
        WriteLiteral(@"Button.focus();
			actionButton.click();
			testLibraryMarkTreeShortcutHandled(e, event);
			return true;
		}

		function testLibraryIsTreeContextMenuShortcut(event) {
			if (!event || event.ctrlKey === true || event.altKey === true || event.metaKey === true) return false;
			if (event.key === 'ContextMenu' || event.keyCode === 93) return true;

			return event.shiftKey === true &&
				(event.key === 'F10' || event.keyCode === 121);
		}

		function getTestLibraryTreeNavigationRowElement(treeList, current) {
			if (!treeList || typeof treeList.getRowElement !== 'function' || !current) return null;

			const rowIndex = Number.isInteger(current.rowIndex)
				? current.rowIndex
				: current.row && Number.isInteger(current.row.rowIndex)
					? current.row.rowIndex
					: -1;
			if (rowIndex < 0) return null;

			const");
        BeginWriteAttribute("rowElement", " rowElement =", 6075, "", 6088, 0);
        EndWriteAttribute();
        // $(...).get(0) unwraps the jQuery result into its DOM node.
        WriteLiteral(@" treeList.getRowElement(rowIndex);
			return rowElement ? $(rowElement).get(0) : null;
		}

		function handleTestLibraryTreeMoveShortcut(e, event) {
			if (!event || event.altKey");
        BeginWriteAttribute("!", " !=", 6271, "", 6274, 0);
        EndWriteAttribute();
        // A move needs Alt with ArrowUp (38) or ArrowDown (40), and a row that has an ItemId and
        // ItemKind. If CanMoveUp or CanMoveDown is a boolean, each direction uses its own flag;
        // otherwise CanMove decides both. So CanMove true with CanMoveUp false refuses Up, and
        // also refuses Down while CanMoveDown is undefined.
        WriteLiteral(@"= true || testLibraryTreeActionIsBusy === true) return false;

			const moveUp = event.key === 'ArrowUp' || event.keyCode === 38 || event.which === 38;
			const moveDown = event.key === 'ArrowDown' || event.keyCode === 40 || event.which === 40;
			if (!moveUp && !moveDown) return false;

			const treeList = e && e.component ? e.component : getTestLibraryTreeListInstance();
			const current = testLibraryGetTreeKeyboardNavigationRow(treeList);
			const data = current && current.data ? current.data : null;
			if (!data || !data.ItemId || !data.ItemKind) return false;

			const hasDirectionalMoveFlags =
				typeof data.CanMoveUp === 'boolean' ||
				typeof data.CanMoveDown === 'boolean';
			if (moveUp && (hasDirectionalMoveFlags ? data.CanMoveUp !== true : data.CanMove !== true)) return false;
			if (moveDown && (hasDirectionalMoveFlags ? data.CanMoveDown !== true : data.CanMove !== true)) return false;

			moveTestLibraryItem(
				data,
				moveUp ? '");
        // The direction is passed as 'up' or 'down', together with the original event.
        Write("up");
        WriteLiteral("\' : \'");
        Write("down");
        // Enter always stops here. Ctrl+Shift+Enter, when not repeated, not composing and not in
        // an editable target, opens quick capture if the row allows it and nothing is busy.
        // Otherwise Enter tries to open details, and if that fails it still sets e.handled without
        // calling preventDefault.
        WriteLiteral(@"',
				event);
			testLibraryMarkTreeShortcutHandled(e, event);
			return true;
		}

		function testLibraryTreeKeyDown(e) {
			const event = e && e.event;
			if (!event) return;

			if (event.keyCode === 13 || event.key === 'Enter') {
				if (event.shiftKey && event.ctrlKey && !event.altKey && !event.metaKey && !event.repeat &&
					!event.isComposing && !testLibraryIsTreeShortcutEditableTarget(event.target)) {
					const row = testLibraryGetTreeKeyboardNavigationRow(e.component || getTestLibraryTreeListInstance());
					if (canQuickCaptureTestLibraryItems(row?.data) && testLibraryTreeActionIsBusy !== true) {
						testLibraryMarkTreeShortcutHandled(e, event);
						showTestLibraryQuickCapture(row.data);
					}
					return;
				}
				if (openFocusedTestLibraryTreeItemWithEnter(e, event)) return;

				e.handled = true;
				return;
			}

			if (openFocusedTestLibraryTreeActionMenu(e, event)) return;

			if (testLibraryIsTreeShortcutEditableTarget(event.target)) return;

			if (hand");
        // The action-menu check comes before the editable-target guard because it runs that check
        // itself. Plain Left and Right are claimed only when horizontal navigation reports a move.
        // Delete is matched regardless of modifiers and is marked handled only when deletion
        // returns true.
        WriteLiteral(@"leTestLibraryTreeRefreshShortcut(e, event)) return;

			if (handleTestLibraryTreeMoveShortcut(e, event)) return;

			if (handleTestLibraryTreeSelectionSpace(e, event)) {
				testLibraryMarkTreeShortcutHandled(e, event);
				return;
			}

			if (testLibraryIsPlainTreeNavigationKey(event, 'ArrowLeft', 37)) {
				if (testLibraryNavigateTreeWithHorizontalArrow('left')) {
					testLibraryMarkTreeShortcutHandled(e, event);
				}
				return;
			}

			if (testLibraryIsPlainTreeNavigationKey(event, 'ArrowRight', 39)) {
				if (testLibraryNavigateTreeWithHorizontalArrow('right')) {
					testLibraryMarkTreeShortcutHandled(e, event);
				}
				return;
			}

			if (event.keyCode === 46 || event.key === 'Delete') {
				if (testLibraryDeleteSelectedShortcutItems()) {
					testLibraryMarkTreeShortcutHandled(e, event);
				}
				return;
			}

			if ((event.ctrlKey !== true && event.metaKey !== true) || event.altKey === true || event.shiftKey === true) return;

			const key = (event.key || '').t");
        // Clipboard keys need Ctrl or Cmd without Alt or Shift. A match on either the lowercased
        // key or keyCode 67, 88 or 86 is enough.
        WriteLiteral(@"oLowerCase();
			if (key === 'c' || event.keyCode === 67) {
				if (testLibrarySetSelectedShortcutClipboard('copy')) {
					testLibraryMarkTreeShortcutHandled(e, event);
				}
				return;
			}

			if (key === 'x' || event.keyCode === 88) {
				if (testLibrarySetSelectedShortcutClipboard('cut')) {
					testLibraryMarkTreeShortcutHandled(e, event);
				}
				return;
			}

			if (key === 'v' || event.keyCode === 86) {
				if (testLibraryPasteClipboardIntoSelectedShortcutTarget()) {
					testLibraryMarkTreeShortcutHandled(e, event);
				}
			}
		}

		function testLibraryIsPlainTreeNavigationKey(event, key, keyCode) {
			return event &&
				event.ctrlKey !== true &&
				event.metaKey !== true &&
				event.altKey !== true &&
				event.shiftKey !== true &&
				(event.key === key || event.keyCode === keyCode);
		}

		function handleTestLibraryTreeRefreshShortcut(e, event) {
			if (!testLibraryIsTreeRefreshShortcut(event) || testLibraryTreeActionIsBusy === true) return false;

			refr");
        // Refresh is plain F9 (keyCode 120) and is refused while busy. The editable test also
        // counts buttons and links, so keys keep their native meaning on them, and a null target
        // gives false.
        WriteLiteral(@"eshTestLibraryTree();
			testLibraryMarkTreeShortcutHandled(e, event);
			return true;
		}

		function testLibraryIsTreeRefreshShortcut(event) {
			if (!event || event.altKey || event.ctrlKey || event.metaKey || event.shiftKey) return false;

			return event.key === 'F9' || event.keyCode === 120;
		}

		function testLibraryIsTreeShortcutEditableTarget(target) {
			const element = target ? $(target) : $();
			if (element.length <= 0) return false;

			return element.closest('input, textarea, select, button, a, [contenteditable=""true""], .dx-texteditor-input').length > 0;
		}

		function testLibraryMarkTreeShortcutHandled(e, event) {
			e.handled = true;
			if (event && typeof event.preventDefault === 'function') {
				event.preventDefault();
			}
		}

");
    }
    #pragma warning restore 1998
    #nullable restore
        /// <summary>
        /// These helpers are set from the request's services when the page is activated.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IAuthorizationService AuthorizationService { get; private set; }
    #nullable disable
    #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
    #nullable disable
    #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
    #nullable disable
    #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
    #nullable disable
    #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
    #nullable disable
    #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<TestLibraryIndexViewModel> Html { get; private set; }
    #nullable disable
    }
}
#pragma warning restore 1591
