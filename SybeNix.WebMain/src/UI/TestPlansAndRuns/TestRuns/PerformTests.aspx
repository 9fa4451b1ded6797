<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns.PerformTests" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedCleanMasterPage.master" Title="Perform tests" %>
<%@ Register Src="~/UI/TestPlansAndRuns/TestRuns/ConfirmFinishTestRun.ascx" TagPrefix="uc" TagName="ConfirmFinishTestRun" %>
<%@ Register Src="~/UI/TestUnitsAndCases/TestCases/DisplayTestCaseControl.ascx" TagPrefix="uc" TagName="DisplayTestCaseControl" %>
<%@ Register Src="~/UI/Bugtracker/EditBugTrackerItemControl.ascx" TagPrefix="uc" TagName="EditBugTrackerItemControl" %>
<%@ Register Src="~/UI/Bugtracker/MultiBugTrackerItemControl.ascx" TagPrefix="uc" TagName="MultiBugTrackerItemControl" %>
<%@ Register Src="~/UI/Attributes/PromotedAttributesControl.ascx" TagPrefix="uc" TagName="PromotedAttributesControl" %>
<%@ Register Src="~/UI/Bugtracker/SingleBugTrackerItemControl.ascx" TagPrefix="uc" TagName="SingleBugTrackerItemControl" %>
<%@ Register Src="~/UI/TestPlansAndRuns/PlannedTestCases/TestResultAttachmentsControl.ascx" TagPrefix="uc" TagName="TestResultAttachmentsControl" %>
<%@ Register Src="~/UI/TestPlansAndRuns/PlannedTestCases/TestResultHtmlEditControl.ascx" TagPrefix="uc" TagName="TestResultHtmlEditControl" %>
<asp:Content ContentPlaceHolderID="HeadContent" runat="server"><link id="LocalCss01" runat="server" rel="stylesheet" type="text/css" /></asp:Content>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
    <dx:ASPxLoadingPanel ID="MainLoadingPanel" runat="server" ClientInstanceName="MainLoadingPanel" />
    <dx:ASPxPopupControl ID="LockedItemPopup" runat="server" HeaderText="Locked" Modal="true">
        <dx:PopupControlContentControl runat="server"><dx:ASPxLabel ID="LockedItemErrorMessageLabel" runat="server" /></dx:PopupControlContentControl>
    </dx:ASPxPopupControl>
    <dx:ASPxCallback ID="AsyncServerCallback" runat="server" ClientInstanceName="AsyncServerCallback" OnCallback="OnAsyncServerCallback"
        ClientSideEvents-CallbackComplete="function (s, e) { performTests.received(e.result); }" />
    <uc:ConfirmFinishTestRun ID="ConfirmFinishTestRun" runat="server" />
    <uc:EditBugTrackerItemControl ID="EditBugTrackerItem" runat="server" OnNeedPlannedTestCaseResultItem="OnEditBugTrackerItemNeedPlannedTestCaseResultItem"
        DialogClosed="function (s, e) { performTests.bugDialogClosed(); }" />
    <dx:ASPxSplitter ID="ContentSplitter" runat="server" Orientation="Horizontal">
        <dx:SplitterPane runat="server" Name="ResultSplitterPane" Size="50%">
            <dx:SplitterContentControl runat="server">
                <div class="perform-header"><asp:Label ID="TestUnitLabel" runat="server" CssClass="perform-unit" /> &rsaquo; <dx:ASPxLabel ID="TestCasePathLabel" runat="server" EncodeHtml="false" ClientInstanceName="TestCasePathLabel" /></div>
                <dx:ASPxPanel ID="MainLeftContent" runat="server">
                    <p><asp:Localize ID="Localize1" runat="server" Text="Result:" /> <dx:ASPxComboBox ID="TestResultComboBox" runat="server" ClientInstanceName="TestResultComboBox" Width="250px"
                        ClientSideEvents-ValueChanged="function (s, e) { performTests.send(performTests.commands.Update); }" /></p>
                    <uc:PromotedAttributesControl ID="AttributesControl" runat="server" />
                    <dx:ASPxPageControl ID="TabControl" runat="server">
                        <dx:TabPage runat="server" Name="Notes" Text="Notes">
                            <dx:ContentControl ID="ContentControl1" runat="server"><uc:TestResultHtmlEditControl ID="HtmlEditControl" runat="server" ClientInstanceName="ResultNotesEditor" /></dx:ContentControl>
                        </dx:TabPage>
                        <dx:TabPage runat="server" Name="Attachments" Text="Attachments">
                            <dx:ContentControl ID="ContentControl2" runat="server"><uc:TestResultAttachmentsControl ID="TestResultAttachments" runat="server" OnNeedPlannedTestCaseResultItem="OnTestResultAttachmentsNeedPlannedTestCaseResultItem" /></dx:ContentControl>
                        </dx:TabPage>
                        <dx:TabPage runat="server" Name="Bugs" Text="Bugs">
                            <dx:ContentControl ID="ContentControl3" runat="server"><uc:MultiBugTrackerItemControl ID="MultiBugTrackerItems" runat="server" OnNeedPlannedTestCaseResultItem="OnMultiBugTrackerItemsNeedPlannedTestCaseResultItem" /></dx:ContentControl>
                        </dx:TabPage>
                    </dx:ASPxPageControl>
                    <uc:SingleBugTrackerItemControl ID="SingleBugTicketControl" runat="server" />
                </dx:ASPxPanel>
            </dx:SplitterContentControl>
        </dx:SplitterPane>
        <dx:SplitterPane runat="server" Name="TestCaseSplitterPane">
            <dx:SplitterContentControl runat="server">
                <dx:ASPxCallbackPanel ID="DisplayTestCaseCallbackPanel" runat="server" ClientInstanceName="DisplayTestCaseCallbackPanel" OnCallback="OnDisplayTestCaseCallback">
                    <dx:PanelContent runat="server"><uc:DisplayTestCaseControl ID="DisplayTestCase" runat="server" /></dx:PanelContent>
                </dx:ASPxCallbackPanel>
            </dx:SplitterContentControl>
        </dx:SplitterPane>
    </dx:ASPxSplitter>
</asp:Content>
<asp:Content ContentPlaceHolderID="FooterContentPlaceHolder" runat="server">
    <div class="perform-footer">
        <dx:ASPxButton ID="PreviousButton" runat="server" Text="&lsaquo; Previous" AutoPostBack="false" ClientInstanceName="PreviousButton" ClientSideEvents-Click="function (s, e) { performTests.send(performTests.commands.Previous); }" />
        <dx:ASPxButton ID="NextButton" runat="server" Text="Next &rsaquo;" AutoPostBack="false" ClientInstanceName="NextButton" ClientSideEvents-Click="function (s, e) { performTests.send(performTests.commands.Next); }" />
        <dx:ASPxComboBox ID="DirectJumpComboBox" runat="server" ClientInstanceName="DirectJumpComboBox" Width="400px" ClientSideEvents-ValueChanged="function (s, e) { performTests.send(performTests.commands.Direct); }" />
        <dx:ASPxButton ID="CloseButton" runat="server" Text="Save and close" AutoPostBack="false" ClientInstanceName="CloseButton" ClientSideEvents-Click="function (s, e) { performTests.send(performTests.commands.Close); }" />
    </div>
</asp:Content>
