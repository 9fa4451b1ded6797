<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns.QueryTestRunStartParameters" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSimpleSplittedMasterPage.master" Title="Start a new test run" %>
<%@ Register Src="~/UI/TestPlansAndRuns/PlannedTestCases/PlannedTestCaseVariantsSequenceControl.ascx" TagPrefix="uc" TagName="PlannedTestCaseVariantsSequenceControl" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<h2><asp:Localize ID="Localize1" runat="server" Text="Start a new test run" /></h2>
<table>
<tr><td><asp:Localize ID="Localize2" runat="server" Text="Test plan" /></td>
<td><dx:ASPxComboBox ID="testPlanComboBox" runat="server" TextField="Name" ValueField="ID" AutoPostBack="true" OnSelectedIndexChanged="testPlanComboBox_SelectedIndexChanged" /></td></tr>
<tr><td><asp:Localize ID="Localize3" runat="server" Text="Title" /></td><td><dx:ASPxTextBox ID="titleTextBox" runat="server" Width="300px" /></td></tr>
<tr id="EnvPanel1" runat="server"><td><asp:Localize ID="Localize4" runat="server" Text="Environment" /></td></tr>
<tr id="EnvPanel2" runat="server"><td></td><td><dx:ASPxComboBox ID="environmentComboBox" runat="server" /></td></tr>
</table>
<asp:Panel ID="VariantsPanel" runat="server">
<p><asp:Localize ID="Localize5" runat="server" Text="Variants to test, in this order" /></p>
<uc:PlannedTestCaseVariantsSequenceControl ID="variantSequenceControl" runat="server" />
</asp:Panel>
<p><dx:ASPxButton ID="startButton" runat="server" Text="Start" OnClick="startButton_Click" />
<dx:ASPxButton ID="cancelButton" runat="server" Text="Cancel" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { window.location.href = '../testruns'; }" /></p>
</asp:Content>
