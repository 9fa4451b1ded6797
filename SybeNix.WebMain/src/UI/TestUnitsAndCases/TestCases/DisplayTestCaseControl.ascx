<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.DisplayTestCaseControl" %>
<%@ Register Src="~/UI/Helper/Controls/NoDataToDisplay.ascx" TagPrefix="uc" TagName="NoDataToDisplay" %>
<dx:ASPxPanel ID="TestCaseContentPanel" runat="server">
  <dx:PanelContent ID="PC" runat="server">
    <div id="titlecompact" runat="server"><h3><asp:Localize ID="Localize4" runat="server" Text="Test case:" /> <asp:Label ID="TitleLabel" runat="server" /></h3></div>
    <div id="contentcompact" runat="server">
      <table>
        <tr><td><asp:Localize ID="Localize1" runat="server" Text="Test unit:" /></td><td><asp:Label ID="VisualPathControl" runat="server" /></td></tr>
        <tr><td><asp:Localize ID="Localize2" runat="server" Text="Estimated duration:" /></td><td><asp:Label ID="EstimatedDurationControl" runat="server" /></td></tr>
        <tr id="DependsPanel" runat="server"><td><asp:Localize ID="Localize3" runat="server" Text="Depends on:" /></td><td><dx:ASPxHyperLink ID="DependsControl" runat="server" /></td></tr>
      </table>
      <asp:Repeater ID="AttributesRepeater" runat="server"><ItemTemplate><div class="attribute"><span class="attribute-label"><%# HttpUtility.HtmlEncode(Eval("LabelIntelligent")) %>:</span> <%# HttpUtility.HtmlEncode(Eval("ValueIntelligent")) %></div></ItemTemplate></asp:Repeater>
      <table><tr id="TagPanel" runat="server" Visible="false"><td><asp:Localize ID="Localize15" runat="server" Text="Tags:" /></td><td><asp:Label ID="TagControl" runat="server" /></td></tr></table>
      <div id="ReviewPanel" runat="server">
        <h4><asp:Localize ID="Localize12345" runat="server" Text="Review" /></h4>
        <table>
          <tr><td><asp:Localize ID="Localize5" runat="server" Text="State:" /></td><td id="TestCaseReviewEditStateControl" runat="server"></td></tr>
          <tr><td><asp:Localize ID="Localize6" runat="server" Text="Most recent comment:" /></td><td id="TestCaseReviewMostRecentCommentControl" runat="server"></td></tr>
        </table>
      </div>
      <div id="DescriptionPanel" runat="server" Visible="false"><h4><asp:Localize ID="Localize7" runat="server" Text="Description" /></h4><div id="DescriptionControl" runat="server"></div></div>
      <div id="TestVariantHeadlineControl" runat="server"></div>
      <div id="DetailsPanel" runat="server" Visible="false">
        <h4><asp:Localize ID="Localize8" runat="server" Text="Prerequisites" /></h4>
        <div id="PrerequisitesControl" runat="server"></div>
        <h4><asp:Localize ID="Localize9" runat="server" Text="Test steps" /></h4>
        <div id="TestStepsControl" runat="server"></div>
        <h4><asp:Localize ID="Localize10" runat="server" Text="Expected results" /></h4>
        <div id="ExpectedResultsControl" runat="server"></div>
      </div>
      <asp:Panel ID="AttachmentsPanel" runat="server" Visible="false">
        <h4><asp:Localize ID="Localize11" runat="server" Text="Attachments" /></h4>
        <table>
          <tr><th><asp:Localize ID="Localize12" runat="server" Text="File" /></th><th><asp:Localize ID="Localize13" runat="server" Text="Size and date" /></th></tr>
          <asp:Repeater ID="AttachmentsRepeater" runat="server"><ItemTemplate><tr class='<%# Eval("RowCssClass") %>'><td><a class='<%# Eval("HyperLinkCssClass") %>' href='<%# Eval("DownloadUrl") %>'><%# HttpUtility.HtmlEncode(Eval("UserReadableName")) %></a></td><td><%# Eval("PrintableFileSize") %> <%# Eval("FileChangeDate") %></td></tr></ItemTemplate></asp:Repeater>
        </table>
        <p><asp:Label ID="AttachmentCountLabel" runat="server" /> <asp:Localize ID="Localize14" runat="server" Text="attachments" /></p>
      </asp:Panel>
    </div>
  </dx:PanelContent>
</dx:ASPxPanel>
<uc:NoDataToDisplay ID="NoTestCaseToDisplayPanel" runat="server" />
