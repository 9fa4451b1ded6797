<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.TestPlansAndRuns.TreeControl" %>
<dx:ASPxTreeList ID="TreeList" runat="server" />
<dx:ASPxPopupMenu ID="PopupMenu" runat="server" />
