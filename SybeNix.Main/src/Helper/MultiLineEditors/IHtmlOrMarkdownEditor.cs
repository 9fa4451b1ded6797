using SybeNix.Runtime.Code.BusinessLogic.Projects.HtmlEditorTextModules;

namespace SybeNix.Main.Helper.MultiLineEditors
{
    /// <summary>
    /// Common contract for editors that hold HTML or Markdown text, with image files stored outside
    /// the text.
    /// </summary>
    public interface IHtmlOrMarkdownEditor
    {
        /// <summary>
        /// A null category means no text module category is used.
        /// </summary>
        void Initialize(TextModuleCategory? category);

        /// <summary>
        /// Set (html) text for this editor
        /// </summary>
        /// <param name="text">html text to set</param>
        /// <param name="externalImagesFolderPath">Optional folder to save external resources (images)</param>
        /// <param name="externalImagesFolderUrl"></param>
        /// <param name="useImagesFolderPathPlaceHolder">True if external images are located in a place placeholder directory (zeta.appbase://)</param>
        /// <param name="canDeleteOldImages">True if old images may be deleted when saving modified text</param>
        void SetRawText(string text, string externalImagesFolderPath, string externalImagesFolderUrl, ImagesFolderPathPlaceHolderUsage useImagesFolderPathPlaceHolder, OldImagesDeletion canDeleteOldImages);

        /// <summary>
        /// Get (html) text for this editor
        /// </summary>
        /// <param name="externalImagesFolderPath">Folder to save external resources (images)</param>
        /// <param name="useImagesFolderPathPlaceHolder">True if external images are located in the place placeholder directory (zeta.appbase://)</param>
        /// <param name="canDeleteOldImages">True if old images may be deleted when saving modified text</param>
        /// <returns></returns>
        string GetRawText(string externalImagesFolderPath, ImagesFolderPathPlaceHolderUsage useImagesFolderPathPlaceHolder, OldImagesDeletion canDeleteOldImages);


        /// <summary>
        /// Manually set focus in this control, if focus mechanism doesn't or couldn't work automatically
        /// </summary>
        void ManuallySetFocus();
    }

    /// <summary>
    /// Whether image paths are written with the application base placeholder instead of a real
    /// folder.
    /// </summary>
    public enum ImagesFolderPathPlaceHolderUsage
    {
        Use,
        DontUse
    }

    /// <summary>
    /// Whether saving changed text may remove images that are no longer referenced.
    /// </summary>
    public enum OldImagesDeletion
    {
        CanDelete,
        CannotDelete,
        None = CannotDelete
    }
}
