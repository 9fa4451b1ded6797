using System.IO.Compression;

namespace SybeNix.WebMvcApplication.Code.Attachments
{
    public static partial class OfficePreviewConverter
    {
        /// <summary>
        /// Checks the ZIP directory first, then reads every part once within the shared budget:
        /// part names must be safe, XML parts pass the XML checks, pictures the image checks, and
        /// any other kind of part is refused. The main part's content type must be declared.
        /// Returns a copy of the package to render from.
        /// </summary>
        private static MemoryStream ValidatePackage(Stream source, string extension, CancellationToken cancellationToken)
        {
            CheckDirectory(source, cancellationToken);
            var package = new MemoryStream((int)source.Length);
            source.Position = 0;
            source.CopyTo(package);
            var budget = new XmlBudget();
            using (var archive = new ZipArchive(package, ZipArchiveMode.Read, leaveOpen: true))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (entry.FullName.EndsWith('/')) continue;
                    if (!SafePartName(entry.FullName)) throw new InvalidDataException("Unsafe Office package part.");
                    using var stream = entry.Open();
                    using var bytes = new MemoryStream();
                    stream.CopyTo(bytes);
                    string partExtension = Path.GetExtension(entry.FullName).ToLowerInvariant();
                    if (partExtension is ".xml" or ".rels" || entry.FullName == "[Content_Types].xml")
                        ValidateXml(bytes.ToArray(), entry.FullName, extension, budget, cancellationToken);
                    else if (partExtension is ".png" or ".jpg" or ".jpeg")
                        ValidateImage(bytes.ToArray(), partExtension, budget);
                    else
                        throw new InvalidDataException("Unsupported Office package part.");
                }
            }
            if (!budget.HasExpectedContentType) throw new InvalidDataException("Office preview main part is missing.");
            package.Position = 0;
            return package;
        }
    }
}
