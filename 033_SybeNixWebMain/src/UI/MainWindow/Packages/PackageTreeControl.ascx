<%@ Control Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.MainWindow.Packages.PackageTreeControl" %>
<dx:ASPxTreeList ID="PackageTreeList" runat="server" />
