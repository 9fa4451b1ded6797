<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.LeftTree.TreeControl" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/NoOptionsTreeMenu.ascx" TagPrefix="uc" TagName="NoOptionsTreeMenu" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/TestCaseTreeMenu.ascx" TagPrefix="uc" TagName="TestCaseTreeMenu" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/TestPlanTreeMenu.ascx" TagPrefix="uc" TagName="TestPlanTreeMenu" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/TestRunTreeMenu.ascx" TagPrefix="uc" TagName="TestRunTreeMenu" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/TestUnitRootTreeMenu.ascx" TagPrefix="uc" TagName="TestUnitRootTreeMenu" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/PopupMenus/TestUnitTreeMenu.ascx" TagPrefix="uc" TagName="TestUnitTreeMenu" %>
<dx:ASPxTreeList ID="MainTreeList" runat="server" ClientInstanceName="MainTreeList"
    OnVirtualModeCreateChildren="MainTreeList_VirtualModeCreateChildren" OnVirtualModeNodeCreating="MainTreeList_VirtualModeNodeCreating"
    OnCustomCallback="MainTreeList_CustomCallback" OnHtmlRowPrepared="MainTreeList_HtmlRowPrepared" OnHtmlDataCellPrepared="MainTreeList_HtmlDataCellPrepared"
    ClientSideEvents-FocusedNodeChanged="function (s, e) { startTree.focusedNodeChanged(e.nodeKey); }">
    <Columns>
        <dx:TreeListDataColumn FieldName="Title" Name="Title">
            <DataCellTemplate><dx:ASPxImage ID="Icon" runat="server" /> <span class='<%# Eval("TitleCssClass") %>' data-type='<%# Eval("Type") %>' data-id='<%# Eval("ID") %>'><%# HttpUtility.HtmlEncode(Eval("Title")) %></span></DataCellTemplate>
        </dx:TreeListDataColumn>
        <dx:TreeListDataColumn Name="Edit"><DataCellTemplate>&hellip;</DataCellTemplate></dx:TreeListDataColumn>
    </Columns>
</dx:ASPxTreeList>
<dx:ASPxCallback ID="TreeCallback" runat="server" ClientInstanceName="TreeCallback" OnCallback="TreeCallback_Callback"
    ClientSideEvents-CallbackComplete="function (s, e) { MainTreeList.PerformCustomCallback(JSON.stringify({ message: 'refresh' })); }" />
<uc:TestCaseTreeMenu ID="TestCaseTreePopupMenuControl" runat="server" />
<uc:TestPlanTreeMenu ID="TestPlanTreePopupMenuControl" runat="server" />
<uc:TestRunTreeMenu ID="TestRunTreePopupMenuControl" runat="server" />
<uc:TestUnitRootTreeMenu ID="TestUnitRootTreePopupMenuControl" runat="server" />
<uc:TestUnitTreeMenu ID="TestUnitTreePopupMenuControl" runat="server" />
<uc:NoOptionsTreeMenu ID="NoOptionsTreePopupMenuControl" runat="server" />
