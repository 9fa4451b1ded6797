/*
 * Immutable record describing one AI knowledge guideline; record equality compares ScenarioIds by
 * list reference, not by the ids it holds.
 */
using System;
using System.Collections.Generic;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

public sealed record AiKnowledgeGuideline(Guid Id, AiKnowledgeGuidelineScopeKind ScopeKind, int ContentVersion, string Title, string Content, int Priority, bool IsActive, DateTime? ValidFromUtc, DateTime? ValidUntilUtc, IReadOnlyList<string>? ScenarioIds, AiKnowledgeGuidelineProviderScope ProviderScope, DateTime CreatedUtc, DateTime UpdatedUtc);
