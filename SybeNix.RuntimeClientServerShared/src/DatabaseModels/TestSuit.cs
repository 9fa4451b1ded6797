/*
 * Entity for one TestSuit row keyed by ID; unlike the other entities here, UniqueID is a
 * non-nullable Guid, so an unset value is Guid.Empty rather than null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table TestSuits.
/// </summary>
[Table("TestSuits")]
public sealed class TestSuit
{
    [Key]
    public int ID { get; set; }

    public Guid UniqueID { get; set; }

    public int? ParentID { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public string DescriptionRaw { get; set; }

    public int? OrderPosition { get; set; }

    public DateTime? DateCreated { get; set; }

    public DateTime? DateModified { get; set; }

    public string UserSamNameCreated { get; set; }

    public string UserSamNameModified { get; set; }

    /// <summary>
    /// ParentHierarchyIDs and ParentHierarchyOrderPositions are both single strings; their formats
    /// are set by whatever writes them, not by this class.
    /// </summary>
    public string ParentHierarchyIDs { get; set; }

    public int? DefaultTestVariantPresetID { get; set; }

    public bool? EntailDefaultTestVariantPreset { get; set; }

    public string ParentHierarchyOrderPositions { get; set; }

    public string HeadingNumbers { get; set; }
}
