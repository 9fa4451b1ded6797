/*
 * Immutable records and one mutable class model quick content: a style, a description, field
 * definitions and rows of cells, where each row and cell carries integer IDs and an order
 * position. LibraryBaselineException carries a string code.
 */
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;

public sealed record LibraryBaselineVariantValueDefinition(
    int ID,
    Guid UniqueID,
    string Name,
    int OrderPosition);

/// <summary>
/// String properties default to "" and arrays to empty arrays, so a new instance has no null
/// members until a setter assigns one.
/// </summary>
public sealed class LibraryBaselineQuickContent
{
    public int StyleID { get; set; }
    public string StyleName { get; set; } = "";
    public string DescriptionHtml { get; set; } = "";
    public string DescriptionRaw { get; set; } = "";
    public LibraryBaselineQuickField[] Fields { get; set; } = Array.Empty<LibraryBaselineQuickField>();
    public LibraryBaselineQuickRow[] Rows { get; set; } = Array.Empty<LibraryBaselineQuickRow>();
}

public sealed record LibraryBaselineQuickField(
    int ID,
    string Name,
    int OrderPosition,
    bool IsForInput,
    string FieldType,
    string FieldMainType,
    string DefinitionJson);

public sealed record LibraryBaselineQuickRow(
    int ID,
    int VariantID,
    int OrderPosition,
    TestCaseVersionAttribute[] Attributes,
    TestCaseVersionAttribute[] EffectiveAttributes,
    LibraryBaselineQuickCell[] Cells);

public sealed record LibraryBaselineQuickCell(
    int ID,
    int FieldID,
    int OrderPosition,
    string Value,
    string ValueRaw);

public sealed class LibraryBaselineException : Exception
{
    public string Code { get; }

    /// <summary>
    /// The code becomes the exception message as well as the Code value.
    /// </summary>
    public LibraryBaselineException(string code, Exception inner = null)
        : base(code, inner)
    {
        Code = code;
    }
}
