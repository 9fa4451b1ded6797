// The package's test cases: "Finish selected" gives the ticked test cases the chosen result (and notes) at once; the
// timer asks which of the listed test cases are locked now and shows it in their "IsLocked" column.
var packageTestCases = {
    showBatchEdit: function () {
        SelectedRowCountLabel.SetText(String(TestCasesGridView.GetSelectedKeysOnPage().length));
        BatchEditItemsPopup.Show();
    },

    batchFinish: function () {
        BatchEditItemsPopup.Hide();
        TestCasesCallback.PerformCallback(JSON.stringify({
            command: 'batchFinishTestCases',
            data: { rtcvIds: TestCasesGridView.GetSelectedKeysOnPage(), trId: BatchEditItemsTestResultComboBox.GetValue(), description: BatchEditItemsDescriptionMemo.GetText() }
        }));
    },

    refreshLocks: function () {
        if (!window.TestCasesGridView || !TestCasesGridView.GetVisible()) return;
        var ids = [];
        for (var i = 0; i < TestCasesGridView.GetVisibleRowsOnPage(); i++) ids.push(TestCasesGridView.GetRowKey(i));
        if (ids.length) TestCasesCallback.PerformCallback(JSON.stringify({ command: 'refreshFieldValue', data: { field: 'IsLocked', rtcvIds: ids } }));
    },

    received: function (result) {
        var answer = result ? JSON.parse(result) : {};
        if (answer.command === 'refreshGrid') TestCasesGridView.Refresh();
        if (answer.command !== 'refreshFieldValue') return;
        var grid = TestCasesGridView.GetMainElement(), headers = grid.querySelectorAll('th'), column = -1;
        for (var h = 0; h < headers.length; h++) if (headers[h].getAttribute('data-sort') === answer.data.field) column = h;
        if (column < 0) return;
        var locked = answer.data.rtcvIds.map(String), rows = grid.querySelectorAll('tr[data-key]');
        // Written as the column writes its values: 1 and 0, or True and False.
        for (var r = 0; r < rows.length; r++) {
            var cell = rows[r].cells[column], isLocked = locked.indexOf(rows[r].getAttribute('data-key')) >= 0;
            cell.textContent = /^[01]$/.test(cell.textContent) ? (isLocked ? '1' : '0') : (isLocked ? 'True' : 'False');
        }
    }
};
