<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestUnits.DisplayTestUnitControl" %>
<table>
  <tr><td><asp:Localize ID="Localize1" runat="server" Text="Test unit:" /></td><td><asp:Literal ID="TitleLiteral" runat="server" /></td></tr>
  <tr><td><asp:Localize ID="Localize2" runat="server" Text="Path:" /></td><td><asp:Literal ID="ParentPathLiteral" runat="server" /></td></tr>
  <tr><td><asp:Localize ID="Localize3" runat="server" Text="Modified:" /></td><td><asp:Literal ID="ModifiedLiteral" runat="server" /></td></tr>
  <tr><td><asp:Localize ID="Localize4" runat="server" Text="Created:" /></td><td><asp:Literal ID="CreatedLiteral" runat="server" /></td></tr>
</table>
<div id="DescriptionPanel" runat="server" Visible="false"><h4><asp:Localize ID="Localize5" runat="server" Text="Description" /></h4><div id="DescriptionControl" runat="server"></div></div>
<asp:Panel ID="ChildTestCasesPanel" runat="server">
  <h4><asp:Literal ID="TestCasesHeadlineLiteral" runat="server" /></h4>
  <table>
    <tr><th><asp:Localize ID="Localize6" runat="server" Text="Title" /></th></tr>
    <asp:Repeater ID="ChildTestCasesRepeater" runat="server"><ItemTemplate><tr><td><%# HttpUtility.HtmlEncode(Eval("TitleIntelligent")) %></td></tr></ItemTemplate></asp:Repeater>
  </table>
  <p><asp:Localize ID="Localize7" runat="server" Text="Total estimated duration:" /> <asp:Literal ID="TotalDurationLiteral" runat="server" /></p>
</asp:Panel>
<asp:Panel ID="AttachmentsPanel" runat="server">
  <h4><asp:Localize ID="Localize8" runat="server" Text="Attachments" /></h4>
  <asp:Repeater ID="AttachmentRepeater" runat="server"><ItemTemplate><div class='<%# Eval("RowCssClass") %>'><a class='<%# Eval("HyperLinkCssClass") %>' href='<%# Eval("DownloadUrl") %>'><%# HttpUtility.HtmlEncode(Eval("UserReadableName")) %></a> <%# Eval("PrintableFileSize") %> <%# Eval("FileChangeDate") %></div></ItemTemplate></asp:Repeater>
  <p><asp:Literal ID="AttachmentCount" runat="server" /> <asp:Localize ID="Localize11" runat="server" Text="attachments" /></p>
</asp:Panel>
