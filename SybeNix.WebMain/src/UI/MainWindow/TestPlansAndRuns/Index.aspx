<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns.Index" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSplittedMasterPage.master" %>
<%@ Register Src="~/UI/MainWindow/TestPlansAndRuns/TreeControl.ascx" TagPrefix="uc" TagName="TreeControl" %>
<asp:Content ContentPlaceHolderID="NavBarHeader" runat="server"><asp:Localize ID="Localize1" runat="server" Text="" /></asp:Content>
<asp:Content ContentPlaceHolderID="NavBarContent" runat="server">
<uc:TreeControl ID="PackageTreeContainer" runat="server" OnClientFocusedNodeChanged="function (s, e) { testPlansAndRuns.focusedNodeChanged(e.nodeKey); }" />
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
            <asp:Localize ID="Localize2" runat="server" Text="Select a test container or test plan in the tree." />
          </dx:PanelContent>
        </dx:ASPxCallbackPanel>
      </dx:PanelContent>
    </dx:ContentControl>
  </dx:TabPage>
</dx:ASPxPageControl>
</asp:Content>
