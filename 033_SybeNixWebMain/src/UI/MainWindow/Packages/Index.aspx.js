// The packages page: the focused package's dashboard and test cases are loaded into the two tabs' panels.
var packages = {
    focusedNodeChanged: function (nodeKey) {
        var row = document.querySelector('tr[data-key="' + nodeKey + '"] span[data-id]');
        if (!row) return;
        if (window.MainLoadingPanel) MainLoadingPanel.Show();
        var panel = DashboardCallbackPanel.GetMainElement().parentNode;
        DashboardCallbackPanel.PerformCallback(JSON.stringify({
            command: 'refresh', PackageId: nodeKey, Width: panel.clientWidth + 'px', Height: panel.clientHeight + 'px'
        }));
        TestCasesCallbackPanel.PerformCallback(JSON.stringify({
            command: 'refresh', data: { id: row.getAttribute('data-id'), phIds: row.getAttribute('data-phids') }
        }));
    }
};
