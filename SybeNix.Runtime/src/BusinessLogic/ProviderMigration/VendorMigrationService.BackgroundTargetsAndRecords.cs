/*
 * Checks the relationship targets of a vendor migration package that are not among the package's
 * own cases, matching each against earlier completed imports. Validate builds a BackgroundTargets
 * and calls ReadTarget once per such target. ReadTarget keeps a test case only when its stored
 * origin record and current hash still agree, and caches every answer in verified. The records
 * below carry origin, receipt and preparation data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Acceptance;
using SybeNix.Runtime.Code.BusinessLogic.Requirements.Models;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestCases;
using SybeNix.Runtime.Code.BusinessLogic.TestUnitsAndCases.TestUnits;
namespace SybeNix.Runtime.Code.BusinessLogic.ProviderMigration;
public static partial class VendorMigrationService
{
	private sealed partial class BackgroundTargets
	{
		public static BackgroundTargets Validate(Project project, User user, ReleaseReviewTransaction tx, TestUnit area, VendorMigrationPackage package, IReadOnlyDictionary<string, int> completed)
		{
			var targets = new BackgroundTargets(project, user, tx, area, package.SourceKey, completed);
			// With no completed map, no relationship target is checked.
			if (completed == null) return targets;
			var sources = package.Cases.Select(item => item.ExternalId).ToHashSet(StringComparer.Ordinal);
			// Distinct makes each outside target resolve and enter Dependencies once.
			foreach (var target in package.Relationships.Select(edge => edge.ToExternalId).Distinct(StringComparer.Ordinal))
			{
				// Targets exported in this same package need no earlier import.
				if (sources.Contains(target)) continue;
				// A relationship target missing from the export must appear in completed;
				// otherwise TargetChanged is reported.
				var testCase = (completed.TryGetValue(target, out var id) ? targets.ReadTarget(target, id) : null) ?? throw Error("TargetChanged", null);
				targets.Dependencies.Add(target, testCase);
			}
			return targets;
		}
		public TestCase ReadTarget(string externalId, int id)
		{
			// Null results are cached too, so a failed lookup is not retried for the same id.
			if (verified.TryGetValue(id, out var cached)) return cached;
			var origin = ReadSetting<Origin>(project, tx, OriginKey(sourceKey, externalId, area.UniqueID, false));
			TestCase result = null;
			// The origin must name this id, project and area, or the result stays null.
			if (origin != null && origin.Id == id && origin.Project == project.UniqueID && origin.Area == area.UniqueID)
			{
				var hidden = ReadCase(project, id);
				if (hidden != null && hidden.UniqueID == origin.Object)
				{
					// The permission check runs before the hash comparison, so a denied user gets
					// Forbidden even for an edited case.
					if (!project.ObjectPermissionManager.HasReusableStepPermission(tx, user, hidden, true)) throw Error("Forbidden", null);
					// A differing hash means the case changed after it was applied; the null
					// result makes Validate report TargetChanged.
					if (LiveHash(hidden) == origin.AppliedHash) result = hidden;
				}
			}
			verified.Add(id, result);
			return result;
		}
	}
	private sealed record Origin(Guid Project, Guid Area, int Id, Guid Object, string SourceHash, string AppliedHash);
	private sealed record Receipt(Guid Actor, string CommandHash, VendorMigrationReceipt Result);
	private sealed record Prepared(VendorMigrationCase Source, string Key, string SourceHash, string LocalHash, TestCase Target, int? FolderId, VendorMigrationItem Item);
	private sealed record Preparation(TestUnit Unit, Prepared[] Items, VendorMigrationPreview Preview, PreparedFields Fields)
	{
		/// <summary>
		/// Both dictionaries default to empty, so an unset property is never null.
		/// </summary>
		public IReadOnlyDictionary<string, TestCase> PriorDependencies { get; init; } = new Dictionary<string, TestCase>();
		public IReadOnlyDictionary<int, ReqChapter> Requirements { get; init; } = new Dictionary<int, ReqChapter>();
	}
	private sealed partial record FolderState(int Id, Guid UniqueId, int ParentId, string Title);
}
