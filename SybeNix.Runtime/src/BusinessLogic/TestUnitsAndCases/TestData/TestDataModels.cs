/*
 * Plain data shapes for test data. They cover data sets of named columns and rows, a record
 * selecting rows of a data set revision for a planned variant, and texts holding template and
 * resolved Raw and Html values. They also cover a binding preview with diagnostics, a persisted
 * binding snapshot and an exception carrying a code. Only the snapshot adjusts its JSON form.
 */
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestData;

public sealed class TestDataSet
{
    public Guid Id { get; set; }
    public int TestUnitId { get; set; }
    public string Name { get; set; } = "";
    public string Revision { get; set; } = "";
    public string[] Columns { get; set; } = Array.Empty<string>();
    public TestDataRow[] Rows { get; set; } = Array.Empty<TestDataRow>();
}

public sealed class TestDataRow
{
    public Guid Id { get; set; }
    public string[] Values { get; set; } = Array.Empty<string>();
}

public sealed record TestRunDataRowSelection(
    int PlannedVariantId,
    Guid DataSetId,
    string ExpectedRevision,
    Guid[] RowIds);

public sealed class TestDataText
{
    public string Field { get; set; } = "";
    public string DisplayName { get; set; } = "";
    /// <summary>
    /// The empty-string defaults give the Replace calls in TestDataBindingCopy a non-null value on
    /// a newly constructed text.
    /// </summary>
    public string TemplateRaw { get; set; } = "";
    public string TemplateHtml { get; set; } = "";
    public string Raw { get; set; } = "";
    public string Html { get; set; } = "";
}

public sealed class TestDataBindingPreview
{
    public int VariantId { get; set; }
    public Guid DataSetId { get; set; }
    public Guid RowId { get; set; }
    public string DataSetRevision { get; set; } = "";
    public bool IsBound { get; set; }
    public string Fingerprint { get; set; } = "";
    public TestDataText[] Texts { get; set; } = Array.Empty<TestDataText>();
    public string[] Diagnostics { get; set; } = Array.Empty<string>();
    /// <summary>
    /// Defaults to true, so a new preview treats the source as available unless it is set to false.
    /// </summary>
    public bool SourceAvailable { get; set; } = true;
}

public sealed class TestDataBindingSnapshot
{
    public Guid DataSetId { get; set; }
    /// <summary>
    /// Ignore leaves a null DataSetName out when serializing, and reading such JSON leaves the
    /// property null.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string DataSetName { get; set; }
    public string DataSetRevision { get; set; } = "";
    public Guid RowId { get; set; }
    /// <summary>
    /// An ordinal of 0 is left out of the JSON and reads back as 0.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int ExecutionRowOrdinal { get; set; }
    public string[] Columns { get; set; } = Array.Empty<string>();
    public string[] Values { get; set; } = Array.Empty<string>();
    public TestDataText[] Texts { get; set; } = Array.Empty<TestDataText>();
}

public sealed class TestDataException : InvalidOperationException
{
    public string Code { get; }

    /// <summary>
    /// The code is also passed as the base message, so Message and Code hold the same string.
    /// </summary>
    public TestDataException(string code)
        : base(code)
    {
        Code = code;
    }
}
