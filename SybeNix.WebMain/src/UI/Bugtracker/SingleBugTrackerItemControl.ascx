<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Bugtracker.SingleBugTrackerItemControl" %>
<div class="single-bug">
  <dx:ASPxCheckBox ID="AddToBugTrackerCheckBox" runat="server" ClientInstanceName="AddToBugTrackerCheckBox" Text="Automatically add to bug tracker" />
  <asp:Localize ID="Localize1" runat="server" Text="Issue:" />
  <dx:ASPxTextBox ID="bugTrackerIDTextBox" runat="server" ClientInstanceName="BugTrackerIDTextBox" ReadOnly="true" NullText="none" Width="80px" />
  <dx:ASPxButton ID="goToBugTicketButton" runat="server" Text="Open bug" AutoPostBack="false" ClientSideEvents-Click="function (s, e) { performTests.openBugTracker('issue'); }" />
  <dx:ASPxButton ID="openBugTargetPopUpMenuButton" runat="server" Text="Bug tracker ▾" AutoPostBack="false" />
  <dx:ASPxPopupMenu ID="BugTargetPopUpMenu" runat="server" PopupElementID="openBugTargetPopUpMenuButton" ClientSideEvents-ItemClick="function (s, e) { performTests.openBugTracker(e.item.name); }">
    <Items>
      <dx:MenuItem Name="tracker" Text="Open the bug tracker" />
      <dx:MenuItem Name="project" Text="Open the project in the bug tracker" />
    </Items>
  </dx:ASPxPopupMenu>
</div>
