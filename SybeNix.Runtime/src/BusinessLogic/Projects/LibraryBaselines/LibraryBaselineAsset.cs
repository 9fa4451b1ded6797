/*
 * Carries metadata for one image or attachment delivered with a baseline element, as an immutable
 * sealed record. The explicit constructor fills eleven properties and sets ExternalLocation to an
 * empty string. Deconstruct hands back those same eleven values in constructor order, so
 * ExternalLocation can only get another value through an object initializer or a with expression.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

/// <summary>
/// Metadaten eines Bildes/Attachments, das zusammen mit einem Baseline-Element
/// mitgeliefert wird.
/// </summary>
public sealed record LibraryBaselineAsset
{
    /// <summary>
    /// Parameters share the property names, so each assignment below needs this. to target the
    /// property rather than the parameter itself.
    /// </summary>
    public LibraryBaselineAsset(string ID, string Kind, string Context,
        string OriginalReference, string FileName, string DisplayName, string Remarks,
        int AttachmentType, string ContentHash, long Length, string Availability)
    {
        this.ID = ID;
        this.Kind = Kind;
        this.Context = Context;
        this.OriginalReference = OriginalReference;
        this.FileName = FileName;
        this.DisplayName = DisplayName;
        this.Remarks = Remarks;
        this.AttachmentType = AttachmentType;
        this.ContentHash = ContentHash;
        this.Length = Length;
        this.Availability = Availability;
        // ExternalLocation has no constructor parameter, and assigning an empty string here keeps
        // it from defaulting to null.
        this.ExternalLocation = "";
    }

    public string ID { get; init; }

    /// <summary>
    /// "EmbeddedFile" (Attachments) oder "EmbeddedImageFile".
    /// </summary>
    public string Kind { get; init; }

    /// <summary>
    /// "Description" / "DescriptionShortened" / "WorkingInstruction".
    /// </summary>
    public string Context { get; init; }

    /// <summary>
    /// Referenzname im Original-HTML, z.B. "{7994F532-...}.jpg"
    /// (oder "3.png" im Legacy-Attachment-Fall).
    /// </summary>
    public string OriginalReference { get; init; }
    public string FileName { get; init; }
    public string DisplayName { get; init; }
    public string Remarks { get; init; }
    public int AttachmentType { get; init; }
    public string ContentHash { get; init; }
    public long Length { get; init; }

    public string Availability { get; init; }

    /// <summary>
    /// Reserviert für externe Referenzen. Aktuell leer.
    /// </summary>
    public string ExternalLocation { get; init; }

    /// <summary>
    /// Positional deconstruction yields eleven values and leaves out ExternalLocation, so callers
    /// that need it must read the property directly.
    /// </summary>
    public void Deconstruct(out string ID, out string Kind, out string Context,
        out string OriginalReference, out string FileName, out string DisplayName, out string Remarks,
        out int AttachmentType, out string ContentHash, out long Length, out string Availability)
    {
        ID = this.ID;
        Kind = this.Kind;
        Context = this.Context;
        OriginalReference = this.OriginalReference;
        FileName = this.FileName;
        DisplayName = this.DisplayName;
        Remarks = this.Remarks;
        AttachmentType = this.AttachmentType;
        ContentHash = this.ContentHash;
        Length = this.Length;
        Availability = this.Availability;
    }
}
