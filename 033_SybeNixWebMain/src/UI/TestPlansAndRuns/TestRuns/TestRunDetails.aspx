<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns.TestRunDetails" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSimpleSplittedMasterPage.master" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<asp:Localize ID="Localize1" runat="server" Text="" />
<asp:Label ID="TestPlanNameLabel" runat="server" />
<asp:Label ID="TestPlanPathLabel" runat="server" />
<sn:PersistentStateGridView ID="PlannedTestCaseVariantsGridView" runat="server" />
<dx:ASPxButton ID="backButton" runat="server" OnClick="backButton_Click" />
</asp:Content>
