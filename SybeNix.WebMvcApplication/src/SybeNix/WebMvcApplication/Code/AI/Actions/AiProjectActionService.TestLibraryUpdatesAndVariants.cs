/*
 * Builds previews for AI edits of test units, test cases and test case variants, and commits them
 * once accepted. A prepare method checks the JSON arguments, resolves the test case and validates
 * the planned change without writing it. It then stores a draft in _previewStore with normalized
 * arguments, a fingerprint of the test case and a preview object that lists the changes and a risk
 * class. A commit method reads back the arguments it wrote at prepare time and hands
 * CommitCheckedLibraryEdit a resolver and an edit callback. The callback calls the business
 * service and turns any failure code into an AiActionException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
    /// <summary>
    /// Renames a test unit using the title stored in the draft, and passes the optional isArchive
    /// flag through. Any result code other than Updated becomes DependencyBlocked, so no partial
    /// result is returned.
    /// </summary>
    private static JObject CommitTestUnitUpdate(Project project, User user, AiActionPreviewDraft draft)
    {
        var itemId = draft.Arguments["itemId"]!.Value<int>();
        return CommitCheckedLibraryEdit(project, user, draft, () => ResolveTestUnit(project, itemId), item =>
        {
            var title = draft.Arguments["title"]!.Value<string>()!;
            // When the draft has no isArchive argument, null is passed for it.
            var result = BasicsService.UpdateTestUnit(project, user, item, title, null, false, null, draft.Arguments["isArchive"]?.Value<bool>());
            if (result.Code != TestLibraryBasicsUpdateCode.Updated)
                throw new AiActionException(AiActionErrorCode.DependencyBlocked);
            var serialized = CreateUpdateResult("test-unit", item, title, AiActionLocalization.UpdatedTestUnit(title), $"/project/test-library/unit/{item.ID}");
            // Reads the flag from the item after the update, so the result shows the stored value
            // and not the requested one.
            serialized["isArchive"] = item.IsArchive;
            return serialized;
        });
    }

    /// <summary>
    /// Unlike the test unit commit, this one only changes the title. Any code other than Updated is
    /// reported as DependencyBlocked.
    /// </summary>
    private static JObject CommitTestCaseUpdate(Project project, User user, AiActionPreviewDraft draft)
    {
        var itemId = draft.Arguments["itemId"]!.Value<int>();
        return CommitCheckedLibraryEdit(project, user, draft, () => ResolveTestCase(project, itemId), testCase =>
        {
            var title = draft.Arguments["title"]!.Value<string>()!;
            var result = BasicsService.UpdateTestCase(project, user, testCase, title, null, false, null, null, false, null);
            if (result.Code != TestLibraryBasicsUpdateCode.Updated)
                throw new AiActionException(AiActionErrorCode.DependencyBlocked);
            return CreateUpdateResult("test-case", testCase, title, AiActionLocalization.UpdatedTestCase(title), $"/project/test-library/case/{testCase.ID}");
        });
    }

    /// <summary>
    /// Describes a single title change as one before/after entry. It always reports one affected
    /// object and the ReversibleWrite risk class.
    /// </summary>
    private static JObject CreateUpdatePreview(string entityType, int itemId, string oldTitle, string newTitle, string summary)
    {
        return new JObject
        {
            ["summary"] = summary,
            ["operation"] = "update",
            ["entityType"] = entityType,
            ["itemId"] = itemId,
            ["changes"] = new JArray(new JObject
            {
                ["field"] = "title",
                ["before"] = oldTitle,
                ["after"] = newTitle
            }),
            ["affectedObjectCount"] = 1,
            ["riskClass"] = AiActionRiskClass.ReversibleWrite.ToString(),
            ["requiresExplicitCommit"] = true
        };
    }

    /// <summary>
    /// Holds the same keys, itemId and title, that the update commit methods read back from the
    /// draft.
    /// </summary>
    private static JObject CreateUpdateArguments(int itemId, string title)
    {
        return new JObject { ["itemId"] = itemId, ["title"] = title };
    }

    /// <summary>
    /// objectVersion is computed from the item after the edit, so it reflects the committed state.
    /// </summary>
    private static JObject CreateUpdateResult(string entityType, DBObjectBase item, string title, string message, string url)
    {
        return new JObject
        {
            ["message"] = message,
            ["entityType"] = entityType,
            ["itemId"] = item.ID,
            ["title"] = title,
            ["url"] = url,
            ["objectVersion"] = ObjectFingerprint(item)
        };
    }

    /// <summary>
    /// Accepts only a JSON integer from 1 to int.MaxValue. A string "5", a float, 0 or a negative
    /// number gives InvalidArguments. Parsing as long first lets a value like 3000000000 be
    /// rejected instead of overflowing in Value&lt;int&gt;.
    /// </summary>
    private static int ReadItemId(JObject arguments)
    {
        var token = arguments["itemId"];
        if (token?.Type != JTokenType.Integer || !long.TryParse(token.ToString(), out var id) || id <= 0 || id > int.MaxValue)
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        return token.Value<int>();
    }

    private static TestUnit ResolveTestUnit(Project project, int itemId)
    {
        // A failed lookup becomes TargetNotFound instead of a null target.
        return project.TestUnitManager.GetTestUnitByID(itemId) ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
    }

    private static TestCase ResolveTestCase(Project project, int itemId)
    {
        return project.TestCaseManager.GetTestCaseByID(itemId) ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
    }

    /// <summary>
    /// Validates the full variant replacement with the same AiVariantLimit that the commit uses,
    /// then previews only counts. No variant is written here.
    /// </summary>
    private AiActionPreviewHandle PrepareTestCaseVariantsReplace(Project project, User user, AiActionActorBinding actor,
        string idempotencyKey, JObject arguments)
    {
        EnsureProperties(arguments, "testCaseId", "selectedVariantId", "variants");
        var testCase = ResolveTestCase(project, ReadPositiveId(arguments, "testCaseId"));
        // A missing selectedVariantId becomes 0, and an explicit 0 is also accepted because
        // allowZero is true.
        var selectedVariantId = arguments["selectedVariantId"] == null ? 0 : ReadPositiveId(arguments, "selectedVariantId", true);
        var inputs = ReadVariantInputs(arguments);
        var plan = VariantMutationService.ValidateReplace(project, user, testCase, inputs, selectedVariantId, AiVariantLimit);
        // A failed plan is mapped to an error by ThrowForVariantCode before any preview is stored.
        if (!plan.IsSuccess)
            ThrowForVariantCode(plan.Code);

        var title = DisplayTitle(testCase);
        // Each entry goes from 0 to a count. For example, 2 added, 1 updated and 0 removed give
        // three entries with after values 2, 1 and 0.
        var changes = new JArray(
            CountChange("variants-added", plan.AddedCount),
            CountChange("variants-updated", plan.UpdatedCount),
            CountChange("variants-removed", plan.RemovedCount));
        // The draft keeps the arguments rebuilt by CreateVariantArguments, not the raw input,
        // along with a fingerprint of the test case. affectedObjectCount sums the three counts,
        // for example 2+1+0=3. The risk class is DestructiveWrite even when containsRemovals is
        // false.
        return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.test-case.variants.replace", idempotencyKey,
            CreateVariantArguments(testCase.ID, selectedVariantId, inputs),
            TestLibraryEditFingerprint.Create(testCase),
            new JObject
            {
                ["summary"] = AiActionLocalization.PreviewReplaceTestCaseVariants(title, plan.AddedCount, plan.UpdatedCount, plan.RemovedCount),
                ["operation"] = "replace",
                ["entityType"] = "test-case-variant",
                ["itemId"] = testCase.ID,
                ["title"] = title,
                ["changes"] = changes,
                ["affectedObjectCount"] = plan.AddedCount + plan.UpdatedCount + plan.RemovedCount,
                ["containsRemovals"] = plan.RemovedCount > 0,
                ["riskClass"] = AiActionRiskClass.DestructiveWrite.ToString(),
                ["requiresExplicitCommit"] = true
            }, PreviewLifetime));
    }

    /// <summary>
    /// Previews a change to one variant's three HTML texts. Edit rights are checked before the
    /// variant is resolved, and a request that changes no text is refused.
    /// </summary>
    private AiActionPreviewHandle PrepareTestCaseVariantTextsUpdate(Project project, User user, AiActionActorBinding actor,
        string idempotencyKey, JObject arguments)
    {
        EnsureProperties(arguments, "testCaseId", "variantId", "prerequisitesHtml", "testStepsHtml", "expectedResultsHtml");
        var testCase = ResolveTestCase(project, ReadPositiveId(arguments, "testCaseId"));
        if (!VariantMutationService.CanEdit(project, user, testCase))
            throw new AiActionException(AiActionErrorCode.DependencyBlocked);
        // variantId is read with allowZero, so 0 is passed on to ResolveVariant. A null result
        // becomes TargetNotFound.
        var variant = TestLibraryVariantService.ResolveVariant(testCase, ReadPositiveId(arguments, "variantId", true))
                     ?? throw new AiActionException(AiActionErrorCode.TargetNotFound);
        var prerequisites = ReadOptionalText(arguments, "prerequisitesHtml");
        var steps = ReadOptionalText(arguments, "testStepsHtml");
        var expected = ReadOptionalText(arguments, "expectedResultsHtml");
        (steps, expected) = FilterManagedTexts(variant.HasManagedTestSteps, variant.HasManagedExpectedResults,
            variant.EffectiveTestStepsDescriptionRaw, variant.EffectiveExpectedResultsDescriptionRaw, steps, expected);
        // Proposals are compared with the variant's own raw texts, not the effective ones. If
        // nothing differs, the request fails with InvalidArguments instead of yielding an empty
        // preview.
        var changes = CreateTextChanges(variant, prerequisites, steps, expected);
        if (changes.Count == 0)
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        var title = VariantTitle(variant);
        // itemId here is the variant's ID, while the fingerprint is taken from the parent test
        // case.
        return _previewStore.Prepare(new AiActionPreviewDraft(actor, "project.test-case.variant-texts.update", idempotencyKey,
            CreateVariantTextArguments(testCase.ID, variant.ID, prerequisites, steps, expected),
            TestLibraryEditFingerprint.Create(testCase),
            new JObject
            {
                ["summary"] = AiActionLocalization.PreviewUpdateTestCaseVariantTexts(title, changes.Count),
                ["operation"] = "update-texts",
                ["entityType"] = "test-case-variant",
                ["itemId"] = variant.ID,
                ["testCaseId"] = testCase.ID,
                ["title"] = title,
                ["changes"] = changes,
                ["affectedObjectCount"] = 1,
                ["riskClass"] = AiActionRiskClass.ReversibleWrite.ToString(),
                ["requiresExplicitCommit"] = true
            }, PreviewLifetime));
    }

    /// <summary>
    /// Runs the replacement again from the stored arguments instead of reusing the preview's plan.
    /// The result reports the final variant count and the selected variant, or 0 when there is
    /// none.
    /// </summary>
    private static JObject CommitTestCaseVariantsReplace(Project project, User user, AiActionPreviewDraft draft)
    {
        var itemId = draft.Arguments["testCaseId"]!.Value<int>();
        return CommitCheckedLibraryEdit(project, user, draft, () => ResolveTestCase(project, itemId), testCase =>
        {
            var inputs = ReadVariantInputs(draft.Arguments);
            // The key is always present because CreateVariantArguments writes it, with 0 when no
            // variant was selected.
            var selectedId = draft.Arguments["selectedVariantId"]!.Value<int>();
            var result = VariantMutationService.Replace(project, user, testCase, inputs, selectedId, AiVariantLimit);
            if (result.Code != TestLibraryVariantCode.Success)
                ThrowForVariantCode(result.Code);
            var title = DisplayPlainTitle(testCase);
            return new JObject
            {
                ["message"] = AiActionLocalization.ReplacedTestCaseVariants(title, testCase.Variants.Count),
                ["entityType"] = "test-case",
                ["itemId"] = testCase.ID,
                ["title"] = title,
                ["variantCount"] = testCase.Variants.Count,
                ["selectedVariantId"] = result.SelectedVariant?.ID ?? 0,
                ["url"] = $"/project/test-library/case/{testCase.ID}",
                ["unchanged"] = result.AddedCount + result.UpdatedCount + result.RemovedCount == 0,
                ["objectVersion"] = VariantAggregateFingerprint(testCase)
            };
        });
    }

    /// <summary>
    /// Writes the texts stored in the draft. A text stored as JSON null is passed to UpdateTexts as
    /// null.
    /// </summary>
    private static JObject CommitTestCaseVariantTextsUpdate(Project project, User user, AiActionPreviewDraft draft)
    {
        var itemId = draft.Arguments["testCaseId"]!.Value<int>();
        return CommitCheckedLibraryEdit(project, user, draft, () => ResolveTestCase(project, itemId), testCase =>
        {
            var result = VariantMutationService.UpdateTexts(project, user, testCase, draft.Arguments["variantId"]!.Value<int>(),
                draft.Arguments["prerequisitesHtml"]?.Value<string>(), draft.Arguments["testStepsHtml"]?.Value<string>(),
                draft.Arguments["expectedResultsHtml"]?.Value<string>());
            // A result that is not Success or carries no variant is sent to ThrowForVariantCode.
            if (result.Code != TestLibraryVariantCode.Success || result.Variant == null)
                ThrowForVariantCode(result.Code);
            var variant = result.Variant;
            var title = VariantTitle(variant);
            return new JObject
            {
                ["message"] = AiActionLocalization.UpdatedTestCaseVariantTexts(title),
                ["entityType"] = "test-case-variant",
                ["itemId"] = variant.ID,
                ["testCaseId"] = testCase.ID,
                ["title"] = title,
                ["url"] = $"/project/test-library/case/{testCase.ID}?variantId={variant.ID}",
                ["objectVersion"] = VariantAggregateFingerprint(testCase)
            };
        });
    }

    /// <summary>
    /// Sets the argument layout that ReadVariantInputs parses again at commit. A variant without an
    /// Id is written as JSON null, and null ValueIds become an empty array.
    /// </summary>
    private static JObject CreateVariantArguments(int testCaseId, int selectedVariantId, IReadOnlyList<TestLibraryVariantInput> variants)
    {
        return new JObject
        {
            ["testCaseId"] = testCaseId,
            ["selectedVariantId"] = selectedVariantId,
            ["variants"] = new JArray(variants.Select(item => new JObject
            {
                ["id"] = item.Id.HasValue ? new JValue((long)item.Id.Value) : JValue.CreateNull(),
                ["isPrimary"] = item.IsPrimary,
                ["valueIds"] = new JArray(item.ValueIds ?? Array.Empty<int>())
            }))
        };
    }

    /// <summary>
    /// Absent texts stay JSON null rather than becoming empty strings, so the commit step can still
    /// pass null for them.
    /// </summary>
    private static JObject CreateVariantTextArguments(int testCaseId, int variantId, string prerequisites, string steps, string expected)
    {
        return new JObject
        {
            ["testCaseId"] = testCaseId,
            ["variantId"] = variantId,
            ["prerequisitesHtml"] = prerequisites == null ? JValue.CreateNull() : prerequisites,
            ["testStepsHtml"] = steps == null ? JValue.CreateNull() : steps,
            ["expectedResultsHtml"] = expected == null ? JValue.CreateNull() : expected
        };
    }

    /// <summary>
    /// Gives at most three entries, in the order prerequisites, test steps, expected results. Texts
    /// that were not supplied add no entry.
    /// </summary>
    private static JArray CreateTextChanges(TestCaseVariant variant, string prerequisites, string steps, string expected)
    {
        var changes = new JArray();
        AddTextChange(changes, "prerequisites", variant.PrerequisitesDescriptionRaw, prerequisites);
        AddTextChange(changes, "test-steps", variant.TestStepsDescriptionRaw, steps);
        AddTextChange(changes, "expected-results", variant.ExpectedResultsDescriptionRaw, expected);
        return changes;
    }

    private static void AddTextChange(JArray changes, string field, string before, string after)
    {
        // A null proposal means the field is not part of the request.
        if (after == null)
            return;
        // The proposed text is HTML-decoded before the ordinal comparison, so an entity-encoded
        // copy of the stored raw text counts as unchanged. For example, "&lt;b&gt;" equals a
        // stored "<b>".
        after = WebUtility.HtmlDecode(after) ?? string.Empty;
        if (string.Equals(before ?? string.Empty, after, StringComparison.Ordinal))
            return;
        // Shows lengths instead of content. A stored 120-character text replaced by "abc" shows
        // the character count for 120 before and for 3 after.
        changes.Add(new JObject
        {
            ["field"] = field,
            ["before"] = AiActionLocalization.CharacterCount((before ?? string.Empty).Length),
            ["after"] = AiActionLocalization.CharacterCount(after.Length)
        });
    }

    /// <summary>
    /// Always starts at 0, so the entry shows how many items the step touches, not a previous
    /// total.
    /// </summary>
    private static JObject CountChange(string field, int count)
    {
        return new JObject { ["field"] = field, ["before"] = 0, ["after"] = count };
    }

    private static int ReadPositiveId(JObject arguments, string propertyName, bool allowZero = false, bool allowNull = false,
        bool required = true, bool allowText = false)
    {
        var token = arguments[propertyName];
        // allowNull reads a missing or null ID as 0 (none); an ID is required otherwise. allowText also takes the
        // ID written as a string of digits.
        if (allowNull && (token == null || token.Type == JTokenType.Null))
            return 0;
        // NumberStyles.None accepts digits only. "007" reads as 7, while "-5" or " 5" stays a
        // string and is rejected below.
        if (allowText && token?.Type == JTokenType.String && long.TryParse(token.Value<string>(), System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture, out long number))
            token = number;
        var minimum = allowZero ? 0L : 1L;
        // With allowZero false a value of 0 fails; with allowZero true it returns 0. Values above
        // int.MaxValue fail either way.
        if (token?.Type != JTokenType.Integer || !long.TryParse(token.ToString(), out var id) || id < minimum || id > int.MaxValue)
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        return token.Value<int>();
    }

    /// <summary>
    /// Returns null for a missing or JSON-null value, so callers can tell an omitted field from an
    /// empty string. Any other non-string type, or a string over 100000 characters, gives
    /// InvalidArguments.
    /// </summary>
    private static string ReadOptionalText(JObject arguments, string propertyName)
    {
        var token = arguments[propertyName];
        if (token == null || token.Type == JTokenType.Null)
            return null;
        if (token.Type != JTokenType.String)
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        // An empty string is kept, so it still counts as a proposed text and not as an omission.
        var text = token.Value<string>() ?? string.Empty;
        if (text.Length > 100000)
            throw new AiActionException(AiActionErrorCode.InvalidArguments);
        return text;
    }
}
