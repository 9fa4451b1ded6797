<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestUnits.TestUnitEditPopupContainerControl" %>
<dx:ASPxPopupControl ID="TestUnitEditPopup" runat="server">
</dx:ASPxPopupControl>
