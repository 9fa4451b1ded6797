<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Helper.MasterPages.TopBarAnonymousControl" %>
<div class="top-bar"><asp:HyperLink ID="HyperLink2" runat="server" NavigateUrl="~/login" CssClass="brand" Text="SybeNix" /></div>
