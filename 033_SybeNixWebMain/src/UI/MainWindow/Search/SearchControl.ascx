<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Search.SearchControl" %>
<asp:Panel ID="SearchPanel" runat="server" />
<dx:ASPxTextBox ID="SearchTextControl" runat="server" />
<dx:ASPxButton ID="CmdSearch" runat="server" OnClick="CmdSearch_Click" />
<dx:ASPxGridView ID="SearchResultControl" runat="server" OnCustomCallback="SearchResultControl_CustomCallback" OnFocusedRowChanged="SearchResultControl_FocusedRowChanged" />
