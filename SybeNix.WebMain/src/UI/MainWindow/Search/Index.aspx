<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Search.Index" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSplittedMasterPage.master" Title="Search" %>
<%@ Register Src="~/UI/MainWindow/Search/SearchControl.ascx" TagPrefix="uc" TagName="SearchControl" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<h3><asp:Localize ID="Localize1" runat="server" Text="Search the test library" /></h3>
<uc:SearchControl ID="SearchControl" runat="server" OnClientFocusedRowChanged="function (s, e) { DetailsPanel.PerformCallback(''); }" />
<dx:ASPxCallbackPanel ID="DetailsPanel" runat="server" ClientInstanceName="DetailsPanel" OnCallback="detailsPanelCallback">
</dx:ASPxCallbackPanel>
</asp:Content>
