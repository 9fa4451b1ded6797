<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Bugtracker.EditBugTrackerItemControl" %>
<dx:ASPxPopupControl ID="EditBugTrackerItemDialog" runat="server">
  <dx:PopupControlContentControl ID="PopupControlContentControl1" runat="server">
    <dx:ASPxCallbackPanel ID="DynamicContentPopUpCallbackPanel" runat="server">
      <asp:Panel ID="BugtrackerInfoContent" runat="server" />
      <asp:Repeater ID="BugtrackerInfoList" runat="server"><ItemTemplate><div><%# Container.DataItem %></div></ItemTemplate></asp:Repeater>
    </dx:ASPxCallbackPanel>
  </dx:PopupControlContentControl>
</dx:ASPxPopupControl>
