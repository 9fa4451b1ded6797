<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns.TreeControl" %>
<dx:ASPxTreeList ID="TreeList" runat="server" ClientInstanceName="PackageTreeList"
    OnVirtualModeCreateChildren="packageTreeListVirtualModeCreateChildren" OnVirtualModeNodeCreating="packageTreeListVirtualModeNodeCreating"
    OnHtmlRowPrepared="packageTreeListHtmlRowPrepared" OnHtmlDataCellPrepared="packageTreeListHtmlDataCellPrepared">
    <Columns>
        <dx:TreeListDataColumn FieldName="Title" Name="Title">
            <DataCellTemplate><dx:ASPxImage ID="Icon" runat="server" /> <span data-type='<%# Eval("Type") %>' data-id='<%# Eval("ID") %>'><%# HttpUtility.HtmlEncode(Eval("Title")) %></span></DataCellTemplate>
        </dx:TreeListDataColumn>
        <dx:TreeListDataColumn Name="Edit"><DataCellTemplate>&hellip;</DataCellTemplate></dx:TreeListDataColumn>
    </Columns>
</dx:ASPxTreeList>
<dx:ASPxPopupMenu ID="PopupMenu" runat="server" />
