// The perform-tests page: sends the tester's commands with the current result (result, notes, promoted
// attributes) to the page's callback and shows what it answers.
var performTests = {
    commands: { Next: 0, Previous: 1, Direct: 2, Update: 3, Close: 4, Finish: 5, Store: 6, Redirect: 7, ShowFinishDialog: 8, Alert: 9, Load: 10, Initialize: 11, KeepAlive: 12 },
    settings: {},
    notes: function () { return window.ResultNotesEditor; },

    data: function () {
        var value = TestResultComboBox.GetValue();
        var notes = performTests.notes();
        return {
            ResultID: value == null || value === '' ? 0 : parseInt(value, 10),
            VariantID: DirectJumpComboBox.GetValue(),
            Description: notes ? (notes.GetHtml ? notes.GetHtml() : notes.GetText()) : '',
            PromotedAttributeCollection: []
        };
    },

    send: function (command) {
        if (window.MainLoadingPanel) MainLoadingPanel.Show();
        AsyncServerCallback.PerformCallback(JSON.stringify({ command: command, data: performTests.data() }));
    },

    received: function (result) {
        if (window.MainLoadingPanel) MainLoadingPanel.Hide();
        if (!result) return;
        var answer = JSON.parse(result), c = performTests.commands, data = answer.data || {};
        switch (answer.command) {
            case c.Initialize:
                performTests.settings = data;
                if (data.KeepAliveInterval > 0)
                    setInterval(function () { performTests.send(c.KeepAlive); }, data.KeepAliveInterval);
                DisplayTestCaseCallbackPanel.PerformCallback('');
                break;
            case c.Load:
                TestResultComboBox.SetValue(data.ResultID);
                DirectJumpComboBox.SetValue(data.VariantID);
                var notes = performTests.notes();
                if (notes) { if (notes.SetHtml) notes.SetHtml(data.Description); else notes.SetText(data.Description); }
                TestCasePathLabel.SetText(data.TestCaseTitle);
                document.querySelector('.perform-unit').textContent = data.TestUnitPath;
                performTests.update(data);
                DisplayTestCaseCallbackPanel.PerformCallback('');
                if (window.AttachmentsGridView) AttachmentsGridView.Refresh();
                break;
            case c.Update:
                performTests.update(data);
                break;
            case c.ShowFinishDialog:
                ConfirmFinishDialog.Show();
                break;
            case c.Redirect:
                window.location.href = performTests.closeUrl();
                break;
            case c.Alert:
                alert(answer.message);
                break;
        }
    },

    update: function (data) {
        NextButton.SetEnabled(!!data.HasNext);
        PreviousButton.SetEnabled(!!data.HasPrevious);
    },

    finish: function (finish) {
        ConfirmFinishDialog.Hide();
        if (finish) performTests.send(performTests.commands.Finish);
        else window.location.href = performTests.closeUrl();
    }
};
// The test runs list, beside the start page that the top bar links to (read once the page is there).
performTests.closeUrl = function () { return (document.querySelector('a.brand') || { href: '/' }).href.replace(/start$/, 'testruns'); };
document.addEventListener('DOMContentLoaded', function () { performTests.send(performTests.commands.Initialize); });
