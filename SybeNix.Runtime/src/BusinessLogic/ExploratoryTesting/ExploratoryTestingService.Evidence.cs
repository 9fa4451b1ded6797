namespace SybeNix.Runtime.Code.BusinessLogic.ExploratoryTesting;

using Path = System.IO.Path;

public sealed partial class ExploratoryTestingService
{
	static readonly Dictionary<string, string> EvidenceContentTypes = new(StringComparer.OrdinalIgnoreCase)
	{
		[".png"] = "image/png", [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg", [".gif"] = "image/gif",
		[".txt"] = "text/plain", [".log"] = "text/plain", [".csv"] = "text/csv", [".json"] = "application/json",
		[".pdf"] = "application/pdf", [".mp4"] = "video/mp4", [".webm"] = "video/webm",
	};

	/// <summary>
	/// Checks an upload and describes it; the Id stays empty until the entry is appended. The name
	/// must be a bare file name with a known extension, and only PNG or JPEG content whose bytes
	/// carry the matching signature is marked as an inline image.
	/// </summary>
	static ExploratoryEvidenceMetadata ValidateEvidence(ExploratoryEvidenceInput evidence)
	{
		if (evidence == null) return null;
		if (evidence.Bytes == null || evidence.Bytes.Length == 0 || evidence.Bytes.Length > MaxEvidenceBytes) throw Error("EvidenceSize");
		string name = evidence.FileName?.Trim() ?? "";
		if (name.Length == 0 || name.Length > 255 || Path.GetFileName(name) != name || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			throw Error("EvidenceName");
		if (!EvidenceContentTypes.TryGetValue(Path.GetExtension(name), out string contentType)) throw Error("EvidenceExtension");
		byte[] bytes = evidence.Bytes;
		bool inline = contentType == "image/png" ? bytes.Take(4).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47 })
			: contentType == "image/jpeg" && bytes.Take(3).SequenceEqual(new byte[] { 0xFF, 0xD8, 0xFF });
		return new(Guid.Empty, name, contentType, bytes.Length, ByteHash(bytes), inline);
	}
}
