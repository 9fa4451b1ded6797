<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.DashboardFilterControl" %>
<dx:ASPxButton ID="bFilter" runat="server" Text="Filter" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { showFilterMenu(); }" />
<dx:ASPxPopupControl ID="pcFilters" runat="server" ClientInstanceName="DashboardFilterMenu" HeaderText="Filters" OnWindowCallback="OnpcFiltersWindowCallback">
  <asp:Repeater ID="rpcFilters" runat="server"><ItemTemplate><div class='<%# (bool)Eval("BeginGroup") ? "dx-group" : "" %>'><a href='<%# Eval("NavigateUrl") %>'><%# HttpUtility.HtmlEncode(Eval("Text")) %></a></div></ItemTemplate></asp:Repeater>
</dx:ASPxPopupControl>
<dx:ASPxPopupControl ID="pcFilterEdit" runat="server" ClientInstanceName="DashboardFilterEditPopup" HeaderText="Dashboard filters">
</dx:ASPxPopupControl>
