<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns.Index" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSplittedMasterPage.master" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<asp:Localize ID="Localize1" runat="server" Text="" />
<dx:ASPxLoadingPanel ID="MainLoadingPanel" runat="server" />
<dx:ASPxPageControl ID="TabControl" runat="server">
  <dx:TabPage runat="server" Name="Tab1" Text="Tab 1">
    <dx:ContentControl ID="DashboardContentControl" runat="server">
      <dx:PanelContent ID="PC1" runat="server">
        <dx:ASPxCallbackPanel ID="DashboardCallbackPanel" runat="server">
          <dx:PanelContent ID="PanelContent2" runat="server">
            <asp:Localize ID="Localize2" runat="server" Text="" />
          </dx:PanelContent>
        </dx:ASPxCallbackPanel>
      </dx:PanelContent>
    </dx:ContentControl>
  </dx:TabPage>
</dx:ASPxPageControl>
</asp:Content>
