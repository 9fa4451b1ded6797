<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.TestCaseEdit" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedCleanMasterPage.master" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<dx:ASPxPageControl ID="TabControl" runat="server">
  <dx:TabPage runat="server" Name="Tab1" Text="Tab 1">
    <dx:ContentControl ID="ContentControl1" runat="server">
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab2" Text="Tab 2">
    <dx:ContentControl ID="ContentControl2" runat="server">
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab3" Text="Tab 3">
    <dx:ContentControl ID="ContentControl3" runat="server">
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab4" Text="Tab 4">
    <dx:ContentControl ID="ContentControl4" runat="server">
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab5" Text="Tab 5">
    <dx:ContentControl ID="ContentControl5" runat="server">
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab6" Text="Tab 6">
    <dx:ContentControl ID="ContentControl6" runat="server">
      <dx:ASPxButton ID="OKButton" runat="server" OnClick="OKButton_Click" />
      <dx:ASPxButton ID="CancelButton" runat="server" />
    </dx:ContentControl>
  </dx:TabPage>
</dx:ASPxPageControl>
</asp:Content>
