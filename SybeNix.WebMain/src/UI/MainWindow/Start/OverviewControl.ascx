<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.OverviewControl" %>
<%@ Register Src="~/UI/Helper/Controls/NoDataToDisplay.ascx" TagPrefix="uc" TagName="NoDataToDisplay" %>
<uc:NoDataToDisplay ID="NoDataToDisplay" runat="server" />
<dx:ASPxPanel ID="OverviewContentPanel" runat="server">
  <dx:PanelContent ID="PC" runat="server">
    <div id="titlecompact" runat="server"></div>
    <asp:Label ID="TitleLabel" runat="server" />
    <div id="contentcompact" runat="server"></div>
    <div id="SectionTestPlan" runat="server"></div>
    <asp:Label ID="lCountTestPlans" runat="server" />
    <asp:Label ID="lCountTestPackages" runat="server" />
    <asp:Label ID="lCountTestRuns" runat="server" />
    <div id="SectionTestUnit" runat="server"></div>
    <asp:Label ID="lCountTestUnits" runat="server" />
    <asp:Label ID="lCountTestCases" runat="server" />
    <asp:Label ID="lTotalTime" runat="server" />
    <div id="SectionDescription" runat="server"></div>
    <asp:Label ID="DescriptionLabel" runat="server" />
  </dx:PanelContent>
</dx:ASPxPanel>
