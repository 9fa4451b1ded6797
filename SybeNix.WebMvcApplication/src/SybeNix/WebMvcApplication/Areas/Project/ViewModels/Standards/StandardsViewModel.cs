/*
 * Backs the standards import page: a draft of the user's choices, plus an optional preview,
 * receipt, token and error from an import run. The draft's Request method checks that its id lists
 * agree with each other. It then builds the import request, marking each selected id for
 * replacement or not and attaching its existing target test case when one is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.StandardsImport;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.Standards
{
	public sealed class StandardsViewModel
	{
		public StandardsDraft Draft { get; set; } = new();
		public ProjectStandardImportPreview? Preview { get; set; }
		public ProjectStandardImportReceipt? Receipt { get; set; }
		public string? Token { get; set; }
		public string? Error { get; set; }
		public bool SharedVisitor { get; set; }
	}

	public sealed class StandardOriginViewModel
	{
		public required ProjectStandardImportOrigin Origin { get; init; }
		public Guid? BaselineId { get; init; }
		public ProjectStandardImportComparisonItem? Comparison { get; init; }
		public string? Error { get; init; }
	}

	public sealed class StandardsDraft
	{
		public Guid OperationId { get; set; } = Guid.NewGuid();
		public Guid SourceProjectId { get; set; }
		public Guid SourceBaselineId { get; set; }
		public int TargetTestUnitId { get; set; }
		public int[] SelectedIds { get; set; } = [];
		public int[] SourceTestUnitIds { get; set; } = [];
		public string ConflictHandling { get; set; } = "import";
		public Dictionary<int, int> ExistingTargets { get; set; } = [];
		public int[] ReplaceIds { get; set; } = [];
		[StringLength(100)]
		public string? NamePrefix { get; set; } = "";
		[StringLength(100)]
		public string? NameSuffix { get; set; } = "";

		public ProjectStandardImportRequest Request()
		{
			// Rejects a draft with an empty source project id, with a replace id or
			// existing-target key that is not also selected, or with a target id of zero or below;
			// e.g. ReplaceIds [5] with SelectedIds [3] throws.
			if (
				SourceProjectId == Guid.Empty ||
				Array.Exists(ReplaceIds, id => !Array.Exists(SelectedIds, current => current == id)) ||
				Array.Exists(ExistingTargets.Keys.ToArray(), id => !Array.Exists(SelectedIds, current => current == id)) ||
				Array.Exists(ExistingTargets.Values.ToArray(), id => id <= 0)
			)
			{
				throw new ProjectStandardImportException("Invalid");
			}
			return new ProjectStandardImportRequest(
				OperationId,
				SourceBaselineId,
				TargetTestUnitId,
				[.. SelectedIds.Select(id =>
				{
					// Example: SelectedIds [3, 5], ReplaceIds [5] and ExistingTargets {5: 12} give
					// selections (3, false, no target) and (5, true, target 12).
					var selection = new ProjectStandardImportSelection(
						id,
						Array.Exists(ReplaceIds, current => current == id)
					)
					{
						TargetTestCaseId = ExistingTargets.TryGetValue(id, out var target)
							? target
							: null
					};
					return selection;
				})],
				NamePrefix ?? "",
				NameSuffix ?? ""
			)
			{
				SourceTestUnitIds = SourceTestUnitIds,
				ConflictHandling = ConflictHandling
			};
		}
	}
}
