<%@ Page Language="C#" AutoEventWireup="true" Inherits="SybeNix.WebMain.UI.Reporting.ShowReport" %>
