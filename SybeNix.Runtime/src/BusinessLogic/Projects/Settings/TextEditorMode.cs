/*
 * Chooses how text is edited, Rich or Markdown, and gives hidden alias names that each map onto
 * one of those two values.
 */
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.Settings
{
    /// <summary>
    /// Starts at 1, so a default 0 is neither Rich nor Markdown.
    /// </summary>
    public enum TextEditorMode
    {
        [LocalizableDescription("SR_TextEditorMode_Rich", typeof(Resources))]
        Rich = 1,

        [LocalizableDescription("SR_TextEditorMode_Markdown", typeof(Resources))]
        Markdown = 2,

        /// <summary>
        /// These hidden names add no values of their own, so parsing any of them yields Rich or
        /// Markdown, and settings lists show only the two described members.
        /// </summary>
        [Browsable(false)] Html = Rich,
        [Browsable(false)] HTMLFirst = Rich,
        [Browsable(false)] OlderHtmlEditor = Rich,
        [Browsable(false)] Wiki = Markdown,
        [Browsable(false)] RadEditor = Markdown
    }
}
