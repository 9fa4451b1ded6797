<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.StartIndex" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSplittedMasterPage.master" Title="Start" %>
<%@ Register Src="~/UI/MainWindow/Start/LeftTree/TreeControl.ascx" TagPrefix="uc" TagName="TreeControl" %>
<asp:Content ContentPlaceHolderID="NavBarHeader" runat="server"><asp:Localize ID="Localize1" runat="server" Text="Test library and runs" /></asp:Content>
<asp:Content ContentPlaceHolderID="NavBarContent" runat="server">
    <uc:TreeControl ID="Tree" runat="server" OnClientInit="function (s, e) { startTree.focusedNodeChanged(s.GetFocusedNodeKey()); }" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
    <dx:ASPxLoadingPanel ID="MainLoadingPanel" runat="server" ClientInstanceName="MainLoadingPanel" />
    <dx:ASPxCallbackPanel ID="ContentCallbackPanel" runat="server" ClientInstanceName="ContentCallbackPanel" OnCallback="OnContentCallbackPanel"
        ClientSideEvents-EndCallback="function (s, e) { MainLoadingPanel.Hide(); }">
    </dx:ASPxCallbackPanel>
</asp:Content>
