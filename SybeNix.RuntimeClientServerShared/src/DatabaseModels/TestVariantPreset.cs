/*
 * Entity for one TestVariantPreset row keyed by ID; TestVariantPresetValue and
 * TestVariantPresetValueGroup both carry a nullable TestVariantPresetID column whose name matches
 * this table.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table TestVariantPresets.
/// </summary>
[Table("TestVariantPresets")]
public sealed class TestVariantPreset
{
    [Key]
    public int ID { get; set; }

    public System.Guid? UniqueID { get; set; }

    public string Name { get; set; }

    public string UICategoryName { get; set; }

    public int? PrimaryGroupNumber { get; set; }
}
