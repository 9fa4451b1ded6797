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

        /// <summary>
        /// Writes a whole text file in the given encoding (with its byte order mark), replacing the file.
        /// </summary>
        public static void WriteTextFile(FileInfo filePath, string text, Encoding encoding)
        {
            File.WriteAllText(filePath.FullName, text, encoding);
        }
    }
}
