<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.DashboardFilterControl" %>
<dx:ASPxButton ID="bFilter" runat="server" />
<dx:ASPxPopupControl ID="pcFilters" runat="server">
  <asp:Repeater ID="rpcFilters" runat="server"><ItemTemplate><div><%# Container.DataItem %></div></ItemTemplate></asp:Repeater>
</dx:ASPxPopupControl>
<dx:ASPxPopupControl ID="pcFilterEdit" runat="server">
</dx:ASPxPopupControl>
