<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestRunTreeMenu" %>
<sn:TreePopupMenu ID="TestRunPopupMenu" runat="server" />
