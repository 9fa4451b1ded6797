<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.StartIndex" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSplittedMasterPage.master" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<asp:Localize ID="Localize1" runat="server" Text="" />
<dx:ASPxLoadingPanel ID="MainLoadingPanel" runat="server" />
<dx:ASPxCallbackPanel ID="ContentCallbackPanel" runat="server">
</dx:ASPxCallbackPanel>
</asp:Content>
