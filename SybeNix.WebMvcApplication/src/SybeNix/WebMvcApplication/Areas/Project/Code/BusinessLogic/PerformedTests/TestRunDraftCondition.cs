/*
 * Computes a revision hash over the data a result form shows for one planned test case variant, so
 * a save can tell whether that data changed after the form was opened. The client's expected
 * revision and a scope come in through the constructor. Check recomputes the revision and throws
 * TestRunDraftConflictException on a mismatch, and Accept records the revision after a save. Both
 * first invalidate the project's cached result, quick style and attribute data. The scope is
 * hashed into every revision, so a revision from another session or user does not match.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Quicks.Styles;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.PlannedTestCases;
using static SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests.TestResultItemService;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.PerformedTests;

/// <summary>
/// Client-held optimistic-concurrency baseline for one open result form,
/// bound to the planned variant.
/// </summary>
public sealed class TestRunDraftCondition
{
    /// <summary>
    /// Hex hash from CreateScope, which ties every revision computed here to one session, project
    /// and user.
    /// </summary>
    private readonly string scope;
    /// <summary>
    /// The revision the client sent back. It must equal the recomputed one exactly.
    /// </summary>
    private readonly string expected;

    public TestRunDraftCondition(string scope, string expected) =>
      (this.scope, this.expected) = (scope, expected);

    /// <summary>
    /// Stays null until Accept runs. After that it holds the revision of the data as it stands
    /// after the save.
    /// </summary>
    public string? SavedRevision { get; private set; }

    internal void Check(PlannedTestCaseVariant variant)
    {
        RefreshResultData(variant.Project);
        // Ordinal comparison of the hex strings, so any difference in the hashed document counts
        // as a conflict.
        if (!string.Equals(expected, Revision(scope, variant),
          StringComparison.Ordinal))
            throw new TestRunDraftConflictException();
    }

    internal void Accept(PlannedTestCaseVariant variant)
    {
        RefreshResultData(variant.Project);
        SavedRevision = Revision(scope, variant);
    }

    internal static string Revision(
      string scope, PlannedTestCaseVariant variant) =>
      Revision(scope, variant, variant.ResultItem);

    private static string Revision(
      string scope, PlannedTestCaseVariant variant,
      PlannedTestCaseResultItem? item)
    {
        // Quick style data enters the document only when IsQuick holds for the variant. Otherwise
        // style serializes as null.
        var quick = IsQuick(variant)
          ? variant.PlannedTestCase?.QuickStyle : null;
        // Each collection is sorted by stable keys: field then attribute ID, order position then
        // row ID, detail ID, and cell ID. Unchanged data therefore serializes to the same bytes
        // whatever order it was loaded in.
        var document = new
        {
          scope,
          run = variant.PlannedTestCase?.TestRun?.ID,
          variant = variant.ID,
          unique = variant.UniqueID,
          editor = variant.Project.Settings.TextEditorMode,
          item = item == null ? null : new
          {
            item.ID,
            result = item.TestResultID,
            description = item.GetDescriptionRaw(),
            duration = item.Duration.Ticks,
            started = item.DateStarted,
            finished = item.DateFinished,
            tester = item.TestingUserSamName,
            attributes = item.PromotedAttributesDeep
              .OrderBy(attribute => attribute.AttributeStyleFieldID)
              .ThenBy(attribute => attribute.ID)
              .Select(attribute => new
              {
                  attribute.AttributeStyleFieldID,
                  attribute.Value
              })
          },
          style = quick == null ? null : new
          {
              quick.ID,
              rows = variant.PlannedQuickRows
              .OrderBy(row => row.OrderPosition)
              .ThenBy(row => row.ID)
              .Select(row => row.ID),
              outputs = QuickTestResultService.OutputFields(quick)
                .Select(field => new
                {
                    field.ID,
                    field.FieldMainType,
                    field.FieldType
                }),
              details = item?.Details
                .OrderBy(detail => detail.ID)
                .Select(detail => new
                {
                    detail.ID,
                    detail.PlannedTestCaseQuickRowID,
                    detail.TestResultID,
                    detail.DateStarted,
                    detail.DateFinished,
                    detail.Value,
                    cells = detail.Cells
                      .OrderBy(cell => cell.ID)
                      .Select(cell => new
                      {
                          cell.QuickStyleFieldID,
                          cell.ValueRaw
                      })
                })
          }
        };
        // SHA-256 over the UTF-8 JSON, returned as 64 uppercase hex characters.
        return Convert.ToHexString(SHA256.HashData(
          JsonSerializer.SerializeToUtf8Bytes(document)));
    }

    /// <summary>
    /// Drops this project's cached result, quick style and attribute data
    /// immediately before the baseline document is materialised.
    /// </summary>
    internal static void RefreshResultData(
      SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
    {
        var cacheManager = project.DataQuerier.CacheManager;
        cacheManager.InvalidateData([
          "RunnableTestCaseResultItems",
          "RunnableTestCaseResultItemDetails",
          "RunnableTestCaseResultItemDetailCells",
          "RunnableTestCaseQuickRows", "QuickStyles", "QuickStyleFields",
          "Attributes"]);
    }

    /// <summary>
    /// Hashes an invariant-formatted key made of a version prefix, the session, the project GUID in
    /// D format and the user ID. For user 7 the key ends in ":7", and the result is a 64-character
    /// hex scope.
    /// </summary>
    internal static string CreateScope(
      string sessionId, Guid projectId, int userId) =>
      Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(
        FormattableString.Invariant(
          $"test-run-draft:v1:{sessionId}:{projectId:D}:{userId}"))));
}

/// <summary>
/// Raised by Check when the recomputed revision differs from the one the client held.
/// </summary>
internal sealed class TestRunDraftConflictException
  : InvalidOperationException
{
    public TestRunDraftConflictException()
      : base("Test result draft baseline changed.")
    {
    }
}
