/*
 * Entity for one TestVariant row keyed by ID, holding a name, two description strings and an
 * OrderPosition that may be null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table TestVariants.
/// </summary>
[Table("TestVariants")]
public sealed class TestVariant
{
    [Key]
    public int ID { get; set; }

    public System.Guid? UniqueID { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public string DescriptionRaw { get; set; }

    public int? OrderPosition { get; set; }
}
