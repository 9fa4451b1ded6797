<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.DashboardFilterEditPopup" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedBlankForPopupMasterPage.master" %>
<%@ Register Src="~/UI/MainWindow/Start/DashboardFilter/DashboardFilterEditControl.ascx" TagPrefix="uc" TagName="DashboardFilterEditControl" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<uc:DashboardFilterEditControl ID="DashboardFilterEdit" runat="server" />
</asp:Content>
