<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.TreeControl" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/NoOptionsTreeMenu.ascx" TagPrefix="uc" TagName="NoOptionsTreeMenu" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/TestCaseTreeMenu.ascx" TagPrefix="uc" TagName="TestCaseTreeMenu" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/TestPlanTreeMenu.ascx" TagPrefix="uc" TagName="TestPlanTreeMenu" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/TestRunTreeMenu.ascx" TagPrefix="uc" TagName="TestRunTreeMenu" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/TestUnitRootTreeMenu.ascx" TagPrefix="uc" TagName="TestUnitRootTreeMenu" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/TestUnitTreeMenu.ascx" TagPrefix="uc" TagName="TestUnitTreeMenu" %>
<dx:ASPxTreeList ID="MainTreeList" runat="server" OnVirtualModeCreateChildren="MainTreeList_VirtualModeCreateChildren" OnVirtualModeNodeCreating="MainTreeList_VirtualModeNodeCreating" OnCustomCallback="MainTreeList_CustomCallback" OnCallback="MainTreeList_Callback" OnHtmlRowPrepared="MainTreeList_HtmlRowPrepared" OnHtmlDataCellPrepared="MainTreeList_HtmlDataCellPrepared" />
<dx:ASPxCallback ID="TreeCallback" runat="server" OnCallback="TreeCallback_Callback" />
<uc:TestCaseTreeMenu ID="TestCaseTreePopupMenuControl" runat="server" />
<uc:TestPlanTreeMenu ID="TestPlanTreePopupMenuControl" runat="server" />
<uc:TestRunTreeMenu ID="TestRunTreePopupMenuControl" runat="server" />
<uc:TestUnitRootTreeMenu ID="TestUnitRootTreePopupMenuControl" runat="server" />
<uc:TestUnitTreeMenu ID="TestUnitTreePopupMenuControl" runat="server" />
<uc:NoOptionsTreeMenu ID="NoOptionsTreePopupMenuControl" runat="server" />
