<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Attributes.PromotedAttributesControl" %>
<%@ Register Src="~/UI/Attributes/AttributeValueDynamicControl.ascx" TagPrefix="uc" TagName="AttributeValueDynamicControl" %>
<script runat="server">
    // The editor is made for its attribute first; then it shows the attribute's value.
    protected void OnAttributeValueDataBinding(object sender, EventArgs e)
    {
        var editor = (SybeNix.WebMain.UI.Attributes.AttributeValueDynamicControl)sender;
        var row = (SybeNix.WebMain.Code.RepeaterItems.Attributes.AttributeRepeaterItem)((RepeaterItem)editor.NamingContainer).DataItem;
        editor.Attribute = row.Item;
        editor.Value = row.Value;
    }
</script>
<asp:Panel ID="PromotedAttributesContent" runat="server" />
<asp:Repeater ID="AttributesDataList" runat="server" OnItemDataBound="attributesDataListItemDataBound">
<ItemTemplate><div class="attribute" style="display:inline-block;width:<%# Eval("ColumnWidthPercentage") %>"><uc:AttributeValueDynamicControl ID="AttributeValue" runat="server" OnDataBinding="OnAttributeValueDataBinding" /></div></ItemTemplate>
<SeparatorTemplate><br /></SeparatorTemplate>
</asp:Repeater>
