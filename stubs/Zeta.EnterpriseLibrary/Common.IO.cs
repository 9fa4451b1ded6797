// Stand-in for Zeta.EnterpriseLibrary.Common.IO, written from the callers in this repository.
namespace Zeta.EnterpriseLibrary.Common.IO;

public enum CancelMode
{
    Continue,
    Cancel
}

/// <summary>
/// Asked during a long operation whether it should go on.
/// </summary>
public delegate CancelMode Cancelable(object userState);
