<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.DashboardFilterEditPopup" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedBlankForPopupMasterPage.master" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">

</asp:Content>
