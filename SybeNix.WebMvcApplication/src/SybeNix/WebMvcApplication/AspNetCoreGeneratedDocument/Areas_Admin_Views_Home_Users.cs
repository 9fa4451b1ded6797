/*
 * Serves the admin user list, where editing and deleting are done in the browser through AJAX
 * calls to server actions, not through the grid's own editing. One busy flag in the script
 * serializes the work: loading a user, saving, a confirmation dialog, a refresh and a delete run
 * each set it first and clear it when done. While it is set, the toolbar, row buttons and dialog
 * fields are disabled and the grid shortcuts are ignored. Editing fetches the user by id, fills
 * the dialog, rechecks validation on each input and posts trimmed JSON. Element ids and the grid
 * key Id bind markup to script, and the anti-forgery token passes from a hidden form into a
 * request header.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Admin_Views_Home_Users), @"mvc.1.0.view", @"/Areas/Admin/Views/Home/Users.cshtml")]

namespace AspNetCoreGeneratedDocument
{
    using Microsoft.AspNetCore.Mvc;
    using DevExtreme.AspNet.Mvc;

    // Razor page for the admin user list. It renders the script section, the stylesheet, a hidden
    // anti-forgery form, the toolbar, the grid and the edit dialog.
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Home/Users.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute("Sha256", "028e46a10283f76f9c62bb104e3a8d3599a0a44b44cb62ee96ad3edf531fd7bc", "/Areas/Admin/Views/Home/Users.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute("Sha256", "fc60883986c7a4e02fdf4e509a66c2ebe904ec15d7e55d0a1ee40999e87c7741", "/Areas/Admin/Views/_ViewImports.cshtml")]
    #nullable restore
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Admin_Views_Home_Users : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminUsersViewModel>
    {
        #line hidden
        /// <summary>
        /// The Razor runtime assigns each RazorInject property when the page is activated, before
        /// ExecuteAsync writes anything.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Authorization.IAuthorizationService AuthorizationService { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        /// <summary>
        /// Url builds the delete, get and save action URLs written into the script, and the
        /// versioned path of the grid's loading image.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Html is typed to the admin users view model and emits the anti-forgery token, the raw
        /// serialized strings in the script, and the DevExtreme grid.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminUsersViewModel> Html { get; private set; }
        #nullable disable
        #nullable restore
        #line default
        #line hidden
        #nullable disable

        /// <summary>
        /// Holds the context of the element now being processed. Begin replaces it and End hands
        /// back the enclosing one, so each Begin must be matched by an End.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
#nullable restore
        private string __tagHelperStringValueBuffer;
#nullable disable
        /// <summary>
        /// Created on first use rather than at construction. It is wired to the page's
        /// writing-scope methods, so tag helper child content is buffered instead of going straight
        /// to the response.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// One runner serves both tag helper elements on the page. It runs the helpers added to the
        /// current context.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// These fields hold the helpers created per element in ExecuteAsync: URL resolution and
        /// link for the stylesheet, and form, end-of-form and AdminOriginTagHelper for the hidden
        /// token form.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.UrlResolutionTagHelper __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.LinkTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::SybeNix.WebMvcApplication.Areas.Admin.Code.Http.AdminOriginTagHelper __SybeNix_WebMvcApplication_Areas_Admin_Code_Http_AdminOriginTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the body in document order. DefineSection only stores the Scripts delegate, which
        /// runs when the layout renders that section, so the script does not appear at this point
        /// in the body.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            // Not read anywhere in this page. ViewData is shared with the layout, which renders
            // after the body and can read the flag there.
            ViewData["AdminPageBack"] = true;
            // Set before any output, because the heading below writes it back through
            // ViewData["Title"].
            ViewData["Title"] = SybeNix.WebMvcApplication.Localization.AdminRes.UsersTitle;
            // The script section holds all client behaviour and reads the element ids rendered
            // below, so renaming an id means changing it in both places.
            DefineSection("Scripts", async() => {
                // adminUsersEditModal stays null until the ready handler finds both the dialog
                // element and Bootstrap. The show and hide calls check it first, so without
                // Bootstrap the dialog never opens. adminUsersIsBusy is the single flag that the
                // actions, shortcuts and button states read.
                WriteLiteral(@"
	<script>
		let adminUsersEditModal = null;
		let adminUsersIsBusy = false;
		const adminUsersDeleteUserUrl = '");
                #nullable restore
                               // The URL is written between single quotes in the script, so it
                               // must not contain a single quote.
                               Write(Url.Action("DeleteUser", "Admin", new { area = "Admin" }));

#line default
#line hidden
#nullable disable
                WriteLiteral("\';\r\n\t\tconst adminUsersGetUserUrlTemplate = ");
                #nullable restore
                                      // The URL is built for id 0 and serialized as a JavaScript
                                      // string. adminUsersGetUserUrl then swaps the trailing "/0"
                                      // for the real id, so ".../GetUser/0" becomes
                                      // ".../GetUser/42". This works only while the route places
                                      // the id as the last path segment. If it ends up anywhere
                                      // else, the regex does not match and the id-0 URL is
                                      // requested unchanged.
                                      Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(Url.Action("GetUser", SybeNix.WebMvcApplication.Code.Helper.Cnh.Cn("AdminController"), new { area = "Admin", id = 0 }))));

#line default
#line hidden
#nullable disable
                // Closes the quoted delete URL. The save URL that follows receives the dialog's
                // JSON body, which saveAdminUserEdit posts with the anti-forgery header.
                WriteLiteral(";\r\n\t\tconst adminUsersSaveUserUrl = \'");
                #nullable restore
                               // Same single-quote rule as the delete URL.
                               Write(Url.Action("SaveUser", "Admin", new { area = "Admin" }));

#line default
#line hidden
#nullable disable
                // The delete-selected text has two uses. It is the toolbar label, rewritten as
                // "text (n)" with n formatted by toLocaleString once rows are selected, and it is
                // the confirm title for selection deletes.
                WriteLiteral("\';\r\n\t\tconst adminUsersDeleteSelectedText = ");
                #nullable restore
                                         // Serializing produces a quoted JavaScript string with
                                         // quotes and HTML-sensitive characters escaped, so
                                         // Html.Raw can emit it directly even when the resource
                                         // text holds quotes or line breaks.
                                         Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebUiRes.UiDeleteSelected_Manual)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n\t\tconst adminUsersSelectedDeletedText = ");
                #nullable restore
                                          // Shown as the success toast after a selection delete,
                                          // even when the selection held only one row; a
                                          // single-row delete uses the user-deleted text instead.
                                          Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebUiRes.UiTheSelectedItemsWereDeleted_Manual)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n\t\tconst adminUsersEditTitleText = ");
                #nullable restore
                                     // The same resource also titles the Edit Selected button,
                                     // hints the row edit button and forms the dialog's first
                                     // heading, so rewording it changes all of them.
                                     Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebUiRes.UiEditUser_485E1237)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n\t\tconst adminUsersNewTitleText = ");
                #nullable restore
                                    // Used as the dialog heading whenever the populated id is 0 or
                                    // less after Number conversion. That covers
                                    // openAdminUserCreate and also a fetched model that lacks a
                                    // usable Id.
                                    Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebUiRes.UiNewUser_Manual)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n\t\tconst adminUsersErrorTitleText = ");
                #nullable restore
                                     // Becomes the default title of every error dialog. When
                                     // SweetAlert2 is missing at confirm time, it is also passed
                                     // as the message itself, which then reaches toastr.
                                     Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebResources.ErrorTitle)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n\t\tconst adminUsersErrorDescriptionText = ");
                #nullable restore
                                            // The last fallback for failed get and save requests,
                                            // after a JSON Message or message and an errorMessage
                                            // response header. Delete failures use errorThrown or
                                            // the response text instead.
                                            Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebResources.ErrorDescription)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n\t\tconst adminUsersOkText = ");
                #nullable restore
                               // Labels the single confirm button of the SweetAlert2 error dialog
                               // in showAdminUsersError.
                               Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebResources.ButtonOK)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n\t\tconst adminUsersUserSavedText = ");
                #nullable restore
                                    // Toasted after a successful save, right after the dialog is
                                    // hidden and before the grid refresh is started.
                                    Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebUiRes.UiUserSaved_Manual)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n\t\tconst adminUsersUserNameRequiredText = ");
                #nullable restore
                                           // Returned when the trimmed user name is empty, so a
                                           // name of only spaces counts as missing and keeps Save
                                           // disabled.
                                           Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebUiRes.UiTheUserNameIsRequired_Manual)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n\t\tconst adminUsersInvalidUserNameText = ");
                #nullable restore
                                            // Returned when the trimmed user name holds any
                                            // character of the forbidden set. For example, "j.doe"
                                            // passes, while "j doe" and "a/b" fail.
                                            Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebUiRes.UiTheUserNameIsInvalid_Manual)));

#line default
#line hidden
#nullable disable
                WriteLiteral(";\r\n\t\tconst adminUsersInvalidEmailText = ");
                #nullable restore
                                             // Returned only for a non-empty e-mail that fails the
                                             // pattern. An empty e-mail field passes validation.
                                             Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebUiRes.UiTheEMailAddressIsInvalid_13E42224)));

#line default
#line hidden
#nullable disable
                // Changing this storage key orphans every saved layout, and each browser starts
                // again from the grid defaults. Loading and saving both pass the state through
                // adminUsersCreateGridLayoutState. Only page index, page size, search text and
                // per-column visibility, order, width and sorting persist, and columns without a
                // dataField are dropped. Selection, the focused row and any other property of an
                // older stored entry are discarded. A storage or JSON failure yields null, and a
                // null state removes the stored entry. The keydown handler is bound under a
                // namespace and removed first, so running the ready handler twice replaces it
                // instead of doubling it. The modal is created with a static backdrop and keyboard
                // off, so neither an outside click nor Bootstrap's own Escape handling closes it.
                WriteLiteral(@";
		const adminUsersGridStateStorageKey = 'UsersDataGridV2';

		function getAdminUsersAntiForgeryToken() {
			return document.querySelector('#AdminUsersAntiForgeryForm input[name=""__RequestVerificationToken""]')?.value || '';
		}

		$(function () {
			const modalElement = document.getElementById('AdminUserEditModal');
			if (modalElement && window.bootstrap) {
				adminUsersEditModal = new bootstrap.Modal(modalElement, { backdrop: 'static', keyboard: false });
			}

			$(document)
				.off('keydown.adminUsersEditShortcuts')
				.on('keydown.adminUsersEditShortcuts', adminUsersDocumentKeyDown);

			$('[data-admin-user-edit-field]')
				.on('input change', updateAdminUserEditSaveState)
				.on('keydown', adminUsersEditFieldKeyDown);
		});

		function onContentReady(e) {
			ensureAdminUsersFocusedRow(e);
			updateAdminUsersSelectionActions();
		}

		function adminUsersLoadGridState() {
			try {
				const serializedState = window.localStorage.getItem(adminUsersGridStateStorageKey);
				return adminUsersCreateGridLayoutState(serializedState ? JSON.parse(serializedState) : null);
			} catch {
				return null;
			}
		}

		function adminUsersSaveGridState(state) {
			try {
				const layoutState = adminUsersCreateGridLayoutState(state);
				if (layoutState) {
					window.localStorage.setItem(adminUsersGridStateStorageKey, JSON.stringify(layoutState));
				} else {
					window.localStorage.removeItem(adminUsersGridStateStorageKey);
				}
			} catch {
				// Browser-local grid state is convenience only; failed storage must not break user management.
			}
		}

		function adminUsersCreateGridLayoutState(state) {
			if (!state) return null;

			const columns = Array.isArray(state.columns)
				? state.columns
					.filter(function (column) { return !!(column && column.dataField); })
					.map(function (column) {
						return {
							dataField: column.dataField,
							visible: column.visible,
							visibleIndex: column.visibleIndex,
							width: column.width,
						");
                // deleteClick sends the clicked row alone with isSelectionDelete false, so the
                // confirm dialog uses the single-user title even when other rows are checked.
                // editClick ignores events without row data. Both return at once while busy. As an
                // example, a stored column { dataField: 'Name', visible: false, filterValue: 'x' }
                // keeps dataField and visible. The other four copied keys come out undefined, and
                // JSON.stringify then drops them.
                WriteLiteral(@"	sortIndex: column.sortIndex,
							sortOrder: column.sortOrder
						};
					})
				: [];

			return {
				pageIndex: state.pageIndex,
				pageSize: state.pageSize,
				searchText: state.searchText,
				columns: columns
			};
		}

		function deleteClick(e) {
			if (adminUsersIsBusy) return;

			confirmDeleteAdminUsers([e.row.data], false);
		}

		function editClick(e) {
			if (adminUsersIsBusy) return;
			if (!e || !e.row || !e.row.data) return;

			openAdminUserEdit(e.row.data);
		}

		function getAdminUsersGrid() {
			return $('#");
#nullable restore
			 // Must equal the ID given to the DataGrid below, because the scripts find the grid
			 // instance through this element id.
			 Write("UsersDataGrid");

#line default
#line hidden
#nullable disable
                // The grid is looked up by element id on every call rather than cached. When the
                // lookup yields nothing, the selection counts as empty, so the toolbar buttons
                // stay disabled.
                WriteLiteral("\').dxDataGrid(\'instance\');\r\n\t\t}\r\n\r\n\t\tfunction getSelectedAdminUserRows() {\r\n\t\t\tconst grid = getAdminUsersGrid();\r\n\t\t\tif (!grid) return [];\r\n\r\n\t\t\treturn grid.getSelectedRowsData()\r\n\t\t\t\t.filter(row => row && Number(row.");
#nullable restore
											// Must match the grid key field "Id". Rows whose Id is
											// not a positive number are left out of
											// selection-based edit and delete.
											Write("Id");

#line default
#line hidden
#nullable disable
                // setAdminUsersBusy keeps only a strict true, so passing 'true' clears the flag.
                // It disables the toolbar, the dialog's close and cancel buttons, the edit fields
                // and the row actions, then recomputes the selection buttons and Save. While busy,
                // Space, F9, Enter and Delete pressed on the grid are swallowed rather than acted
                // on. The refresh callback is attached for failure as well as success where the
                // returned object allows it. Delete prefers the selection: with rows 3 and 5
                // checked and row 8 focused, 3 and 5 are deleted under the selection title. With
                // nothing checked, only the focused row is deleted.
                WriteLiteral(@") > 0);
		}

		function setAdminUsersBusy(isBusy) {
			adminUsersIsBusy = isBusy === true;

			$('#AdminUsersPanel').attr('aria-busy', adminUsersIsBusy ? 'true' : 'false');
			$('#AdminUsersNewUserButton, #AdminUsersRefreshButton').prop('disabled', adminUsersIsBusy);
			$('#AdminUserEditCloseButton, #AdminUserEditCancelButton').prop('disabled', adminUsersIsBusy);
			$('[data-admin-user-edit-field]').prop('disabled', adminUsersIsBusy);
			$('.admin-users-row-action')
				.toggleClass('disabled dx-state-disabled', adminUsersIsBusy)
				.attr('aria-disabled', adminUsersIsBusy ? 'true' : null)
				.prop('disabled', adminUsersIsBusy);

			updateAdminUsersSelectionActions();
			updateAdminUserEditSaveState();
		}

		function adminUsersShouldIgnoreGridShortcutTarget(target) {
			return target && $(target).closest('a, button, input, label, select, textarea, [contenteditable=""true""], .dx-texteditor, .dx-dropdowneditor, .dx-button, .dx-link, .dx-checkbox').length > 0;
		}

		function adminUsersMarkGridShortcutHandled(e) {
			if (!e) return;

			e.handled = true;
			const event = e.event;
			if (event && typeof event.preventDefault === 'function') {
				event.preventDefault();
			}
			if (event && typeof event.stopPropagation === 'function') {
				event.stopPropagation();
			}
		}

		function adminUsersIsGridSelectionSpaceKey(event) {
			return !!event && (event.key === ' ' || event.key === 'Spacebar' || event.keyCode === 32);
		}

		function adminUsersIsGridRefreshShortcut(event) {
			return !!event &&
				event.altKey !== true &&
				event.ctrlKey !== true &&
				event.metaKey !== true &&
				event.shiftKey !== true &&
				(event.key === 'F9' || event.keyCode === 120 || event.which === 120);
		}

		function getAdminUsersFirstVisibleDataRow(component) {
			if (!component || typeof component.getVisibleRows !== 'function') return null;

			const visibleRows = component.getVisibleRows();
			return Array.isArray(visibleRows)
				? visibleRows.find(function (row) { return row && row.rowType === 'data' && row.key !== null && row.key !== undefined; })
				: null;
		}

		function getAdminUsersFocusedGridSelectionKey(component) {
			if (!component || typeof component.option !== 'function') return null;

			const focusedKey = component.option('focusedRowKey');
			if (focusedKey === null || focusedKey === undefined || focusedKey === '') return null;
			if (typeof component.getVisibleRows !== 'function') return focusedKey;

			const visibleRows = component.getVisibleRows();
			const focusedRow = Array.isArray(visibleRows)
				? visibleRows.find(function (row) { return row && row.rowType === 'data' && String(row.key) === String(focusedKey); })
				: null;

			return focusedRow ? focusedRow.key : null;
		}

		function getAdminUsersFocusedGridRowData(component) {
			const focusedKey = getAdminUsersFocusedGridSelectionKey(component);
			if (focusedKey === null || focusedKey === undefined || !component || typeof component.getVisibleRows !== 'function') return null;

			const visibleRows = component.getVisibleRows();
			const focusedRow = Array.isArray(visibleRows)
				? visibleRows.find(function (row) { return row && row.rowType === 'data' && String(row.key) === String(focusedKey); })
				: null;

			return focusedRow ? focusedRow.data : null;
		}

		function ensureAdminUsersFocusedRow(e) {
			const grid = e && e.component ? e.component : getAdminUsersGrid();
			if (!grid || getAdminUsersFocusedGridSelectionKey(grid) !== null) return;

			const firstDataRow = getAdminUsersFirstVisibleDataRow(grid);
			if (firstDataRow) {
				grid.option('focusedRowKey', firstDataRow.key);
			}
		}

		function adminUsersRunAfterGridSelectionToggle(selection) {
			if (selection && typeof selection.done === 'function') {
				selection.done(updateAdminUsersSelectionActions);
				return;
			}

			if (selection && typeof selection.then === 'function') {
				selection.then(updateAdminUsersSelectionActions);
				return;
			}

			updateAdminUsersSelectionActions();
		}

		function adminUsersRunAfterGridRefresh(refresh, callback) {
			if (typeof callback !== 'function') return;

			if (refresh && typeof refresh.always === 'function') {
				refresh.always(callback);
				return;
			}

			if (refresh && typeof refresh.done === 'function') {
				refresh.done(callback);
				if (typeof refresh.fail === 'function') refresh.fail(callback);
				return;
			}

			if (refresh && typeof refresh.then === 'function') {
				refresh.then(callback, callback);
				return;
			}

			callback();
		}

		function refreshAdminUsersGrid() {
			if (adminUsersIsBusy) return false;

			const grid = getAdminUsersGrid();
			if (!grid || typeof grid.refresh !== 'function') return false;

			setAdminUsersBusy(true);
			const refresh = grid.refresh();
			adminUsersRunAfterGridRefresh(refresh, function () {
				ensureAdminUsersFocusedRow({ component: grid });
				updateAdminUsersSelectionActions();
				setAdminUsersBusy(false);
			});

			return true;
		}

		function toggleAdminUsersFocusedGridSelection(component) {
			if (!component) return false;

			const focusedKey = getAdminUsersFocusedGridSelectionKey(component);
			if (focusedKey === null || focusedKey === undefined) return false;

			const isSelected = component.isRowSelected ? component.isRowSelected(focusedKey) : false;
			let selection = null;
			if (isSelected && component.deselectRows) {
				selection = component.deselectRows([focusedKey]);
			} else if (!isSelected && component.selectRows) {
				selection = component.selectRows([focusedKey], true);
			} else {
				return false;
			}

			adminUsersRunAfterGridSelectionToggle(selection);
			return true;
		}

		function handleAdminUsersGridSelectionSpace(e) {
			const event = e && e.event ? e.event : null;
			if (!adminUsersIsGridSelectionSpaceKey(event)) return false;
			if (!toggleAdminUsersFocusedGridSelection(e.component)) return false;

			adminUsersMarkGridShortcutHandled(e);
			return true;
		}

		function handleAdminUsersGridRefreshShortcut(e) {
			const event = e && e.event ? e.event : null;
			if (!adminUsersIsGridRefreshShortcut(event)) return false;
			if (!refreshAdminUsersGrid()) return false;

			adminUsersMarkGridShortcutHandled(e);
			return true;
		}

		function adminUsersGridKeyDown(e) {
			const event = e && e.event ? e.event : null;
			if (!event || adminUsersShouldIgnoreGridShortcutTarget(event.target)) return;
			if (adminUsersIsBusy) {
				if (adminUsersIsGridSelectionSpaceKey(event) || adminUsersIsGridRefreshShortcut(event) || event.key === 'Enter' || event.keyCode === 13 || event.key === 'Delete' || event.keyCode === 46) {
					adminUsersMarkGridShortcutHandled(e);
				}
				return;
			}
			if (handleAdminUsersGridSelectionSpace(e)) return;
			if (handleAdminUsersGridRefreshShortcut(e)) return;

			if (event.key === 'Enter' || event.keyCode === 13) {
				const focusedUser = getAdminUsersFocusedGridRowData(e.component);
				if (!focusedUser) return;

				adminUsersMarkGridShortcutHandled(e);
				openAdminUserEdit(focusedUser);
				return;
			}

			if (event.key !== 'Delete' && event.keyCode !== 46) return;

			const selectedRows = getSelectedAdminUserRows();
			const focusedUser = selectedRows.length <= 0 ? getAdminUsersFocusedGridRowData(e.component) : null;
			const deleteRows = selectedRows.length > 0 ? selectedRows : (focusedUser ? [focusedUser] : []);
			if (deleteRows.length === 0) return;

			adminUsersMarkGridShortcutHandled(e);
			confirmDeleteAdminUsers(deleteRows, selectedRows.length > 0);
		}

		function adminUsersRowDblClick(e) {
			if (adminUsersIsBusy) return;
			if (!e || !e.data || adminUsersShouldIgnoreGridShortcutTarget(e.event && e.event.target)) return;

			openAdminUserEdit(e.data);
		}

		function updateAdminUsersSelectionActions() {
			const selectedRows = getSelectedAdminUserRows();
			const selectedUser = selectedRows.length === 1 ? selectedRows[0] : null;
			const editButton = $('#AdminUsersEditSelectedButton');
			const deleteButton = $('#AdminUsersDeleteSelectedButton');
			const selectedText = selectedRows.length.toLocaleString();

			editButton.prop('disabled', adminUsersIsBusy || !selectedUser);
			deleteButton.prop('disabled', adminUsersIsBusy || selectedRows.length === 0);
			deleteButton.find('.admin-users-delete-selected-label').text(
				selectedRows.length > 0
					? `${adminUsersDeleteSelectedText} (${selectedText})`
					: adminUsersDeleteSelectedText);
			$('.admin-users-row-action')
				.toggleClass('disabled dx-state-disabled', adminUsersIsBusy)
				.attr('aria-disabled', adminUsersIsBusy ? 'true' : null)
				.prop('disabled', adminUsersIsBusy);
		}

		function editSelectedAdminUser() {
			if (adminUsersIsBusy) return;

			const selectedRows = getSelectedAdminUserRows();
			if (selectedRows.length !== 1) return;

			openAdminUserEdit(selectedRows[0]);
		}

		function confirmDeleteSelectedAdminUsers() {
			if (adminUsersIsBusy) return;

			confirmDeleteAdminUsers(getSelectedAdminUserRows(), true);
		}

		function confirmDeleteAdminUsers(rows, isSelectionDelete) {
			if (adminUsersIsBusy) return;
			if (!rows || rows.length === 0) return;

			confirmAdminUsersDeleteAction({
				title: isSelectionDelete ? adminUsersDeleteSelectedText : ");
                #nullable restore
                    // A single-row delete uses its own title. A selection delete reuses the
                    // "delete selected" text.
                    Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebResources.TitleConfirmDeleteUser)));

#line default
#line hidden
#nullable disable
                // Every delete confirmation shows a question icon and a cancel button. Its confirm
                // label is the delete-user text, whether one row or a whole selection is being
                // deleted.
                WriteLiteral(@",
				icon: 'question',
				showCancelButton: true,
				confirmButtonText: ");
                #nullable restore
                              Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebResources.ButtonDeleteUser)));

#line default
#line hidden
#nullable disable
                WriteLiteral(",\r\n\t\t\t\tcancelButtonText: ");
                #nullable restore
                             // After the cancel label, focusCancel puts the initial focus on
                             // Cancel, so pressing Enter right after the dialog opens dismisses it
                             // instead of deleting.
                             Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebResources.ButtonCancel)));

#line default
#line hidden
#nullable disable
                // The busy flag is checked again because the confirmation dialog clears it when it
                // closes. It is then set before deleteAdminUserRows, which returns without doing
                // anything unless the flag is already set. If SweetAlert2 is missing, an error is
                // shown and the result counts as "not confirmed", so nothing is deleted without a
                // confirmation. A rejected dialog also counts as cancel.
                WriteLiteral(@",
				focusCancel: true
			}).then(function (result) {
				if (!result.isConfirmed || adminUsersIsBusy) return;

				setAdminUsersBusy(true);
				deleteAdminUserRows(rows, isSelectionDelete);
			});
		}

		function confirmAdminUsersDeleteAction(options) {
			if (adminUsersIsBusy) return Promise.resolve({ isConfirmed: false });

			if (!window.Swal || typeof Swal.fire !== 'function') {
				showAdminUsersError(adminUsersErrorTitleText);
				return Promise.resolve({ isConfirmed: false });
			}

			setAdminUsersBusy(true);
			return Swal.fire(options).then(function (result) {
				setAdminUsersBusy(false);
				return result || { isConfirmed: false };
			}, function () {
				setAdminUsersBusy(false);
				return { isConfirmed: false };
			});
		}

		function deleteAdminUserRows(rows, isSelectionDelete) {
			if (!adminUsersIsBusy || !rows || rows.length === 0) return;

			let request = $.Deferred().resolve().promise();

			App.showLoadingPanelSimple();

			rows.forEach(row => {
				const id = Number(row.");
#nullable restore
								// Ids are converted to numbers before they are sent.
								Write("Id");

#line default
#line hidden
#nullable disable
                // Each delete is chained onto the previous one, so requests go out one at a time
                // in row order. A rejection skips every later step. With three rows where the
                // second fails, the first stays deleted, the third is never sent, the error is
                // shown and the grid is not refreshed.
                WriteLiteral(");\r\n\t\t\t\trequest = request.then(function () {\r\n\t\t\t\t\treturn deleteAdminUserById(id);\r\n\t\t\t\t});\r\n\t\t\t});\r\n\r\n\t\t\trequest.done(function () {\r\n\t\t\t\ttoastr.success(isSelectionDelete ? adminUsersSelectedDeletedText : ");
                #nullable restore
                                                                                   // Runs only after the last queued DELETE resolves. A
                                                                                   // delete started from a row button or from the
                                                                                   // focused row shows this single-user text, while any
                                                                                   // selection delete shows the selected-items text
                                                                                   // even for one row.
                                                                                   Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebResources.UserDeletedSuccessfully)));

#line default
#line hidden
#nullable disable
                // The selection is cleared before the refresh so deleted keys do not stay
                // selected.
                WriteLiteral(");\r\n\r\n\t\t\t\tconst grid = getAdminUsersGrid();\r\n\t\t\t\tif (grid) {\r\n\t\t\t\t\tgrid.clearSelection();\r\n\t\t\t\t\tgrid.refresh();\r\n\t\t\t\t}\r\n\t\t\t\tupdateAdminUsersSelectionActions();\r\n\t\t\t}).fail(function (jqXHR, textStatus, errorThrown) {\r\n\t\t\t\tshowAdminUsersError(errorThrown ? errorThrown : jqXHR.responseText, ");
                #nullable restore
                                                                                                // The error text from deleteAdminUserById is
                                                                                                // preferred, then the raw response body.
                                                                                                Write(Html.Raw(System.Text.Json.JsonSerializer.Serialize(SybeNix.WebMvcApplication.Localization.WebResources.TitleErrorDeletingUser)));

#line default
#line hidden
#nullable disable
                // A reply with success false is turned into a rejection that carries the server
                // message as both responseText and error text, so it reaches the same fail handler
                // as a failed request. A new user starts with Id 0 and active.
                WriteLiteral(@");
			}).always(function () {
				App.hideLoadingPanel();
				setAdminUsersBusy(false);
			});
		}

		function deleteAdminUserById(id) {
			return $.ajax({
				type: 'DELETE',
				url: adminUsersDeleteUserUrl,
				headers: { 'RequestVerificationToken': getAdminUsersAntiForgeryToken() },
				data: { id },
			}).then(function (data) {
				if (data.success) return data;

				return $.Deferred()
					.reject({ responseText: data.message }, null, data.message)
					.promise();
			});
		}

		function adminUsersGetUserUrl(id) {
			return adminUsersGetUserUrlTemplate.replace(/\/0$/, '/' + encodeURIComponent(id));
		}

		function openAdminUserCreate() {
			if (adminUsersIsBusy) return;

			populateAdminUserEditModal({
				Id: 0,
				SamName: '',
				Name: '',
				Domain: '',
				EMail: '',
				IsActive: true
			});
			showAdminUserEditModal();
		}

		function openAdminUserEdit(user) {
			if (adminUsersIsBusy) return;
			if (!user || !user.");
#nullable restore
                          // A row whose Id is 0 or missing is never fetched.
                          Write("Id");

#line default
#line hidden
#nullable disable
                // The page is marked busy before the request and cleared in always, so a second
                // edit cannot start while one is loading.
                WriteLiteral(@") return;

			setAdminUsersBusy(true);
			App.showLoadingPanelSimple();

			$.ajax({
				type: 'GET',
				url: adminUsersGetUserUrl(user.");
#nullable restore
                                        // adminUsersGetUserUrl URL-encodes the row's Id into the
                                        // last path segment. The dialog is then filled from the
                                        // returned model rather than from the grid row, so it
                                        // shows the server's current values.
                                        Write("Id");

#line default
#line hidden
#nullable disable
                // The model is read in both PascalCase and camelCase. IsActive uses ?? so an
                // explicit false stays false, where || would turn it into true. An Id that is
                // missing or not a positive number becomes 0 and shows the "new user" title. The
                // edit title falls back from Name to SamName to the bare text. Focus waits 150 ms
                // because a hidden modal element cannot take focus. The user name must not be
                // empty and must not contain []:;|=+?<>*"/, a comma or whitespace.
                WriteLiteral(@"),
				dataType: 'json'
			}).done(function (data) {
				if (data.IsSuccess || data.isSuccess) {
					const model = data.Model || data.model;
					populateAdminUserEditModal(model);
					showAdminUserEditModal();
				} else {
					showAdminUserEditError(data.Message || data.message);
				}
			}).fail(function (xhr) {
				showAdminUserEditRequestError(xhr);
			}).always(function () {
				App.hideLoadingPanel();
				setAdminUsersBusy(false);
			});
		}

		function populateAdminUserEditModal(model) {
			const user = model || {};
			const id = Number(user.Id || user.id) || 0;
			const isActive = user.IsActive ?? user.isActive ?? true;
			$('#AdminUserEditId').val(id);
			$('#AdminUserEditSamName').val(user.SamName || user.samName || '');
			$('#AdminUserEditName').val(user.Name || user.name || '');
			$('#AdminUserEditDomain').val(user.Domain || user.domain || '');
			$('#AdminUserEditEmail').val(user.EMail || user.eMail || '');
			$('#AdminUserEditIsActive').prop('checked', !!isActive);

			const title = user.Name || user.name || user.SamName || user.samName || '';
			$('#AdminUserEditModalLabel').text(id <= 0 ? adminUsersNewTitleText : (title ? `${adminUsersEditTitleText}: ${title}` : adminUsersEditTitleText));
			$('#AdminUserEditValidationMessage').addClass('d-none').text('');
			updateAdminUserEditSaveState();
		}

		function showAdminUserEditModal() {
			if (adminUsersEditModal) {
				adminUsersEditModal.show();
			}

			setTimeout(function () {
				document.getElementById('AdminUserEditSamName')?.focus();
			}, 150);
		}

		function getAdminUserEditValidationMessage() {
			const samName = ($('#AdminUserEditSamName').val() || '').trim();
			if (!samName) return adminUsersUserNameRequiredText;
			if (/[\[\]:;\|=\+\?<>\*""\/,\s]/.test(samName)) return adminUsersInvalidUserNameText;

			const email = ($('#AdminUserEditEmail').val() || '').trim();
			if (email.length > 0 && !/^[^\s");
                WriteLiteral("@");
                WriteLiteral("]+");
                WriteLiteral("@");
                WriteLiteral("[^\\s");
                WriteLiteral("@");
                WriteLiteral("]+\\.[^\\s");
                WriteLiteral("@");
                // Ctrl+S or Cmd+S saves, as does Enter in any dialog field, but only while the
                // dialog is shown, nothing is busy and Save is enabled. preventDefault stops the
                // browser's own save-page action.
                WriteLiteral("]+$/.test(email)) return adminUsersInvalidEmailText;\r\n\r\n\t\t\treturn \'\';\r\n\t\t}\r\n\r\n\t\tfunction updateAdminUserEditSaveState() {\r\n\t\t\tconst message = getAdminUserEditValidationMessage();\r\n\t\t\tconst validationMessage = $(\'#AdminUserEditValidationMessage\');\r\n\r\n\t\t\t$(\'#AdminUserEditSaveButton\').prop(\'disabled\', adminUsersIsBusy || !!message);\r\n\t\t\tvalidationMessage.toggleClass(\'d-none\', !message);\r\n\t\t\tvalidationMessage.text(message || \'\');\r\n\t\t}\r\n\r\n\t\tfunction adminUsersDocumentKeyDown(event) {\r\n\t\t\tif (adminUsersTryCancelEditFromKeyboard(event)) return;\r\n\r\n\t\t\tif (!adminUsersIsEditSaveShortcut(event)) return;\r\n\r\n\t\t\tadminUsersTrySaveEditFromKeyboard(event);\r\n\t\t}\r\n\r\n\t\tfunction adminUsersEditFieldKeyDown(event) {\r\n\t\t\tif (!adminUsersIsPlainEditEnterKey(event)) return;\r\n\r\n\t\t\tadminUsersTrySaveEditFromKeyboard(event);\r\n\t\t}\r\n\r\n\t\tfunction adminUsersTrySaveEditFromKeyboard(event) {\r\n\t\t\tconst saveButton = document.getElementById(\'AdminUserEditSaveButton\');\r\n\t\t\tif (!adminUserEditModalIsShown() || adminUsersIsBusy || !saveButton || saveB");
                // Escape reaches the dialog only through this handler, since the modal's own
                // keyboard closing is off. It clicks Cancel and refuses while busy, so the dialog
                // cannot close during a save.
                WriteLiteral(@"utton.disabled) return false;

			event.preventDefault();
			event.stopPropagation();
			saveAdminUserEdit();
			return true;
		}

		function adminUsersTryCancelEditFromKeyboard(event) {
			if (!adminUsersIsEditCancelShortcut(event)) return false;

			const cancelButton = document.getElementById('AdminUserEditCancelButton');
			if (!adminUserEditModalIsShown() || adminUsersIsBusy || !cancelButton || cancelButton.disabled) return false;

			event.preventDefault();
			event.stopPropagation();
			cancelButton.click();
			return true;
		}

		function adminUsersIsEditSaveShortcut(event) {
			if (!event || event.altKey || event.shiftKey || (!event.ctrlKey && !event.metaKey)) return false;

			const key = (event.key || '').toLowerCase();
			return key === 's' || event.keyCode === 83;
		}

		function adminUsersIsEditCancelShortcut(event) {
			return !!event &&
				!event.altKey &&
				!event.ctrlKey &&
				!event.metaKey &&
				!event.shiftKey &&
				(event.key === 'Escape' || event.k");
                // The dialog counts as open only while it carries Bootstrap's "show" class.
                // saveAdminUserEdit validates again because the onclick handler does not check
                // whether the button is disabled.
                WriteLiteral(@"ey === 'Esc' || event.keyCode === 27);
		}

		function adminUsersIsPlainEditEnterKey(event) {
			return !!event &&
				!event.altKey &&
				!event.ctrlKey &&
				!event.metaKey &&
				!event.shiftKey &&
				(event.key === 'Enter' || event.keyCode === 13);
		}

		function adminUserEditModalIsShown() {
			return document.getElementById('AdminUserEditModal')?.classList.contains('show') === true;
		}

		function saveAdminUserEdit() {
			if (adminUsersIsBusy) return;

			const message = getAdminUserEditValidationMessage();
			if (message) {
				showAdminUserEditError(message);
				return;
			}

			setAdminUsersBusy(true);
			App.showLoadingPanelSimple();

			$.ajax({
				type: 'POST',
				url: adminUsersSaveUserUrl,
				dataType: 'json',
				headers: { 'RequestVerificationToken': getAdminUsersAntiForgeryToken() },
				contentType: 'application/json',
				data: JSON.stringify({
					Id: Number($('#AdminUserEditId').val()) || 0,
					SamName: ($('#AdminUserEditSamName').val() || '");
                // Values are sent trimmed, matching the trimming used in validation, and Id 0 asks
                // the server to create a user. On success the dialog closes and the grid reloads.
                // On failure the dialog stays open with the entered values.
                WriteLiteral(@"').trim(),
					Name: ($('#AdminUserEditName').val() || '').trim(),
					Domain: ($('#AdminUserEditDomain').val() || '').trim(),
					EMail: ($('#AdminUserEditEmail').val() || '').trim(),
					IsActive: $('#AdminUserEditIsActive').prop('checked')
				})
			}).done(function (data) {
				if (data.IsSuccess || data.isSuccess) {
					if (adminUsersEditModal) {
						adminUsersEditModal.hide();
					}

					toastr.success(adminUsersUserSavedText);

					const grid = getAdminUsersGrid();
					if (grid) {
						grid.refresh();
					}
				} else {
					showAdminUserEditError(data.Message || data.message);
				}
			}).fail(function (xhr) {
				showAdminUserEditRequestError(xhr);
			}).always(function () {
				App.hideLoadingPanel();
				setAdminUsersBusy(false);
			});
		}

		function showAdminUsersError(message, title) {
			const errorTitle = title || adminUsersErrorTitleText;
			if (!window.Swal || typeof Swal.fire !== 'function') {
				if (window.toastr && typeof toastr.error === 'fu");
                // Without SweetAlert2 the error falls back to toastr, and with neither library
                // nothing is shown.
                WriteLiteral(@"nction') {
					toastr.error(message || errorTitle);
				}
				return;
			}

			Swal.fire({
				title: errorTitle,
				text: message,
				icon: 'error',
				confirmButtonText: adminUsersOkText
			});
		}

		function showAdminUserEditRequestError(xhr) {
			showAdminUserEditError(xhr.responseJSON?.Message || xhr.responseJSON?.message ||
				xhr.getResponseHeader('errorMessage') || adminUsersErrorDescriptionText);
		}

		function showAdminUserEditError(message) {
			showAdminUsersError(message);
		}

		function onRowPrepared(e) {
			if (e.rowType === 'data' && e.data.AdditionalCssClass) {
				e.rowElement.addClass(e.data.AdditionalCssClass);
			}
		}
	</script>
");
                // Ends the Scripts delegate. Its handlers that touch the DOM sit inside the jQuery
                // ready callback, so they wait for the markup written below.
                return;
            }
            );
            WriteLiteral("\r\n");
            // Starts a self-closing link element. Its attributes and helpers are added next, and
            // nothing reaches the response until RunAsync and Write below.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("link", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "028e46a10283f76f9c62bb104e3a8d3599a0a44b44cb62ee96ad3edf531fd7bc39078", async() => {
            }
            );
            __Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers.UrlResolutionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_Razor_TagHelpers_UrlResolutionTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.LinkTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper);
            // rel="stylesheet" is passed through as a plain HTML attribute that no helper handles.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // The link helper takes the href from the static attribute. The "~" prefix resolves to
            // the application's base path, so the stylesheet is found under a virtual directory
            // too.
            __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper.Href = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            // Appending the version adds a content hash to the stylesheet URL, so browsers fetch
            // it again after it changes.
            __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper.AppendVersion = true;
            __tagHelperExecutionContext.AddTagHelperAttribute("asp-append-version", __Microsoft_AspNetCore_Mvc_TagHelpers_LinkTagHelper.AppendVersion, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When no helper replaced the content, SetOutputContentAsync renders the element's own
            // child content, which is empty here because the link is self-closing.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // End restores the enclosing context. Each Begin on this page is paired with exactly
            // one End before the next element starts.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\r\n\r\n");
            // Hidden form that exists only to carry the anti-forgery token. The scripts read it
            // for the RequestVerificationToken header and send an empty string if it is absent.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "028e46a10283f76f9c62bb104e3a8d3599a0a44b44cb62ee96ad3edf531fd7bc41098", async() => {
                WriteLiteral("\r\n\t");
                #nullable restore
// Writes a hidden input named __RequestVerificationToken, which is the input
// getAdminUsersAntiForgeryToken selects inside AdminUsersAntiForgeryForm.
Write(Html.AntiForgeryToken());

#line default
#line hidden
#nullable disable
                WriteLiteral("\r\n");
            }
            );
            // The form element receives the form, end-of-form and AdminOriginTagHelper helpers,
            // and all three run together in RunAsync below.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __SybeNix_WebMvcApplication_Areas_Admin_Code_Http_AdminOriginTagHelper = CreateTagHelper<global::SybeNix.WebMvcApplication.Areas.Admin.Code.Http.AdminOriginTagHelper>();
            __tagHelperExecutionContext.Add(__SybeNix_WebMvcApplication_Areas_Admin_Code_Http_AdminOriginTagHelper);
            // The id and the d-none class come from the static attributes at the end of the class.
            // The id must equal the one the token lookup queries.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_2);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_3);
            // The method is fixed to post through the form helper. The form is never submitted,
            // since the scripts only read its token.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_4.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_4);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Opens the page heading that displays the title set in ViewData above.
            WriteLiteral("\r\n\r\n<div class=\"row\">\r\n\t<div class=\"col-12\">\r\n\t\t<h1>");
            #nullable restore
           // Write HTML-encodes the title, unlike the Html.Raw calls in the script, which emit
           // already serialized JSON strings.
           Write(ViewData["Title"]);

#line default
#line hidden
#nullable disable
            // The panel's aria-busy starts false and is flipped by setAdminUsersBusy. The New
            // button calls openAdminUserCreate, which fills the dialog with Id 0, empty text
            // fields and the active box checked.
            WriteLiteral(@"</h1>
	</div>
</div>

<div class=""row mt-4"" id=""AdminUsersPanel"" aria-busy=""false"">
	<div class=""col-12"">
		<div class=""d-flex flex-wrap justify-content-between align-items-center gap-2 mb-2"">
			<div class=""d-flex flex-wrap align-items-center gap-2"">
				<button id=""AdminUsersNewUserButton""
				        type=""button""
				        class=""btn btn-outline-primary btn-sm d-inline-flex align-items-center gap-2""
				        onclick=""openAdminUserCreate()"">
					<i class=""bi bi-plus-lg"" aria-hidden=""true""></i> <span>");
            #nullable restore
                                                                Write(SybeNix.WebMvcApplication.Localization.WebUiRes.UiNewUser_Manual);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</span>
				</button>
				<button id=""AdminUsersRefreshButton""
				        type=""button""
				        class=""btn btn-outline-secondary btn-sm d-inline-flex align-items-center gap-2""
				        onclick=""refreshAdminUsersGrid()""");
            // Writes the refresh button's title attribute, with the encoded resource text as its
            // only value.
            BeginWriteAttribute("title", "\r\n\t\t\t\t        title=\"", 25820, "\"", 25869, 1);
            #nullable restore
WriteAttributeValue("", 25841, SybeNix.WebMvcApplication.Localization.WebUiRes.UiRefresh_6A77E2E3, 25841, 28, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">\r\n\t\t\t\t\t<i class=\"bi bi-arrow-clockwise\" aria-hidden=\"true\"></i> <span>");
            #nullable restore
                                                                                        Write(SybeNix.WebMvcApplication.Localization.WebUiRes.UiRefresh_6A77E2E3);

#line default
#line hidden
#nullable disable
            // The Edit Selected button starts disabled in the markup. It stays so until
            // updateAdminUsersSelectionActions, run on content ready and on each selection change,
            // finds exactly one selected row.
            WriteLiteral(@"</span>
				</button>
			</div>
			<div class=""d-flex flex-wrap align-items-center gap-2"">
				<button id=""AdminUsersEditSelectedButton""
				        type=""button""
				        class=""btn btn-outline-secondary btn-sm d-inline-flex align-items-center gap-2""
				        onclick=""editSelectedAdminUser()""");
            BeginWriteAttribute("title", "\r\n\t\t\t\t        title=\"", 26276, "\"", 26326, 1);
            #nullable restore
WriteAttributeValue("", 26297, SybeNix.WebMvcApplication.Localization.WebUiRes.UiEditUser_485E1237, 26297, 29, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(@"
				        disabled>
					<i class=""bi bi-pencil"" aria-hidden=""true""></i> <span>");
            #nullable restore
                                                                Write(SybeNix.WebMvcApplication.Localization.WebUiRes.UiEdit_FA637D1A);

#line default
#line hidden
#nullable disable
            // The delete button also starts disabled. The script rewrites the text of the span
            // with class admin-users-delete-selected-label to append the selected count, so the
            // class must stay on that span.
            WriteLiteral(@"</span>
				</button>
				<button id=""AdminUsersDeleteSelectedButton""
				        type=""button""
				        class=""btn btn-outline-danger btn-sm d-inline-flex align-items-center gap-2""
				        onclick=""confirmDeleteSelectedAdminUsers()""
				        disabled>
					<i class=""bi bi-trash"" aria-hidden=""true""></i> <span class=""admin-users-delete-selected-label"">");
            #nullable restore
                                                                                                                  Write(SybeNix.WebMvcApplication.Localization.WebUiRes.UiDeleteSelected_Manual);

#line default
#line hidden
#nullable disable
            // Grid rows come from the LoadUsers action. Deleting and saving go through the page's
            // own AJAX requests, because grid editing is turned off below.
            WriteLiteral("</span>\r\n\t\t\t\t</button>\r\n\t\t\t</div>\r\n\t\t</div>\r\n\r\n\t\t");
            #nullable restore
       // Key("Id") must match the Id field the scripts read. Layout state goes through the custom
       // load and save functions above instead of the grid's own storage.
       Write(Html.DevExtreme().DataGrid<SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home.AdminUserInListViewModel>()
			.ID("UsersDataGrid")
			.Height("70vh")
			.DataSource(d => d.Mvc()
				.Controller(SybeNix.WebMvcApplication.Code.Helper.Cnh.Cn("AdminController"))
				.LoadAction("LoadUsers")
				.DeleteAction("DeleteUser")
				.Key("Id")
			)
			.Columns((columns) => {
				// The text columns show raw model values. Every column is read-only and carries
				// no-select, and the order written here is the default left-to-right order.
				columns.AddFor(m => m.Name)
					.AllowEditing(false)
					.Caption(SybeNix.WebMvcApplication.Localization.AdminRes.Name)
					.CssClass("no-select");

				columns.AddFor(m => m.SamName)
					.AllowEditing(false)
					.Caption(SybeNix.WebMvcApplication.Localization.AdminRes.SamName)
					.CssClass("no-select");

				columns.AddFor(m => m.Domain)
					.AllowEditing(false)
					.Caption(SybeNix.WebMvcApplication.Localization.AdminRes.Domain)
					.CssClass("no-select");

				columns.AddFor(m => m.EMail)
					.AllowEditing(false)
					.Caption(SybeNix.WebMvcApplication.Localization.AdminRes.EMail)
					.CssClass("no-select");

				// Cells show text already formatted by the server, and the template is evaluated
				// per row in the browser.
				columns.AddFor(m => m.IsActive)
					.AllowEditing(false)
					.Caption(SybeNix.WebMvcApplication.Localization.AdminRes.IsActive)
					.CssClass("no-select")
					.CellTemplate(new DevExtreme.AspNet.Mvc.RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (__razor_template_writer) => {
						// PushWriter sends the literal into the template's writer instead of the
						// page output, and PopWriter restores the page writer. The pair must stay
						// balanced, or later output lands in the template.
						PushWriter(__razor_template_writer);
						WriteLiteral("\r\n\t\t\t\t\t\t\t [%= data.IsActiveFormatted %]\r\n\t\t\t\t\t\t ");
						PopWriter();
					})));

				// The title shows the short form and the cell shows the full form. A missing short
				// form gives an empty title.
				columns.AddFor(m => m.LastLogin)
					.AllowEditing(false)
					.Caption(SybeNix.WebMvcApplication.Localization.AdminRes.LastLogin)
					.CssClass("no-select")
					.CellTemplate(new DevExtreme.AspNet.Mvc.RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (__razor_template_writer) => {
						PushWriter(__razor_template_writer);
						WriteLiteral("\r\n\t\t\t\t\t\t\t <span class=\"text-nowrap\" title=\"[%= data.LastLoginShortFormatted || '' %]\">[%= data.LastLoginFormatted %]</span>\r\n\t\t\t\t\t\t ");
						PopWriter();
					})));

				// Uses the same pattern as LastLogin: the full formatted time in the cell, the
				// short form in the title, and text-nowrap to keep the cell on one line.
				columns.AddFor(m => m.TimeStamp)
					.AllowEditing(false)
					.Caption(SybeNix.WebMvcApplication.Localization.AdminRes.TimeStamp)
					.CssClass("no-select")
					.CellTemplate(new DevExtreme.AspNet.Mvc.RazorBlock(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (__razor_template_writer) => {
						PushWriter(__razor_template_writer);
						WriteLiteral("\r\n\t\t\t\t\t\t\t <span class=\"text-nowrap\" title=\"[%= data.TimeStampShortFormatted || '' %]\">[%= data.TimeStampFormatted %]</span>\r\n\t\t\t\t\t\t ");
						PopWriter();
					})));

				// The last data column, before the action buttons, shows the project name as a
				// plain value.
				columns.AddFor(m => m.LastProjectName)
					.AllowEditing(false)
					.Caption(SybeNix.WebMvcApplication.Localization.AdminRes.LastProjectName)
					.CssClass("no-select");

				// Row buttons carry admin-users-row-action so the busy toggling can find and
				// disable them.
				columns.Add()
					.Type(DevExtreme.AspNet.Mvc.GridCommandColumnType.Buttons)
					.Alignment(DevExtreme.AspNet.Mvc.HorizontalAlignment.Center)
					.Caption(SybeNix.WebMvcApplication.Localization.AdminRes.Action)
					.CssClass("no-select")
					.AllowSorting(false)
					.Buttons(btns => {
						// Calls editClick, which fetches the user through openAdminUserEdit before
						// the dialog opens, so a failed fetch shows an error instead of a stale
						// form.
						btns.Add()
							.Hint(SybeNix.WebMvcApplication.Localization.WebUiRes.UiEditUser_485E1237)
							.Icon("bi bi-pencil")
							.OnClick("editClick")
							.CssClass("admin-users-row-action");

						// Calls deleteClick for the clicked row only. That leads to the
						// single-user confirm title and, on success, the user-deleted toast.
						btns.Add()
							.Hint(SybeNix.WebMvcApplication.Localization.AdminRes.Delete)
							.Icon("bi bi-trash")
							.OnClick("deleteClick")
							.CssClass("admin-users-row-action");
					});
			})
			.Editing(editing => {
				// Built-in editing is off so every change goes through the dialog and the AJAX
				// calls, where the busy gate and the confirmations apply.
				editing.AllowUpdating(false);
				editing.AllowDeleting(false);
				editing.AllowAdding(false);
			})
			.OnRowPrepared("onRowPrepared")
			.NoDataText(SybeNix.WebMvcApplication.Localization.WebResources.NoData)
			.HoverStateEnabled(true)
			.FocusedRowEnabled(true)
			.Selection(s => {
				// Multiple selection with checkboxes always shown, which the Space toggle and the
				// count in the delete label depend on.
				s.Mode(SelectionMode.Multiple);
				// Each checkbox change fires OnSelectionChanged below, which recomputes the
				// enabled state and the count of the toolbar's edit and delete buttons.
				s.ShowCheckBoxesMode(GridSelectionShowCheckBoxesMode.Always);
			})
			.AllowColumnReordering(false)
			.AllowColumnResizing(false)
			.ColumnResizingMode(ColumnResizingMode.Widget)
			.ColumnChooser(c => c.Enabled(false))
			.ColumnFixing(c => c.Enabled(false))
			.ColumnAutoWidth(true)
			.SearchPanel(searchPanel =>
			{
				// The search text is one of the four top-level values the custom state keeps, next
				// to page index, page size and columns, so a filter typed here returns after a
				// reload.
				searchPanel
						.Visible(true)
						.Placeholder(SybeNix.WebMvcApplication.Localization.AdminRes.FilterUsers);
			})
			.RowDragging(r => r.AllowReordering(false))
			.Paging(p => p.PageSize(50))
			.Pager(p => {
				// A page size restored from saved state overrides the default of 50.
				p.AllowedPageSizes(new[] { 10, 20, 50 });
				// The pager offers the three allowed sizes and shows its info text. A size chosen
				// here is saved through adminUsersSaveGridState and applied again on the next
				// visit.
				p.ShowPageSizeSelector(true);
				p.ShowInfo(true);
			})
			.ShowColumnLines(false)
			.ShowRowLines(true)
			.LoadPanel(lp => lp.Option("indicatorOptions", new { src = SybeNix.WebMvcApplication.Code.Helper.UrlHelperExtensions.VersionedContent(Url, Url.Content("~/images/loading.svg")) }))
			.StateStoring(s => s
				.Enabled(true)
				.Type(DevExtreme.AspNet.Mvc.StateStoringType.Custom)
				.CustomLoad("adminUsersLoadGridState")
				.CustomSave("adminUsersSaveGridState"))
			.OnSelectionChanged("function(){ updateAdminUsersSelectionActions(); }")
			.OnRowDblClick("adminUsersRowDblClick")
			.OnContentReady("onContentReady")
			.OnKeyDown("adminUsersGridKeyDown"));
            #nullable restore
#line default
#line hidden
#nullable disable
            // The static backdrop and disabled keyboard repeat the options given in script, so the
            // dialog closes only through its buttons or the Escape handler.
            WriteLiteral(@"
	</div>
</div>

<div class=""modal fade"" id=""AdminUserEditModal"" tabindex=""-1"" aria-labelledby=""AdminUserEditModalLabel"" aria-hidden=""true"" data-bs-backdrop=""static"" data-bs-keyboard=""false"">
	<div class=""modal-dialog modal-dialog-centered"">
		<div class=""modal-content"">
			<div class=""modal-header"">
				<h2 class=""modal-title fs-5"" id=""AdminUserEditModalLabel"">");
            #nullable restore
                                                                     // This heading is only the initial text.
                                                                     // populateAdminUserEditModal replaces it with the
                                                                     // new-user title or the edit title each time the
                                                                     // dialog is filled.
                                                                     Write(SybeNix.WebMvcApplication.Localization.WebUiRes.UiEditUser_485E1237);

#line default
#line hidden
#nullable disable
            WriteLiteral("</h2>\r\n");
            // Bootstrap closes the dialog when this button is clicked, through data-bs-dismiss.
            // setAdminUsersBusy disables it during a load or save, which keeps the X from closing
            // the dialog while a request is running.
            WriteLiteral("\t\t\t\t<button type=\"button\" id=\"AdminUserEditCloseButton\" class=\"btn-close\" data-bs-dismiss=\"modal\"");
            BeginWriteAttribute("aria-label", " aria-label=\"", 31317, "\"", 31355, 1);
            #nullable restore
WriteAttributeValue("", 31330, SybeNix.WebMvcApplication.Localization.WebResources.ButtonClose, 31330, 25, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // AdminUserEditId holds the id that saveAdminUserEdit posts, 0 for a new user. The
            // warning box starts hidden and is shown by updateAdminUserEditSaveState whenever
            // validation returns a message.
            WriteLiteral(@"></button>
			</div>
			<div class=""modal-body"">
				<input type=""hidden"" id=""AdminUserEditId"" />
				<div id=""AdminUserEditValidationMessage"" class=""alert alert-warning py-2 d-none"" role=""alert""></div>
				<div class=""mb-3"">
					<label class=""form-label"" for=""AdminUserEditSamName"">");
            #nullable restore
                                                                   Write(SybeNix.WebMvcApplication.Localization.AdminRes.SamName);

#line default
#line hidden
#nullable disable
            // The data-admin-user-edit-field attribute marks the fields that get the input and
            // change validation handler and the Enter-to-save handler, and that setAdminUsersBusy
            // disables. A new field needs this attribute to take part.
            WriteLiteral(@"</label>
					<input type=""text""
					       class=""form-control""
					       id=""AdminUserEditSamName""
					       data-admin-user-edit-field
					       autocomplete=""off"" />
				</div>
				<div class=""mb-3"">
					<label class=""form-label"" for=""AdminUserEditName"">");
            #nullable restore
                                                              Write(SybeNix.WebMvcApplication.Localization.AdminRes.Name);

#line default
#line hidden
#nullable disable
            // The name is not validated. Its trimmed value is posted, and it is the first choice
            // for the dialog's edit title.
            WriteLiteral(@"</label>
					<input type=""text""
					       class=""form-control""
					       id=""AdminUserEditName""
					       data-admin-user-edit-field
					       autocomplete=""off"" />
				</div>
				<div class=""mb-3"">
					<label class=""form-label"" for=""AdminUserEditDomain"">");
            #nullable restore
                                                                Write(SybeNix.WebMvcApplication.Localization.AdminRes.Domain);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</label>
					<input type=""text""
					       class=""form-control""
					       id=""AdminUserEditDomain""
					       data-admin-user-edit-field
					       autocomplete=""off"" />
				</div>
				<div class=""mb-3"">
					<label class=""form-label"" for=""AdminUserEditEmail"">");
            #nullable restore
                                                                Write(SybeNix.WebMvcApplication.Localization.AdminRes.EMail);

#line default
#line hidden
#nullable disable
            // The type email affects only the browser's input handling. Acceptance is decided by
            // the script's own pattern, since the dialog is saved through AJAX and not through a
            // form submit.
            WriteLiteral(@"</label>
					<input type=""email""
					       class=""form-control""
					       id=""AdminUserEditEmail""
					       data-admin-user-edit-field
					       autocomplete=""off"" />
				</div>
				<div class=""form-check"">
					<input type=""checkbox""
					       class=""form-check-input""
					       id=""AdminUserEditIsActive""
					       data-admin-user-edit-field />
					<label class=""form-check-label"" for=""AdminUserEditIsActive"">");
            #nullable restore
                                                                           // The checkbox's change event reruns validation like
                                                                           // the text fields, and Enter pressed while it has
                                                                           // focus also saves when Save is enabled.
                                                                           Write(SybeNix.WebMvcApplication.Localization.AdminRes.IsActive);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</label>
				</div>
			</div>
			<div class=""modal-footer"">
				<button type=""button""
				        id=""AdminUserEditSaveButton""
				        class=""btn btn-primary""
				        onclick=""saveAdminUserEdit()"">
					<i class=""bi bi-floppy"" aria-hidden=""true""></i> ");
            #nullable restore
                                                                 // Save calls saveAdminUserEdit directly. The button
                                                                 // is disabled while busy or while a validation
                                                                 // message exists, and the function rechecks both
                                                                 // before posting.
                                                                 Write(SybeNix.WebMvcApplication.Localization.AdminRes.Save);

#line default
#line hidden
#nullable disable
            // The Escape handler clicks this button by id, so the id must stay.
            WriteLiteral("\r\n\t\t\t\t</button>\r\n\t\t\t\t<button type=\"button\" id=\"AdminUserEditCancelButton\" class=\"btn btn-outline-secondary\" data-bs-dismiss=\"modal\">");
            #nullable restore
                                                                                                                            // Cancel closes the dialog through data-bs-dismiss
                                                                                                                            // without saving. The entered values stay in the
                                                                                                                            // fields until the next populate overwrites all of
                                                                                                                            // them.
                                                                                                                            Write(SybeNix.WebMvcApplication.Localization.AdminRes.Cancel);

#line default
#line hidden
#nullable disable
            WriteLiteral("</button>\r\n\t\t\t</div>\r\n\t\t</div>\r\n\t</div>\r\n</div>\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Static attributes are shared by every render of the page. This one marks the link
        /// element as a stylesheet.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("rel", new global::Microsoft.AspNetCore.Html.HtmlString("stylesheet"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("href", "~/css/views/admin/home/users.css", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// This id is the one the anti-forgery lookup queries, #AdminUsersAntiForgeryForm, so
        /// changing it empties the token header sent with deletes and saves.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("id", new global::Microsoft.AspNetCore.Html.HtmlString("AdminUsersAntiForgeryForm"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The Bootstrap d-none class keeps the token form out of the layout, since it exists only
        /// to carry the hidden input.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_3 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("d-none"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Gives the hidden form a post method. The scripts never submit it and send their own
        /// DELETE and POST requests instead.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_4 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "post", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
    }
}
#pragma warning restore 1591
