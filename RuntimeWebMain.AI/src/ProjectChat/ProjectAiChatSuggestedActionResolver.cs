/*
 * Builds and re-localizes the suggested follow-up actions attached to a Project Knowledge chat
 * answer. Resolve starts from the caller's preferred actions whose capability is available on the
 * surface. It then appends an evidence action, a context-navigation action and one
 * provider-question action derived from the evidence, and truncates the list to three. Relocalize
 * recomputes labels, descriptions and question text for stored actions by matching on action id,
 * and drops ids it does not recognize. All text comes from
 * ProjectAiChatSuggestedActionLocalization, whose properties read resources on every access, so
 * results follow the UI culture current at call time.
 */
using System.Text.Json;
using RuntimeWebMain.AI.Capabilities;
using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.Workbenches;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI.ProjectChat;

/// <summary>
/// Maps one completed Project Knowledge answer to server-authored, typed
/// actions. Every action targets an existing capability and never contains a
/// provider-authored tool name or tool argument.
/// </summary>
public sealed class ProjectAiChatSuggestedActionResolver {
	/// <summary>
	/// Upper bound on the result of Resolve. It is also used as the list's initial capacity, but it
	/// does not limit how many candidates are added before truncation.
	/// </summary>
	private const int MaximumActions = 3;

	public IReadOnlyList<ProjectAiChatSuggestedAction> Relocalize(
		IEnumerable<ProjectAiChatSuggestedAction> actions) {
		ArgumentNullException.ThrowIfNull(actions);
		var localized = new List<ProjectAiChatSuggestedAction>();
		// OfType drops the nulls that the single-action overload returns for unknown ids or
		// missing workbenches, so the result can be shorter than the input; input order is kept.
		localized.AddRange(actions.Select(Relocalize).OfType<ProjectAiChatSuggestedAction>());
		return localized.AsReadOnly();
	}

	/// <summary>
	/// Returns a copy with server-side text for the current culture, keeping the id, capability,
	/// mode and flags. Local and navigation actions keep their arguments, while provider-question
	/// actions get their arguments replaced by the freshly localized question. Returns null for ids
	/// not listed here.
	/// </summary>
	public ProjectAiChatSuggestedAction Relocalize(ProjectAiChatSuggestedAction action) {
		ArgumentNullException.ThrowIfNull(action);
		// Workbench action ids carry a per-workbench suffix, so they are matched by prefix before
		// the exact-id switch.
		if (action.ActionId.StartsWith("project-chat.open-workbench.", StringComparison.Ordinal))
			return RelocalizeWorkbench(action);
		return action.ActionId switch {
			"project-chat.inspect-evidence" => action with {
				Label = ProjectAiChatSuggestedActionLocalization.InspectEvidenceLabel,
				Description = ProjectAiChatSuggestedActionLocalization.InspectEvidenceDescription
			},
			"project-chat.open-primary-context" => action with {
				Label = ProjectAiChatSuggestedActionLocalization.OpenContextLabel,
				Description = ProjectAiChatSuggestedActionLocalization.OpenContextDescription
			},
			"project-chat.explain-distribution" => RelocalizeProviderQuestion(
				action,
				ProjectAiChatSuggestedActionLocalization.ExplainDistributionLabel,
				ProjectAiChatSuggestedActionLocalization.ExplainDistributionQuestion),
			"project-chat.explore-matching-items" => RelocalizeProviderQuestion(
				action,
				ProjectAiChatSuggestedActionLocalization.ExploreMatchingItemsLabel,
				ProjectAiChatSuggestedActionLocalization.ExploreMatchingItemsQuestion),
			"project-chat.analyze-failure-cluster" => RelocalizeProviderQuestion(
				action,
				ProjectAiChatSuggestedActionLocalization.AnalyzeFailureClusterLabel,
				ProjectAiChatSuggestedActionLocalization.AnalyzeFailureClusterQuestion),
			"project-chat.compare-trend" => RelocalizeProviderQuestion(
				action,
				ProjectAiChatSuggestedActionLocalization.CompareTrendLabel,
				ProjectAiChatSuggestedActionLocalization.CompareTrendQuestion),
			"project-chat.challenge-release-risk" => RelocalizeProviderQuestion(
				action,
				ProjectAiChatSuggestedActionLocalization.ChallengeReleaseRiskLabel,
				ProjectAiChatSuggestedActionLocalization.ChallengeReleaseRiskQuestion),
			"project-chat.investigate-blind-spots" => RelocalizeProviderQuestion(
				action,
				ProjectAiChatSuggestedActionLocalization.InvestigateBlindSpotsLabel,
				ProjectAiChatSuggestedActionLocalization.InvestigateBlindSpotsQuestion),
			"project-chat.refine-results" => RelocalizeProviderQuestion(
				action,
				ProjectAiChatSuggestedActionLocalization.RefineResultsLabel,
				ProjectAiChatSuggestedActionLocalization.RefineResultsQuestion),
			_ => null
		};
	}

