<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns.DashboardControl" %>
<dx:WebChartControl ID="DashboardTestResultsChartControl" runat="server" />
<table><tr id="PackageNamePanel" runat="server"><td></td></tr></table>
<asp:Literal ID="NodeTypeName" runat="server" />
<asp:Literal ID="TestObjectNameLabel" runat="server" />
<table><tr id="TestPlansSummaryPanel" runat="server"><td></td></tr></table>
<asp:Localize ID="Localize2" runat="server" Text="" />
<asp:Literal ID="TestPlansSummaryLabel" runat="server" />
<table><tr id="TestPackagesSummaryPanel" runat="server"><td></td></tr></table>
<asp:Localize ID="Localize3" runat="server" Text="" />
<asp:Literal ID="TestPackagesSummaryLabel" runat="server" />
<table><tr id="TestRunsSummaryPanel" runat="server"><td></td></tr></table>
<asp:Localize ID="Localize4" runat="server" Text="" />
<asp:Literal ID="TestRunsSummaryLabel" runat="server" />
<table><tr id="SpacerPanel" runat="server"><td></td></tr></table>
<table><tr id="ModifiedPanel" runat="server"><td></td></tr></table>
<asp:Localize ID="Localize5" runat="server" Text="" />
<asp:Literal ID="ModifiedLabel" runat="server" />
<table><tr id="CreatedPanel" runat="server"><td></td></tr></table>
<asp:Localize ID="Localize6" runat="server" Text="" />
<asp:Literal ID="CreatedLabel" runat="server" />
<asp:Localize ID="Localize8" runat="server" Text="" />
<asp:Localize ID="Localize9" runat="server" Text="" />
<asp:Localize ID="Localize10" runat="server" Text="" />
<asp:Repeater ID="DashboardChartLegendRepeater" runat="server"><ItemTemplate><div><span style='display:inline-block;width:10px;height:10px;background-color:<%# System.Drawing.ColorTranslator.ToHtml((System.Drawing.Color)Eval("Color")) %>'></span> <%# HttpUtility.HtmlEncode(Eval("TestResultName")) %>: <%# Eval("Count") %> (<%# Eval("Percent") %>)</div></ItemTemplate></asp:Repeater>
<table><tr id="ChartLegendSummary" runat="server"><td></td></tr></table>
<asp:Localize ID="Localize11" runat="server" Text="" />
<asp:Literal ID="ChartLegendSummaryTotalSummaryCountItemsControl" runat="server" />
<asp:Literal ID="ChartLegendSummaryTotalSummaryPercentControl" runat="server" />
<table><tr id="DashboardMenuCell" runat="server"><td></td></tr></table>
<dx:ASPxButton ID="ASPxPopupMenuClientLinkControl" runat="server" />
<dx:ASPxPopupMenu ID="ASPxPopupMenu1" runat="server" />
