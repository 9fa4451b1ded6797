<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DisplayTestCaseControl" %>
<%@ Register Src="~/UI/Helper/Controls/NoDataToDisplay.ascx" TagPrefix="uc" TagName="NoDataToDisplay" %>
<dx:ASPxPanel ID="TestCaseContentPanel" runat="server">
  <dx:PanelContent ID="PC" runat="server">
    <div id="titlecompact" runat="server"></div>
    <asp:Localize ID="Localize4" runat="server" Text="" />
    <asp:Label ID="TitleLabel" runat="server" />
    <div id="contentcompact" runat="server"></div>
    <asp:Localize ID="Localize1" runat="server" Text="" />
    <asp:Label ID="VisualPathControl" runat="server" />
    <asp:Localize ID="Localize2" runat="server" Text="" />
    <asp:Label ID="EstimatedDurationControl" runat="server" />
    <table><tr id="DependsPanel" runat="server"><td></td></tr></table>
    <asp:Localize ID="Localize3" runat="server" Text="" />
    <dx:ASPxHyperLink ID="DependsControl" runat="server" />
    <asp:Repeater ID="AttributesRepeater" runat="server"><ItemTemplate><div class="attribute"><span class="attribute-label"><%# HttpUtility.HtmlEncode(Eval("LabelIntelligent")) %>:</span> <%# HttpUtility.HtmlEncode(Eval("ValueIntelligent")) %></div></ItemTemplate></asp:Repeater>
    <table><tr id="TagPanel" runat="server"><td></td></tr></table>
    <asp:Localize ID="Localize15" runat="server" Text="" />
    <asp:Label ID="TagControl" runat="server" />
    <div id="ReviewPanel" runat="server"></div>
    <asp:Localize ID="Localize12345" runat="server" Text="" />
    <asp:Localize ID="Localize5" runat="server" Text="" />
    <table><tr><td id="TestCaseReviewEditStateControl" runat="server"></td></tr></table>
    <asp:Localize ID="Localize6" runat="server" Text="" />
    <table><tr><td id="TestCaseReviewMostRecentCommentControl" runat="server"></td></tr></table>
    <div id="DescriptionPanel" runat="server"></div>
    <asp:Localize ID="Localize7" runat="server" Text="" />
    <div id="DescriptionControl" runat="server"></div>
    <div id="TestVariantHeadlineControl" runat="server"></div>
    <div id="DetailsPanel" runat="server"></div>
    <asp:Localize ID="Localize8" runat="server" Text="" />
    <div id="PrerequisitesControl" runat="server"></div>
    <asp:Localize ID="Localize9" runat="server" Text="" />
    <div id="TestStepsControl" runat="server"></div>
    <asp:Localize ID="Localize10" runat="server" Text="" />
    <div id="ExpectedResultsControl" runat="server"></div>
    <asp:Panel ID="AttachmentsPanel" runat="server" />
    <asp:Localize ID="Localize11" runat="server" Text="" />
    <asp:Localize ID="Localize12" runat="server" Text="" />
    <asp:Localize ID="Localize13" runat="server" Text="" />
    <asp:Repeater ID="AttachmentsRepeater" runat="server"><ItemTemplate><div class='<%# Eval("RowCssClass") %>'><a class='<%# Eval("HyperLinkCssClass") %>' href='<%# Eval("DownloadUrl") %>'><%# HttpUtility.HtmlEncode(Eval("UserReadableName")) %></a> <%# Eval("PrintableFileSize") %> <%# Eval("FileChangeDate") %></div></ItemTemplate></asp:Repeater>
    <asp:Label ID="AttachmentCountLabel" runat="server" />
    <asp:Localize ID="Localize14" runat="server" Text="" />
    <uc:NoDataToDisplay ID="NoTestCaseToDisplayPanel" runat="server" />
  </dx:PanelContent>
</dx:ASPxPanel>
