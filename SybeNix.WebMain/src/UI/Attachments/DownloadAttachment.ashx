<%@ WebHandler Language="C#" Class="SybeNix.WebMain.UI.Attachments.DownloadAttachment" %>
