<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestUnits.TestUnitEditPopupForm" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedBlankForPopupMasterPage.master" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<dx:ASPxSplitter ID="MS" runat="server">
  <dx:SplitterPane runat="server" Name="Pane1">
    <dx:SplitterContentControl ID="SplitterContentControl3" runat="server">
      <p><asp:Localize ID="Localize1" runat="server" Text="In:" /> <asp:Label ID="VisualPathControl" runat="server" /></p>
      <p><asp:Localize ID="Localize2" runat="server" Text="Title:" /> <dx:ASPxTextBox ID="TitleControl" runat="server" Width="300px" /></p>
    </dx:SplitterContentControl>
  </dx:SplitterPane>
  <dx:SplitterPane runat="server" Name="Pane2">
    <dx:SplitterContentControl ID="SplitterContentControl4" runat="server">
      <dx:ASPxButton ID="OKButton" runat="server" Text="OK" OnClick="OKButton_Click" />
      <dx:ASPxButton ID="CancelButton" runat="server" Text="Cancel" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { window.parent.TestUnitEditPopup.Hide(); }" />
    </dx:SplitterContentControl>
  </dx:SplitterPane>
</dx:ASPxSplitter>
</asp:Content>
