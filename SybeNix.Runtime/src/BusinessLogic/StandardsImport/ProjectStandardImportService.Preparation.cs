/*
 * Builds an import preview by copying test suites and test cases from a library baseline of one
 * project into a target test unit of another. ReadSourceUnits checks the requested suites, adds
 * their nested suites, and returns them ordered so that parents come before children.
 * ResolveSelections adds every test case under those suites that the request does not already
 * name. Prepare runs inside the caller's transaction. It locks tables, decides a state and a list
 * of blockers for each selected case, and ends with a fingerprint hash over everything it read.
 */
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.LibraryBaselines;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.Versioning;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;

namespace SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

public static partial class ProjectStandardImportService
{
	private static PortableUnit[] ReadSourceUnits(
		Project source,
		ReleaseReviewTransaction tx,
		LibraryBaseline baseline,
		ProjectStandardImportRequest request)
	{
		// Only suite items count here. ToDictionary throws if two baseline suites share an
		// ObjectID.
		var available = baseline.Items.Where(i => i.ObjectType == "TestSuits").ToDictionary(i => i.ObjectID);
		var selected = request.SourceTestUnitIds.ToHashSet();
		if(selected.Any(id => !available.ContainsKey(id))) throw Error("SourceInvalid");
		// Breadth-first expansion of the selection to all nested suites. HashSet.Add returns false
		// for an id already seen, so each id is queued at most once, and a parent cycle cannot
		// loop forever.
		var pending = new Queue<int>(selected);
		while(pending.TryDequeue(out var id))
		{
			foreach(var child in available.Values.Where(i =>
				i.ParentType == "TestSuits" && i.ParentID == id))
				if(selected.Add(child.ObjectID))
					pending.Enqueue(child.ObjectID);
			// The limit is checked on every dequeue, so an oversized tree fails before it is fully
			// expanded.
			if(selected.Count > 200) throw Error("SelectionLimitExceeded");
		}
		List<PortableUnit> result = [];
		// Sorting the ids makes the output order the same on every run for the same selection.
		var pendingIds = selected.Order().ToList();
		while(pendingIds.Count > 0)
		{
			// A unit is ready when its parent is not a selected suite or has already been emitted.
			// ToArray takes the snapshot before any additions. For selected {5, 9}, where 9 is a
			// child of 5, the first pass emits 5 and the second emits 9.
			var ready = pendingIds
				.Where(id => !selected.Contains(available[id].ParentID) ||
					available[id].ParentType != "TestSuits" ||
					result.Any(u => u.Item.ObjectID == available[id].ParentID))
				.ToArray();
			// An empty pass with ids still pending means the selected suites form a parent cycle.
			if(ready.Length == 0) throw Error("SourceInvalid");
			foreach(var id in ready)
			{
				var item = available[id];
				List<string> integrity = [];
				// The identity comes from the baseline source's ReferenceID. A missing,
				// unparseable or empty Guid is recorded as a blocker rather than thrown, and
				// unique is then Guid.Empty. SingleOrDefault throws if two sources match the same
				// suite.
				if(!Guid.TryParse(baseline.Sources.SingleOrDefault(s =>
					s.ObjectType == "TestSuits" && s.ObjectID == id)?.ReferenceID, out var unique) ||
					unique == Guid.Empty)
					integrity.Add("SourceIdentityMissing");
				var current = tx.Value("SELECT [UniqueID] FROM [TestSuits] WHERE [ID]=@ID",
					("@ID", id));
				// The live row is compared only if it still exists. A deleted suite skips this
				// check.
				if(current is not null && Guid.TryParse(Convert.ToString(current), out var actual) &&
					actual != unique) integrity.Add("SourceIdentityChanged");
				if(item.Title.Length is < 1 or > 500) integrity.Add("TitleInvalid");
				// The parent id is kept only when the parent is itself an imported suite.
				// Otherwise the unit is a root of the import and gets null.
				result.Add(new(item, unique, item.ParentType == "TestSuits" &&
					selected.Contains(item.ParentID)
						? item.ParentID : null, integrity.ToArray()));
				pendingIds.Remove(id);
			}
		}
		// Empty identities are already flagged as blockers. Only a real Guid shared by two units
		// makes the source invalid.
		if(result.GroupBy(u => u.UniqueId)
			.Any(g => g.Key != Guid.Empty && g.Count() > 1))
			throw Error("SourceInvalid");
		return result.ToArray();
	}
	/// <summary>
	/// Entries the request gives explicitly are kept as given. Each remaining test case under a
	/// selected unit is added with false. Both unit and case selections count toward the limit of
	/// 200.
	/// </summary>
	private static ProjectStandardImportSelection[] ResolveSelections(
		LibraryBaseline baseline,
		ProjectStandardImportRequest request,
		PortableUnit[] units)
	{
		var selectedUnits = units.Select(u => u.Item.ObjectID).ToHashSet();
		var result = request.Items.ToList();
		foreach(var item in baseline.Items.Where(i => i.ObjectType == "TestCases" &&
			selectedUnits.Contains(i.ParentID)))
			if(!result.Any(i => i.SourceTestCaseId == item.ObjectID))
				result.Add(new(item.ObjectID, false));
		if(result.Count + units.Length > 200) throw Error("SelectionLimitExceeded");
		return result.OrderBy(i => i.SourceTestCaseId).ThenBy(i => i.TargetTestCaseId).ToArray();
	}
	private static Preparation Prepare(
		Project target,
		User user,
		ReleaseReviewTransaction tx,
		PortableSource source,
		ProjectStandardImportRequest request)
	{
		RequireActor(target, user, tx);
		foreach(var table in new[] {
			"Users", "UserGroups", "UserMemberships", "ObjectPermissions", "Settings",
			"TestSuits", "TestCases", "TestCaseVariants", "TestVariantValues", "TestVariants",
			"Attachments", "AttributeStyles", "AttributeStyleFields", "Attributes"
		})
		{
			// If TryLockVistaTable returns false, the lock is taken instead with a held table lock
			// for the rest of the transaction.
			if(!tx.TryLockVistaTable(table))
				tx.Value($"SELECT COUNT(*) FROM [{table}] WITH (TABLOCK,HOLDLOCK)");
		}
		// Reloads these settings through the transaction, so the text format and attachment checks
		// below use the locked values. A missing setting becomes an empty string.
		foreach(var setting in new[] { "TextEditorMode", "MaxAttachmentSizeMB",
			"AllowedAttachmentExtensions" })
			target.Settings.DynamicSettings.RefreshPersistedValue(setting,
				tx.ReadGlobalSetting(target, setting) ?? "");
		var targetRow = TestCaseVersionService.Rows(target,
			"SELECT * FROM [TestSuits] WHERE [ID]=@ID", ("@ID", request.TargetTestUnitId)).SingleOrDefault();
		// A missing target unit is reported as Forbidden, the same as an unreadable one.
		if(targetRow is null) throw Error("Forbidden");
		var targetUnit = target.TestUnitManager.CreateNewTestUnit();
		targetUnit.Load(targetRow);
		// An unreadable target unit is allowed only for a pure update: no units are imported, and
		// every case selection names an existing target case.
		if(!CanRead(target, user, tx, targetUnit) &&
			(source.Units.Length != 0 || source.Selections.Length == 0 ||
				!source.Selections.All(i => i.TargetTestCaseId.HasValue)))
			throw Error("Forbidden");
		var containers = PrepareContainers(target, user, tx, source, request, targetUnit);
		Dictionary<string, HashSet<string>> siblings = [];
		List<PreparedItem> prepared = [];
		foreach(var selection in source.Selections)
		{
			var portable = source.Items.Single(i => i.Item.ObjectID == selection.SourceTestCaseId);
			// The bootstrap key joins the source project, the source case identity and the target
			// unit. It finds earlier imports of this case into this area when no explicit target
			// is given.
			var bootstrap = $"Lineage.{Hash(new { source.ProjectId,
				portable.UniqueId, targetUnit.UniqueID })}";
			var bootstrapLineage = ReadSetting<Lineage>(target, tx, bootstrap);
			var local = selection.TargetTestCaseId is not null
				? ReadCase(target, tx, selection.TargetTestCaseId.Value)
				: bootstrapLineage is null ? null : ReadCase(target, tx, bootstrapLineage.TargetId);
			var parent = portable.Item.ParentType == "TestSuits"
				? containers.SingleOrDefault(c => c.Source.Item.ObjectID ==
					portable.Item.ParentID)
				: null;
			var parentUnit = parent is null ? targetUnit : parent.Target;
			List<string> blockers = [.. portable.Blockers];
			string lineageKey = bootstrap;
			Lineage? lineage = bootstrapLineage;
			// An explicit target takes its lineage from the case's own origin record. That origin
			// replaces the bootstrap key, and a missing origin becomes a blocker.
			if(selection.TargetTestCaseId is not null)
			{
				if(local is null || !CanRead(target, user, tx, local)) throw Error("Forbidden");
				lineage = ReadOriginLineage(target, tx, local, out var originKey);
				if(lineage is null) blockers.Add("TargetOriginMissing");
				else lineageKey = originKey;
			}
			// The target area is checked only for bootstrap lineages, because an explicit target
			// may sit anywhere in the target project.
			if(lineage is not null && (lineage.Version != 1 || lineage.TargetProject != target.UniqueID ||
				(selection.TargetTestCaseId is null && lineage.TargetArea != targetUnit.UniqueID) ||
				lineage.SourceProject != source.ProjectId || lineage.SourceObject != portable.UniqueId))
				throw Error("StateInvalid");
			if(lineage is not null && (local is null || local.UniqueID != lineage.TargetObject))
				blockers.Add("TargetIdentityMissing");
			if(local is not null && !CanRead(target, user, tx, local)) throw Error("Forbidden");
			// A new case needs creation permission on the imported parent suite or on the target
			// unit. An existing case needs reusable-step permission on itself.
			if(local is null ? !target.ObjectPermissionManager.HasLibraryCreationPermission(
					tx, user, parent?.PermissionUnit ?? targetUnit) :
				!target.ObjectPermissionManager.HasReusableStepPermission(tx, user, local, true))
				blockers.Add("Forbidden");
			// The stored prefix and suffix win over the request, so a later import rebuilds the
			// same title.
			string prefix = lineage?.NamePrefix ?? request.NamePrefix;
			string suffix = lineage?.NameSuffix ?? request.NameSuffix;
			if(lineage is not null && (lineage.NamePrefix is null || lineage.NameSuffix is null))
				blockers.Add("TransformContextMissing");
			string title = prefix + portable.Content.TestCase?.Title + suffix;
			// A container not created yet has no target unit, so its sibling names are cached
			// under its source id.
			string key = parentUnit is null ? $"new:{parent!.Source.Item.ObjectID}"
				: $"id:{parentUnit.ID}";
			if(!siblings.TryGetValue(key, out var names))
				siblings.Add(key, names = ReadSiblingNames(target, "TestCases", "TestSuitID",
					parentUnit?.ID));
			// Only cases without lineage can clash by name. Cases with lineage update their own
			// target.
			bool sameVisualTitle = lineage is null && names.Contains(title.Trim());
			bool skip = parent?.Skip == true ||
				(sameVisualTitle && request.ConflictHandling == "skip");
			// AvailableTitle's extra tail is added to the suffix, so the stored suffix reproduces
			// the renamed title on a later import.
			if(sameVisualTitle && !skip && request.ConflictHandling == "rename")
			{
				string renamed = AvailableTitle(title, names);
				suffix += renamed[title.Length..];
				title = renamed;
			}
			// Adding the title lets later selections under the same parent see it as taken.
			if(!skip) names.Add(title.Trim());
			if(title.Length is < 1 or > 500) blockers.Add("TitleInvalid");
			if(portable.Content.TextFormat != target.Settings.TextEditorMode.DeclaredName())
				blockers.Add("TextFormatMismatch");
			if(portable.Content.TestCase?.Variants.Length > 1 && !target.Settings.RawUseTestVariants)
				blockers.Add("VariantsDisabled");
			if(portable.Content.VariantDefinitions is not null)
				ValidateDefinitions(target, user, tx, portable, blockers);
			ValidateAttributes(target, user, tx, portable, blockers);
			ValidateAssets(target, portable, blockers);
			var typedRequest = request with { NamePrefix = prefix, NameSuffix = suffix };
			string sourceHash = SourceSemanticHash(portable, typedRequest);
			if(local is not null && TestCaseVersionService.Snapshot(local).Variants.Any(v =>
				v.DataBinding is not null))
				blockers.Add("DataBindingNotSupported");
			string localHash = local is null ? "" : LocalSemanticHash(local);
			string head = local is null ? "" :
				TestCaseVersionService.GetHead(target, user, local.ID)?.ID ?? "";
			// Source hash equal and applied hash equal gives unchanged. Only the local hash
			// differing gives local-changed. Only the source differing gives source-changed. Both
			// differing gives both-changed.
			string state = lineage is null ? "new" : lineage.SourceHash == sourceHash
				? lineage.AppliedHash == localHash ? "unchanged" : "local-changed"
				: lineage.AppliedHash == localHash ? "source-changed" : "both-changed";
			// Skipping overrides every other state. A name clash on a new case then becomes
			// renamed or name-conflict-import.
			if(skip) state = "skipped";
			else if(lineage is null && sameVisualTitle)
				state = request.ConflictHandling == "rename"
					? "renamed" : "name-conflict-import";
			if(local?.IsQuick == true) blockers.Add("QuickNotSupported");
			prepared.Add(new(portable, selection, lineageKey, lineage, local, sourceHash,
				localHash, head, new(portable.Item.ObjectID, title, state, local?.ID, local?.UniqueID,
					[.. blockers.Distinct()])
				{ TargetTestUnitId = local?.TestUnitID ?? parentUnit?.ID,
					TargetTitle = title,
					TargetPath = local?.TestUnit.VisualPath ?? parent?.Preview.TargetPath ??
						targetUnit.VisualPath,
					Differences = portable.Content.TestCase is null || portable.Blockers.Length != 0 ||
						blockers.Contains("DataBindingNotSupported") ? []
						: PreviewDifferences(portable, typedRequest, local) })
				{ NamePrefix = prefix, NameSuffix = suffix,
					ContainerSourceId = parent?.Source.Item.ObjectID, Skip = skip });
		}
		// Two selections that resolve to the same lineage key would write the same record, so the
		// whole request is rejected.
		if(prepared.GroupBy(item => item.Key, StringComparer.Ordinal)
			.Any(group => group.Count() > 1)) throw Error("Invalid");
		// The hash covers the request, the settings, the definitions, the containers, the sibling
		// names, the attributes and each item's hashes, heads and preview. A change in any of
		// these gives a different fingerprint.
		string fingerprint = Hash(new { source.ProjectId, source.BaselineId, user.UniqueID, request,
			TargetUnitID = targetUnit.UniqueID, targetUnit.ParentID, target.Settings.TextEditorMode,
			target.Settings.MaxAttachmentSizeMB,
			target.Settings.AllowedAttachmentExtensions,
			DefinitionFingerprint = DefinitionFingerprint(target),
			Containers = containers.Select(c => new { c.Key, c.Source.UniqueId,
				c.Source.Item.ParentID, TargetParentID = c.Target?.ParentID, c.Preview }).ToArray(),
			SiblingFingerprint = SiblingFingerprint(target, targetUnit, containers),
			AttributeDefinitions = AttributeDefinitions(target, tx).Fields
				.OrderBy(field => field.FieldId).Select(field => new
				{ Ordinal = field.FieldId, field.Field.Key }).ToArray(),
			Items = prepared.Select(i => new { i.Key, i.SourceHash, i.LocalHash,
				i.Head, Lineage = i.Lineage, i.Preview,
				LocalUnitId = i.Target?.TestUnit.UniqueID }).ToArray() });
		return new(targetUnit, [.. prepared], new(fingerprint,
			prepared.Select(i => i.Preview).ToArray())
			{ Containers = containers.Select(c => c.Preview).ToArray() })
		{ Containers = containers, SourceProjectId = source.ProjectId };
	}
}
