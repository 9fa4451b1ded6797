<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Reviews.TestCasesToReviewListControl" %>
<dx:ASPxGridView ID="TestCasesToReviewGridViewControl" runat="server" />
<asp:ObjectDataSource ID="TestCasesToReviewDataSource" runat="server" />
