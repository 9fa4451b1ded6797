<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestCaseTreeMenu" %>
<sn:TreePopupMenu ID="TestCasePopupMenu" runat="server" />
