<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.TestCaseEditReviewControl" %>
<p>Review state <dx:ASPxComboBox ID="ReviewStateControl" runat="server" /></p>
<p>Most recent comment:</p>
<div><asp:Literal ID="ReviewCommentLiteral" runat="server" /></div>
