/*
 * Entity for one test container row, keyed by the integer ID. Every other value-type column is
 * nullable, so a database NULL reads as null rather than 0, false or a default date; the string
 * columns can be null too.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SybeNix.RuntimeClientServerShared.DatabaseModels;

/// <summary>
/// This class maps the database table TestContainers.
/// </summary>
[Table("TestContainers")]
public sealed class TestContainer
{
    [Key]
    public int ID { get; set; }

    public System.Guid? UniqueID { get; set; }

    public int? ParentID { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public string DescriptionRaw { get; set; }

    public int? OrderPosition { get; set; }

    public DateTime? DateCreated { get; set; }

    public DateTime? DateModified { get; set; }

    public string UserSamNameCreated { get; set; }

    public string UserSamNameModified { get; set; }

    /// <summary>
    /// Held as one string rather than a list, so the hierarchy's format is whatever the writing
    /// code puts in it.
    /// </summary>
    public string ParentHierarchyIDs { get; set; }

    public bool? IsActive { get; set; }

    public bool? IsArchive { get; set; }

    public bool? IsPackage { get; set; }

    public bool? EnableBatchFinishTestCases { get; set; }

    public bool? EnableInlineFinishTestCases { get; set; }

    public bool? DisplayOptionalWebViewColumns { get; set; }

    public string ImageBase64 { get; set; }

    public bool? Bold { get; set; }

    public bool? DoNotParticipateInResultCumulation { get; set; }

    public string WebViewColumnsToDisplay { get; set; }
    public string ImageKey { get; set; }
    /// <summary>
    /// ImageKey and ImageHashCode are plain strings with no length or format attribute declared
    /// here.
    /// </summary>
    public string ImageHashCode { get; set; }
}
