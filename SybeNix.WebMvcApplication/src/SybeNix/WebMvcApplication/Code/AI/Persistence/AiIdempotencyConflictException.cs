/*
 * Distinct InvalidOperationException type so callers can catch idempotency conflicts specifically.
 */
using System;

namespace SybeNix.WebMvcApplication.Code.AI.Persistence
{
    public sealed class AiIdempotencyConflictException : InvalidOperationException
    {
        public AiIdempotencyConflictException(string message) : base(message)
        {
        }
    }
}
