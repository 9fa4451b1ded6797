<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.DashboardFilterEditControl" %>
<%@ Register Src="~/UI/MainWindow/Start/DashboardFilter/FilterItemsControl.ascx" TagPrefix="uc" TagName="FilterItemsControl" %>
<dx:ASPxSplitter ID="sFilterEdit" runat="server">
  <dx:ASPxListBox ID="lbFilters" runat="server" TextField="DisplayName" ValueField="ID" />
</dx:ASPxSplitter>
<dx:ASPxPageControl ID="FilterEditTab" runat="server">
  <dx:TabPage runat="server" Name="Tab1" Text="Tab 1">
    <dx:ContentControl ID="ContentControl1" runat="server">
      <asp:Localize ID="Localize1" runat="server" Text="" />
      <dx:ASPxTextBox ID="tbTreePath" runat="server" />
      <asp:Localize ID="Localize2" runat="server" Text="" />
      <dx:ASPxTextBox ID="tbFilterName" runat="server" />
      <asp:Localize ID="Localize3" runat="server" Text="" />
      <uc:FilterItemsControl ID="fiTestResults" runat="server" />
      <asp:Repeater ID="AttributesDataList" runat="server"><ItemTemplate><div><%# Container.DataItem %></div></ItemTemplate></asp:Repeater>
    </dx:ContentControl>
  </dx:TabPage>
  <dx:TabPage runat="server" Name="Tab2" Text="Tab 2">
    <dx:ContentControl ID="ContentControl2" runat="server">
      <asp:Localize ID="Localize4" runat="server" Text="" />
      <dx:ASPxListBox ID="lbFilterPermissions" runat="server" />
      <dx:ASPxButton ID="cmdDeletePermissions" runat="server" />
      <asp:Localize ID="Localize5" runat="server" Text="" />
      <dx:ASPxComboBox ID="cbUserGroups" runat="server" TextField="Name" ValueField="ID" />
      <dx:ASPxCheckBox ID="cbReadPermission" runat="server" />
      <dx:ASPxCheckBox ID="cbFullPermission" runat="server" />
      <dx:ASPxButton ID="cmdAddPermission" runat="server" />
      <dx:ASPxButton ID="btnAddFilter" runat="server" />
      <dx:ASPxButton ID="btnDeleteFilter" runat="server" />
      <dx:ASPxButton ID="btnMoreOptions" runat="server" />
      <dx:ASPxPopupMenu ID="pmFilterMoreOptions" runat="server" />
      <dx:ASPxPopupControl ID="pcFilterUrl" runat="server">
        <dx:PopupControlContentControl ID="PopupControlContentControl2" runat="server">
          <dx:ASPxTextBox ID="ASPxTextBox1" runat="server" />
          <dx:ASPxCallback ID="DashboardFilterCallback" runat="server" OnCallback="DashboardFilterCallback_Callback" />
          <dx:ASPxLoadingPanel ID="MainLoadingPanel" runat="server" />
        </dx:PopupControlContentControl>
      </dx:ASPxPopupControl>
    </dx:ContentControl>
  </dx:TabPage>
</dx:ASPxPageControl>
