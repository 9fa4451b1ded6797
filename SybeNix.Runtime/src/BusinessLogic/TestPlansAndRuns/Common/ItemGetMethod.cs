/*
 * Two ways of getting items; Native is 0 and so the default.
 */
namespace SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.Common
{
    public enum ItemGetMethod
    {
        Native, Precalculated
    }
}
