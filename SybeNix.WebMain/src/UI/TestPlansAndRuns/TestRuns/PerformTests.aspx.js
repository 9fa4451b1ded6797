// The perform-tests page: sends the tester's commands with the current result (result, notes, promoted
// attributes) to the page's callback and shows what it answers.
// The editors of the result's promoted attributes add themselves here (their client object, field and value).
var PromotedAttributeCollection = [];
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
            PromotedAttributeCollection: PromotedAttributeCollection.map(function (pa) {
                return { Type: pa.Type, FieldID: pa.FieldID, ClientID: pa.ClientID, AttributeID: pa.AttributeID, Value: performTests.attributeValue(pa) };
            })
        };
    },

    // A check box's value is its state; a button, link or menu (no input) keeps the value it was given.
    attributeValue: function (pa) {
        var editor = window[pa.ClientID], input = editor && editor.input();
        if (!input) return pa.Value;
        return input.type === 'checkbox' ? (input.checked ? 'True' : 'False') : editor.GetValue();
    },

    // after: run once the answer is there. In single-bug mode a result stored with "Automatically add to bug
    // tracker" ticked files its issue (or a note to it) first; the command goes on once the entry dialog has closed.
    send: function (command, after) {
        var c = performTests.commands, box = window.AddToBugTrackerCheckBox;
        if (!after && box && box.GetVisible() && box.GetChecked() && [c.Next, c.Previous, c.Direct, c.Close].indexOf(command) >= 0) {
            box.SetChecked(false);
            performTests.addBug(!performTests.issueId, performTests.issueId, function () { performTests.send(command); });
            return;
        }
        performTests.after = after;
        if (window.MainLoadingPanel) MainLoadingPanel.Show();
        AsyncServerCallback.PerformCallback(JSON.stringify({ command: command, data: performTests.data() }));
    },

    received: function (result) {
        if (window.MainLoadingPanel) MainLoadingPanel.Hide();
        var after = performTests.after;
        performTests.after = null;
        if (after) after();
        if (!result) return;
        var answer = JSON.parse(result), c = performTests.commands, data = answer.data || {};
        switch (answer.command) {
            case c.Initialize:
                performTests.settings = data;
                if (data.KeepAliveInterval > 0)
                    setInterval(function () { performTests.send(c.KeepAlive); }, data.KeepAliveInterval);
                DisplayTestCaseCallbackPanel.PerformCallback('');
                performTests.issueUrl = data.BugTrackerIssueTicketURL;
                if (window.BugTrackerIDTextBox) performTests.issueId = parseInt(BugTrackerIDTextBox.GetValue(), 10) || 0;
                if (window.AddToBugTrackerCheckBox) performTests.send(c.Update);
                if (window.BugsGridControl) BugsGridControl.Refresh();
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
                performTests.loadAttributes(data.PromotedAttributeCollection || []);
                performTests.issueId = data.BugTrackerIssueID;
                performTests.issueUrl = data.BugTrackerIssueUrl;
                if (window.BugTrackerIDTextBox) BugTrackerIDTextBox.SetValue(data.BugTrackerIssueID || '');
                if (window.BugsGridControl) BugsGridControl.Refresh();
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
        if (window.AddToBugTrackerCheckBox) AddToBugTrackerCheckBox.SetChecked(!!data.AutomaticallyAddToBugTracker);
    },

    // The promoted attributes of the test case moved to.
    loadAttributes: function (attributes) {
        attributes.forEach(function (pa) {
            var editor = window[pa.ClientID], input = editor && editor.input();
            PromotedAttributeCollection.forEach(function (known) { if (known.ClientID === pa.ClientID) { known.AttributeID = pa.AttributeID; known.Value = pa.Value; } });
            if (!input) return;
            if (input.type === 'checkbox') input.checked = /^(true|1)$/i.test(pa.Value);
            else editor.SetValue(pa.Value);
        });
    },

    // A new issue of the shown result (or a note to the issue issueId) is filed with the result stored first; closed
    // runs once the entry dialog has closed.
    addBug: function (isNew, issueId, closed) {
        performTests.bugClosed = closed;
        performTests.send(performTests.commands.Store, function () {
            editBugTrackerItem.open(isNew, issueId, performTests.data().Description, !performTests.settings.UseBugTrackerItemDialog);
        });
    },

    bugDialogClosed: function () {
        if (window.BugsGridControl) BugsGridControl.Refresh();
        var closed = performTests.bugClosed;
        performTests.bugClosed = null;
        if (closed) closed();
    },

    // The bug tracker's start page, the project's page in it or the shown result's issue, in a window of its own.
    openBugTracker: function (target) {
        var s = performTests.settings;
        var url = target === 'tracker' ? s.BugTrackerURL : target === 'project' ? s.BugTrackerProjectURL : performTests.issueUrl;
        if (url) window.open(url, '_blank');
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
