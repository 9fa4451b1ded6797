<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.FilterItemsControl" %>
<dx:ASPxDropDownEdit ID="comboBox" runat="server">
  <DropDownWindowTemplate><dx:ASPxListBox ID="listBox" runat="server" SelectionMode="CheckColumn" TextField="Text" ValueField="Value" /></DropDownWindowTemplate>
</dx:ASPxDropDownEdit>
