/*
 * Entity for one TestVariantPresetValueGroup row keyed by ID, with a nullable TestVariantPresetID,
 * IsPrimary flag and OrderPosition; a null IsPrimary is distinct from false.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table TestVariantPresetValueGroups.
/// </summary>
[Table("TestVariantPresetValueGroups")]
public sealed class TestVariantPresetValueGroup
{
    [Key]
    public int ID { get; set; }

    public System.Guid? UniqueID { get; set; }

    public int? TestVariantPresetID { get; set; }

    public bool? IsPrimary { get; set; }

    public int? OrderPosition { get; set; }
}
