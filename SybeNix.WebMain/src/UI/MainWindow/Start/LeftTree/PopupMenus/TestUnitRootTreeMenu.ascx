<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestUnitRootTreeMenu" %>
<sn:TreePopupMenu ID="TestUnitRootPopupMenu" runat="server" ClientInstanceName="TestUnitRootPopupMenu"><Items><dx:MenuItem Name="AddTestUnit" Text="Add test unit" /></Items></sn:TreePopupMenu>
