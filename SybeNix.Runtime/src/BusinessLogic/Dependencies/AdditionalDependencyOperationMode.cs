/*
 * Bit flags that combine; for example 1 | 4 = 5 sets NoOrderPosition and
 * NoPrecalculateParentTestResults.
 */
using System;

namespace SybeNix.Runtime.Code.BusinessLogic.Dependencies
{
    [Flags]
    public enum AdditionalDependencyOperationMode
    {
        None = 0,
        NoOrderPosition = 1,
        NoInvalidateParentTestResults = 2,
        NoPrecalculateParentTestResults = 4
    }
}
