// The dashboard's filter button: the list of the element's filters (loaded again each time, so it holds the filters
// the editor made), and the editor in its own popup, which the list's "edit" entry opens.
function showFilterMenu() {
    DashboardFilterMenu.PerformWindowCallback(null, '');
    DashboardFilterMenu.Show();
}
function showEditMenu() {
    DashboardFilterMenu.Hide();
    DashboardFilterEditPopup.Show();
}
