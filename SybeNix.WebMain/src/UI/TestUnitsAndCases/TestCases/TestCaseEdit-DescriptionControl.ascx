<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.TestUnitsAndCases.TestCases.TestCaseEditDescriptionControl" %>
<dx:ASPxHtmlEditor ID="DescriptionControl" runat="server" Width="100%" Height="300px" />
