<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestUnitTreeMenu" %>
<sn:TreePopupMenu ID="TestUnitPopupMenu" runat="server" />
