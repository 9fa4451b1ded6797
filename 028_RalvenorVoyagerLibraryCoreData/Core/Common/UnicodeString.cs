using System.IO;
using System.Text;

namespace Ralvenor.VoyagerLibrary.Core.Common
{
    public static class UnicodeString
    {
        /// <summary>
        /// Reads a whole text file; a byte order mark decides the encoding, otherwise UTF-8.
        /// </summary>
        public static string ReadTextFile(FileInfo filePath)
        {
            return File.ReadAllText(filePath.FullName, Encoding.UTF8);
        }
    }
}
