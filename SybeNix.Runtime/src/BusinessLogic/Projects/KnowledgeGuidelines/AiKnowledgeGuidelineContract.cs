/*
 * Shared limits and identifiers for guideline documents: counts, text lengths, the priority range,
 * resolution budgets and the fixed set of supported scenario ids.
 */
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

public static class AiKnowledgeGuidelineContract
{
	public const int DocumentVersion = 1;

	public const long MaximumRevision = long.MaxValue - 1;

	public const int MaximumProjectGuidelines = 100;

	public const int MaximumGlobalGuidelines = 500;

	/// <summary>
	/// The validator writes 200 and 12000 as literals instead of reading these constants, so
	/// changing either limit means updating both places.
	/// </summary>
	public const int MaximumTitleLength = 200;

	public const int MaximumContentLength = 12000;

	public const int MaximumScenarios = 12;

	public const int MaximumScenarioIdLength = 200;

	public const int MinimumPriority = -100;

	public const int MaximumPriority = 100;

	public const int MaximumResolvedGuidelines = 8;

	public const int MaximumResolvedContentCharacters = 20000;

	public static readonly IReadOnlyList<string> SupportedScenarioIds = ["project-ai-chat-v1", "review/requirements-v1", "review/tests-v1", "generate/tests-from-requirement-v1", "design/test-data-v1", "test-planning"];
}
