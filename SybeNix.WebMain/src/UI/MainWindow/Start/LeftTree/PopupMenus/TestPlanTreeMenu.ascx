<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestPlanTreeMenu" %>
<sn:TreePopupMenu ID="TestPlanPopupMenu" runat="server" ClientInstanceName="TestPlanPopupMenu"><Items><dx:MenuItem Name="StartNewTestRunOnTestPlan" Text="Start a new test run" /></Items></sn:TreePopupMenu>
