<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.TestCaseEditTestCaseControl" %>
<p><asp:Label ID="VisualPathControl" runat="server" /></p>
<p>Title <dx:ASPxTextBox ID="TitleControl" runat="server" Width="400px" /></p>
