<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestPlanTreeMenu" %>
<sn:TreePopupMenu ID="TestPlanPopupMenu" runat="server" />