	/// <summary>
	/// Preferred actions come first and can crowd out the server-built ones. For example, with two
	/// available preferred actions plus evidence, context and follow-up candidates, the result is
	/// the two preferred actions plus inspect-evidence. Throws on null evidence.
	/// </summary>
	public IReadOnlyList<ProjectAiChatSuggestedAction> Resolve(
		ProjectAiChatEvidenceSet evidence,
		AiCapabilitySurface surface,
		IEnumerable<ProjectAiChatSuggestedAction>? preferredActions = null) {
		ArgumentNullException.ThrowIfNull(evidence);
		// Every action built here targets project.knowledge.query, so when that capability is
		// unavailable on this surface nothing is suggested, preferred actions included.
		if (!IsKnowledgeQueryAvailable(surface))
			return Array.Empty<ProjectAiChatSuggestedAction>();

		var actions = new List<ProjectAiChatSuggestedAction>(MaximumActions);
		if (preferredActions is not null) {
			// A preferred action is kept only when its capability id is in the catalog and
			// available on the surface; comparing with true turns a null lookup into false.
			actions.AddRange(preferredActions
				.Where(action => AiCapabilityCatalog.Get(action.CapabilityId)?.IsAvailableOn(surface) == true));
		}
		if (evidence.Facts.Count > 0 || evidence.RichResults.Count > 0) {
			actions.Add(Local(
				"project-chat.inspect-evidence",
				ProjectAiChatSuggestedActionLocalization.InspectEvidenceLabel,
				ProjectAiChatSuggestedActionLocalization.InspectEvidenceDescription,
				new Dictionary<string, string> { ["target"] = "evidence" }));
		}

		// A null Context makes the lifted comparison false, so no navigation action is added. Only
		// the first reference is offered, passed as index 0 together with its entity and id.
		if (evidence.Context?.References.Count > 0) {
			var reference = evidence.Context.References[0];
			actions.Add(Navigation(
				"project-chat.open-primary-context",
				ProjectAiChatSuggestedActionLocalization.OpenContextLabel,
				ProjectAiChatSuggestedActionLocalization.OpenContextDescription,
				new Dictionary<string, string> {
					["contextReferenceIndex"] = "0",
					["entity"] = reference.Entity,
					["id"] = reference.Id
				}));
		}

		// Only the first rich result decides the follow-up question. The follow-up is added only
		// when the answer matched something or produced facts, so a rich result with zero matches
		// and no facts yields none.
		var providerFollowUp = CreateProviderFollowUp(evidence.RichResults.FirstOrDefault());
		if (providerFollowUp != null && (evidence.TotalMatchCount > 0 || evidence.Facts.Count > 0)) {
			actions.Add(providerFollowUp);
		}

		// Truncation happens after all candidates are collected, so the order of insertion sets
		// priority.
		return actions.Take(MaximumActions).ToArray();
	}

	/// <summary>
	/// Rebuilds the label and description from the workbench catalog entry's title and description.
	/// Returns null when the capability id is not in the workbench catalog.
	/// </summary>
	private static ProjectAiChatSuggestedAction RelocalizeWorkbench(ProjectAiChatSuggestedAction action) {
		var capability = AiWorkbenchCatalog.Get(action.CapabilityId);
		if (capability is null)
			return null;
		// Only an exact, case-sensitive match of the NeedsContext enum name switches to the
		// select-context description.
		var needsContext = action.Arguments.TryGetValue("prepareStatus", out var status)
			&& string.Equals(status, AiWorkbenchPrepareStatus.NeedsContext.ToString(), StringComparison.Ordinal);
		// A missing scope argument falls back to the localized project-wide scope text.
		var scope = action.Arguments.GetValueOrDefault("scope") ?? AiWorkbenchLocalization.ProjectScope;
		// The dataZone value is parsed ignoring case; a missing or unparseable value falls back to
		// AiDataZone.Ok for the caption.
		var zone = action.Arguments.TryGetValue("dataZone", out var rawZone)
			&& Enum.TryParse<AiDataZone>(rawZone, true, out var parsedZone)
				? parsedZone
				: AiDataZone.Ok;
		return action with {
			Label = AiWorkbenchLocalization.Format(
				AiWorkbenchLocalization.OpenWorkbenchFormat,
				capability.Title),
			Description = needsContext
				? AiWorkbenchLocalization.Format(
					AiWorkbenchLocalization.SelectContextDescriptionFormat,
					capability.Description)
				: AiWorkbenchLocalization.Format(
					AiWorkbenchLocalization.PreparedDescriptionFormat,
					capability.Description,
					scope,
					AiWorkbenchLocalization.DataZoneCaption(zone))
		};
	}

