<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns.QueryTestRunStartParameters" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSimpleSplittedMasterPage.master" %>
<%@ Register Src="~/UI/TestPlansAndRuns/PlannedTestCases/PlannedTestCaseVariantsSequenceControl.ascx" TagPrefix="uc" TagName="PlannedTestCaseVariantsSequenceControl" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<asp:Localize ID="Localize1" runat="server" Text="" />
<asp:Localize ID="Localize2" runat="server" Text="" />
<dx:ASPxComboBox ID="testPlanComboBox" runat="server" TextField="Name" ValueField="ID" AutoPostBack="true" OnSelectedIndexChanged="testPlanComboBox_SelectedIndexChanged" />
<asp:Localize ID="Localize3" runat="server" Text="" />
<dx:ASPxTextBox ID="titleTextBox" runat="server" />
<table><tr id="EnvPanel1" runat="server"><td></td></tr></table>
<table><tr id="EnvPanel2" runat="server"><td></td></tr></table>
<asp:Localize ID="Localize4" runat="server" Text="" />
<dx:ASPxComboBox ID="environmentComboBox" runat="server" />
<asp:Panel ID="VariantsPanel" runat="server" />
<asp:Localize ID="Localize5" runat="server" Text="" />
<uc:PlannedTestCaseVariantsSequenceControl ID="variantSequenceControl" runat="server" />
<dx:ASPxButton ID="startButton" runat="server" OnClick="startButton_Click" />
<dx:ASPxButton ID="cancelButton" runat="server" />
</asp:Content>
