<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.DashboardFilterEditControl" %>
<%@ Register Src="~/UI/MainWindow/Start/DashboardFilter/FilterItemsControl.ascx" TagPrefix="uc" TagName="FilterItemsControl" %>
<dx:ASPxCallback ID="DashboardFilterCallback" runat="server" ClientInstanceName="DashboardFilterCallback" OnCallback="DashboardFilterCallback_Callback"
  ClientSideEvents-CallbackComplete="function (s, e) { dashboardFilterEdit.received(e.result); }" />
<dx:ASPxLoadingPanel ID="MainLoadingPanel" runat="server" ClientInstanceName="FilterLoadingPanel" />
<script type="text/javascript">var dashboardFilterExportUrl = '<%= ResolveUrl("~/UI/MainWindow/Start/DashboardFilter/DashboardFilterExport.ashx") %>';</script>
<dx:ASPxSplitter ID="sFilterEdit" runat="server" Orientation="Horizontal">
  <dx:SplitterPane runat="server" Size="35%">
    <dx:SplitterContentControl runat="server">
      <p>Your filters of this element:</p>
      <dx:ASPxListBox ID="lbFilters" runat="server" ClientInstanceName="FilterListBox" TextField="DisplayName" ValueField="ID" Width="100%"
        OnCallback="lbFiltersCallback" ClientSideEvents-SelectedIndexChanged="function (s, e) { dashboardFilterEdit.load(); }" />
      <p>
        <dx:ASPxButton ID="btnAddFilter" runat="server" Text="New filter" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { dashboardFilterEdit.send('add'); }" />
        <dx:ASPxButton ID="btnDeleteFilter" runat="server" Text="Delete" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { dashboardFilterEdit.remove(); }" />
        <dx:ASPxButton ID="btnMoreOptions" runat="server" Text="More &hellip;" AutoPostBack="false" />
      </p>
      <dx:ASPxPopupMenu ID="pmFilterMoreOptions" runat="server" PopupElementID="btnMoreOptions" ClientSideEvents-ItemClick="function (s, e) { dashboardFilterEdit.more(e.item.name); }">
        <Items><dx:MenuItem Name="link" Text="Link to the filtered dashboard" /><dx:MenuItem Name="export" Text="Export as XML" /></Items>
      </dx:ASPxPopupMenu>
      <dx:ASPxPopupControl ID="pcFilterUrl" runat="server" ClientInstanceName="FilterUrlPopup" HeaderText="Link to the filtered dashboard">
        <dx:PopupControlContentControl ID="PopupControlContentControl2" runat="server">
          <dx:ASPxTextBox ID="ASPxTextBox1" runat="server" ClientInstanceName="FilterUrlTextBox" ReadOnly="true" Width="100%" />
        </dx:PopupControlContentControl>
      </dx:ASPxPopupControl>
    </dx:SplitterContentControl>
  </dx:SplitterPane>
  <dx:SplitterPane runat="server">
    <dx:SplitterContentControl runat="server">
      <dx:ASPxPageControl ID="FilterEditTab" runat="server">
        <dx:TabPage runat="server" Name="Filter" Text="Filter">
          <dx:ContentControl ID="ContentControl1" runat="server">
            <p><asp:Localize ID="Localize1" runat="server" Text="Element:" /> <dx:ASPxTextBox ID="tbTreePath" runat="server" ClientInstanceName="FilterTreePathTextBox" ReadOnly="true" Width="100%" /></p>
            <p><asp:Localize ID="Localize2" runat="server" Text="Name:" /> <dx:ASPxTextBox ID="tbFilterName" runat="server" ClientInstanceName="FilterNameTextBox" Width="100%"
              ClientSideEvents-ValueChanged="function (s, e) { dashboardFilterEdit.store(); }" /></p>
            <p><asp:Localize ID="Localize3" runat="server" Text="Test results shown:" /></p>
            <uc:FilterItemsControl ID="fiTestResults" runat="server" Name="TestResult" />
            <asp:Repeater ID="AttributesDataList" runat="server"><ItemTemplate><p><%# HttpUtility.HtmlEncode(Eval("SchemaName")) %>:</p><uc:FilterItemsControl runat="server" Name='<%# Eval("SchemaName") %>' SelectAllOption="true" DataSource='<%# Eval("Attributes") %>' /></ItemTemplate></asp:Repeater>
          </dx:ContentControl>
        </dx:TabPage>
        <dx:TabPage runat="server" Name="Permissions" Text="Permissions">
          <dx:ContentControl ID="ContentControl2" runat="server">
            <p><asp:Localize ID="Localize4" runat="server" Text="User groups that may use the filter:" /></p>
            <dx:ASPxListBox ID="lbFilterPermissions" runat="server" ClientInstanceName="FilterPermissionsListBox" TextField="UserGroupName" ValueField="ID" Width="100%"
              OnCallback="lbFilterRightsCallback" />
            <dx:ASPxButton ID="cmdDeletePermissions" runat="server" Text="Remove" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { dashboardFilterEdit.permissions('delete'); }" />
            <p><asp:Localize ID="Localize5" runat="server" Text="Add a user group:" /></p>
            <dx:ASPxComboBox ID="cbUserGroups" runat="server" ClientInstanceName="FilterUserGroupComboBox" TextField="Name" ValueField="ID" />
            <dx:ASPxCheckBox ID="cbReadPermission" runat="server" ClientInstanceName="FilterReadCheckBox" Text="Read" Checked="true" />
            <dx:ASPxCheckBox ID="cbFullPermission" runat="server" ClientInstanceName="FilterFullCheckBox" Text="Edit" />
            <dx:ASPxButton ID="cmdAddPermission" runat="server" Text="Add" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { dashboardFilterEdit.permissions('add'); }" />
          </dx:ContentControl>
        </dx:TabPage>
      </dx:ASPxPageControl>
    </dx:SplitterContentControl>
  </dx:SplitterPane>
</dx:ASPxSplitter>
