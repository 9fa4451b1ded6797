/*
 * Record that carries an extension package together with its identifier, version, file name, hash,
 * metadata JSON and checksum text.
 */
namespace SybeNix.WebMvcApplication.Code.LocalBridge
{
    public sealed record LocalBridgeExtensionArtifact(
        string ExtensionId,
        string Version,
        string CrxFileName,
        string CrxSha256,
        byte[] CrxContent,
        string MetadataJson,
        string ChecksumsText);
}
