/*
 * Turns a release context and its visible source objects into a manual test-plan draft proposal.
 * The input is checked first. It then yields a deduplicated evidence list, warning codes for
 * absent data and a sorted list of numeric test-plan ids. Nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RuntimeWebMain.AI.TestPlanning;

/// <summary>Validates and deterministically materializes one manual plan draft. This class never persists or executes anything.</summary>
public sealed class ProjectAiTestPlanDraftMaterializer
{
		private const int MaxEvidenceItems = 1000;
		/// <summary>
		/// Applied after sorting, so the smallest ids are the ones kept.
		/// </summary>
		private const int MaxTestPlanReferences = 100;

		public ProjectAiTestPlanDraftProposal Materialize(ProjectAiTestPlanDraftInput input)
		{
				ArgumentNullException.ThrowIfNull(input);
				// A non-UTC timestamp is rejected rather than converted, because ObservedUtc is
				// copied unchanged onto every evidence item.
				if (input.ReleaseContextId == Guid.Empty || string.IsNullOrWhiteSpace(input.ReleaseContextTitle) || input.ObservedUtc.Kind != DateTimeKind.Utc)
				{
						throw new ArgumentException("The release context is invalid.", nameof(input));
				}
				// KnowledgeGuidelines is the only list that may be null here; the other five are
				// read without a check.
				var visibleObjects = input.Requirements.Concat(input.TestPlans).Concat(input.TestRuns)
						.Concat(input.RiskSignals).Concat(input.ChangeManifests)
						.Concat(input.KnowledgeGuidelines ?? Array.Empty<ProjectAiTestPlanVisibleObject>()).ToArray();
				// Enum.IsDefined rejects kind values with no named member, since Kind.ToString()
				// later forms part of the dedup key.
				if (visibleObjects.Any(item => item == null || string.IsNullOrWhiteSpace(item.Reference) || string.IsNullOrWhiteSpace(item.Title) || !Enum.IsDefined(item.Kind)))
				{
						throw new ArgumentException("A visible source object is invalid.", nameof(input));
				}
				// The release context is placed first, so the cap never drops it. The key is
				// Kind:Reference, compared ordinally, and the first item per key wins: two
				// Requirement objects with reference R-1 keep only the earlier title.
				var evidence = new[]
				{
						new ProjectAiTestPlanEvidence(
								"ReleaseContext",
								input.ReleaseContextId.ToString("D"),
								input.ReleaseContextTitle.Trim(),
								input.ObservedUtc)
				}
						.Concat(visibleObjects.Select(item => new ProjectAiTestPlanEvidence(
										item.Kind.ToString(),
										item.Reference.Trim(),
										item.Title.Trim(),
										input.ObservedUtc)))
						.GroupBy(item => item.Kind + ":" + item.Reference, StringComparer.Ordinal)
						.Select(group => group.First())
						.Take(MaxEvidenceItems)
						.ToArray();
				var warnings = new List<string>();
				if (input.Requirements.Count == 0) warnings.Add("no_requirements");
				if (input.TestPlans.Count == 0) warnings.Add("no_test_plans");
				if (input.TestRuns.Count == 0) warnings.Add("no_test_runs");
				if (!input.StartDate.HasValue && !input.EndDate.HasValue) warnings.Add("no_dates");
				if (string.IsNullOrWhiteSpace(input.ExternalReference)) warnings.Add("no_external_reference");
				if (input.RiskSignals.Count == 0) warnings.Add("no_risk_signals");
				if (input.ChangeManifests.Count == 0) warnings.Add("no_change_manifest");
				// References that are not plain positive integers become 0 and are filtered out
				// before Distinct and ascending sort.
				return new ProjectAiTestPlanDraftProposal(
						input.ReleaseContextTitle.Trim(),
						input.TestPlans.Select(item => ParsePositiveInt(item.Reference))
								.Where(id => id > 0)
								.Distinct()
								.OrderBy(id => id)
								.Take(MaxTestPlanReferences)
								.ToArray(),
						evidence,
						warnings,
						input.Requirements.Select(item => item.Title.Trim()).ToArray(),
						input.RiskSignals.Select(item => item.Title.Trim()).ToArray());
		}

		/// <summary>
		/// NumberStyles.None allows digits only. "42" gives 42, while " 42", "+42", "-3", "0" and
		/// values above int.MaxValue give 0.
		/// </summary>
		private static int ParsePositiveInt(string value)
				=> int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var result) && result > 0
						? result
						: 0;
}
