namespace SybeNix.WebMain.UI.Attachments
{
    using System;
    using System.IO;

    using SybeNix.WebMain.Code.AppHost;
    using SybeNix.WebMain.Code.Base;

    /// <summary>
    /// Ein inline Bild für den Editor.
    /// </summary>
    /// <see cref="http://www.devexpress.com/Support/Center/Example/Details/T497490/aspxhtmleditor-add-inline-images-with-drag-n-drop-support"/>
    /// <seealso cref="System.Web.IHttpHandler" />
    public class GetInlineImage : AuthenticatedHttpHandlerBase
    {
        /// <summary>
        /// Enables processing of HTTP Web requests by a custom HttpHandler that implements the <see cref="T:System.Web.IHttpHandler" /> interface.
        /// </summary>
        public override void ProcessRequest()
        {
            base.ProcessRequest();

            Uri uri = new Uri(this.Request["path"]);

            this.Response.ContentType = "image/jpeg";

            string folderPath = WebFormsHost.Current.CurrentProject.HtmlEditorInlineImagesBaseFolderPath.FullName;
            if (File.Exists(uri.LocalPath) && Path.GetFullPath(uri.LocalPath).StartsWith(
                folderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                this.Response.WriteFile(uri.LocalPath);
            }

            this.Response.End();
        }
    }
}
