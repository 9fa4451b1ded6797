/*
 * Entity for one TestVariantValue row keyed by ID; TestVariantID is a nullable int, the type of
 * TestVariant's key, and OrderPosition may be null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table TestVariantValues.
/// </summary>
[Table("TestVariantValues")]
public sealed class TestVariantValue
{
    [Key]
    public int ID { get; set; }

    public System.Guid? UniqueID { get; set; }

    public int? TestVariantID { get; set; }

    public string Name { get; set; }

    public int? OrderPosition { get; set; }
}
