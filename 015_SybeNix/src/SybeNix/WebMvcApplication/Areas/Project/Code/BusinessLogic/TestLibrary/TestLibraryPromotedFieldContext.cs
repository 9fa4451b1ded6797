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
  public AttributeProvenanceMetadata? Metadata { get; init; }
}
