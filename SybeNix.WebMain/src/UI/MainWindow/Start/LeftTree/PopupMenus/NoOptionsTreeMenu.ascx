<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.NoOptionsTreeMenu" %>
<sn:TreePopupMenu ID="NoOptionsPopupMenu" runat="server" ClientInstanceName="NoOptionsPopupMenu"><Items></Items></sn:TreePopupMenu>
