/*
 * A named HTML snippet, as returned by GetTextModules.
 */
namespace FenviTec.Runtime.Configuration
{
    public sealed class TextModuleInfo
    {
        public string Name { get; set; }
        public string Html { get; set; }
    }
}
