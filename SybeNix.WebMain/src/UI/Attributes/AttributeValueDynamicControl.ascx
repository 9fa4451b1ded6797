<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Attributes.AttributeValueDynamicControl" %>
<table><tr>
  <td id="AttributeNameColumn" runat="server"><asp:Literal ID="AttributeNameLiteral" runat="server" /></td>
  <td id="AttributeValueColumn" runat="server"><asp:PlaceHolder ID="AttributeValuePlaceHolderControl" runat="server" /></td>
</tr></table>
