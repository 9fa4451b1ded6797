using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using SybeNix.Runtime.Code.BusinessLogic.Attachments;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// A single item inside a Test-Library attachment archive, paired with the folder
/// path (collection-name segments) that the item belongs to.
/// </summary>
/// <param name="Attachment">The attachment metadata.</param>
/// <param name="FilePath">The attachment file on disk.</param>
/// <param name="FolderSegments">
/// Ordered list of folder-name segments for the attachment.
/// </param>
public sealed record TestLibraryAttachmentZipItem(
   Attachment        Attachment,
   FileInfo          FilePath,
   IReadOnlyCollection<string> FolderSegments);
