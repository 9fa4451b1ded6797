/*
 * Shared constants: chunk sizes, progress stage labels, the archive file name and a fallback
 * authentication address.
 */
namespace QuickUploader.RuntimeWebApiModels;

public static class Definitions
{
    /// <summary>
    /// 1048576 equals 1024 × 1024 bytes, one mebibyte.
    /// </summary>
    public const int ChunkSizeRestApiBytes = 1048576;
    public const int ChunkSizeWebFormsBytes = 1048576;
    public const string StageZip = "Compressing";
    public const string StageUpload = "Uploading";

    public const string ZipFileName = "data.zip";

    public const string DefaultEMailForAuthentication = "quick-uploader-console-client@vendor.example";
}
