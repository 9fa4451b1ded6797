<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Helper.Controls.GridViewToolBox" %>
<asp:HyperLink ID="ShowHideToolboxControl" runat="server" />
<asp:LinkButton ID="ResetLayoutControl" runat="server" OnClick="ResetLayoutControl_Click" />
