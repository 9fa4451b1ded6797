// The dashboard filter editor: the user's filters of the tree element, each made, loaded, stored (on every change of
// its name or of the values it lets pass) and deleted through the control's callback; its permissions through the
// permission list's callback. The filter applies once it is chosen from the dashboard's filter list.
var dashboardFilterEdit = {
    loadedFilterID: 0,

    // The lists of values to filter by: each list box that names its attribute ("cpName").
    filterLists: function () {
        var lists = [];
        for (var id in dx.controls) if (dx.controls[id].cpName) lists.push(dx.controls[id]);
        return lists;
    },

    viewstate: function () {
        var parameters = {};
        dashboardFilterEdit.filterLists().forEach(function (list) { parameters[list.cpName] = list.GetSelectedValues(); });
        return {
            SelectedFilterID: FilterListBox.GetValue(),
            LoadedFilterID: dashboardFilterEdit.loadedFilterID,
            FilterName: FilterNameTextBox.GetValue(),
            FilterParameters: parameters,
            SelectedUserGroupID: FilterUserGroupComboBox.GetValue(),
            ReadPermission: FilterReadCheckBox.GetChecked(),
            FullPermission: FilterFullCheckBox.GetChecked(),
            SelectedPermissionID: FilterPermissionsListBox.GetValue()
        };
    },

    send: function (command) {
        FilterLoadingPanel.Show();
        DashboardFilterCallback.PerformCallback(JSON.stringify({ command: command, viewstate: dashboardFilterEdit.viewstate() }));
    },

    load: function () { if (FilterListBox.GetValue()) dashboardFilterEdit.send('load'); },

    store: function () { if (dashboardFilterEdit.loadedFilterID) dashboardFilterEdit.send('store'); },

    remove: function () {
        if (FilterListBox.GetValue() && confirm('Delete this filter?')) dashboardFilterEdit.send('delete');
    },

    received: function (result) {
        FilterLoadingPanel.Hide();
        var answer = JSON.parse(result), filter = answer.result;
        if (answer.command === 'delete') {
            dashboardFilterEdit.show(null);
            FilterListBox.PerformCallback(JSON.stringify({ command: 'load' }));
            return;
        }
        dashboardFilterEdit.show(filter);
        if (answer.command === 'add' || answer.command === 'store') {
            // The list gets the new filter or its new name, which is then the chosen one.
            FilterListBox.events.EndCallback = function () { FilterListBox.events.EndCallback = null; FilterListBox.SetValue(String(filter.FilterID)); };
            FilterListBox.PerformCallback(JSON.stringify({ command: 'load' }));
        }
        if (answer.command !== 'store') dashboardFilterEdit.permissions('load');
    },

    // Shows a filter's values in the editor (none: the editor is emptied).
    show: function (filter) {
        dashboardFilterEdit.loadedFilterID = filter ? filter.FilterID : 0;
        FilterNameTextBox.SetValue(filter ? filter.FilterName : '');
        FilterTreePathTextBox.SetValue(filter ? filter.FilterTreePath : '');
        FilterUrlTextBox.SetValue(filter ? new URL(filter.FilterUrl, window.location.href).href : '');
        dashboardFilterEdit.filterLists().forEach(function (list) {
            var values = filter && filter.FilterParameters[list.cpName];
            if (values) list.SelectValues(values);
            else list.SelectValues(list.p.values);
        });
    },

    permissions: function (command) {
        if (!dashboardFilterEdit.loadedFilterID) return;
        var viewstate = dashboardFilterEdit.viewstate();
        viewstate.SelectedFilterID = dashboardFilterEdit.loadedFilterID;
        FilterPermissionsListBox.PerformCallback(JSON.stringify({ command: command, viewstate: viewstate }));
    },

    more: function (name) {
        if (!dashboardFilterEdit.loadedFilterID) return;
        if (name === 'link') FilterUrlPopup.Show();
        if (name === 'export') window.open(dashboardFilterExportUrl + '?filter=' + dashboardFilterEdit.loadedFilterID);
    }
};
document.addEventListener('DOMContentLoaded', function () {
    dashboardFilterEdit.filterLists().forEach(function (list) {
        list.input().addEventListener('change', dashboardFilterEdit.store);
    });
});
