<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.TestCaseDetails" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSimpleSplittedMasterPage.master" %>
<%@ Register Src="~/UI/TestUnitsAndCases/TestCases/DisplayTestCaseControl.ascx" TagPrefix="uc" TagName="DisplayTestCaseControl" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<uc:DisplayTestCaseControl ID="DisplayTestCaseControl" runat="server" />
</asp:Content>
