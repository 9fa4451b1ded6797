<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Helper.Controls.NoDataToDisplay" %>
<dx:ASPxPanel ID="NoTestCaseToDisplayPanel" runat="server">
  <dx:PanelContent ID="PanelContent1" runat="server">
    <asp:Localize ID="Localize1" runat="server" Text="No data to display." />
  </dx:PanelContent>
</dx:ASPxPanel>