	/// <summary>
	/// An id missing from the catalog yields false, which disables all suggestions in Resolve.
	/// </summary>
	private static bool IsKnowledgeQueryAvailable(AiCapabilitySurface surface) =>
		AiCapabilityCatalog.Get("project.knowledge.query")?.IsAvailableOn(surface) == true;

	/// <summary>
	/// Maps the kind of the first rich result to a fixed follow-up; a null result or an unlisted
	/// kind yields null. Related kinds share one action: failure clusters and recurrences map to
	/// analyze-failure-cluster, release risk and its counterfactual to challenge-release-risk, and
	/// tables and document hits to refine-results.
	/// </summary>
	private static ProjectAiChatSuggestedAction CreateProviderFollowUp(ProjectAiChatRichResult result) {
		var definition = result?.Kind switch {
			ProjectAiChatRichResultKind.Chart => new FollowUpDefinition(
				"project-chat.explain-distribution",
				ProjectAiChatSuggestedActionLocalization.ExplainDistributionLabel,
				ProjectAiChatSuggestedActionLocalization.ExplainDistributionQuestion),
			ProjectAiChatRichResultKind.Metric => new FollowUpDefinition(
				"project-chat.explore-matching-items",
				ProjectAiChatSuggestedActionLocalization.ExploreMatchingItemsLabel,
				ProjectAiChatSuggestedActionLocalization.ExploreMatchingItemsQuestion),
			ProjectAiChatRichResultKind.FailureClusters => new FollowUpDefinition(
				"project-chat.analyze-failure-cluster",
				ProjectAiChatSuggestedActionLocalization.AnalyzeFailureClusterLabel,
				ProjectAiChatSuggestedActionLocalization.AnalyzeFailureClusterQuestion),
			ProjectAiChatRichResultKind.FailureRecurrences => new FollowUpDefinition(
				"project-chat.analyze-failure-cluster",
				ProjectAiChatSuggestedActionLocalization.AnalyzeFailureClusterLabel,
				ProjectAiChatSuggestedActionLocalization.AnalyzeFailureClusterQuestion),
			ProjectAiChatRichResultKind.TrendChart => new FollowUpDefinition(
				"project-chat.compare-trend",
				ProjectAiChatSuggestedActionLocalization.CompareTrendLabel,
				ProjectAiChatSuggestedActionLocalization.CompareTrendQuestion),
			ProjectAiChatRichResultKind.ReleaseRisk => new FollowUpDefinition(
				"project-chat.challenge-release-risk",
				ProjectAiChatSuggestedActionLocalization.ChallengeReleaseRiskLabel,
				ProjectAiChatSuggestedActionLocalization.ChallengeReleaseRiskQuestion),
			ProjectAiChatRichResultKind.ReleaseRiskCounterfactual => new FollowUpDefinition(
				"project-chat.challenge-release-risk",
				ProjectAiChatSuggestedActionLocalization.ChallengeReleaseRiskLabel,
				ProjectAiChatSuggestedActionLocalization.ChallengeReleaseRiskQuestion),
			ProjectAiChatRichResultKind.BlindSpotRadar => new FollowUpDefinition(
				"project-chat.investigate-blind-spots",
				ProjectAiChatSuggestedActionLocalization.InvestigateBlindSpotsLabel,
				ProjectAiChatSuggestedActionLocalization.InvestigateBlindSpotsQuestion),
			ProjectAiChatRichResultKind.Table or ProjectAiChatRichResultKind.DocumentHits => new FollowUpDefinition(
				"project-chat.refine-results",
				ProjectAiChatSuggestedActionLocalization.RefineResultsLabel,
				ProjectAiChatSuggestedActionLocalization.RefineResultsQuestion),
			_ => null
		};
		return definition is null ? null : ProviderQuestion(
			definition.ActionId,
			definition.Label,
			ProjectAiChatSuggestedActionLocalization.ProviderQuestionDescription,
			definition.Question);
	}

