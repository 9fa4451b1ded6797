<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DashboardControl" %>
<%@ Register Src="~/UI/MainWindow/Start/DashboardFilter/DashboardFilterControl.ascx" TagPrefix="uc" TagName="DashboardFilterControl" %>
<%@ Register Src="~/UI/MainWindow/Start/DashboardReportControl.ascx" TagPrefix="uc" TagName="DashboardReportControl" %>
<dx:ASPxPageControl ID="DashboardTabControl" runat="server">
  <dx:TabPage runat="server" Name="Overview" Text="Overview">
    <dx:ContentControl runat="server">
      <div class="dashboard-tools"><uc:DashboardReportControl ID="Report" runat="server" /> <uc:DashboardFilterControl ID="Filter" runat="server" OnNeedTreeNode="OnFilterNeedAttributeAwareItem" /></div>
      <table class="dashboard-summary">
        <tr id="PackageNamePanel" runat="server"><td><asp:Literal ID="NodeTypeName" runat="server" />:</td><td><asp:Literal ID="TestObjectNameLabel" runat="server" /></td></tr>
        <tr id="TestRunStatusPanel" runat="server"><td>Status:</td><td><asp:Literal ID="TestRunStatusLabel" runat="server" /></td></tr>
        <tr id="TestRunStartDatePanel" runat="server"><td>Started:</td><td><asp:Literal ID="TestRunStartDateLabel" runat="server" /></td></tr>
        <tr id="TestRunFinishDatePanel" runat="server"><td>Finished:</td><td><asp:Literal ID="TestRunFinishDateLabel" runat="server" /></td></tr>
        <tr id="SpacerPanelTestRunDates" runat="server"><td colspan="2">&nbsp;</td></tr>
        <tr id="TestPlansSummaryPanel" runat="server"><td><asp:Localize ID="Localize2" runat="server" Text="Test plans:" /></td><td><asp:Literal ID="TestPlansSummaryLabel" runat="server" /></td></tr>
        <tr id="TestPackagesSummaryPanel" runat="server"><td><asp:Localize ID="Localize3" runat="server" Text="Packages:" /></td><td><asp:Literal ID="TestPackagesSummaryLabel" runat="server" /></td></tr>
        <tr id="TestRunsSummaryPanel" runat="server"><td><asp:Localize ID="Localize4" runat="server" Text="Test runs:" /></td><td><asp:Literal ID="TestRunsSummaryLabel" runat="server" /></td></tr>
        <tr id="TestUnitsSummaryPanel" runat="server"><td>Test units:</td><td><asp:Literal ID="TestUnitsSummaryLabel" runat="server" /></td></tr>
        <tr id="TestCasesSummaryPanel" runat="server"><td>Test cases:</td><td><asp:Literal ID="TestCasesSummaryLabel" runat="server" /></td></tr>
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
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Results" Text="Test results">
    <dx:ContentControl runat="server">
      <%-- Filled through its own callback once it is on the page. --%>
      <sn:PersistentStateGridView ID="PlannedTestCaseVariantsGridView" runat="server" OnCustomCallback="OnPlannedTestCaseVariantsGridViewCallback"
        ClientSideEvents-Init="function (s, e) { s.PerformCallback(''); }">
        <Columns>
          <dx:GridViewDataTextColumn FieldName="Path" Caption="Path" />
          <dx:GridViewDataTextColumn FieldName="TestCase" Caption="Test case" />
          <dx:GridViewDataTextColumn FieldName="TestCaseID" Caption="Test case ID" />
          <dx:GridViewDataTextColumn FieldName="Variant" Caption="Variant" />
          <dx:GridViewDataTextColumn FieldName="TestCaseVariantID" Caption="Variant ID" />
          <dx:GridViewDataTextColumn FieldName="Result" Caption="Result" />
          <dx:GridViewDataTextColumn FieldName="Date" Caption="Date" />
          <dx:GridViewDataTextColumn FieldName="Environment" Caption="Environment" />
          <dx:GridViewDataTextColumn FieldName="Tester" Caption="Tester" />
          <dx:GridViewDataTextColumn FieldName="Duration" Caption="Duration" />
          <dx:GridViewDataTextColumn FieldName="Description" Caption="Notes" />
          <dx:GridViewDataTextColumn FieldName="TestCasePrerequisites" Caption="Prerequisites" Visible="false" />
          <dx:GridViewDataTextColumn FieldName="TestCaseTestSteps" Caption="Test steps" Visible="false" />
          <dx:GridViewDataTextColumn FieldName="TestCaseExpectedResults" Caption="Expected results" Visible="false" />
        </Columns>
      </sn:PersistentStateGridView>
    </dx:ContentControl>
  </dx:TabPage>
</dx:ASPxPageControl>
