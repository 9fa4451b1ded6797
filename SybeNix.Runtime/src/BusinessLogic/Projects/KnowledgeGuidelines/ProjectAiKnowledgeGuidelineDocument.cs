/*
 * A versioned, revision-numbered list of one project's guidelines.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

public sealed record ProjectAiKnowledgeGuidelineDocument(int Version, long Revision, IReadOnlyList<AiKnowledgeGuideline> Guidelines)
{
	/// <summary>
	/// Each read builds a new instance at version 1, revision 0, with no guidelines.
	/// </summary>
	public static ProjectAiKnowledgeGuidelineDocument Empty => new ProjectAiKnowledgeGuidelineDocument(1, 0L, Array.Empty<AiKnowledgeGuideline>());
}
