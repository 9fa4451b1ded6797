<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Bugtracker.SingleBugTrackerItemControl" %>
<dx:ASPxCheckBox ID="AddToBugTrackerCheckBox" runat="server" />
<dx:ASPxTextBox ID="bugTrackerIDTextBox" runat="server" />
<dx:ASPxButton ID="goToBugTicketButton" runat="server" />
<dx:ASPxButton ID="openBugTargetPopUpMenuButton" runat="server" />
<dx:ASPxPopupMenu ID="BugTargetPopUpMenu" runat="server" />
