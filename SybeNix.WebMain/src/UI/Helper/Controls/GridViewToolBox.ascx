<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Helper.Controls.GridViewToolBox" %>
<p class="grid-toolbox">
  <asp:HyperLink ID="ShowHideToolboxControl" runat="server" NavigateUrl="javascript:void(0)" Text="Show columns" />
  <asp:LinkButton ID="ResetLayoutControl" runat="server" OnClick="ResetLayoutControl_Click" Text="Reset layout" />
</p>
