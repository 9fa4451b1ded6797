<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Bugtracker.BugTrackerDynamicItemControl" %>
<table><tr><td id="NameColumn" runat="server"></td></tr></table>
<dx:ASPxLabel ID="NameControl" runat="server" />
<table><tr><td id="ValueColumn" runat="server"></td></tr></table>
<asp:PlaceHolder ID="ValuePlaceHolderControl" runat="server" />
