<%@ WebHandler Language="C#" Class="SybeNix.WebMain.UI.MainWindow.Start.DashboardFilter.DashboardFilterExport" %>
