<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Bugtracker.EditBugTrackerItemControl" %>
<%@ Register Src="~/UI/Bugtracker/BugTrackerDynamicItemControl.ascx" TagPrefix="uc" TagName="BugTrackerDynamicItemControl" %>
<script runat="server">
    // Each field's input is made from its settings (Info) first; the input then keeps the field's symbolic name and type.
    protected void OnBugtrackerInfoListItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        var info = ((SybeNix.WebMain.Code.RepeaterItems.BugTracker.BugEnteringFieldInfoRepeaterItem)e.Item.DataItem).Item;
        var field = (SybeNix.WebMain.UI.Bugtracker.BugTrackerDynamicItemControl)e.Item.FindControl("InfoValue");
        field.Info = info;
        field.SymbolicName = info.SymbolicName;
        field.FieldType = info.FieldType;
    }
</script>
<dx:ASPxPopupControl ID="EditBugTrackerItemDialog" runat="server" ClientInstanceName="EditBugTrackerItemDialog" HeaderText="Bug tracker issue" Modal="true">
  <dx:PopupControlContentControl ID="PopupControlContentControl1" runat="server">
    <dx:ASPxCallbackPanel ID="DynamicContentPopUpCallbackPanel" runat="server" ClientInstanceName="DynamicContentPopUpCallbackPanel" OnCallback="OnDynamicContentPopUpCallbackPanelCallback"
      ClientSideEvents-EndCallback="function (s, e) { editBugTrackerItem.answered(); }">
      <asp:Panel ID="BugtrackerInfoContent" runat="server" />
      <asp:Repeater ID="BugtrackerInfoList" runat="server" OnItemDataBound="OnBugtrackerInfoListItemDataBound"><ItemTemplate><div><uc:BugTrackerDynamicItemControl ID="InfoValue" runat="server" /></div></ItemTemplate></asp:Repeater>
    </dx:ASPxCallbackPanel>
    <p>
      <dx:ASPxButton ID="OKButton" runat="server" Text="OK" AutoPostBack="false" ValidationGroup="BugTrackerDialog" ClientSideEvents-Click="function (s, e) { editBugTrackerItem.send('store'); }" />
      <dx:ASPxButton ID="CancelButton" runat="server" Text="Cancel" AutoPostBack="false" CausesValidation="false" ClientSideEvents-Click="function (s, e) { EditBugTrackerItemDialog.Hide(); }" />
    </p>
  </dx:PopupControlContentControl>
</dx:ASPxPopupControl>
<script type="text/javascript">
    // The dialog of a new issue for the shown result (isNew) or of a note to its issue: "load" fills the entry fields
    // from the result, "store" files the issue. Without the entry form (direct) it is filed at once from the result.
    var editBugTrackerItem = {
        open: function (isNew, issueId, description, direct) {
            editBugTrackerItem.data = { IsNew: isNew, IssueId: issueId || 0, Description: description || '', Directly: direct };
            if (!direct) EditBugTrackerItemDialog.Show();
            editBugTrackerItem.send(direct ? 'store' : 'load');
        },
        send: function (command) {
            editBugTrackerItem.command = command;
            DynamicContentPopUpCallbackPanel.PerformCallback(JSON.stringify({ command: command, data: editBugTrackerItem.data }));
        },
        answered: function () {
            if (editBugTrackerItem.command === 'store') EditBugTrackerItemDialog.Hide();
        }
    };
</script>
