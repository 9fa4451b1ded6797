/*
 * Writes byte content once per key to a uniquely named file in the temp folder, registers that
 * file with the provider for deletion at exit, and returns its path.
 */
using System.Collections.Generic;
using System.IO;
using FenviTec.Runtime.Configuration;

namespace FenviTec.Runtime.Editor
{
    internal static class TempFileExtractor
    {
        public static string CheckExtractFile(IExternalInformationProvider external, byte[] content, string uniqueKey)
        {
            // A repeated key returns the first path without rewriting, even if the content
            // differs.
            if (FileMap.TryGetValue(uniqueKey, out var value))
            {
                return value;
            }

            var tempPath =
                Path.Combine(
                    Path.GetTempPath(),
                    "garravio." + System.Guid.NewGuid().ToString("N"));

            // Null content yields an empty file.
            File.WriteAllBytes(tempPath, content ?? []);

            external.RememberTemporaryFileToDeleteUponExit(tempPath);

            FileMap[uniqueKey] = tempPath;

            return tempPath;
        }

        private static readonly Dictionary<string, string> FileMap = [];
    }
}
