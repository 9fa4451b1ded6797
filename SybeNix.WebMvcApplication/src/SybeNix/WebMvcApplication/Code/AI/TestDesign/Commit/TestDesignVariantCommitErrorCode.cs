/*
 * Reasons a test design variant commit can fail, numbered from 1.
 */
namespace SybeNix.WebMvcApplication.Code.AI.TestDesign.Commit;

public enum TestDesignVariantCommitErrorCode
{
    InvalidRequest = 1,
    Outdated = 2,
    NotAvailable = 3,
    NotMappable = 4,
    LimitExceeded = 5
}
