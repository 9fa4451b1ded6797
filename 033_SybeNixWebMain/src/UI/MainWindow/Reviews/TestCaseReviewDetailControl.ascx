<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Reviews.TestCaseReviewDetailControl" %>
<dx:ASPxMemo ID="TestCaseEditReviewCommentControl" runat="server" />
<dx:ASPxComboBox ID="TestCaseEditReviewStatusControl" runat="server" />
<dx:ASPxButton ID="CmdSave" runat="server" />
<dx:ASPxCallback ID="TestCaseEditReviewCallback" runat="server" OnCallback="TestCaseEditReviewCallback_Callback" />
