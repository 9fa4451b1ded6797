<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.FilterItemsControl" %>
<dx:ASPxDropDownEdit ID="comboBox" runat="server" />
