/*
 * States of a CI operation; with no explicit values, Sending is 0 and the default.
 */
namespace SybeNix.WebMvcApplication.Code.CiIntegration;

public enum CiOperationState
{
    Sending,
    UnknownNoRetry,
    Queued,
    Running,
    Succeeded,
    Failed,
    Cancelled
}
