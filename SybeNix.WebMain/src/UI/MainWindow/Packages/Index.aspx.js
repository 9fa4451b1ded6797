// The packages page: the focused package's dashboard and test cases are loaded into the two tabs' panels.
var packages = {
    focusedNodeChanged: function (nodeKey) {
        var row = document.querySelector('tr[data-key="' + nodeKey + '"] span[data-id]');
        if (!row) return;
        if (window.MainLoadingPanel) MainLoadingPanel.Show();
        // The chart takes the panel's width and a third of it as height; the summary and legend go below it.
        var panel = DashboardCallbackPanel.GetMainElement().parentNode;
        DashboardCallbackPanel.PerformCallback(JSON.stringify({
            command: 'refresh', PackageId: nodeKey, Width: panel.clientWidth + 'px', Height: Math.round(panel.clientWidth / 3) + 'px'
        }));
        TestCasesCallbackPanel.PerformCallback(JSON.stringify({
            command: 'refresh', data: { id: row.getAttribute('data-id'), phIds: row.getAttribute('data-phids') }
        }));
    }
};
