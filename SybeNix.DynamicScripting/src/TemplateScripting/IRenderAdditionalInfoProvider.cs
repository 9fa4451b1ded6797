using System.IO;
using SybeNix.Runtime.Code.BusinessLogic.Base;

namespace SybeNix.DynamicScripting.Code.TemplateScripting
{
    /// <summary>
    /// Gives template rendering the language for GetText() and the folder that holds resources.
    /// </summary>
    public interface IRenderAdditionalInfoProvider
    {
        /// <summary>
        /// Should return the two-letter language code of the language to use with
        /// GetText().
        /// </summary>
        string GetLanguageCode2();

        /// <summary>
        /// Folder where resources used during rendering are looked up.
        /// </summary>
        DirectoryInfo ResourcesFolderPath { get; }
    }
}
