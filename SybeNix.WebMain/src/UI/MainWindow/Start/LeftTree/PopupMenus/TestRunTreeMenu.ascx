<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestRunTreeMenu" %>
<sn:TreePopupMenu ID="TestRunPopupMenu" runat="server" ClientInstanceName="TestRunPopupMenu"><Items><dx:MenuItem Name="ContinueTestRun" Text="Perform tests" /></Items></sn:TreePopupMenu>
