/*
 * Describes one captured baseline element, with its serialized content and its assets, as an
 * immutable sealed record. The constructor and Deconstruct cover the same ten values in the same
 * order. ObjectUniqueId is in neither, so it stays Guid.Empty unless an object initializer or a
 * with expression sets it. The System import is needed only for Guid.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

/// <summary>
/// DTO für ein einzelnes Baseline-Element (Requirement oder TestCase inkl. JSON-Inhalt).
/// </summary>
public sealed record LibraryBaselineItem
{
    public LibraryBaselineItem(string ObjectType, int ObjectID, string Title,
        string ParentType, int ParentID, int OrderPosition, string DescriptionHtml,
        string ContentJson, string ContentHash, LibraryBaselineAsset[] Assets)
    {
        this.ObjectType = ObjectType;
        this.ObjectID = ObjectID;
        this.Title = Title;
        this.ParentType = ParentType;
        this.ParentID = ParentID;
        this.OrderPosition = OrderPosition;
        this.DescriptionHtml = DescriptionHtml;
        this.ContentJson = ContentJson;
        this.ContentHash = ContentHash;
        // The array is stored as passed, not copied, so any later change the caller makes to it
        // shows through this record.
        this.Assets = Assets;
    }

    /// <summary>
    /// "Requirement.Requirement" oder "TestCase.TestCase" – inkl. Namespace.
    /// </summary>
    public string ObjectType { get; init; }

    public int ObjectID { get; init; }

    /// <summary>
    /// The UniqueID of the captured object.
    /// </summary>
    public Guid ObjectUniqueId { get; init; }

    public string Title { get; init; }

    public string ParentType { get; init; }
    public int ParentID { get; init; }

    public int OrderPosition { get; init; }
    public string DescriptionHtml { get; init; }

    /// <summary>
    /// Der komplette serialisierte Objekt-Zustand als JSON.
    /// </summary>
    public string ContentJson { get; init; }

    public string ContentHash { get; init; }
    /// <summary>
    /// Generated record equality compares this array by reference, so two items whose assets are
    /// equal but held in different arrays are not equal.
    /// </summary>
    public LibraryBaselineAsset[] Assets { get; init; }

    public void Deconstruct(out string ObjectType, out int ObjectID, out string Title,
        out string ParentType, out int ParentID, out int OrderPosition, out string DescriptionHtml,
        out string ContentJson, out string ContentHash, out LibraryBaselineAsset[] Assets)
    {
        ObjectType = this.ObjectType;
        ObjectID = this.ObjectID;
        Title = this.Title;
        ParentType = this.ParentType;
        ParentID = this.ParentID;
        OrderPosition = this.OrderPosition;
        DescriptionHtml = this.DescriptionHtml;
        ContentJson = this.ContentJson;
        ContentHash = this.ContentHash;
        Assets = this.Assets;
    }
}
