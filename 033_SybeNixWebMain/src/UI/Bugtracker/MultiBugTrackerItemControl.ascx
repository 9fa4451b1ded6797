<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Bugtracker.MultiBugTrackerItemControl" %>
<dx:ASPxPanel ID="MultiBugContent" runat="server">
  <dx:PanelContent ID="PanelContent1" runat="server">
    <dx:ASPxButton ID="AddBugButton" runat="server" />
    <dx:ASPxPanel ID="NoItemPanel" runat="server" ClientVisible="false"><asp:Localize ID="Localize1" runat="server" Text="No issues are linked to this result." /></dx:ASPxPanel>
    <dx:ASPxGridView ID="BugsGridControl" runat="server" />
    <asp:ObjectDataSource ID="BugsDataSource" runat="server" />
    <dx:ASPxLabel ID="BugCountLabel" runat="server" />
  </dx:PanelContent>
</dx:ASPxPanel>
