<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.TestCaseEditTestCaseControl" %>
<dx:ASPxTextBox ID="TitleControl" runat="server" />
<asp:Label ID="VisualPathControl" runat="server" />
