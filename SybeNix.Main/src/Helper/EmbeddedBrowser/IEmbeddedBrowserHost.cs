using System;
using System.IO;
using System.Windows.Forms;

namespace SybeNix.Main.Helper.EmbeddedBrowser
{
    /// <summary>
    /// A specific wrapper for embeded browser control, be it web browser or web view 2
    /// </summary>
    public interface IEmbeddedBrowserHost
    {
        /// <summary>
        /// The browser host control which contains (is equal to) the embedded browser control.
        /// Needed to add it to a surrounding panel
        /// </summary>
        Control BrowserHostControl { get; }

        /// <summary>
        /// Enable or disable build in browser shortcuts (ctrl+f, etc)
        /// </summary>
        bool WebBrowserShortcutsEnabled { get; set; }

        /// <summary>
        /// Get the current browser status text
        /// </summary>
        string StatusText { get; }

        /// <summary>
        /// Notify when the status test changes
        /// </summary>
        event EventHandler StatusTextChanged;

        /// <summary>
        /// Safely navigate to a blank page.
        /// </summary>
        void SafeNavigateToBlankPage();

        /// <summary>
        /// Safely navigate to a local html file, that is a file name.
        /// </summary>
        void SafeNavigateToFile(FileInfo filePath);

        /// <summary>
        /// Safely navigate to an url, that may look like http something, something like file, etc
        /// </summary>
        void SafeNavigateToUrl(Uri url);
    }
}
