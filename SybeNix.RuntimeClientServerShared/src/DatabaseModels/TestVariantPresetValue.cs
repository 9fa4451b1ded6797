/*
 * Entity for one TestVariantPresetValue row keyed by ID; its three ID columns and GroupNumber are
 * nullable ints, so each may be absent, and no foreign-key attribute is declared here.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table TestVariantPresetValues.
/// </summary>
[Table("TestVariantPresetValues")]
public sealed class TestVariantPresetValue
{
    [Key]
    public int ID { get; set; }

    public System.Guid? UniqueID { get; set; }

    public int? GroupNumber { get; set; }

    public int? TestVariantPresetID { get; set; }

    public int? TestVariantValueID { get; set; }

    public int? TestVariantPresetValueGroupID { get; set; }
}
