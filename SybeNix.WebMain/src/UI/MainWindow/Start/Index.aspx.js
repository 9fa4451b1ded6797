// The start page: the focused tree node's details are loaded into the content panel.
var startTree = {
    focusedNodeChanged: function (nodeKey) {
        var row = document.querySelector('tr[data-key="' + nodeKey + '"] span[data-type]');
        if (!row) return;
        if (window.MainLoadingPanel) MainLoadingPanel.Show();
        // The overview and the dashboard size themselves to the content panel; the dashboard's chart takes at least a
        // third of the panel's width as its height.
        var panel = ContentCallbackPanel.GetMainElement().parentNode;
        ContentCallbackPanel.PerformCallback(JSON.stringify({
            Command: 'refresh', FocusedNodeKey: nodeKey, Type: row.getAttribute('data-type'), ID: row.getAttribute('data-id'),
            Width: panel.clientWidth + 'px', Height: Math.max(panel.clientHeight, Math.round(panel.clientWidth / 3)) + 'px'
        }));
    }
};
