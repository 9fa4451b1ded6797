/*
 * Copies the inline image files that one object's HTML refers to from that object's inline images
 * folder into another object's folder. Each file keeps its name. Nothing is copied unless the HTML
 * contains the images folder placeholder.
 */
namespace SybeNix.Runtime.Code.BusinessObjects.Attachments
{
    using System;
    using Base;
    using Ralvenor.VoyagerLibrary.Common.IO;
    using ZetaHtmlEditControl.Code.Html;

    internal sealed class InlineImageCopyController
    {
        #region STATIC METHODS

        /// <summary>
        /// Copies the html inline images of the source object to the destination.
        /// </summary>
        /// <param name="sourceObject">The source object.</param>
        /// <param name="destinationObject">The destination object.</param>
        /// <param name="html">The HTML.</param>
        public static void CopyInlineImages(DBObjectBase sourceObject, DBObjectBase destinationObject, string html)
        {
            if (sourceObject == null)
                throw new ArgumentNullException("sourceObject");
            if (destinationObject == null)
                throw new ArgumentNullException("destinationObject");
            // Empty HTML, or HTML without the placeholder, has no inline images, so no files are
            // touched.
            if (!String.IsNullOrEmpty(html) && html.Contains(HtmlImageHelper.ImagesFolderPathPlaceHolder))
            {
                string[] imageFileNames = HtmlConversionHelper.GetContainedImageFileNames(html);

                foreach (string oldImageFileName in imageFileNames)
                {

                    string oldImagePath = PathHelper.Combine(sourceObject.HtmlEditorInlineImagesFolderPath.FullName, oldImageFileName);
                    // Only the folder differs between the source and destination paths.
                    string newImagePath = PathHelper.Combine(destinationObject.HtmlEditorInlineImagesFolderPath.FullName, oldImageFileName);

                    SafeFileOperations.SafeCopyFile(oldImagePath, newImagePath, true);
                }
            }
        }

        #endregion
    }
}
