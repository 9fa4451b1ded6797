<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Packages.PackageTestCasesControl" %>
<dx:ASPxPanel ID="NoItemPanel" runat="server">
  <asp:Localize ID="Localize1" runat="server" Text="The package has no test cases in its test runs." />
</dx:ASPxPanel>
<dx:ASPxTimer ID="UpdateLockedColumnTimer" runat="server" Interval="30000" ClientSideEvents-Tick="function (s, e) { packageTestCases.refreshLocks(); }" />
<dx:ASPxCallback ID="TestCasesCallback" runat="server" ClientInstanceName="TestCasesCallback" OnCallback="onTestCasesCallback"
  ClientSideEvents-CallbackComplete="function (s, e) { packageTestCases.received(e.result); }" />
<dx:ASPxGridView ID="TestCasesGridView" runat="server" ClientInstanceName="TestCasesGridView" KeyFieldName="TestCaseVariantID">
  <Columns>
    <dx:GridViewCommandColumn Name="Select" />
    <dx:GridViewDataColumn Name="TestResultNameInlineEdit" FieldName="TestResultName" Caption="Result" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxPanel ID="TestCasesFurtherActionsPanel" runat="server">
  <dx:ASPxButton ID="BatchEditItems" runat="server" Text="Finish selected" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { packageTestCases.showBatchEdit(); }" />
</dx:ASPxPanel>
<dx:ASPxPopupControl ID="BatchEditItemsPopup" runat="server" ClientInstanceName="BatchEditItemsPopup" HeaderText="Finish the selected test cases" Modal="true">
  <p><dx:ASPxLabel ID="SelectedRowCountLabel" runat="server" ClientInstanceName="SelectedRowCountLabel" /> <asp:Localize ID="Localize2" runat="server" Text="test cases selected" /></p>
  <p><asp:Localize ID="Localize3" runat="server" Text="Result:" />
    <dx:ASPxComboBox ID="BatchEditItemsTestResultComboBox" runat="server" ClientInstanceName="BatchEditItemsTestResultComboBox"
      DataSourceID="BatchEditItemsTestResultComboBoxDataSource" TextField="Title" ValueField="ID" /></p>
  <asp:ObjectDataSource ID="BatchEditItemsTestResultComboBoxDataSource" runat="server" TypeName="SybeNix.WebMain.Code.BusinessLogic.TestResultModel" SelectMethod="SelectAllTestResults" />
  <p><asp:Localize ID="Localize4" runat="server" Text="Notes:" /><dx:ASPxMemo ID="BatchEditItemsDescriptionMemo" runat="server" ClientInstanceName="BatchEditItemsDescriptionMemo" Width="100%" /></p>
  <dx:ASPxButton ID="BatchEditItemsOKButton" runat="server" Text="OK" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { packageTestCases.batchFinish(); }" />
  <dx:ASPxButton ID="BatchEditItemsCancelButton" runat="server" Text="Cancel" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { BatchEditItemsPopup.Hide(); }" />
</dx:ASPxPopupControl>
