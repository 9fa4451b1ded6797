<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Attributes.PromotedAttributesControl" %>
<asp:Panel ID="PromotedAttributesContent" runat="server" />
<asp:Repeater ID="AttributesDataList" runat="server"><ItemTemplate><div><%# Container.DataItem %></div></ItemTemplate></asp:Repeater>
