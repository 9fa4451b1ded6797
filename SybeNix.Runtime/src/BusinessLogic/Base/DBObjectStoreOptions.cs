/*
 * Per-call options for Store: modify user and date (on by default), an expected edit fingerprint
 * and a dependency mode.
 */
using SybeNix.Runtime.Code.BusinessLogic.Dependencies;

namespace SybeNix.Runtime.Code.BusinessLogic.Base;

public sealed class DBObjectStoreOptions
{
    public bool SetModifyUserAndDate { get; set; } = true;
    public string? ExpectedEditFingerprint { get; set; }
    public AdditionalDependencyOperationMode? DependencyCheckAdditionalOperationMode { get; set; }
}
