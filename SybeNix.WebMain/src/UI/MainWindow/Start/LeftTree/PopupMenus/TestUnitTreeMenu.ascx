<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.PopupMenus.TestUnitTreeMenu" %>
<%@ Register Src="~/UI/TestUnitsAndCases/TestUnits/TestUnitEditPopupContainerControl.ascx" TagPrefix="uc" TagName="TestUnitEditPopupContainerControl" %>
<sn:TreePopupMenu ID="TestUnitPopupMenu" runat="server" ClientInstanceName="TestUnitPopupMenu"><Items><dx:MenuItem Name="AddTestCase" Text="Add test case" /><dx:MenuItem Name="AddTestUnit" Text="Add test unit" /><dx:MenuItem Name="EditTestUnit" Text="Edit test unit" /><dx:MenuItem Name="DeleteTestUnit" Text="Delete test unit" /></Items></sn:TreePopupMenu>
<uc:TestUnitEditPopupContainerControl ID="TestUnitEditControl" runat="server" />
