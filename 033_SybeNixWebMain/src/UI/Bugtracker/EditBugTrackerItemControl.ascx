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
<dx:ASPxPopupControl ID="EditBugTrackerItemDialog" runat="server">
  <dx:PopupControlContentControl ID="PopupControlContentControl1" runat="server">
    <dx:ASPxCallbackPanel ID="DynamicContentPopUpCallbackPanel" runat="server">
      <asp:Panel ID="BugtrackerInfoContent" runat="server" />
      <asp:Repeater ID="BugtrackerInfoList" runat="server" OnItemDataBound="OnBugtrackerInfoListItemDataBound"><ItemTemplate><div><uc:BugTrackerDynamicItemControl ID="InfoValue" runat="server" /></div></ItemTemplate></asp:Repeater>
    </dx:ASPxCallbackPanel>
  </dx:PopupControlContentControl>
</dx:ASPxPopupControl>
