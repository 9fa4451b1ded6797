<%@ WebHandler Language="C#" Class="SybeNix.WebMain.UI.Reporting.GetReportInlineImage" %>
