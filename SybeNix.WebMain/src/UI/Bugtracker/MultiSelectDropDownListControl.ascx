<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Bugtracker.BugtrackerMultiSelectDropDownListControl" %>
<dx:ASPxDropDownEdit ID="MultiSelectDropDown" runat="server" />
