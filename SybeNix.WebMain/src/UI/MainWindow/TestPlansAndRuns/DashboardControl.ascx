<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns.DashboardControl" %>
<table class="dashboard-summary">
  <tr id="DashboardMenuCell" runat="server"><td colspan="2"><dx:ASPxButton ID="ASPxPopupMenuClientLinkControl" runat="server" Text="Reports" AutoPostBack="false" /><dx:ASPxPopupMenu ID="ASPxPopupMenu1" runat="server" PopupElementID="ASPxPopupMenuClientLinkControl" /></td></tr>
  <tr id="PackageNamePanel" runat="server"><td><asp:Literal ID="NodeTypeName" runat="server" />:</td><td><asp:Literal ID="TestObjectNameLabel" runat="server" /></td></tr>
  <tr id="TestPlansSummaryPanel" runat="server"><td><asp:Localize ID="Localize2" runat="server" Text="Test plans:" /></td><td><asp:Literal ID="TestPlansSummaryLabel" runat="server" /></td></tr>
  <tr id="TestPackagesSummaryPanel" runat="server"><td><asp:Localize ID="Localize3" runat="server" Text="Packages:" /></td><td><asp:Literal ID="TestPackagesSummaryLabel" runat="server" /></td></tr>
  <tr id="TestRunsSummaryPanel" runat="server"><td><asp:Localize ID="Localize4" runat="server" Text="Test runs:" /></td><td><asp:Literal ID="TestRunsSummaryLabel" runat="server" /></td></tr>
  <tr id="SpacerPanel" runat="server"><td colspan="2">&nbsp;</td></tr>
  <tr id="ModifiedPanel" runat="server"><td><asp:Localize ID="Localize5" runat="server" Text="Modified:" /></td><td><asp:Literal ID="ModifiedLabel" runat="server" /></td></tr>
  <tr id="CreatedPanel" runat="server"><td><asp:Localize ID="Localize6" runat="server" Text="Created:" /></td><td><asp:Literal ID="CreatedLabel" runat="server" /></td></tr>
</table>
<dx:WebChartControl ID="DashboardTestResultsChartControl" runat="server" />
<table class="dashboard-legend">
  <tr><th><asp:Localize ID="Localize8" runat="server" Text="Result" /></th><th><asp:Localize ID="Localize9" runat="server" Text="Test cases" /></th><th><asp:Localize ID="Localize10" runat="server" Text="Share" /></th></tr>
  <asp:Repeater ID="DashboardChartLegendRepeater" runat="server"><ItemTemplate><tr><td><span style='display:inline-block;width:10px;height:10px;background-color:<%# System.Drawing.ColorTranslator.ToHtml((System.Drawing.Color)Eval("Color")) %>'></span> <%# HttpUtility.HtmlEncode(Eval("TestResultName")) %></td><td><%# Eval("Count") %></td><td><%# Eval("Percent") %></td></tr></ItemTemplate></asp:Repeater>
  <tr id="ChartLegendSummary" runat="server"><td><asp:Localize ID="Localize11" runat="server" Text="Total" /></td><td><asp:Literal ID="ChartLegendSummaryTotalSummaryCountItemsControl" runat="server" /></td><td><asp:Literal ID="ChartLegendSummaryTotalSummaryPercentControl" runat="server" /></td></tr>
</table>
