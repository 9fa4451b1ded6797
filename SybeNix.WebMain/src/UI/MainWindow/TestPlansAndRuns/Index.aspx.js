// The test plans and runs page: the focused tree node's dashboard is loaded into the dashboard panel; the edit cell
// of a test plan starts a new run of it, that of a test run opens it.
var testPlansAndRuns = {
    focusedNodeChanged: function (nodeKey) {
        var row = document.querySelector('tr[data-key="' + nodeKey + '"] span[data-type]');
        if (!row) return;
        if (window.MainLoadingPanel) MainLoadingPanel.Show();
        // The chart takes the panel's width and a third of it as height; the summary and legend go below it.
        var panel = DashboardCallbackPanel.GetMainElement().parentNode;
        DashboardCallbackPanel.PerformCallback(JSON.stringify({
            command: 'refresh', PackageId: nodeKey, TypeName: row.getAttribute('data-type'),
            Width: panel.clientWidth + 'px', Height: Math.round(panel.clientWidth / 3) + 'px'
        }));
    }
};
function OnNodeHover(rowId, nodeKey) { var row = document.getElementById(rowId); if (row) row.classList.add('dx-hover'); }
function OnCancelNodeHover(rowId, nodeKey) { var row = document.getElementById(rowId); if (row) row.classList.remove('dx-hover'); }
function OnCancelCellHover(cell, nodeKey, type) { }
function OnCellClick(cell, nodeKey, type, launchUrl, userActions) { if (launchUrl) location.href = launchUrl.replace(/^~\//, '/'); return false; }
