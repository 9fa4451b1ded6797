// The tree's context menus: each node type has a menu, filled from the node's permitted actions.
var treeMenus = {
    menus: {},
    show: function (cell, type, actions) {
        var info = treeMenus.menus[type] || treeMenus.menus['-'];
        if (!info || !window[info.menu]) return;
        if (info.fill) info.fill(window[info.menu], actions);
        window[info.menu].ShowAtElement(cell);
    }
};
function registerMenuInfo(key, menuName, fill) { treeMenus.menus[key] = { menu: menuName, fill: fill }; }
function handleTreeMenuCloseUp() { }
// The test case editor opens in a window of its own, which closes itself after OK or Cancel.
var inOwnWindow = { UrlEditTestCase: true, UrlAddTestCase: true };
function fillMenu(menu, actions) {
    for (var name in actions) {
        if (name.indexOf('Url') !== 0) continue;
        var item = menu.GetItemByName(name.substring(3));
        if (!item) continue;
        var url = actions[name];
        item.SetNavigateUrl(url && inOwnWindow[name] ? "javascript:window.open('" + url + "', '_blank', 'width=1000,height=750')" : url);
        item.SetEnabled(!!actions['Can' + name.substring(3)]);
    }
}
// The unit and case entries whose URLs are script calls: a delete asks first and goes through the tree's callback,
// after which the tree loads its nodes again; adding and editing a unit open its form in the popup, which closes
// itself after OK.
function deleteTestCase(testCaseID, nodeKey) {
    if (confirm('Delete this test case?')) TreeCallback.PerformCallback(JSON.stringify({ message: 'deleteTestCase', testCaseID: testCaseID }));
}
function deleteTestUnit(testUnitID, nodeKey) {
    if (confirm('Delete this test unit with its test cases?')) TreeCallback.PerformCallback(JSON.stringify({ message: 'deleteTestUnit', testUnitID: testUnitID }));
}
function showTestUnitEditPopup(query) {
    TestUnitEditPopup.SetContentUrl(testUnitEditPopupUrl + '?' + query);
    TestUnitEditPopup.Show();
}
function addTestUnit(parentTestUnitID, nodeKey) { showTestUnitEditPopup('ParentTestUnitID=' + parentTestUnitID); }
function editTestUnit(testUnitID, nodeKey) { showTestUnitEditPopup('TestUnitID=' + testUnitID); }
function hideTestUnitEditPopup() {
    TestUnitEditPopup.Hide();
    MainTreeList.PerformCustomCallback(JSON.stringify({ message: 'refresh' }));
}
var fillTestCasePopupMenu = fillMenu, fillTestUnitPopupMenu = fillMenu, fillTestUnitRootPopupMenu = fillMenu,
    fillTestPlanPopupMenu = fillMenu, fillTestRunPopupMenu = fillMenu, fillNoOptionsPopupMenu = fillMenu;
