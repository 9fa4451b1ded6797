/*
 * Lists evidence levels and the state and criticality of defects for a release overview. In each
 * enum, Clear or Unknown is 0 and so the default value.
 */
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Projects.ReleaseContexts.Overview;

public enum ProjectReleaseEvidenceLevel
{
    Clear = 0,
    Warning = 1,
    Blocked = 2,
    Limited = 3,
    Ready = 4,
}

public enum ProjectReleaseDefectState
{
    Unknown = 0,
    Open = 1,
    Closed = 2,
}

public enum ProjectReleaseDefectCriticality
{
    Unknown = 0,
    Noncritical = 1,
    Critical = 2,
}
