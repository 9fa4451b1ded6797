<%@ WebHandler Language="C#" Class="SybeNix.WebMain.UI.Attachments.GetInlineImage" %>
