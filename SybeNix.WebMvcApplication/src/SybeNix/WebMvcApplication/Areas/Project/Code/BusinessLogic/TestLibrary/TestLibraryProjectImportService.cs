/*
 * Copies test units and test cases from one project into another in two phases. Prepare normalizes
 * and validates the request, looks up each selected source item again under the source user's view
 * rights, checks rights on the destination target, simulates name conflicts into a preview without
 * writing, and hashes the relevant stored state into a fingerprint. Execute locks the destination
 * project object, reruns Prepare, compares the caller's expected fingerprint, and then clones
 * variants, units and cases. If any step throws, it deletes whatever was added since a snapshot
 * taken before writing. CreateSourceTree and CreateTargets build the lists a caller chooses from.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using SybeNix.Runtime.Code.BusinessLogic.Attributes;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestVariants;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TreeControllers;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.Variants;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Areas.Project.Code.BusinessLogic.TestLibrary;

/// <summary>
/// Imports test units and test cases from a source project into a destination project.
/// </summary>
public sealed class TestLibraryProjectImportService
{
	/// <summary>
	/// Canonical kind for a selected item. NormalizeKind maps trimmed, case-insensitive input onto
	/// these exact strings and maps anything else to empty, which IsValid rejects. The kinds also
	/// prefix tree keys, for example "unit:12".
	/// </summary>
	public const string UnitKind = "unit";

	public const string CaseKind = "case";

	/// <summary>
	/// Conflict modes. Import keeps a colliding name, skip drops the item (and, for a unit, its
	/// whole subtree), and rename appends " (n)". NormalizeConflictHandling turns any other value
	/// into import.
	/// </summary>
	public const string ConflictImport = "import";

	public const string ConflictSkip = "skip";

	public const string ConflictRename = "rename";

	/// <summary>
	/// Caps the number of selection items, checked on the raw list in Prepare and again in IsValid.
	/// IsValid also uses it as the length limit for SourceProjectId.
	/// </summary>
	public const int MaximumExplicitSelectionCount = 200;

	/// <summary>
	/// Limit for each of the four name affixes, measured after NormalizePrefix or NormalizeSuffix
	/// has trimmed them.
	/// </summary>
	public const int MaximumAffixLength = 500;

	/// <summary>
	/// Only this many conflicts are kept as display samples; ConflictCount keeps counting past it.
	/// </summary>
	public const int PreviewConflictLimit = 20;

	/// <summary>
	/// Builds and validates the whole destination plan without mutating the destination catalogue.
	/// </summary>
	public TestLibraryProjectImportPreparation Prepare(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project destinationProject,
		User destinationUser,
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project sourceProject,
		User sourceUser,
		TestLibraryProjectImportRequest request)
	{
		ArgumentNullException.ThrowIfNull(destinationProject);
		ArgumentNullException.ThrowIfNull(destinationUser);
		ArgumentNullException.ThrowIfNull(sourceProject);
		ArgumentNullException.ThrowIfNull(sourceUser);
		ArgumentNullException.ThrowIfNull(request);

		// Reject hostile selection arrays before any normalization or LINQ traversal.
		if (request.SelectedItems == null ||
			request.SelectedItems.Count == 0 ||
			request.SelectedItems.Count > MaximumExplicitSelectionCount)
		{
			// The count is checked on the raw list, so Distinct in Normalize cannot shrink an
			// oversized request under the limit. The failure still carries a normalized request,
			// and Normalize accepts a null list.
			return Failed(TestLibraryProjectImportCode.InvalidRequest, Normalize(request));
		}
		var normalizedRequest = Normalize(request);
		// Rejects a malformed request, a SourceProjectId that does not match sourceProject
		// (compared case-insensitively), and an import of a project into itself.
		if (!IsValid(normalizedRequest) ||
			!string.Equals(normalizedRequest.SourceProjectId, sourceProject.UniqueIDAsString, StringComparison.OrdinalIgnoreCase) ||
			string.Equals(destinationProject.UniqueIDAsString, sourceProject.UniqueIDAsString, StringComparison.OrdinalIgnoreCase))
		{
			return Failed(TestLibraryProjectImportCode.InvalidRequest, normalizedRequest);
		}
		// The destination user must always be active. The source user's active flag only matters
		// while the source project has user management enabled.
		if (!destinationUser.IsActive || (!sourceProject.Settings.IsUserManagementDisabled && !sourceUser.IsActive))
		{
			return Failed(TestLibraryProjectImportCode.NotFoundOrDenied, normalizedRequest);
		}
		// One missing or hidden ID fails the whole request instead of being dropped silently.
		var selection = ResolveSelection(sourceProject, sourceUser, normalizedRequest.SelectedItems);
		if (!selection.AllRequestedItemsAccessible)
		{
			return Failed(TestLibraryProjectImportCode.NotFoundOrDenied, normalizedRequest);
		}
		if (selection.Units.Count == 0 && selection.Cases.Count == 0)
		{
			return Failed(TestLibraryProjectImportCode.NothingSelected, normalizedRequest);
		}
		// Unit-creation rights are required only when units are selected, and case-creation rights
		// only when loose cases are selected. Target 0, the project root, fails whenever a loose
		// case is selected.
		var targetResolution = ResolveTarget(
			destinationProject,
			destinationUser,
			normalizedRequest.TargetTestUnitId,
			selection.Units.Count > 0,
			selection.Cases.Count > 0);
		if (!targetResolution.Succeeded)
		{
			return Failed(TestLibraryProjectImportCode.NotFoundOrDenied, normalizedRequest);
		}
		// Simulates names and counts against the current destination without storing anything.
		var preview = CreatePreview(
			destinationProject,
			sourceProject,
			sourceUser,
			targetResolution.Target,
			selection,
			normalizedRequest);
		// Hashes the identities and modification ticks of every object the plan depends on, so any
		// later change to them produces a different value.
		var fingerprint = CreateFingerprint(
			destinationProject,
			sourceProject,
			targetResolution.Target,
			selection,
			normalizedRequest);
		return new TestLibraryProjectImportPreparation(
			TestLibraryProjectImportCode.Succeeded,
			normalizedRequest,
			targetResolution.Target,
			selection.Units,
			selection.Cases,
			preview,
			fingerprint);
	}

	/// <summary>
	/// Revalidates the plan under a process-local destination lock and,
	/// when requested, rejects a target revision that changed after preview.
	/// </summary>
	public TestLibraryProjectImportResult Execute(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project destinationProject,
		User destinationUser,
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project sourceProject,
		User sourceUser,
		TestLibraryProjectImportRequest request,
		string? expectedFingerprint = null)
	{
		// Execute calls that lock the same project instance run one at a time. Revalidation, the
		// fingerprint comparison and all writes happen inside this one critical section.
		lock (destinationProject)
		{
			var preparation = Prepare(
				destinationProject,
				destinationUser,
				sourceProject,
				sourceUser,
				request);
			if (preparation.Code != TestLibraryProjectImportCode.Succeeded)
			{
				// Failure codes pass through with zero counts and the empty fingerprint that
				// Failed produces.
				return new TestLibraryProjectImportResult(preparation.Code, 0, 0, preparation.Fingerprint);
			}
			// The comparison runs only when the caller supplies a non-blank fingerprint.
			// Convert.ToHexString always emits uppercase, so an ordinal comparison is enough.
			if (!string.IsNullOrWhiteSpace(expectedFingerprint) &&
				!string.Equals(expectedFingerprint, preparation.Fingerprint, StringComparison.Ordinal))
			{
				return new TestLibraryProjectImportResult(
					TestLibraryProjectImportCode.TargetChanged,
					0,
					0,
					preparation.Fingerprint);
			}
			return ExecutePrepared(
				destinationProject,
				destinationUser,
				sourceProject,
				sourceUser,
				preparation);
		}
	}

	/// <summary>
	/// Failure shape: no target, empty unit and case lists, no preview, and an empty fingerprint.
	/// </summary>
	private static TestLibraryProjectImportPreparation Failed(
		TestLibraryProjectImportCode code,
		TestLibraryProjectImportRequest request) =>
		new(
			code,
			request,
			null,
			Array.Empty<TestUnit>(),
			Array.Empty<TestCase>(),
			null,
			string.Empty);

	/// <summary>
	/// Defends the method itself, rather than only the controller,
	/// against forged request shapes.
	/// </summary>
	private static bool IsValid(TestLibraryProjectImportRequest request)
	{
		// Runs on the normalized request. Here kinds are already canonical or empty, affixes are
		// trimmed on their outer side, and ConflictHandling is always one of the three modes.
		// TargetTestUnitId 0 means the project root. Normalize sorts items by kind (ordinal, so
		// "case" before "unit") and then by ID, so two form submissions that differ only in order
		// or whitespace normalize identically.
		return !string.IsNullOrWhiteSpace(request.SourceProjectId) &&
			   request.SourceProjectId.Length <= MaximumExplicitSelectionCount &&
			   request.TargetTestUnitId >= 0 &&
			   request.SelectedItems is { Count: > 0 and <= MaximumExplicitSelectionCount } &&
			   request.SelectedItems.All(item =>
				   item.ItemId > 0 &&
				   (item.ItemKind == UnitKind || item.ItemKind == CaseKind)) &&
			   request.TestUnitNamePrefix.Length <= MaximumAffixLength &&
			   request.TestUnitNameSuffix.Length <= MaximumAffixLength &&
			   request.TestCaseNamePrefix.Length <= MaximumAffixLength &&
			   request.TestCaseNameSuffix.Length <= MaximumAffixLength &&
			   (request.ConflictHandling == ConflictImport ||
				request.ConflictHandling == ConflictSkip ||
				request.ConflictHandling == ConflictRename);
	}

	/// <summary>
	/// Deterministic request normalization is part of the fingerprint:
	/// HTML form order,
	/// harmless whitespace,
	/// and user selection order must not change the confirmation.
	/// </summary>
	public static TestLibraryProjectImportRequest Normalize(
		TestLibraryProjectImportRequest request) =>
		new(
			request.SourceProjectId?.Trim() ?? string.Empty,
			request.TargetTestUnitId,
			(request.SelectedItems ?? Array.Empty<TestLibraryProjectImportSelectionItem>())
			.Where(item => item != null)
			.Select(item => new TestLibraryProjectImportSelectionItem(
				NormalizeKind(item.ItemKind),
				item.ItemId))
			.Distinct()
			.OrderBy(item => item.ItemKind, StringComparer.Ordinal)
			.ThenBy(item => item.ItemId)
			.ToArray(),
			NormalizePrefix(request.TestUnitNamePrefix),
			NormalizeSuffix(request.TestUnitNameSuffix),
			NormalizePrefix(request.TestCaseNamePrefix),
			NormalizeSuffix(request.TestCaseNameSuffix),
			NormalizeConflictHandling(request.ConflictHandling));

	/// <summary>
	/// Only leading whitespace is removed, so a separator such as the trailing space in "Copy - "
	/// survives.
	/// </summary>
	private static string NormalizePrefix(string? value) =>
		(value ?? string.Empty).TrimStart();

	/// <summary>
	/// Only trailing whitespace is removed. For example, " (old)   " becomes " (old)", which keeps
	/// the leading space that separates it from the title.
	/// </summary>
	private static string NormalizeSuffix(string? value) =>
		(value ?? string.Empty).TrimEnd();

	/// <summary>
	/// Trims and compares case-insensitively: " SKIP " gives skip. Null, blank or unknown values
	/// give import, the permissive default.
	/// </summary>
	public static string NormalizeConflictHandling(string? value)
	{
		if (string.Equals(value?.Trim(), ConflictSkip, StringComparison.OrdinalIgnoreCase))
		{
			return ConflictSkip;
		}
		return string.Equals(value?.Trim(), ConflictRename, StringComparison.OrdinalIgnoreCase)
			? ConflictRename
			: ConflictImport;
	}

	/// <summary>
	/// Returns empty for anything that is not unit or case. IsValid then fails the request on that
	/// empty kind.
	/// </summary>
	private static string NormalizeKind(string? value)
	{
		if (string.Equals(value?.Trim(), UnitKind, StringComparison.OrdinalIgnoreCase))
		{
			return UnitKind;
		}
		return string.Equals(value?.Trim(), CaseKind, StringComparison.OrdinalIgnoreCase)
			? CaseKind
			: string.Empty;
	}

	/// <summary>
	/// Internal transaction implementation; public call sites use Execute.
	/// </summary>
	private static TestLibraryProjectImportResult ExecutePrepared(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project destination,
		User destinationUser,
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project source,
		User sourceUser,
		TestLibraryProjectImportPreparation preparation)
	{
		// Records only IDs and the variant flag. Compensation can therefore delete what was added,
		// but it cannot undo edits to objects that already existed.
		var before = CaptureDestination(destination);
		try
		{
			// Materialize variant metadata first because copied attributes
			// refer to variant identities that already exist in the destination.
			EnsureVariants(destination, source);

			// Carries the destination user as the actor for deep clones, along with the running
			// counts and the top-level clones.
			var counts = new MutableImportCounts(destinationUser);
			// Source tree controllers use the source user, so children hidden from that user are
			// skipped exactly as in the preview.
			var sourceUnitTree = new TestUnitTreeController(source, sourceUser);
			var sourceCaseTree = new TestCaseTreeController(source, sourceUser);

			// Children are filtered through the authorization-aware tree,
			// but every persisted object is a destination clone.
			foreach (var unit in preparation.SourceUnits)
			{
				// Each selected unit is copied recursively under the target. The returned clone is
				// not needed here.
				ImportUnit(destination, unit, preparation.Target, preparation.Request,
					sourceUnitTree, sourceCaseTree, counts);
			}
			// At the root, ResolveTarget has already rejected loose cases. With a null target,
			// SourceCases is therefore empty.
			if (!DBObjectBase.IsNullOrEmpty(preparation.Target))
			{
				foreach (var testCase in preparation.SourceCases)
				{
					ImportCase(destination, testCase, preparation.Target,
						preparation.Request, counts);
				}
			}

			// Recalculation runs once, after all clones are stored.
			Recalculate(destination, preparation.Target, counts.ImportedTopLevelUnits);
			// Recomputed after the writes, so it describes the destination as it now is rather
			// than repeating the preview value.
			var fingerprint = CreateFingerprint(
				destination,
				source,
				preparation.Target,
				new TestLibraryProjectImportSelection(
					preparation.SourceUnits,
					preparation.SourceCases,
					true),
				preparation.Request);
			return new TestLibraryProjectImportResult(
				TestLibraryProjectImportCode.Succeeded,
				counts.UnitCount,
				counts.CaseCount,
				fingerprint);
		}
		catch (Exception executionException)
		{
			try
			{
				// Compensation runs before the exception propagates. If compensation also fails,
				// both exceptions are wrapped together.
				RestoreDestination(destination, before);
			}
			catch (Exception restoreException)
			{
				throw new InvalidOperationException(
					"Project import failed and destination compensation was incomplete.",
					new AggregateException(executionException, restoreException));
			}
			// A bare rethrow keeps the original exception and stack trace when compensation
			// succeeded.
			throw;
		}
	}

	/// <summary>
	/// Enables test variants in the destination and clones every source variant into it.
	/// </summary>
	private static void EnsureVariants(SybeNix.Runtime.Code.BusinessLogic.Projects.Project destination, SybeNix.Runtime.Code.BusinessLogic.Projects.Project source)
	{
		// A source without test variants leaves the destination setting and variants untouched.
		if (!source.Settings.RawUseTestVariants)
		{
			return;
		}
		// Turns variants on in the destination and stores that setting. RestoreDestination reverts
		// it through the snapshot flag.
		if (!destination.Settings.RawUseTestVariants)
		{
			destination.Settings.RawUseTestVariants = true;
			destination.Settings.Store();
		}
		foreach (var sourceVariant in source.TestVariantManager.GetAllTestVariants())
		{
			TestVariantCloneController.Clone(sourceVariant, destination);
		}
	}

	private static TestUnit? ImportUnit(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project destination,
		TestUnit source,
		TestUnit? target,
		TestLibraryProjectImportRequest request,
		TestUnitTreeController unitAccess,
		TestCaseTreeController caseAccess,
		MutableImportCounts counts)
	{
		// A unit hidden from the source user is skipped together with everything below it.
		if (!unitAccess.CanViewTestUnit(source))
		{
			return null;
		}
		var adjustedTitle = AdjustName(
			source.Title,
			request.TestUnitNamePrefix,
			request.TestUnitNameSuffix);
		// Conflicts are checked against the titles of the destination siblings under the target,
		// read again on each call.
		var title = ResolveName(
			adjustedTitle,
			GetSiblingUnitTitles(destination, target).ToArray(),
			request);
		// In skip mode a conflict returns null, and the unit's children are never visited.
		if (title == null)
		{
			return null; // Skip the source subtree deliberately.
		}

		// The shallow clone creates only the unit under the target. Its children are imported by
		// the loops below, each with its own view check.
		var clone = TestUnitCloneController.ShallowClone(source, destination, target);
		clone.Title = title;
		clone.Store();
		counts.UnitCount++;
		// Only clones placed directly at the root are collected; Recalculate visits them one by
		// one when there is no target.
		if (DBObjectBase.IsNullOrEmpty(target))
		{
			counts.ImportedTopLevelUnits.Add(clone);
		}

		// Children are visited in the order TestUnit's comparison defines, recursing with the new
		// clone as their parent.
		foreach (var childUnit in source.ChildTestUnits.OrderBy(item => item))
		{
			ImportUnit(destination, childUnit, clone, request, unitAccess, caseAccess, counts);
		}
		foreach (var childCase in source.ChildTestCases.OrderBy(item => item))
		{
			if (caseAccess.CanViewTestCase(childCase))
			{
				ImportCase(destination, childCase, clone, request, counts);
			}
		}
		return clone;
	}

	private static void ImportCase(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project destination,
		TestCase source,
		TestUnit target,
		TestLibraryProjectImportRequest request,
		MutableImportCounts counts)
	{
		// Compares the adjusted title with the titles of the cases already under the target unit,
		// treating a null title as empty.
		var title = ResolveName(
			AdjustName(source.Title, request.TestCaseNamePrefix, request.TestCaseNameSuffix),
			target.ChildTestCases.Select(testCase => testCase.Title ?? string.Empty).ToArray(),
			request);
		if (title == null)
		{
			return;
		}
		// The deep clone uses the CreateObjects attribute mode and the destination user as actor.
		// The title is overwritten and stored afterwards.
		var clone = TestCaseCloneController.DeepClone(
			source,
			destination,
			target,
			AttributeMaterialization.CreateObjects,
			counts.Actor);
		clone.Title = title;
		clone.Store();
		counts.CaseCount++;
	}

	/// <summary>
	/// Recalculates the target once, or each imported top-level unit when importing into the root.
	/// </summary>
	private static void Recalculate(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		TestUnit target,
		IEnumerable<TestUnit> topLevelUnits)
	{
		var recalculator = new ProjectContextRecalculatorTestUnit(project);
		// With a real target, only that unit is recalculated. At the root, each imported top-level
		// clone is recalculated instead.
		if (!DBObjectBase.IsNullOrEmpty(target))
		{
			recalculator.RecalculateCalculatedValues(target);
			return;
		}
		foreach (var unit in topLevelUnits)
		{
			recalculator.RecalculateCalculatedValues(unit);
		}
	}

	/// <summary>
	/// All units and all cases (deep, flat) are captured by ID, plus each variant's value IDs keyed
	/// by variant ID.
	/// </summary>
	private static DestinationSnapshot CaptureDestination(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project)
	{
		var variants = project.TestVariantManager.GetAllTestVariants();
		return new DestinationSnapshot(
			project.Settings.RawUseTestVariants,
			project.TestUnitManager.GetAllTestUnits().Select(unit => unit.ID).ToHashSet(),
			project.TestCaseManager.GetAllTestCasesDeepFlat().Select(testCase => testCase.ID).ToHashSet(),
			variants.ToDictionary(
				variant => variant.ID,
				variant => variant.Values.Select(value => value.ID).ToHashSet()));
	}

	private static void RestoreDestination(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		DestinationSnapshot before)
	{
		// Collects every unit whose ID was not present before the import.
		var currentUnits = project.TestUnitManager.GetAllTestUnits()
			.Where(unit => !before.UnitIds.Contains(unit.ID))
			.ToArray();
		// Deletes only the roots of the new subtrees: new units with no parent or with a parent
		// that already existed. The comment below says Delete removes the children.
		foreach (var root in currentUnits.Where(unit =>
			DBObjectBase.IsNullOrEmpty(unit.Parent) ||
			before.UnitIds.Contains(unit.Parent.ID)))
		{
			// Delete one root at a time because Delete recursively removes children.
			root.Delete();
		}
		// Queried again after the unit deletions, so only new cases still present are found, for
		// example cases imported under a target unit that already existed.
		foreach (var testCase in project.TestCaseManager.GetAllTestCasesDeepFlat()
			.Where(testCase => !before.CaseIds.Contains(testCase.ID))
			.ToArray())
		{
			testCase.Delete();
		}
		// A variant missing from the snapshot is deleted outright. A variant that already existed
		// loses only the values added since then.
		foreach (var variant in project.TestVariantManager.GetAllTestVariants().ToArray())
		{
			if (!before.VariantValueIds.TryGetValue(variant.ID, out var retainedValues))
			{
				variant.Delete();
				continue;
			}
			foreach (var value in variant.Values.Where(value => !retainedValues.Contains(value.ID))
				.ToArray())
			{
				value.Delete();
			}
		}
		// The flag is stored only when it actually differs from the snapshot.
		if (project.Settings.RawUseTestVariants != before.RawUseTestVariants)
		{
			project.Settings.RawUseTestVariants = before.RawUseTestVariants;
			project.Settings.Store();
		}
	}

	private static TestLibraryProjectImportPreview CreatePreview(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project destinationProject,
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project sourceProject,
		User sourceUser,
		TestUnit? target,
		TestLibraryProjectImportSelection selection,
		TestLibraryProjectImportRequest request)
	{
		// Mirrors ExecutePrepared step by step while tracking titles in memory instead of writing.
		var counts = new MutablePreview();
		var sourceUnitTree = new TestUnitTreeController(sourceProject, sourceUser);
		var sourceCaseTree = new TestCaseTreeController(sourceProject, sourceUser);
		// Seeds the simulation with the target's existing unit and case titles.
		var state = CreateTargetState(destinationProject, target);
		AddVariantCounts(counts, destinationProject, sourceProject);
		foreach (var unit in selection.Units)
		{
			AddUnitPreview(counts, unit, request, sourceUnitTree, sourceCaseTree, state);
		}
		foreach (var testCase in selection.Cases)
		{
			AddCasePreview(counts, testCase, request, state);
		}
		return new TestLibraryProjectImportPreview(
			counts.UnitCount,
			counts.CaseCount,
			counts.VariantCount,
			counts.VariantValueCount,
			counts.ConflictCount,
			counts.Conflicts);
	}

	private static void AddVariantCounts(
		MutablePreview counts,
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project destination,
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project source)
	{
		// Matches the EnsureVariants early return, so no variant counts appear when the source has
		// no variants.
		if (!source.Settings.RawUseTestVariants)
		{
			return;
		}
		var destinationVariants = destination.TestVariantManager.GetAllTestVariants();
		foreach (var sourceVariant in source.TestVariantManager.GetAllTestVariants())
		{
			// Variants match by ordinal name, while values match by invariant case-insensitive
			// name. For example, source "OS" with values Linux and Windows against destination
			// "OS" with value "linux" adds 1 to VariantValueCount and nothing to VariantCount.
			var destinationVariant = destinationVariants.FirstOrDefault(candidate =>
				string.Equals(candidate.Name, sourceVariant.Name));
			if (destinationVariant == null)
			{
				counts.VariantCount++;
				counts.VariantValueCount += sourceVariant.Values.Count;
				continue;
			}
			counts.VariantValueCount += sourceVariant.Values.Count(sourceValue =>
				!destinationVariant.Values.Any(destinationValue =>
					string.Equals(sourceValue.Name, destinationValue.Name, StringComparison.InvariantCultureIgnoreCase)));
		}
	}

	private static void AddUnitPreview(
		MutablePreview counts,
		TestUnit source,
		TestLibraryProjectImportRequest request,
		TestUnitTreeController unitAccess,
		TestCaseTreeController caseAccess,
		PreviewTargetState targetState)
	{
		// Same view check as ImportUnit, so the preview counts the same subtrees.
		if (!unitAccess.CanViewTestUnit(source))
		{
			return;
		}
		var sourceTitle = AdjustName(
			source.Title,
			request.TestUnitNamePrefix,
			request.TestUnitNameSuffix);
		var title = ResolvePreviewName(
			counts,
			UnitKind,
			sourceTitle,
			targetState.UnitTitles,
			request);
		if (title == null)
		{
			return;
		}
		// Adding the resolved title means a later selected sibling conflicts with it, as it would
		// with the stored clone.
		targetState.UnitTitles.Add(title);
		counts.UnitCount++;
		// A new clone starts with no children, so its subtree is checked only against names
		// generated inside it.
		var childState = new PreviewTargetState();
		foreach (var child in source.ChildTestUnits.OrderBy(item => item))
		{
			AddUnitPreview(counts, child, request, unitAccess, caseAccess, childState);
		}
		foreach (var child in source.ChildTestCases.OrderBy(item => item))
		{
			if (caseAccess.CanViewTestCase(child))
			{
				AddCasePreview(counts, child, request, childState);
			}
		}
	}

	private static void AddCasePreview(
		MutablePreview counts,
		TestCase source,
		TestLibraryProjectImportRequest request,
		PreviewTargetState targetState)
	{
		var sourceTitle = AdjustName(
			source.Title,
			request.TestCaseNamePrefix,
			request.TestCaseNameSuffix);
		var title = ResolvePreviewName(
			counts,
			CaseKind,
			sourceTitle,
			targetState.CaseTitles,
			request);
		if (title == null)
		{
			return;
		}
		// Later cases under the same parent are compared against this title too.
		targetState.CaseTitles.Add(title);
		counts.CaseCount++;
	}

	/// <summary>
	/// Counts conflicts by occurrence while retaining only a bounded display sample.
	/// Two siblings can conflict with the same preexisting destination item,
	/// and every one of those occurrences must be announced.
	/// </summary>
	private static string? ResolvePreviewName(
		MutablePreview counts,
		string kind,
		string title,
		IReadOnlyCollection<string> existingTitles,
		TestLibraryProjectImportRequest request)
	{
		// Uses the same trimmed, current-culture, case-insensitive match as NameConflicts, but
		// keeps the matched existing title for the report.
		var conflictingTitle = existingTitles.FirstOrDefault(candidate =>
			string.Equals(candidate.Trim(), title.Trim(), StringComparison.CurrentCultureIgnoreCase));
		if (conflictingTitle == null)
		{
			return title;
		}
		var resolvedTitle = request.ConflictHandling switch
		{
			ConflictSkip => null,
			ConflictRename => CreateUniqueName(title, existingTitles),
			_ => title,
		};
		// Counted in every mode, including import. Two siblings that collide with the same
		// existing title count twice.
		counts.ConflictCount++;
		if (counts.Conflicts.Count < PreviewConflictLimit)
		{
			counts.Conflicts.Add(new TestLibraryProjectImportConflict(
				kind,
				title,
				conflictingTitle,
				resolvedTitle));
		}
		return resolvedTitle;
	}

	/// <summary>
	/// Seeds the preview with the existing unit and case titles below the target,
	/// so that names generated during the simulation are tracked alongside them.
	/// </summary>
	private static PreviewTargetState CreateTargetState(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		TestUnit? target)
	{
		var state = new PreviewTargetState();
		// At the root these are the destination's root unit titles. The root holds no cases, so
		// case titles are seeded only for a real target.
		state.UnitTitles.AddRange(GetSiblingUnitTitles(project, target));
		if (!DBObjectBase.IsNullOrEmpty(target))
		{
			state.CaseTitles.AddRange(target.ChildTestCases.Select(testCase => testCase.Title ?? string.Empty));
		}
		return state;
	}

	private static string CreateFingerprint(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project destination,
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project source,
		TestUnit? target,
		TestLibraryProjectImportSelection selection,
		TestLibraryProjectImportRequest request)
	{
		// The fingerprint intentionally contains persistent state only.
		var components = new List<string>
		{
			destination.UniqueIDAsString,
			source.UniqueIDAsString,
			request.TargetTestUnitId.ToString(CultureInfo.InvariantCulture),
			request.ConflictHandling,
			request.TestUnitNamePrefix,
			request.TestUnitNameSuffix,
			request.TestCaseNamePrefix,
			request.TestCaseNameSuffix,
			DestinationOrderStamp(destination, target),
			VariantStamp(destination),
			VariantStamp(source),
		};
		// Adds every logical object of each selected unit and case, de-duplicated by table and ID
		// and sorted, so selection order cannot change the hash.
		components.AddRange(
			selection.Units.SelectMany(TestLibraryStructureService.GetLogicalObjects)
			.Concat(selection.Cases.SelectMany(TestLibraryStructureService.GetLogicalObjects))
			.DistinctBy(item => $"{item.TableName}:{item.ID}")
			.OrderBy(item => item.TableName, StringComparer.Ordinal)
			.ThenBy(item => item.ID)
			.Select(ObjectStamp));
		// SHA-256 over the '|'-joined UTF-8 text gives 64 uppercase hex characters.
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(
			string.Join('|', components))));
	}

	private static string DestinationOrderStamp(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		TestUnit? target)
	{
		// The sibling set is the root units, or the target's child units and child cases. An
		// addition, deletion or edit there changes the stamp.
		var siblings = DBObjectBase.IsNullOrEmpty(target)
			? project.TestUnitManager.GetRootTestUnits().Cast<DBObjectBase>()
			: target.ChildTestUnits.Cast<DBObjectBase>().Concat(target.ChildTestCases);
		// Sorting by table name and then ID makes the stamp independent of enumeration order.
		return string.Join(';', siblings
			.OrderBy(item => item.TableName, StringComparer.Ordinal)
			.ThenBy(item => item.ID)
			.Select(ObjectStamp));
	}

	/// <summary>
	/// Covers every variant and its values by ID, modification ticks and name, so any variant
	/// change in either project alters the fingerprint.
	/// </summary>
	private static string VariantStamp(SybeNix.Runtime.Code.BusinessLogic.Projects.Project project) =>
		string.Join(';', project.TestVariantManager.GetAllTestVariants()
			.OrderBy(variant => variant.ID)
			.Select(variant => string.Join(',',
				ObjectStamp(variant),
				variant.Name,
				string.Join(':', variant.Values
					.OrderBy(value => value.ID)
					.Select(ObjectStamp)))));

	/// <summary>
	/// The ticks distinguish a replacement that reuses a database identifier.
	/// </summary>
	private static string ObjectStamp(DBObjectBase item) =>
		string.Join(':',
			item.TableName,
			item.ID.ToString(CultureInfo.InvariantCulture),
			item.DateModified.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture));

	/// <summary>
	/// Trims the title but not the already normalized affixes. For example, prefix "Copy " with
	/// title "  Login  " gives "Copy Login".
	/// </summary>
	private static string AdjustName(string? value, string prefix, string suffix) =>
		prefix + (value ?? string.Empty).Trim() + suffix;

	private static string? ResolveName(
		string title,
		IReadOnlyCollection<string> existingTitles,
		TestLibraryProjectImportRequest request)
	{
		// Without a conflict the title is used unchanged in every mode.
		if (!NameConflicts(title, existingTitles))
		{
			return title;
		}
		return request.ConflictHandling switch
		{
			ConflictSkip => null,
			ConflictRename => CreateUniqueName(title, existingTitles),
			_ => title,
		};
	}

	private static string CreateUniqueName(string title, IReadOnlyCollection<string> existingTitles)
	{
		// A blank title falls back to the localized resource text as the base name.
		var baseName = string.IsNullOrWhiteSpace(title)
			? WebUiRes.UiImportedItem_2EF46F43
			: title.Trim();
		// Numbering starts at 2. With existing "Login" and "login (2)", the candidate "Login (2)"
		// conflicts case-insensitively, so the result is "Login (3)". The number is formatted in
		// the current culture.
		for (var index = 2; index < int.MaxValue; index++)
		{
			var candidate = baseName + " (" + index.ToString(CultureInfo.CurrentCulture) + ")";
			if (!NameConflicts(candidate, existingTitles))
			{
				return candidate;
			}
		}
		return title;
	}

	/// <summary>
	/// Compares trimmed titles case-insensitively in the current culture.
	/// </summary>
	private static bool NameConflicts(string title, IEnumerable<string> existingTitles) =>
		existingTitles.Any(candidate =>
			string.Equals(candidate.Trim(), title.Trim(), StringComparison.CurrentCultureIgnoreCase));

	private static IEnumerable<string> GetSiblingUnitTitles(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		TestUnit? parent)
	{
		// A real parent supplies its child unit titles; otherwise the project's root unit titles
		// are used. Null titles become empty.
		if (!DBObjectBase.IsNullOrEmpty(parent))
		{
			return parent.ChildTestUnits.Select(unit => unit.Title ?? string.Empty);
		}
		return project.TestUnitManager.GetRootTestUnits().Select(unit => unit.Title ?? string.Empty);
	}

	/// <summary>
	/// Builds the permission-filtered source tree as a service-level contract.
	/// </summary>
	public IReadOnlyList<TestLibraryProjectImportTreeItem> CreateSourceTree(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		User user)
	{
		// An inactive user gets an empty tree unless user management is disabled for the project.
		if (!project.Settings.IsUserManagementDisabled && !user.IsActive)
		{
			return Array.Empty<TestLibraryProjectImportTreeItem>();
		}
		var result = new List<TestLibraryProjectImportTreeItem>();
		var unitAccess = new TestUnitTreeController(project, user);
		var caseAccess = new TestCaseTreeController(project, user);
		// Produces a flat depth-first list. Each item's parent key ("unit:ID") lets the caller
		// rebuild the hierarchy, and within a unit the child units come before its cases.
		foreach (var unit in project.TestUnitManager.GetRootTestUnits().OrderBy(item => item))
		{
			AddSourceUnit(result, unit, null, unitAccess, caseAccess);
		}
		return result;
	}

	/// <summary>
	/// Builds an operation-specific target tree. ID 0 is the
	/// selected project's root and always rechecks current permissions.
	/// </summary>
	public IReadOnlyList<TestLibraryProjectImportTarget> CreateTargets(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		User user)
	{
		// Unlike CreateSourceTree, any inactive user gets no targets, whatever the user-management
		// setting.
		if (!user.IsActive)
		{
			return Array.Empty<TestLibraryProjectImportTarget>();
		}
		var result = new List<TestLibraryProjectImportTarget>();
		var rootActions = new TestUnitRootUserActionsController(project, user);
		// The root appears only with import/export rights at the root, as ID 0 with an empty path
		// and no case creation.
		if (rootActions.CanImportExport())
		{
			result.Add(new TestLibraryProjectImportTarget(
				0,
				string.Empty,
				rootActions.CanAddNewTestUnit(),
				false));
		}
		var treeController = new TestUnitTreeController(project, user);
		// Units are ordered by full visual path. Each one must be visible and allow import/export
		// before it is offered.
		foreach (var unit in project.TestUnitManager.GetAllTestUnits().OrderBy(item => item.FullVisualPath))
		{
			if (!treeController.CanViewTestUnit(unit))
			{
				continue;
			}
			var actions = new TestUnitUserActionsController(project, user);
			if (!actions.CanImportExport(unit))
			{
				continue;
			}
			// Falls back to the title, and then to an empty string, when no visual path exists.
			result.Add(new TestLibraryProjectImportTarget(
				unit.ID,
				unit.FullVisualPath ?? unit.Title ?? string.Empty,
				actions.CanAddTestUnit(unit),
				actions.CanAddTestCase(unit)));
		}
		return result;
	}

	/// <summary>
	/// Checks import and creation rights on the target; the project root accepts no test cases.
	/// </summary>
	private static TestLibraryProjectImportTargetResolution ResolveTarget(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		User user,
		int targetId,
		bool requireUnitCreation,
		bool requireCaseCreation)
	{
		// Root target: succeeds only with import/export rights, unit-creation rights when units
		// are selected, and no loose cases.
		if (targetId == 0)
		{
			var rootActions = new TestUnitRootUserActionsController(project, user);
			return new TestLibraryProjectImportTargetResolution(
				rootActions.CanImportExport() &&
					(!requireUnitCreation || rootActions.CanAddNewTestUnit()) &&
					!requireCaseCreation,
				null);
		}
		// An unknown ID and a unit hidden from the destination user both give the same failure.
		var target = project.TestUnitManager.GetTestUnitByID(targetId);
		if (DBObjectBase.IsNullOrEmpty(target) ||
			!new TestUnitTreeController(project, user).CanViewTestUnit(target))
		{
			return new TestLibraryProjectImportTargetResolution(false, null);
		}
		var actions = new TestUnitUserActionsController(project, user);
		// Each requested capability must hold on the target unit itself.
		var succeeded = actions.CanImportExport(target) &&
			(!requireUnitCreation || actions.CanAddTestUnit(target)) &&
			(!requireCaseCreation || actions.CanAddTestCase(target));
		return new TestLibraryProjectImportTargetResolution(succeeded, target);
	}

	private static TestLibraryProjectImportSelection ResolveSelection(
		SybeNix.Runtime.Code.BusinessLogic.Projects.Project project,
		User user,
		IEnumerable<TestLibraryProjectImportSelectionItem> requested)
	{
		var unitAccess = new TestUnitTreeController(project, user);
		var caseAccess = new TestCaseTreeController(project, user);
		var units = new List<TestUnit>();
		var cases = new List<TestCase>();
		var accessible = true;
		// Re-query the source project rather than trusting serialized entities.
		// This prevents forged IDs and permission drift between preview and import.
		foreach (var item in requested)
		{
			// Each ID is looked up again in the source project and must be visible to the source
			// user; otherwise the whole selection is marked inaccessible.
			if (item.ItemKind == UnitKind)
			{
				var unit = project.TestUnitManager.GetTestUnitByID(item.ItemId);
				if (!DBObjectBase.IsNullOrEmpty(unit) && unitAccess.CanViewTestUnit(unit))
				{
					units.Add(unit);
				}
				else
				{
					accessible = false;
				}
				continue;
			}
			if (item.ItemKind == CaseKind)
			{
				var testCase = project.TestCaseManager.GetTestCaseByID(item.ItemId);
				if (!DBObjectBase.IsNullOrEmpty(testCase) && caseAccess.CanViewTestCase(testCase))
				{
					cases.Add(testCase);
				}
				else
				{
					accessible = false;
				}
				continue;
			}
			// Any other kind also marks the selection inaccessible.
			accessible = false;
		}
		var selectedUnitIds = units.Select(unit => unit.ID).ToHashSet();
		// Drops units that have a selected ancestor, because importing the ancestor already copies
		// them. Checking starts at the parent, so a unit never matches itself. For example,
		// selecting unit 1, its child 4 and case 9 under 4 keeps only unit 1.
		units = units.Where(unit => !HasSelectedAncestor(unit.Parent, selectedUnitIds))
			.GroupBy(unit => unit.ID)
			.Select(group => group.First())
			.OrderBy(unit => unit)
			.ToList();
		// Drops cases that sit under any selected unit, then removes duplicates by ID.
		cases = cases
			.Where(testCase => !HasSelectedAncestor(testCase.TestUnit, selectedUnitIds))
			.GroupBy(testCase => testCase.ID)
			.Select(group => group.First())
			.OrderBy(testCase => testCase)
			.ToList();
		return new TestLibraryProjectImportSelection(units, cases, accessible);
	}

	private static void AddSourceUnit(
		List<TestLibraryProjectImportTreeItem> result,
		TestUnit unit,
		string? parentKey,
		TestUnitTreeController unitAccess,
		TestCaseTreeController caseAccess)
	{
		if (!unitAccess.CanViewTestUnit(unit))
		{
			return;
		}
		// The key has the same "kind:ID" form that children use as their parent key.
		var key = UnitKind + ":" + unit.ID.ToString(CultureInfo.InvariantCulture);
		result.Add(new TestLibraryProjectImportTreeItem(
			key,
			unit.ID,
			UnitKind,
			parentKey,
			unit.Title ?? string.Empty));
		foreach (var child in unit.ChildTestUnits.OrderBy(item => item))
		{
			AddSourceUnit(result, child, key, unitAccess, caseAccess);
		}
		foreach (var child in unit.ChildTestCases.OrderBy(item => item))
		{
			if (!caseAccess.CanViewTestCase(child))
			{
				continue;
			}
			result.Add(new TestLibraryProjectImportTreeItem(
				CaseKind + ":" + child.ID.ToString(CultureInfo.InvariantCulture),
				child.ID,
				CaseKind,
				key,
				child.Title ?? string.Empty));
		}
	}

	private static bool HasSelectedAncestor(TestUnit? unit, ISet<int> selectedIds)
	{
		// Walks from the given unit upward, including it, until there is no parent. A null start
		// returns false.
		for (var current = unit; !DBObjectBase.IsNullOrEmpty(current); current = current.Parent)
		{
			if (selectedIds.Contains(current.ID))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Mutable state shared by the recursive import calls for one execution.
	/// </summary>
	private sealed class MutableImportCounts
	{
		public MutableImportCounts(User actor)
		{
			Actor = actor;
			ImportedTopLevelUnits = new List<TestUnit>();
		}

		public User Actor { get; }
		public int UnitCount { get; set; }
		public int CaseCount { get; set; }
		public List<TestUnit> ImportedTopLevelUnits { get; }
	}

	/// <summary>
	/// Pre-import ID sets that RestoreDestination compares against.
	/// </summary>
	private sealed record DestinationSnapshot(
		bool RawUseTestVariants,
		ISet<int> UnitIds,
		ISet<int> CaseIds,
		IReadOnlyDictionary<int, HashSet<int>> VariantValueIds);

	/// <summary>
	/// Accumulator for the preview counts and the bounded conflict sample.
	/// </summary>
	private sealed class MutablePreview
	{
		public int UnitCount { get; set; }
		public int CaseCount { get; set; }
		public int VariantCount { get; set; }
		public int VariantValueCount { get; set; }
		public int ConflictCount { get; set; }
		public List<TestLibraryProjectImportConflict> Conflicts { get; } = new();
	}

	/// <summary>
	/// Titles known at one level of the simulated tree: those that already existed plus those
	/// generated. Comparisons scan them linearly.
	/// </summary>
	private sealed class PreviewTargetState
	{
		public List<string> UnitTitles { get; } = new();
		public List<string> CaseTitles { get; } = new();
	}
}
