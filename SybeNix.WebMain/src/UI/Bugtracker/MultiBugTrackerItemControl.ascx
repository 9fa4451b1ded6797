<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Bugtracker.MultiBugTrackerItemControl" %>
<dx:ASPxPanel ID="MultiBugContent" runat="server">
  <dx:PanelContent ID="PanelContent1" runat="server">
    <p><dx:ASPxButton ID="AddBugButton" runat="server" Text="Add bug" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { performTests.addBug(true, 0); }" /></p>
    <dx:ASPxPanel ID="NoItemPanel" runat="server" ClientVisible="false"><asp:Localize ID="Localize1" runat="server" Text="No issues are linked to this result." /></dx:ASPxPanel>
    <dx:ASPxGridView ID="BugsGridControl" runat="server" ClientInstanceName="BugsGridControl" DataSourceID="BugsDataSource" KeyFieldName="ID">
      <Columns>
        <dx:GridViewDataTextColumn Caption="Issue"><DataItemTemplate><a href='<%# Eval("BugTicketUrl") %>' target="_blank"><%# HttpUtility.HtmlEncode(Eval("IssueID")) %></a></DataItemTemplate></dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="DateCreatedFormated" Caption="Added" />
        <dx:GridViewDataTextColumn FieldName="UserSamNameCreated" Caption="By" />
        <dx:GridViewDataTextColumn Name="UpdateBugTicket" Caption="">
          <DataItemTemplate><a href="#" data-bug='<%# Eval("ID") %>' data-issue='<%# Eval("Item.IssueID") %>' onclick='<%# Eval("OnBugTicketUpdateClick") %>; return false;'>Add a note</a></DataItemTemplate>
        </dx:GridViewDataTextColumn>
      </Columns>
    </dx:ASPxGridView>
    <asp:ObjectDataSource ID="BugsDataSource" runat="server" TypeName="SybeNix.WebMain.Code.BusinessLogic.MultiBugTrackerController" SelectMethod="SelectBugTrackerItems" OnSelecting="BugTrackerDataSource_Selecting">
      <SelectParameters><asp:Parameter Name="ptcri" Type="Object" /></SelectParameters>
    </asp:ObjectDataSource>
    <dx:ASPxLabel ID="BugCountLabel" runat="server" />
  </dx:PanelContent>
</dx:ASPxPanel>
