<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.TestCaseEditAttachmentsControl" %>
<asp:Repeater ID="AttachmentsRepeater" runat="server">
  <ItemTemplate><div><a href='<%# Eval("DownloadUrl") %>'><%# HttpUtility.HtmlEncode(Eval("UserReadableName")) %></a> <%# Eval("PrintableFileSize") %></div></ItemTemplate>
</asp:Repeater>
<asp:Panel ID="UploadPanel" runat="server">
  <p>Add a file (stored with OK): <dx:ASPxUploadControl ID="UploadAttachment" runat="server" /></p>
</asp:Panel>
