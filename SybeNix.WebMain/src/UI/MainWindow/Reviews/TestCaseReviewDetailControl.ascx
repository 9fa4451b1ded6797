<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Reviews.TestCaseReviewDetailControl" %>
<h4>Review</h4>
<p><dx:ASPxMemo ID="TestCaseEditReviewCommentControl" runat="server" ClientInstanceName="ReviewComment" Rows="4" Width="400px" /></p>
<p>State <dx:ASPxComboBox ID="TestCaseEditReviewStatusControl" runat="server" ClientInstanceName="ReviewStatus" />
<dx:ASPxButton ID="CmdSave" runat="server" Text="Save review" AutoPostBack="false" ClientInstanceName="ReviewSave" ClientSideEvents-Click="function (s, e) { reviews.save(); }" /></p>
<dx:ASPxCallback ID="TestCaseEditReviewCallback" runat="server" ClientInstanceName="ReviewCallback" OnCallback="TestCaseEditReviewCallback_Callback"
    ClientSideEvents-CallbackComplete="function (s, e) { window.location.reload(); }" />
