<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Attributes.PromotedAttributesControl" %>
<asp:Panel ID="PromotedAttributesContent" runat="server" />
<asp:Repeater ID="AttributesDataList" runat="server" OnItemDataBound="attributesDataListItemDataBound">
<ItemTemplate><div class="attribute" style="display:inline-block;width:<%# Eval("ColumnWidthPercentage") %>"><span class="attribute-label"><%# HttpUtility.HtmlEncode(Eval("LabelIntelligent")) %>:</span> <%# HttpUtility.HtmlEncode(Eval("ValueIntelligent")) %></div></ItemTemplate>
<SeparatorTemplate><br /></SeparatorTemplate>
</asp:Repeater>
