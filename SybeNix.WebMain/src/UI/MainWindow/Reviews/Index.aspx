<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Reviews.Index" MasterPageFile="~/UI/MainWindow/Reviews/TestCaseReviewMasterPage.master" Title="Reviews" %>
<%@ Register Src="~/UI/TestUnitsAndCases/TestCases/DisplayTestCaseControl.ascx" TagPrefix="uc" TagName="DisplayTestCaseControl" %>
<%@ Register Src="~/UI/MainWindow/Reviews/TestCaseReviewDetailControl.ascx" TagPrefix="uc" TagName="TestCaseReviewDetailControl" %>
<%@ Register Src="~/UI/MainWindow/Reviews/TestCasesToReviewListControl.ascx" TagPrefix="uc" TagName="TestCasesToReviewListControl" %>
<asp:Content ContentPlaceHolderID="MCTPH" runat="server">
<h3><asp:Localize ID="Localize1" runat="server" Text="Test cases to review" /></h3>
<uc:TestCasesToReviewListControl ID="TestCaseToReviewListControl" runat="server" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<dx:ASPxCallbackPanel ID="DetailsTopPanel" runat="server" ClientInstanceName="DetailsTopPanel" OnCallback="DetailsPanel_DetailsPanelCallback"
    ClientSideEvents-EndCallback="function (s, e) { reviews.loaded(); }">
  <dx:PanelContent ID="PanelContent2" runat="server">
    <uc:DisplayTestCaseControl ID="DisplayTestCaseControlTop" runat="server" />
    <dx:ASPxCallbackPanel ID="DetailsMainPanel" runat="server">
      <dx:PanelContent ID="PanelContent1" runat="server">
        <uc:DisplayTestCaseControl ID="DisplayTestCaseControlBottom" runat="server" />
        <uc:TestCaseReviewDetailControl ID="TestCaseReviewDetailControl" runat="server" />
      </dx:PanelContent>
    </dx:ASPxCallbackPanel>
  </dx:PanelContent>
</dx:ASPxCallbackPanel>
</asp:Content>
