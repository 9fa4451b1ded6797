using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;

/// <summary>A quick-table cell value to save with one result row.</summary>
public sealed record GuestTesterQuickCellInput(int FieldId, object? Value);

/// <summary>A quick-table row result to save.</summary>
public sealed record GuestTesterQuickRowInput(int RowId, IReadOnlyList<GuestTesterQuickCellInput> Cells);

/// <summary>Quick-table schema field shown on the guest result page.</summary>
public sealed record GuestTesterQuickField(
   int Id,
   string Title,
   string Kind,
   bool Required,
   IReadOnlyList<GuestTesterQuickChoice> Choices,
   bool AllowsCustomChoice = false,
   int? Minimum = null,
   int? Maximum = null);

/// <summary>Predefined select value with its display title.</summary>
public sealed record GuestTesterQuickChoice(string Value, string Title);

/// <summary>Single visible quick-table cell input prepared for the guest result page.</summary>
public sealed record GuestTesterQuickInput(string Title, string Value);

/// <summary>One visible quick-table row with its inputs and display values.</summary>
public sealed record GuestTesterQuickRow(int Id, IReadOnlyList<GuestTesterQuickInput> Inputs, IReadOnlyList<string> Values);

/// <summary>Guest result quick-table data for the result edit pages.</summary>
public sealed record GuestTesterQuickEdit(
   GuestTesterResultEdit Result,
   IReadOnlyList<GuestTesterQuickField> Fields,
   IReadOnlyList<GuestTesterQuickRow> Rows);
