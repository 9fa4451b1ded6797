/*
 * Lists guideline scope kinds and provider scopes. OnPremises is another name for OnPremisesOnly
 * (both are 2), and no member is 0.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.KnowledgeGuidelines;

public enum AiKnowledgeGuidelineScopeKind
{
    Global = 1,
    Project = 2,
}

public enum AiKnowledgeGuidelineProviderScope
{
    ApprovedProfiles = 1,
    OnPremisesOnly = 2,
    OnPremises = OnPremisesOnly,
}
