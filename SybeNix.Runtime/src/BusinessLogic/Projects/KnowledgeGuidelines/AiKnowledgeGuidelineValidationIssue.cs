/*
 * Pairs a machine-readable issue code with the path of the offending field.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

public sealed record AiKnowledgeGuidelineValidationIssue(string Code, string Path);
