<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DashboardReportControl" %>
<dx:ASPxButton ID="ASPxPopupMenuClientLinkControl" runat="server" Text="Reports" AutoPostBack="false" />
<dx:ASPxPopupMenu ID="ASPxPopupMenu1" runat="server" PopupElementID="ASPxPopupMenuClientLinkControl" />
