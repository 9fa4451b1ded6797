/*
 * Pairs the stored execution with whether this submit created it.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    public sealed class AiExecutionSubmitResult
    {
        public required AiStoredExecution Execution { get; init; }

        public bool WasCreated { get; init; }
    }
}
