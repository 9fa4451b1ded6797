<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Packages.PackageTestCasesControl" %>
<dx:ASPxPanel ID="NoItemPanel" runat="server">
  <asp:Localize ID="Localize1" runat="server" Text="" />
  <dx:ASPxTimer ID="UpdateLockedColumnTimer" runat="server" />
  <dx:ASPxCallback ID="TestCasesCallback" runat="server" />
</dx:ASPxPanel>
<dx:ASPxPopupControl ID="BatchEditItemsPopup" runat="server">
  <dx:ASPxLabel ID="SelectedRowCountLabel" runat="server" />
  <dx:ASPxComboBox ID="BatchEditItemsTestResultComboBox" runat="server" />
  <asp:ObjectDataSource ID="BatchEditItemsTestResultComboBoxDataSource" runat="server" />
  <dx:ASPxMemo ID="BatchEditItemsDescriptionMemo" runat="server" />
  <dx:ASPxGridView ID="TestCasesGridView" runat="server" />
</dx:ASPxPopupControl>
<dx:ASPxPanel ID="TestCasesFurtherActionsPanel" runat="server">
  <dx:ASPxButton ID="BatchEditItems" runat="server" />
</dx:ASPxPanel>
