<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns.CurrentTestRuns" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSimpleSplittedMasterPage.master" Title="Test runs" %>
<%@ Register Src="~/UI/Helper/Controls/GridViewToolBox.ascx" TagPrefix="uc" TagName="GridViewToolBox" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
    <h2><asp:Localize ID="Localize1" runat="server" Text="Your test runs" /></h2>
    <p><asp:HyperLink ID="HyperLink1" runat="server" NavigateUrl="~/testrun/new" Text="Start a new test run" /></p>
    <uc:GridViewToolBox ID="GridToolBox" runat="server" AttachToGridControlID="TestRunsGridView" />
    <sn:PersistentStateGridView ID="TestRunsGridView" runat="server" ClientInstanceName="TestRunsGridView" KeyFieldName="ID" OnHtmlRowPrepared="TestRunsGridView_HtmlRowPrepared">
        <Columns>
            <dx:GridViewDataTextColumn FieldName="Name" Caption="Test run" />
            <dx:GridViewDataTextColumn FieldName="Path" Caption="Test plan" />
            <dx:GridViewDataTextColumn FieldName="State" Caption="State" />
            <dx:GridViewDataTextColumn FieldName="Result" Caption="Result" />
            <dx:GridViewDataTextColumn Name="Commands" Caption="">
                <DataItemTemplate>
                    <dx:ASPxHyperLink ID="TestRunContinueCommand" runat="server" Text="Perform tests" Visible='<%# Eval("CanContinue") %>' />
                    <dx:ASPxHyperLink ID="TestRunDetailsCommand" runat="server" Text="Details" Visible='<%# Eval("CanDetails") %>' />
                    <dx:ASPxHyperLink ID="TestRunFinishCommand" runat="server" Text="Finish" Visible='<%# Eval("CanFinish") %>' />
                </DataItemTemplate>
            </dx:GridViewDataTextColumn>
        </Columns>
    </sn:PersistentStateGridView>
    <dx:ASPxCallback ID="CurrentTestRunsCallback" runat="server" ClientInstanceName="CurrentTestRunsCallback" OnCallback="CurrentTestRunsCallback_Callback"
        ClientSideEvents-CallbackComplete="function (s, e) { window.location.reload(); }" />
</asp:Content>
