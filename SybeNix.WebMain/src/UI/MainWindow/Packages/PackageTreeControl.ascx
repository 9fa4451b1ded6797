<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Packages.PackageTreeControl" %>
<dx:ASPxTreeList ID="PackageTreeList" runat="server" ClientInstanceName="PackageTreeList"
    OnVirtualModeCreateChildren="packageTreeListVirtualModeCreateChildren" OnVirtualModeNodeCreating="packageTreeListVirtualModeNodeCreating"
    OnHtmlRowPrepared="packageTreeListHtmlRowPrepared">
    <Columns>
        <dx:TreeListDataColumn FieldName="Title" Name="Title">
            <DataCellTemplate><dx:ASPxImage ID="Icon" runat="server" /> <span data-type="TestContainer" data-id='<%# Eval("ID") %>' data-phids='<%# Eval("ParentHierarchyIDs") %>'><%# HttpUtility.HtmlEncode(Eval("Title")) %></span></DataCellTemplate>
        </dx:TreeListDataColumn>
    </Columns>
</dx:ASPxTreeList>
