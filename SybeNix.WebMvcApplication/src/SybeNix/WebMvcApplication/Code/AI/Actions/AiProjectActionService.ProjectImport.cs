/*
 * Builds and runs an AI action that copies chosen test units and test cases from another project
 * the user can reach into the current project's test library. CreateProjectImportActionContext
 * gives the caller the available sources, the targets and, for one chosen source, its item tree.
 * PrepareProjectImport checks the arguments, gets a preview and stores it as a draft with a target
 * fingerprint. CommitProjectImport reads the stored arguments again and runs the import against
 * that fingerprint. Import result codes become AiActionException error codes.
 * CommitCheckedLibraryEdit is a separate generic helper for single-item edits that are locked and
 * checked twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using RuntimeWebMain.AI.Actions;
using RuntimeWebMain.AI.Capabilities;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

public sealed partial class AiProjectActionService
{
	/// <summary>
	/// Throws if the object has any property outside the allowed list. Names are compared
	/// ordinally, so {"ItemKind":"unit"} fails where "itemKind" is allowed. Missing properties are
	/// not reported here.
	/// </summary>
	private static void EnsureProperties(JObject arguments, params string[] allowedProperties)
	{
		HashSet<string> allowed = allowedProperties.ToHashSet(StringComparer.Ordinal);
		if (arguments.Properties().Any(property => !allowed.Contains(property.Name)))
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
	}

	/// <summary>
	/// A null, empty or whitespace title falls back to the ID, formatted with the current culture.
	/// </summary>
	private static string ParentTitle(TestUnit parent)
	{
		return string.IsNullOrWhiteSpace(parent.Title) ? parent.ID.ToString(System.Globalization.CultureInfo.CurrentCulture) : parent.Title;
	}

	/// <summary>
	/// The item is resolved twice. The first read only picks the object to lock and rejects a
	/// missing permission early. Under the lock and transaction, the item is resolved again and all
	/// checks repeat. The draft's fingerprint must match the fresh item before apply runs. Commit
	/// is reached only if apply returns, so any throw skips it.
	/// </summary>
	private static JObject CommitCheckedLibraryEdit<T>(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		User user,
		AiActionPreviewDraft draft,
		Func<T> resolve,
		Func<T, JObject> apply) where T : SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase
	{
		// Warm the same data version before locking. A cached source selection
		// must not decide write permission, and every check runs again in the
		// transaction that can still be rolled back.
		project.DataQuerier.CacheManager.InvalidateData();
		// The preflight item is needed because the lock is taken on a concrete object.
		T preflightItem = resolve();

		EnsureLibraryEditAllowed(project, user, preflightItem);

		try
		{
			using var lockingToken = project.LockManager.LockForStatelessOperation(preflightItem);
			using TestLibraryEditTransaction transaction = new(project);

			// The cache is dropped again once the lock is held, so the checks below use fresh data
			// rather than the preflight read.
			project.DataQuerier.CacheManager.InvalidateData();
			T item = resolve();
			EnsureLibraryEditAllowed(project, user, item);
			// If the item's structure changed since the preview was made, this fails before
			// anything is written.
			EnsureStructureUnchanged(TestLibraryEditFingerprint.Create(item), draft.TargetFingerprint);

			JObject result = apply(item);
			transaction.Commit();
			return result;
		}
		catch (LockException exception)
		{
			throw new AiActionException(AiActionErrorCode.Conflict, exception);
		}
	}

	private static void EnsureLibraryEditAllowed(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, SybeNix.Runtime.Code.BusinessLogic.Base.DBObjectBase item)
	{
		// Only TestUnit and TestCase can pass this check. Any other DBObjectBase is denied.
		bool allowed = item is TestUnit testUnit
			? BasicsService.CanUpdate(project, user, testUnit)
			: item is TestCase testCase
				? BasicsService.CanUpdate(project, user, testCase)
				: false;
		if (!allowed)
			throw new AiActionException(AiActionErrorCode.PermissionDenied);
	}

	/// <summary>
	/// Without a source ID, returns only the source page and the targets. An ID that does not
	/// resolve returns null. A resolved source also adds its item tree. pageSize is fixed at 30,
	/// and offset is echoed back for paging.
	/// </summary>
	internal JObject? CreateProjectImportActionContext(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User? user, string? sourceProjectId, string? query, int offset)
	{
		TestLibraryProjectImportSourceResolver resolver = RequireProjectImportResolver();
		TestLibraryProjectImportSourcePage page = resolver.ListAccessible(project, user, query, offset, false);
		JObject result = new()
		{
			["sources"] = new JArray(page.Projects.Select(source => new JObject
			{
				["projectId"] = source.ProjectId,
				["title"] = source.Title,
			})),
			["hasMore"] = page.HasMore,
			["offset"] = offset,
			["pageSize"] = 30,
			["targets"] = new JArray(ProjectImportService.CreateTargets(project, user).Select(target => new JObject
			{
				["testUnitId"] = target.TestUnitId,
				["path"] = target.Path,
				["canAddTestUnit"] = target.CanAddTestUnit,
				["canAddTestCase"] = target.CanAddTestCase,
			})),
			["maximumExplicitSelectionCount"] = AiQuickRowLimit,
			["maximumAffixLength"] = 500,
			["conflictHandlingOptions"] = new JArray("import", "skip", "rename"),
		};
		// Without a chosen source, no handle is opened and no tree is built.
		if (string.IsNullOrWhiteSpace(sourceProjectId))
			return result;

		using TestLibraryProjectImportSourceHandle? source = resolver.Resolve(project, user, sourceProjectId);
		if (source == null)
			return null;

		result["source"] = new JObject
		{
			["projectId"] = source.Project.UniqueIDAsString,
			["title"] = source.Project.Name ?? string.Empty,
		};
		// parentKey is always present; it is null where the item has no parent.
		result["items"] = new JArray(ProjectImportService.CreateSourceTree(source.Project, source.User).Select(item => new JObject
		{
			["key"] = item.Key,
			["itemId"] = item.ItemId,
			["itemKind"] = item.ItemKind,
			["parentKey"] = item.ParentKey == null ? JValue.CreateNull() : item.ParentKey,
			["title"] = item.Title,
		}));
		return result;
	}

	/// <summary>
	/// The draft keeps the normalized request from Prepare, not the raw arguments, so the commit
	/// replays exactly what was previewed.
	/// </summary>
	private AiActionPreviewHandle PrepareProjectImport(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		User user,
		AiActionActorBinding actor,
		string key,
		JObject arguments)
	{
		TestLibraryProjectImportRequest request = ReadProjectImportRequest(arguments);
		using TestLibraryProjectImportSourceHandle? source = RequireProjectImportResolver().Resolve(project, user, request.SourceProjectId);
		// A source that cannot be resolved for this user is reported as not found.
		if (source == null)
			throw new AiActionException(AiActionErrorCode.ObjectNotFound);

		TestLibraryProjectImportPreparation preparation = ProjectImportService.Prepare(project, user, source.Project, source.User, request);
		// Any non-success preparation code throws before a preview is built or stored.
		ThrowForProjectImportCode(preparation.Code);
		TestLibraryProjectImportPreview preview = preparation.Preview;
		string sourceTitle = source.Project.Name ?? string.Empty;
		// affectedObjectCount is the sum of the four counts: 2 units, 5 cases, 3 variants and 6
		// values give 16.
		JObject result = new()
		{
			["summary"] = AiActionLocalization.PreviewProjectTestLibraryImport(
				sourceTitle,
				preview.TestUnitCount,
				preview.TestCaseCount),
			["operation"] = "import-from-project",
			["entityType"] = "test-library-import",
			["sourceProjectTitle"] = sourceTitle,
			["targetTestUnitId"] = request.TargetTestUnitId,
			["testUnitCount"] = preview.TestUnitCount,
			["testCaseCount"] = preview.TestCaseCount,
			["testVariantCount"] = preview.TestVariantCount,
			["testVariantValueCount"] = preview.TestVariantValueCount,
			["nameConflictCount"] = preview.NameConflictCount,
			["nameConflicts"] = new JArray(preview.NameConflicts.Select(conflict => new JObject
			{
				["itemKind"] = conflict.ItemKind,
				["title"] = conflict.Title,
				["existingTitle"] = conflict.ExistingTitle,
				["resolvedTitle"] = conflict.ResolvedTitle == null ? JValue.CreateNull() : conflict.ResolvedTitle,
			})),
			["affectedObjectCount"] = preview.TestUnitCount + preview.TestCaseCount + preview.TestVariantCount + preview.TestVariantValueCount,
			["executionSemantics"] = "revalidate-source-and-target; compensate-partial-import-on-runtime-failure",
			["riskClass"] = AiActionRiskClass.ProjectData.ToString(),
			["requiresExplicitCommit"] = true,
		};
		// The fingerprint stored here is passed to Execute at commit time, so changes to the
		// target in between can be detected.
		AiActionPreviewDraft draft = new(
			actor,
			"project.test-library.import-from-project",
			key,
			ProjectImportArguments(preparation.Request),
			preparation.Fingerprint,
			result,
			PreviewLifetime);
		return _previewStore.Prepare(draft);
	}

	/// <summary>
	/// draft.Arguments were written by ProjectImportArguments, so they go through the same
	/// validation again. The source is resolved again because access may have changed since the
	/// preview.
	/// </summary>
	private JObject CommitProjectImport(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project, User user, AiActionPreviewDraft draft)
	{
		TestLibraryProjectImportRequest request = ReadProjectImportRequest(draft.Arguments);
		using TestLibraryProjectImportSourceHandle? source = RequireProjectImportResolver().Resolve(project, user, request.SourceProjectId);
		if (source == null)
			throw new AiActionException(AiActionErrorCode.ObjectNotFound);

		TestLibraryProjectImportResult result = ProjectImportService.Execute(
			project,
			user,
			source.Project,
			source.User,
			request,
			draft.TargetFingerprint);
		// A TargetChanged code becomes a Conflict error for the caller.
		ThrowForProjectImportCode(result.Code);
		return new JObject
		{
			["message"] = AiActionLocalization.ImportedProjectTestLibrary(result.ImportedTestUnitCount, result.ImportedTestCaseCount),
			["entityType"] = "test-library-import",
			["testUnitCount"] = result.ImportedTestUnitCount,
			["testCaseCount"] = result.ImportedTestCaseCount,
			["url"] = "/project/test-library",
			["objectVersion"] = result.Fingerprint,
		};
	}

	/// <summary>
	/// The resolver is optional; without it, every import action fails as Unavailable.
	/// </summary>
	private TestLibraryProjectImportSourceResolver RequireProjectImportResolver()
	{
		return _projectImportSourceResolver ?? throw new AiActionException(AiActionErrorCode.Unavailable);
	}

	/// <summary>
	/// Validates, in order: no unknown properties, a required source ID, the target ID, the
	/// selection list and the conflict mode. Then it normalizes the request.
	/// </summary>
	private static TestLibraryProjectImportRequest ReadProjectImportRequest(JObject arguments)
	{
		EnsureProperties(
			arguments,
			"sourceProjectId",
			"targetTestUnitId",
			"selectedItems",
			"testUnitNamePrefix",
			"testUnitNameSuffix",
			"testCaseNamePrefix",
			"testCaseNameSuffix",
			"conflictHandling");
		string sourceProjectId = ReadProjectImportString(arguments, "sourceProjectId", 200, required: true);
		// The target ID must be a JSON integer. It is parsed as a long so that large values fail
		// the range check instead of overflowing: 3000000000 parses but exceeds int.MaxValue. Zero
		// is accepted here, unlike item IDs.
		if (arguments["targetTestUnitId"] is not { Type: JTokenType.Integer }
			|| !long.TryParse(arguments["targetTestUnitId"]!.ToString(), out var targetTestUnitId) || targetTestUnitId is < 0 or > int.MaxValue)
			throw new AiActionException(AiActionErrorCode.InvalidArguments);

		// The limit is checked before duplicates are removed, so repeated entries still count
		// toward AiQuickRowLimit.
		if (arguments["selectedItems"] is not JArray rawSelectedItems
			|| rawSelectedItems.Count is < 1 or > AiQuickRowLimit)
			throw new AiActionException(AiActionErrorCode.InvalidArguments);

		// Duplicates are dropped according to the equality of
		// TestLibraryProjectImportSelectionItem.
		TestLibraryProjectImportSelectionItem[] selectedItems = rawSelectedItems
			.Select(ReadProjectImportSelection)
			.Distinct()
			.ToArray();
		// Matching is case-insensitive; the stored value is lowercase.
		string conflictHandling = ReadProjectImportString(arguments, "conflictHandling", 20, required: true).ToLowerInvariant();
		if (conflictHandling is not ("import" or "skip" or "rename"))
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
		// Value<int> cannot overflow here because the range was checked above. Affixes keep their
		// whitespace, allow up to 500 characters and default to empty when missing.
		return TestLibraryProjectImportService.Normalize(new TestLibraryProjectImportRequest(
			sourceProjectId,
			arguments["targetTestUnitId"]!.Value<int>(),
			selectedItems,
			ReadProjectImportString(arguments, "testUnitNamePrefix", 500, preserveWhitespace: true),
			ReadProjectImportString(arguments, "testUnitNameSuffix", 500, preserveWhitespace: true),
			ReadProjectImportString(arguments, "testCaseNamePrefix", 500, preserveWhitespace: true),
			ReadProjectImportString(arguments, "testCaseNameSuffix", 500, preserveWhitespace: true),
			conflictHandling));
	}

	/// <summary>
	/// Each entry needs exactly the properties itemKind ("unit" or "case", in any case) and itemId.
	/// itemId must be an integer from 1 to int.MaxValue.
	/// </summary>
	private static TestLibraryProjectImportSelectionItem ReadProjectImportSelection(JToken value)
	{
		if (value is not JObject selection)
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
		EnsureProperties(selection, "itemKind", "itemId");
		string itemKind = ReadProjectImportString(selection, "itemKind", 10, required: true).ToLowerInvariant();
		if (itemKind is not ("unit" or "case")
			|| selection["itemId"] is not { Type: JTokenType.Integer }
			|| !long.TryParse(selection["itemId"]!.ToString(), out var itemId) || itemId is <= 0 or > int.MaxValue)
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
		return new TestLibraryProjectImportSelectionItem(itemKind, selection["itemId"]!.Value<int>());
	}

	/// <summary>
	/// A missing optional property gives an empty string. A property that is present but JSON null
	/// is not a string token, so it is rejected even when optional. The length is checked after
	/// trimming unless whitespace is preserved. Required values must not be blank.
	/// </summary>
	private static string ReadProjectImportString(JObject arguments, string name, int maximumLength, bool required = false, bool preserveWhitespace = false)
	{
		JToken? value = arguments[name];
		if (value == null && !required)
			return string.Empty;
		if (value is not { Type: JTokenType.String })
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
		string text = value.Value<string>() ?? string.Empty;
		string normalized = preserveWhitespace ? text : text.Trim();
		if (normalized.Length > maximumLength || (required && string.IsNullOrWhiteSpace(normalized)))
			throw new AiActionException(AiActionErrorCode.InvalidArguments);
		return normalized;
	}

	/// <summary>
	/// Writes the request back into the same property names that ReadProjectImportRequest accepts,
	/// so a stored draft can be parsed again.
	/// </summary>
	private static JObject ProjectImportArguments(TestLibraryProjectImportRequest request)
	{
		return new JObject
		{
			["sourceProjectId"] = request.SourceProjectId,
			["targetTestUnitId"] = request.TargetTestUnitId,
			["selectedItems"] = new JArray(request.SelectedItems.Select(item => new JObject
			{
				["itemKind"] = item.ItemKind,
				["itemId"] = item.ItemId,
			})),
			["testUnitNamePrefix"] = request.TestUnitNamePrefix,
			["testUnitNameSuffix"] = request.TestUnitNameSuffix,
			["testCaseNamePrefix"] = request.TestCaseNamePrefix,
			["testCaseNameSuffix"] = request.TestCaseNameSuffix,
			["conflictHandling"] = request.ConflictHandling,
		};
	}

	/// <summary>
	/// TargetChanged, NotFoundOrDenied and NothingSelected have their own error codes. Any other
	/// non-success code is reported as InvalidArguments.
	/// </summary>
	private static void ThrowForProjectImportCode(TestLibraryProjectImportCode code)
	{
		if (code == TestLibraryProjectImportCode.Success)
			return;
		AiActionErrorCode error = code switch
		{
			TestLibraryProjectImportCode.TargetChanged => AiActionErrorCode.Conflict,
			TestLibraryProjectImportCode.NotFoundOrDenied => AiActionErrorCode.PermissionDenied,
			TestLibraryProjectImportCode.NothingSelected => AiActionErrorCode.ObjectNotFound,
			_ => AiActionErrorCode.InvalidArguments,
		};
		throw new AiActionException(error);
	}
}
