<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Attributes.AttributeValueDynamicControl" %>
<table><tr><td id="AttributeNameColumn" runat="server"></td></tr></table>
<asp:Literal ID="AttributeNameLiteral" runat="server" />
<table><tr><td id="AttributeValueColumn" runat="server"></td></tr></table>
<asp:PlaceHolder ID="AttributeValuePlaceHolderControl" runat="server" />