	/// <summary>
	/// Builds an action on the knowledge-query capability that requests no live data and needs no
	/// write approval.
	/// </summary>
	private static ProjectAiChatSuggestedAction Local(
		string id,
		string label,
		string description,
		IReadOnlyDictionary<string, string> arguments) =>
		new(
			id,
			"project.knowledge.query",
			ProjectAiChatSuggestedActionMode.Local,
			label,
			description,
			arguments,
			RequestsLiveData: false,
			RequiresWriteApproval: false);

	/// <summary>
	/// Reuses Local and only swaps Mode, so navigation actions share Local's capability, flags and
	/// arguments.
	/// </summary>
	private static ProjectAiChatSuggestedAction Navigation(
		string id,
		string label,
		string description,
		IReadOnlyDictionary<string, string> arguments) =>
		Local(id, label, description, arguments) with {
			Mode = ProjectAiChatSuggestedActionMode.Navigation
		};

	/// <summary>
	/// Unlike the local and navigation builders, this one sets RequestsLiveData and carries the
	/// question text as the only argument.
	/// </summary>
	private static ProjectAiChatSuggestedAction ProviderQuestion(
		string id,
		string label,
		string description,
		string question) =>
		new(
			id,
			"project.knowledge.query",
			ProjectAiChatSuggestedActionMode.ProviderQuestion,
			label,
			description,
			new Dictionary<string, string> { ["question"] = question },
			RequestsLiveData: true,
			RequiresWriteApproval: false);

	/// <summary>
	/// Keeps the stored id, capability, mode and flags but replaces Arguments entirely, so any
	/// stored question text is discarded in favour of the current-culture one.
	/// </summary>
	private static ProjectAiChatSuggestedAction RelocalizeProviderQuestion(
		ProjectAiChatSuggestedAction action,
		string label,
		string question) =>
		action with {
			Label = label,
			Description = ProjectAiChatSuggestedActionLocalization.ProviderQuestionDescription,
			Arguments = new Dictionary<string, string> { ["question"] = question }
		};

	/// <summary>
	/// Pairs an action id with its label and question so that each branch of the switch in
	/// CreateProviderFollowUp yields a single value.
	/// </summary>
	private sealed record FollowUpDefinition(string ActionId, string Label, string Question);
}

/// <summary>
/// Each property looks up the resource named after itself on every read, so no text is cached
/// across culture changes.
/// </summary>
internal static class ProjectAiChatSuggestedActionLocalization {
	public static string InspectEvidenceLabel => Get(nameof(InspectEvidenceLabel));
	public static string InspectEvidenceDescription => Get(nameof(InspectEvidenceDescription));
	public static string OpenContextLabel => Get(nameof(OpenContextLabel));
	public static string OpenContextDescription => Get(nameof(OpenContextDescription));
	public static string ProviderQuestionDescription => Get(nameof(ProviderQuestionDescription));
	public static string ExplainDistributionLabel => Get(nameof(ExplainDistributionLabel));
	public static string ExplainDistributionQuestion => Get(nameof(ExplainDistributionQuestion));
	public static string ExploreMatchingItemsLabel => Get(nameof(ExploreMatchingItemsLabel));
	public static string ExploreMatchingItemsQuestion => Get(nameof(ExploreMatchingItemsQuestion));
	public static string AnalyzeFailureClusterLabel => Get(nameof(AnalyzeFailureClusterLabel));
	public static string AnalyzeFailureClusterQuestion => Get(nameof(AnalyzeFailureClusterQuestion));
	public static string CompareTrendLabel => Get(nameof(CompareTrendLabel));
	public static string CompareTrendQuestion => Get(nameof(CompareTrendQuestion));
	public static string ChallengeReleaseRiskLabel => Get(nameof(ChallengeReleaseRiskLabel));
	public static string ChallengeReleaseRiskQuestion => Get(nameof(ChallengeReleaseRiskQuestion));
	public static string InvestigateBlindSpotsLabel => Get(nameof(InvestigateBlindSpotsLabel));
	public static string InvestigateBlindSpotsQuestion => Get(nameof(InvestigateBlindSpotsQuestion));
	public static string RefineResultsLabel => Get(nameof(RefineResultsLabel));
	public static string RefineResultsQuestion => Get(nameof(RefineResultsQuestion));

	/// <summary>
	/// Falls back to the key name when the resource is missing; for example, a missing
	/// CompareTrendLabel returns the text "CompareTrendLabel" rather than null.
	/// </summary>
	private static string Get(string name) =>
		Localization.Resources.ResourceManager.GetString(name) ?? name;
}
