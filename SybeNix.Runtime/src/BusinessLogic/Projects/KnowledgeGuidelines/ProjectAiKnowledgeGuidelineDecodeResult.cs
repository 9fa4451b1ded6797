/*
 * Outcome of decoding a project guideline document: either valid with a document and no issues, or
 * invalid with issues and no document.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

public sealed record ProjectAiKnowledgeGuidelineDecodeResult(bool IsValid, ProjectAiKnowledgeGuidelineDocument? Document, IReadOnlyList<AiKnowledgeGuidelineValidationIssue> Issues)
{
	public static ProjectAiKnowledgeGuidelineDecodeResult Valid(ProjectAiKnowledgeGuidelineDocument document)
	{
		// Array.Empty supplies a shared zero-length list, so a valid result never carries a null
		// Issues.
		return new ProjectAiKnowledgeGuidelineDecodeResult(IsValid: true, document, Array.Empty<AiKnowledgeGuidelineValidationIssue>());
	}

	public static ProjectAiKnowledgeGuidelineDecodeResult Invalid(IReadOnlyList<AiKnowledgeGuidelineValidationIssue> issues)
	{
		return new ProjectAiKnowledgeGuidelineDecodeResult(IsValid: false, null, issues);
	}
}
