<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Packages.Index" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSplittedMasterPage.master" %>
<%@ Register Src="~/UI/MainWindow/Packages/PackageTestCasesControl.ascx" TagPrefix="uc" TagName="PackageTestCasesControl" %>
<%@ Register Src="~/UI/MainWindow/Packages/PackageTreeControl.ascx" TagPrefix="uc" TagName="PackageTreeControl" %>
<asp:Content ContentPlaceHolderID="NavBarHeader" runat="server"><asp:Localize ID="Localize1" runat="server" Text="Packages" /></asp:Content>
<asp:Content ContentPlaceHolderID="NavBarContent" runat="server">
<uc:PackageTreeControl ID="PackageTreeContainer" runat="server" OnClientFocusedNodeChanged="function (s, e) { packages.focusedNodeChanged(e.nodeKey); }" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<dx:ASPxLoadingPanel ID="MainLoadingPanel" runat="server" ClientInstanceName="MainLoadingPanel" />
<dx:ASPxPageControl ID="TabControl" runat="server">
  <dx:TabPage runat="server" Name="Tab1" Text="Dashboard">
    <dx:ContentControl ID="DashboardContentControl" runat="server">
      <dx:PanelContent ID="PC1" runat="server">
        <dx:ASPxCallbackPanel ID="DashboardCallbackPanel" runat="server" ClientInstanceName="DashboardCallbackPanel" OnCallback="onDashboardCallbackPanelCallback"
          ClientSideEvents-EndCallback="function (s, e) { MainLoadingPanel.Hide(); }">
          <dx:PanelContent ID="PanelContent2" runat="server">
            <asp:Localize ID="Localize2" runat="server" Text="Select a package in the tree." />
          </dx:PanelContent>
        </dx:ASPxCallbackPanel>
      </dx:PanelContent>
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab2" Text="Test cases">
    <dx:ContentControl ID="TestCasesContentControl" runat="server">
      <dx:ASPxCallbackPanel ID="TestCasesCallbackPanel" runat="server" ClientInstanceName="TestCasesCallbackPanel" OnCallback="onTestCasesCallbackPanelCallback">
        <dx:PanelContent ID="PanelContent1" runat="server">
          <uc:PackageTestCasesControl ID="PackageTestCases" runat="server" />
        </dx:PanelContent>
      </dx:ASPxCallbackPanel>
    </dx:ContentControl>
  </dx:TabPage>
</dx:ASPxPageControl>
</asp:Content>
