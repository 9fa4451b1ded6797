/*
 * Holds HTML text with a key, a sender hash code and extra response headers.
 */
using System.Collections.Generic;

namespace SybeNix.Main.HttpWebServer
{
    internal class TextInfo
    {
        public int SenderHashCode { get; set; }
        public string Key { get; set; }
        public string Html { get; set; }
        public Dictionary<string, string> AdditionalHeaders { get; set; }
    }
}
