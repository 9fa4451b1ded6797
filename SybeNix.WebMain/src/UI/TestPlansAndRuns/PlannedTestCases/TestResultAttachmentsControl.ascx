<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases.TestResultAttachmentsControl" %>
<dx:ASPxPanel ID="TestResultAttachmentsPanel" runat="server">
    <dx:ASPxGridView ID="AttachmentsGridView" runat="server" ClientInstanceName="AttachmentsGridView" DataSourceID="AttachmentsDataSource" KeyFieldName="ID">
        <Columns>
            <dx:GridViewDataTextColumn Caption="File">
                <DataItemTemplate><a href='<%# Eval("DownloadUrl") %>'><%# HttpUtility.HtmlEncode(Eval("UserReadableName")) %></a></DataItemTemplate>
            </dx:GridViewDataTextColumn>
            <dx:GridViewDataTextColumn FieldName="PrintableFileSize" Caption="Size" />
            <dx:GridViewDataTextColumn FieldName="FileChangeDate" Caption="Changed" />
        </Columns>
    </dx:ASPxGridView>
    <asp:ObjectDataSource ID="AttachmentsDataSource" runat="server" TypeName="SybeNix.WebMain.Code.BusinessLogic.AttachmentsController" SelectMethod="SelectAttachments" OnSelecting="AttachmentsDataSource_Selecting">
        <SelectParameters><asp:Parameter Name="ptcri" Type="Object" /></SelectParameters>
    </asp:ObjectDataSource>
    <dx:ASPxLabel ID="AttachmentCountLabel" runat="server" />
    <asp:Panel ID="UploadPanel" runat="server">
        <asp:Localize ID="Localize2" runat="server" Text="Add a file:" />
        <dx:ASPxUploadControl ID="UploadAttachment" runat="server" ShowUploadButton="true" OnFilesUploadComplete="UploadControl_FilesUploadComplete"
            ClientSideEvents-FileUploadComplete="function (s, e) { AttachmentsGridView.Refresh(); }" />
    </asp:Panel>
</dx:ASPxPanel>
<dx:ASPxPanel ID="NoItemPanel" runat="server" ClientVisible="false"><asp:Localize ID="Localize1" runat="server" Text="No test result yet." /></dx:ASPxPanel>
