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
function fillMenu(menu, actions) {
    for (var name in actions) {
        if (name.indexOf('Url') !== 0) continue;
        var item = menu.GetItemByName(name.substring(3));
        if (!item) continue;
        item.SetNavigateUrl(actions[name]);
        item.SetEnabled(!!actions['Can' + name.substring(3)]);
    }
}
var fillTestCasePopupMenu = fillMenu, fillTestUnitPopupMenu = fillMenu, fillTestUnitRootPopupMenu = fillMenu,
    fillTestPlanPopupMenu = fillMenu, fillTestRunPopupMenu = fillMenu, fillNoOptionsPopupMenu = fillMenu;
