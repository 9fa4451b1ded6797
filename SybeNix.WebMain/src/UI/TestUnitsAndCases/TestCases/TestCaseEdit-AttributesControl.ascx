<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.TestCaseEditAttributesControl" %>
<table>
<asp:Repeater ID="AttributesRepeater" runat="server">
  <ItemTemplate><tr><td><%# HttpUtility.HtmlEncode(Eval("Name")) %><asp:HiddenField ID="AttributeID" runat="server" Value='<%# Eval("ID") %>' /></td>
    <td><dx:ASPxTextBox ID="AttributeValue" runat="server" Width="300px" Text='<%# Eval("Value") %>' /></td></tr></ItemTemplate>
</asp:Repeater>
</table>
<asp:Literal ID="NoAttributesLiteral" runat="server" Text="The test case has no attributes." />
