<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestPlansAndRuns.TestRuns.CurrentTestRuns" MasterPageFile="~/UI/Helper/MasterPages/AuthenticatedSimpleSplittedMasterPage.master" %>
<asp:Content ContentPlaceHolderID="MCPH" runat="server">
<asp:Localize ID="Localize1" runat="server" Text="" />
<asp:HyperLink ID="HyperLink1" runat="server" />
<sn:PersistentStateGridView ID="TestRunsGridView" runat="server" OnHtmlRowPrepared="TestRunsGridView_HtmlRowPrepared" />
<dx:ASPxCallback ID="CurrentTestRunsCallback" runat="server" OnCallback="CurrentTestRunsCallback_Callback" />
</asp:Content>
