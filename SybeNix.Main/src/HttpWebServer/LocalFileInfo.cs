/*
 * Holds a local file path with a key, a sender hash code and extra response headers.
 */
using System.Collections.Generic;

namespace SybeNix.Main.HttpWebServer
{
    internal class LocalFileInfo
    {
        public int SenderHashCode { get; set; }
        public string Key { get; set; }
        public string LocalFilePath { get; set; }

        public Dictionary<string, string> AdditionalHeaders { get; set; }
    }
}
