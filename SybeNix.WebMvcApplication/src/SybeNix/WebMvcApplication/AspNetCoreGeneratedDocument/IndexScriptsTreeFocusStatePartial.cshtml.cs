/*
 * Emits browser script that keeps the test-library tree's focused item in step with the page
 * address. When the script loads, the focusKind and focusId query parameters become a tree key of
 * the form kind-id, which is held as a pending focus. applyPendingTestLibraryTreeFocus later finds
 * that node, expands its ancestor chain and selects it, at most once. In the other direction,
 * updateTestLibraryTreeSelectionUrl writes a single selected row back into the query string and
 * into every link marked data-library-focus-link.
 */
#pragma warning disable 1591
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Areas_Project_Views_TestLibrary_Partials_IndexScriptsTreeFocusStatePartial), @"mvc.1.0.view", @"/Areas/Project/Views/TestLibrary/Partials/IndexScriptsTreeFocusStatePartial.cshtml")]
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
    /// <summary>
    /// SHA-256 hashes of the view source and of the area's _ViewImports file, which the Razor
    /// runtime can compare with the files to tell whether this view is stale.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"0181377541046fd33d4f9f1cecfb6bb0a6a12b3ff0655f7e096912f482f4270f", @"/Areas/Project/Views/TestLibrary/Partials/IndexScriptsTreeFocusStatePartial.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"3078b4d3fac0bca2fe9c0436bb317b8d67172095a11579d66bde58b6734fe1a7", @"/Areas/Project/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Project/Views/TestLibrary/Partials/IndexScriptsTreeFocusStatePartial.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Project_Views_TestLibrary_Partials_IndexScriptsTreeFocusStatePartial : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<TestLibraryIndexViewModel>
    {
    #pragma warning disable 1998
    /// <summary>
    /// Writes the script text in order and awaits nothing, so the returned task is already
    /// complete; warning 1998 is the one for an async method with no await.
    /// </summary>
    override public async System.Threading.Tasks.Task ExecuteAsync()
    {
        // The pending key is read from the address only once, when the script runs, so later
        // address changes do not reset it. Both flags are one-shot:
        // applyPendingTestLibraryTreeFocus sets the focus flag, and the keyboard script's
        // ensureTestLibraryInitialTreeSelection reads and sets the initial-selection flag.
        WriteLiteral("\r\n\t\tconst testLibraryFocusKindParameterName = \'focusKind\';\r\n\t\tconst testLibraryFocusIdParameterName = \'focusId\';\r\n\t\tlet testLibraryPendingFocusTreeItemId = getTestLibraryFocusTreeItemIdFromUrl();\r\n\t\tlet testLibraryPendingFocusApplied = false;\r\n\t\tlet testLibraryInitialTreeSelectionApplied = false;\r\n\r\n\t\tfunction createTestLibraryTreeItemId(kind, id) {\r\n\t\t\tconst normalizedKind = String(kind || \'\').trim();\r\n\t\t\tconst numericId = parseInt(id || \'0\', 10) || 0;\r\n\t\t\tconst allowedKinds = [\r\n\t\t\t\t\'");
        // Only these three kinds are accepted, matched exactly after trimming. Kind 'case' with id
        // '42' yields 'case-42'. 'Case', an id of 0, a negative id, or 'abc' (parseInt gives NaN,
        // coerced to 0) all yield ''.
        Write("unit");
        WriteLiteral("\',\r\n\t\t\t\t\'");
        Write("case");
        WriteLiteral("\',\r\n\t\t\t\t\'");
        Write("case-variant");
        // The empty string means no focus. The URL reader returns it for bad parameters or when
        // URLSearchParams throws, and both the focus and URL-update functions treat it as nothing
        // to do.
        WriteLiteral(@"'
			];

			return allowedKinds.indexOf(normalizedKind) >= 0 && numericId > 0
				? `${normalizedKind}-${numericId}`
				: '';
		}

		function getTestLibraryFocusTreeItemIdFromUrl() {
			try {
				const params = new URLSearchParams(window.location.search || '');
				return createTestLibraryTreeItemId(
					params.get(testLibraryFocusKindParameterName) || '',
					params.get(testLibraryFocusIdParameterName) || 0);
			} catch {
				return '';
			}
		}

		function expandTestLibraryTreeFocusAncestors(treeList, node) {
			let parentKey = node && node.data ? node.data.ParentId : null;
			let guard = 0;
			while (parentKey && guard < 100) {
				if (typeof");
        BeginWriteAttribute("treeList.expandRow", " treeList.expandRow =", 1415, "", 1436, 0);
        EndWriteAttribute();
        // The ancestor walk climbs ParentId links, expanding each parent, and stops at a missing
        // key or after 100 steps, so a cyclic chain cannot loop forever. The applied flag is set
        // only after the node is found, so earlier calls return early and a call made after the
        // data loads can still succeed.
        WriteLiteral(@"== 'function') treeList.expandRow(parentKey);

				const parentNode = typeof treeList.getNodeByKey === 'function'
					? treeList.getNodeByKey(parentKey)
					: null;
				parentKey = parentNode && parentNode.data ? parentNode.data.ParentId : null;
				guard += 1;
			}
		}

		function applyPendingTestLibraryTreeFocus(e) {
			if (testLibraryPendingFocusApplied === true || !testLibraryPendingFocusTreeItemId) return;

			const treeList = e && e.component ? e.component : getTestLibraryTreeListInstance();
			if (!treeList || typeof treeList.getNodeByKey !== 'function') return;

			const node = treeList.getNodeByKey(testLibraryPendingFocusTreeItemId);
			if (!node || !node.data) return;

			testLibraryPendingFocusApplied = true;
			expandTestLibraryTreeFocusAncestors(treeList, node);
			testLibrarySelectTreeNavigationRow(treeList, testLibraryPendingFocusTreeItemId);
		}

		function updateTestLibraryTreeSelectionUrl() {
			if (!window.history || typeof window.history.replaceState !== 'functio");
        // Only an exact single selection is written. With zero or two rows selected, or with a row
        // whose ItemId is not positive, createTestLibraryTreeItemId returns '' and both parameters
        // are removed. Each data-library-focus-link anchor gets the same change.
        WriteLiteral(@"n') return;

			const rows = getEffectiveSelectedTestLibraryTreeRows();
			const selectedRow = rows.length === 1 ? rows[0] : null;
			const itemKind = selectedRow && selectedRow.ItemKind ? selectedRow.ItemKind : '';
			const itemId = selectedRow && Number(selectedRow.ItemId) > 0 ? Number(selectedRow.ItemId) : 0;
			const pageUrl = new URL(window.location.href);
			const applyFocus = url => {
				if (createTestLibraryTreeItemId(itemKind, itemId)) {
					url.searchParams.set(testLibraryFocusKindParameterName, itemKind);
					url.searchParams.set(testLibraryFocusIdParameterName, itemId.toString());
				} else {
					url.searchParams.delete(testLibraryFocusKindParameterName);
					url.searchParams.delete(testLibraryFocusIdParameterName);
				}
			};
			applyFocus(pageUrl);
			document.querySelectorAll('[data-library-focus-link]').forEach(link => {
				const url = new URL(link.href);
				applyFocus(url);
				link.href = url.href;
			});

			const nextUrl = pageUrl.pathname + pageUrl.search +");
        // replaceState rewrites the current history entry instead of adding one and keeps
        // history.state. It is skipped when path, query and hash are unchanged.
        WriteLiteral(" pageUrl.hash;\r\n\t\t\tconst currentUrl = window.location.pathname + window.location.search + window.location.hash;\r\n\t\t\tif (nextUrl !== currentUrl) {\r\n\t\t\t\twindow.history.replaceState(window.history.state, document.title, nextUrl);\r\n\t\t\t}\r\n\t\t}\r\n");
    }
    #pragma warning restore 1998
    #nullable restore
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
