/*
 * Holds the options for a rich edit control: toolbar, font change, spell checking with its
 * culture, HTML cleanup (on by default) and an optional external information provider.
 */
using System.Globalization;

namespace FenviTec.Runtime.Configuration
{
    public sealed class MyRichEditControlConfiguration
    {
        /// <summary>
        /// Image URIs built by MyUriProvider start with this prefix.
        /// </summary>
        public static string ImagesFolderPathPlaceHolder => "http://pseudo-image-folder-path";

        public bool WantToolbar { get; set; }

        public bool AllowFontChange { get; set; }

        public IExternalInformationProvider? ExternalInformationProvider { get; set; }

        public bool WantSpellChecking { get; set; }

        public CultureInfo SpellCheckingCulture { get; set; }

        public bool AllowHtmlCleanup { get; set; } = true;
    }
}
