<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.PlannedTestCases.TestResultHtmlEditControl" %>
<dx:ASPxMemo ID="TextMarkdownTextBox" runat="server" Rows="10" Width="100%" />
<dx:ASPxHtmlEditor ID="TextHtmlTextBox" runat="server" Width="100%" />
