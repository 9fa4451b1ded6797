<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestUnits.TestUnitEditPopupContainerControl" %>
<dx:ASPxPopupControl ID="TestUnitEditPopup" runat="server" ClientInstanceName="TestUnitEditPopup" HeaderText="Test unit" Modal="true">
</dx:ASPxPopupControl>
<script type="text/javascript">var testUnitEditPopupUrl = '<%= ResolveUrl("~/UI/TestUnitsAndCases/TestUnits/TestUnitEditPopupForm.aspx") %>';</script>
