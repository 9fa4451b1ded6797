using System.Collections.Generic;

using SybeNix.Runtime.Code.BusinessLogic.Attributes;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Minimum and Maximum are null when the field sets no bound; Value is null when the field holds no
/// value.
/// </summary>
public sealed record TestLibraryPromotedFieldContext(
  int Id,
  string Title,
  string FieldType,
  string? Value,
  bool IsRequired,
  int? Minimum,
  int? Maximum,
  IReadOnlyList<string> Options,
  bool AllowCustomValue)
{
  /// <summary>
  /// The same field under the parameter names the attribute service passes (label, numeric bounds,
  /// drop-down items and whether text may be entered).
  /// </summary>
  public TestLibraryPromotedFieldContext(int Id, string Label, string FieldType, string? Value, bool IsRequired,
    int? NumericMinValue, int? NumericMaxValue, string[] DropDownItems, bool DropDownTextEnterable)
    : this(Id, Label, FieldType, Value, IsRequired, NumericMinValue, NumericMaxValue, (IReadOnlyList<string>)DropDownItems, DropDownTextEnterable)
  {
  }

  public AttributeProvenanceMetadata? Metadata { get; init; }
}
