<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Search.Index" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSplittedMasterPage.master" %>
<%@ Register Src="~/UI/MainWindow/Search/SearchControl.ascx" TagPrefix="uc" TagName="SearchControl" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<asp:Localize ID="Localize1" runat="server" Text="" />
<uc:SearchControl ID="SearchControl" runat="server" />
<dx:ASPxCallbackPanel ID="DetailsPanel" runat="server">
</dx:ASPxCallbackPanel>
</asp:Content>
