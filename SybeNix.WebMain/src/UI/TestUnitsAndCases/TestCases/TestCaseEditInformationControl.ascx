<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.TestCaseEditInformationControl" %>
<table>
  <tr><td>ID</td><td><asp:Literal ID="IDLiteral" runat="server" /></td></tr>
  <tr><td>Created</td><td><asp:Literal ID="CreatedLiteral" runat="server" /></td></tr>
  <tr><td>Modified</td><td><asp:Literal ID="ModifiedLiteral" runat="server" /></td></tr>
</table>
