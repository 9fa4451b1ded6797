<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.DisplayTestCaseControl" %>
<%@ Register Src="~/UI/Helper/Controls/NoDataToDisplay.ascx" TagPrefix="uc" TagName="NoDataToDisplay" %>
<dx:ASPxPanel ID="TestCaseContentPanel" runat="server">
  <div id="titlecompact" runat="server"></div>
  <asp:Label ID="TitleLabel" runat="server" />
  <div id="contentcompact" runat="server"></div>
  <asp:Label ID="VisualPathControl" runat="server" />
  <asp:Label ID="EstimatedDurationControl" runat="server" />
  <table><tr id="DependsPanel" runat="server"><td></td></tr></table>
  <dx:ASPxHyperLink ID="DependsControl" runat="server" />
  <asp:Repeater ID="AttributesRepeater" runat="server"><ItemTemplate><div class="attribute"><span class="attribute-label"><%# HttpUtility.HtmlEncode(Eval("LabelIntelligent")) %>:</span> <%# HttpUtility.HtmlEncode(Eval("ValueIntelligent")) %></div></ItemTemplate></asp:Repeater>
  <table><tr id="TagPanel" runat="server"><td></td></tr></table>
  <asp:Label ID="TagControl" runat="server" />
  <div id="ReviewPanel" runat="server"></div>
  <table><tr><td id="TestCaseReviewEditStateControl" runat="server"></td></tr></table>
  <table><tr><td id="TestCaseReviewMostRecentCommentControl" runat="server"></td></tr></table>
  <div id="DescriptionPanel" runat="server"></div>
  <div id="DescriptionControl" runat="server"></div>
  <div id="TestVariantHeadlineControl" runat="server"></div>
  <div id="DetailsPanel" runat="server"></div>
  <div id="PrerequisitesControl" runat="server"></div>
  <div id="TestStepsControl" runat="server"></div>
  <div id="ExpectedResultsControl" runat="server"></div>
  <asp:Panel ID="AttachmentsPanel" runat="server" />
  <asp:Repeater ID="AttachmentsRepeater" runat="server"><ItemTemplate><div class='<%# Eval("RowCssClass") %>'><a class='<%# Eval("HyperLinkCssClass") %>' href='<%# Eval("DownloadUrl") %>'><%# HttpUtility.HtmlEncode(Eval("UserReadableName")) %></a> <%# Eval("PrintableFileSize") %> <%# Eval("FileChangeDate") %></div></ItemTemplate></asp:Repeater>
  <asp:Label ID="AttachmentCountLabel" runat="server" />
  <uc:NoDataToDisplay ID="NoTestCaseToDisplayPanel" runat="server" />
</dx:ASPxPanel>
