<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Reviews.TestCasesToReviewListControl" %>
<dx:ASPxGridView ID="TestCasesToReviewGridViewControl" runat="server" DataSourceID="TestCasesToReviewDataSource" KeyFieldName="TestCaseID">
    <Columns>
        <dx:GridViewDataTextColumn Caption="Test case">
            <DataItemTemplate><a href="#" onclick="reviews.select(<%# Eval("TestCaseID") %>); return false;"><%# HttpUtility.HtmlEncode(Eval("NameIntelligent")) %></a></DataItemTemplate>
        </dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn FieldName="Path" Caption="Path" />
    </Columns>
</dx:ASPxGridView>
<asp:ObjectDataSource ID="TestCasesToReviewDataSource" runat="server" TypeName="SybeNix.WebMain.Code.BusinessLogic.TestCaseReviewController" SelectMethod="GetTestCaseToReviewForCurrentUser" />
