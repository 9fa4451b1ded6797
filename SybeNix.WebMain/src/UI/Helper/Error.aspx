<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Helper.Error" MasterPageFile="~/UI/Helper/MasterPages/AnonymousCleanPage.master" Title="Error" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
    <h1><asp:Localize ID="Localize1" runat="server" Text="An error occurred" /></h1>
    <div id="LocalErrorTextControl" runat="server" class="error-text" visible="false"></div>
    <p><a href="<%= ResolveUrl("~/login") %>"><asp:Localize ID="Localize2" runat="server" Text="Back to the log-in page" /></a></p>
</asp:Content>
