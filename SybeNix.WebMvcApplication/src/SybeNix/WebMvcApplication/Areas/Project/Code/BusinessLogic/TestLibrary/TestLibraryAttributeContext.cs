/*
 * Immutable records hold one target's attribute state: its kind, id, title and URL, promoted
 * fields, object attributes, still-available fields, and limits.
 */
using System.Collections.Generic;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Nothing here checks the lists against the maximum counts or the enabled flag.
/// </summary>
public sealed record TestLibraryAttributeContext(
  TestLibraryAttributeTargetContext Target,
  IReadOnlyList<TestLibraryPromotedFieldContext> PromotedFields,
  IReadOnlyList<TestLibraryObjectAttributeContext> ObjectAttributes,
  IReadOnlyList<TestLibraryAvailableAttributeFieldContext> AvailableObjectAttributeFields,
  bool ObjectAttributesEnabled,
  int MaxPromotedFieldCount,
  int MaxObjectAttributeCount);

public sealed record TestLibraryAttributeTargetContext(
  string Kind,
  int Id,
  string Title,
  string Url);
