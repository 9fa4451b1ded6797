<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestCaseTreeMenu" %>
<sn:TreePopupMenu ID="TestCasePopupMenu" runat="server" ClientInstanceName="TestCasePopupMenu"><Items><dx:MenuItem Name="EditTestCase" Text="Edit test case" /><dx:MenuItem Name="DeleteTestCase" Text="Delete test case" /></Items></sn:TreePopupMenu>
