/*
 * Writes a list of items into one zip file. Each item's FilePath is read in chunks and stored as
 * an entry named by its RelativeFilePath, or by the bare file name when that is empty. The output
 * file is created or overwritten and opened with no sharing while it is written. Cancellation is
 * checked once per item, so a cancelled run stops before the next item.
 */
using System.IO;
using System.Threading;

using ICSharpCode.SharpZipLib.Zip;

namespace QuickUploader.WebApiAccessor.Internals.Compression
{
    /// <summary>
    /// Compress helpers.
    /// </summary>
    internal static class CompressionHelper
    {
        /// <summary>
        /// Compresses heterogeneous files and folders into a single compressed file.
        /// </summary>
        /// <param name="infos">List of items to compress, with destination file name and relative destination paths.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="destinationFilePath">The destination file path.</param>
        public static void CompressHeterogeneousToFile(CompressHeterogeneousInfos infos, CancellationToken cancellationToken, string destinationFilePath)
        {
            var filesToCompress = infos.Items;

            if (filesToCompress is null || filesToCompress.Count <= 0)
            {
                throw new System.ArgumentException("No items to compress.");
            }

            using FileStream zipFileStream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            using ZipOutputStream zipOutputStream = new ZipOutputStream(zipFileStream);

            // Zip64 extensions are switched off, so the archive is written in the classic zip
            // format only.
            zipOutputStream.UseZip64 = UseZip64.Off;

            // A password of only whitespace is ignored: for example "  " trims to length 0, so the
            // archive stays unprotected.
            if (infos.IsPasswordProtected && !string.IsNullOrEmpty(infos.Password) && infos.Password.Trim().Length > 0)
            {
                zipOutputStream.Password = infos.Password;
            }

            zipOutputStream.SetLevel(infos.Level);

            foreach (var file in infos.Items)
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (string.IsNullOrEmpty(file.FilePath))
                {
                    throw new System.ArgumentException("File path is null.");
                }

                string commonFileNameOnly = Path.GetFileName(file.FilePath);

                ZipEntry entry = new ZipEntry(string.IsNullOrEmpty(file.RelativeFilePath) ? commonFileNameOnly : file.RelativeFilePath);
                zipOutputStream.PutNextEntry(entry);

                using FileStream readStream = new FileStream(file.FilePath, FileMode.Open, FileAccess.Read);
                using BinaryReader binaryReader = new BinaryReader(readStream);

                byte[] buffer = new byte[4096 * 4];
                int bytesRead;
                // Reads 16384-byte chunks until Read returns 0 at end of file; that final
                // zero-length write adds nothing.
                do
                {
                    bytesRead = binaryReader.Read(buffer, 0, buffer.Length);
                    zipOutputStream.Write(buffer, 0, bytesRead);
                }
                while (bytesRead > 0);
            }

            // Finish writes the zip's central directory after the last entry, and it runs before
            // the using declarations dispose the streams.
            zipOutputStream.Finish();
        }
    }
}
