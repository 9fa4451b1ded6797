<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns.TestRunDetails" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSimpleSplittedMasterPage.master" Title="Test run" %>
<%@ Register Src="~/UI/Helper/Controls/GridViewToolBox.ascx" TagPrefix="uc" TagName="GridViewToolBox" %>
<%@ Import Namespace="SybeNix.WebMain.Code.RepeaterItems.TestPlansAndRuns" %>
<script runat="server">
    // The rows describe only their ID and variant columns to data binding; the other columns are read from the row.
    private static PlannedTestCaseVariantRepeaterItem Row(object container) => (PlannedTestCaseVariantRepeaterItem)((IDataItemContainer)container).DataItem;
</script>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<h2><asp:Localize ID="Localize1" runat="server" Text="Test run" /> <asp:Label ID="TestPlanNameLabel" runat="server" /></h2>
<p><asp:Label ID="TestPlanPathLabel" runat="server" /></p>
<uc:GridViewToolBox ID="GridToolBox" runat="server" AttachToGridControlID="PlannedTestCaseVariantsGridView" />
<sn:PersistentStateGridView ID="PlannedTestCaseVariantsGridView" runat="server" ClientInstanceName="PlannedTestCaseVariantsGridView">
    <Columns>
        <dx:GridViewDataTextColumn Caption="Test case"><DataItemTemplate><%# HttpUtility.HtmlEncode(Row(Container).TestCase) %></DataItemTemplate></dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn Caption="Variant"><DataItemTemplate><%# HttpUtility.HtmlEncode(Row(Container).Variant) %></DataItemTemplate></dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn Caption="Result"><DataItemTemplate><%# HttpUtility.HtmlEncode(Row(Container).Result) %></DataItemTemplate></dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn Caption="Notes"><DataItemTemplate><%# HttpUtility.HtmlEncode(Row(Container).Description) %></DataItemTemplate></dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn Caption="Tester"><DataItemTemplate><%# HttpUtility.HtmlEncode(Row(Container).Tester) %></DataItemTemplate></dx:GridViewDataTextColumn>
        <dx:GridViewDataTextColumn Caption="Date"><DataItemTemplate><%# HttpUtility.HtmlEncode(Row(Container).Date) %></DataItemTemplate></dx:GridViewDataTextColumn>
    </Columns>
</sn:PersistentStateGridView>
<p><dx:ASPxButton ID="backButton" runat="server" Text="Back" OnClick="backButton_Click" /></p>
</asp:Content>
