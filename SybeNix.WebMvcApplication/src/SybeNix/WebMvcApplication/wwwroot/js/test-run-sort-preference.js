// The runs list's sort menu (Partials/IndexSortPreferencesPartial): the chosen "sort:…" operator takes the place of the one in
// the list's filter text, and is kept per project and user in the browser's storage; a kept choice applies to a filter that
// names no sort operator.
(function () {
    const menu = document.querySelector('[data-test-run-sort]');
    if (!menu) return;
    const operators = (menu.dataset.sortPriority || '').split(' ');

    function applySortOperator(operator) {
        const url = new URL(window.location.href);
        const words = (url.searchParams.get('filter') || '').split(/\s+/).filter(word => word && !operators.includes(word.toLowerCase()));
        url.searchParams.set('filter', words.concat(operator).join(' '));
        window.location.href = url.href;
    }

    menu.addEventListener('click', function (event) {
        const option = event.target.closest('[data-test-run-sort-option]');
        if (!option) return;
        try { window.localStorage.setItem(menu.dataset.storageKey, option.dataset.testRunSortOption); } catch { }
        applySortOperator(option.dataset.testRunSortOption);
    });

    let kept = null;
    try { kept = window.localStorage.getItem(menu.dataset.storageKey); } catch { }
    const filter = (new URL(window.location.href).searchParams.get('filter') || '').toLowerCase().split(/\s+/);
    if (kept && operators.includes(kept) && !filter.some(word => operators.includes(word))
        && !menu.querySelector(`[data-test-run-sort-option="${kept}"][aria-checked="true"]`)) {
        applySortOperator(kept);
    }
})();
