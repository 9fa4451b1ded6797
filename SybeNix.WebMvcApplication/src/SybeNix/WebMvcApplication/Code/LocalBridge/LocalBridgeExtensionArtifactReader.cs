/*
 * Loads the browser extension package from a fixed folder under the content root and checks it
 * before returning it. The metadata JSON is parsed and its fields validated first. Then the
 * package bytes are hashed and compared with the stated SHA-256. Finally the checksum file must
 * match one exact line, and any mismatch throws InvalidDataException.
 */
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SybeNix.WebMvcApplication.Code.LocalBridge;

public static partial class LocalBridgeExtensionArtifactReader
{
    public const string ArtifactFolderName = "Enterprise Extension";
    public const string MetadataFileName = "extension-metadata.json";
    public const string ChecksumsFileName = "SHA256SUMS.txt";
    public const string KnownNativeHostName = "com.sybenix.local_bridge";
    public const string KnownExtensionId = "cmpdmjhlegecmhmoebiajgkmklgmlenf";

    public static LocalBridgeExtensionArtifact Read(string contentRootPath)
    {
        var folderPath = Path.Combine(contentRootPath, ArtifactFolderName);
        var metadataPath = Path.Combine(folderPath, MetadataFileName);
        var metadataJson = File.ReadAllText(metadataPath);
        using var document = JsonDocument.Parse(metadataJson);
        var root = document.RootElement;

        // A missing property or a non-integer value makes GetProperty or GetInt32 throw before
        // this check is reached.
        if (root.GetProperty("formatVersion").GetInt32() != 1)
        {
            throw new InvalidDataException("Unsupported Local Bridge extension metadata format.");
        }

        var extensionId = root.GetProperty("extensionId").GetString() ?? string.Empty;
        var version = root.GetProperty("version").GetString() ?? string.Empty;
        var crxFileName = root.GetProperty("crxFileName").GetString() ?? string.Empty;
        var crxSha256 = root.GetProperty("crxSha256").GetString() ?? string.Empty;
        // Runs before any other file is read, so only the one fixed package file name can ever be
        // opened.
        ValidateMetadata(extensionId, version, crxFileName, crxSha256);

        var crxBytes = File.ReadAllBytes(Path.Combine(folderPath, crxFileName));
        // Lowercase hex matches the form the regex requires of the stated hash, and both strings
        // decode to 32 bytes for the fixed-time comparison.
        var actualSha256 = Convert.ToHexString(SHA256.HashData(crxBytes)).ToLowerInvariant();
        if (!CryptographicOperations.FixedTimeEquals(
            Convert.FromHexString(crxSha256),
            Convert.FromHexString(actualSha256)))
        {
            throw new InvalidDataException("The Local Bridge CRX checksum does not match its metadata.");
        }

        var checksumContent = File.ReadAllText(Path.Combine(folderPath, ChecksumsFileName));
        // The exact text is required: the hash, two spaces, the file name and a CRLF, with nothing
        // before or after it.
        var expectedChecksumContent = $"{crxSha256}  {crxFileName}\r\n";
        if (!checksumContent.Equals(expectedChecksumContent, StringComparison.Ordinal))
        {
            throw new InvalidDataException("The Local Bridge checksum file is inconsistent.");
        }

        return new LocalBridgeExtensionArtifact(
            extensionId,
            version,
            crxFileName,
            crxSha256,
            crxBytes,
            metadataJson,
            checksumContent);
    }

    private static void ValidateMetadata(
        string extensionId,
        string version,
        string crxFileName,
        string crxSha256)
    {
        if (!extensionId.Equals(KnownExtensionId, StringComparison.Ordinal))
        {
            throw new InvalidDataException("The Local Bridge extension ID is not the vendor ID.");
        }

        if (!Version.TryParse(version, out _))
        {
            throw new InvalidDataException("The Local Bridge extension version is invalid.");
        }

        if (!crxFileName.Equals("sybenix-local-bridge.crx", StringComparison.Ordinal))
        {
            throw new InvalidDataException("The Local Bridge CRX file name is invalid.");
        }

        if (!Sha256Regex().IsMatch(crxSha256))
        {
            throw new InvalidDataException("The Local Bridge CRX checksum is invalid.");
        }
    }

    /// <summary>
    /// Requires exactly 64 lowercase hex digits, so an uppercase hash fails.
    /// </summary>
    [GeneratedRegex("^[0-9a-f]{64}$", RegexOptions.CultureInvariant)]
    private static partial Regex Sha256Regex();
}
