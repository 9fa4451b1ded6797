<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestUnitRootTreeMenu" %>
<sn:TreePopupMenu ID="TestUnitRootPopupMenu" runat="server" />
