/*
 * Holds one attachment's display data: its names, remarks, whether the file exists, its size in
 * bytes and a dynamic-link flag.
 */
namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

public sealed record TestLibraryAttachmentItem(
    int Id,
    string DisplayName,
    string FileName,
    string Remarks,
    bool FileExists,
    long ByteLength,
    bool IsDynamicallyLinked);
