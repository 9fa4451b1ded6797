<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Packages.PackageTestCasesControl" %>
<dx:ASPxPanel ID="NoItemPanel" runat="server">
  <asp:Localize ID="Localize1" runat="server" Text="The package has no test cases in its test runs." />
</dx:ASPxPanel>
<dx:ASPxTimer ID="UpdateLockedColumnTimer" runat="server" />
<dx:ASPxCallback ID="TestCasesCallback" runat="server" ClientInstanceName="TestCasesCallback" OnCallback="onTestCasesCallback" />
<dx:ASPxGridView ID="TestCasesGridView" runat="server" ClientInstanceName="TestCasesGridView" KeyFieldName="TestCaseVariantID">
  <Columns>
    <dx:GridViewCommandColumn Name="Select" />
    <dx:GridViewDataColumn Name="TestResultNameInlineEdit" FieldName="TestResultName" Caption="Result" />
  </Columns>
</dx:ASPxGridView>
<dx:ASPxPanel ID="TestCasesFurtherActionsPanel" runat="server">
  <dx:ASPxButton ID="BatchEditItems" runat="server" Text="Finish selected" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { BatchEditItemsPopup.Show(); }" />
</dx:ASPxPanel>
<dx:ASPxPopupControl ID="BatchEditItemsPopup" runat="server" ClientInstanceName="BatchEditItemsPopup">
  <dx:ASPxLabel ID="SelectedRowCountLabel" runat="server" />
  <dx:ASPxComboBox ID="BatchEditItemsTestResultComboBox" runat="server" />
  <asp:ObjectDataSource ID="BatchEditItemsTestResultComboBoxDataSource" runat="server" />
  <dx:ASPxMemo ID="BatchEditItemsDescriptionMemo" runat="server" />
</dx:ASPxPopupControl>
