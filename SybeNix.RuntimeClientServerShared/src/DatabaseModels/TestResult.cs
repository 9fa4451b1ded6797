/*
 * Entity for one test result row keyed by ID; all other value-type columns are nullable ints,
 * bools, Guid or dates, so unset database values read as null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table TestResults.
/// </summary>
[Table("TestResults")]
public sealed class TestResult
{
    [Key]
    public int ID { get; set; }

    public System.Guid? UniqueID { get; set; }

    public string ObjectID { get; set; }

    public string ImageBase64 { get; set; }

    public int? OrderPosition { get; set; }

    public int? NumericValue { get; set; }

    public string ImageKey { get; set; }

    public string ColorCode { get; set; }

    public System.DateTime? DateCreated { get; set; }

    public System.DateTime? DateModified { get; set; }

    public string UserSamNameCreated { get; set; }

    public string UserSamNameModified { get; set; }

    /// <summary>
    /// CummulationMinValue and CummulationMaxValue are separate nullable ints, so either bound may
    /// be absent on its own.
    /// </summary>
    public int? CummulationMinValue { get; set; }

    public int? CummulationMaxValue { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public string DescriptionRaw { get; set; }

    public string ChartColorCode { get; set; }

    /// <summary>
    /// Mode is a plain nullable int with no enum type declared here.
    /// </summary>
    public int? Mode { get; set; }

    public bool? IsBold { get; set; }

    public bool? IsItalic { get; set; }

    public string ShortName { get; set; }
}
