using System.Diagnostics;

using Microsoft.Extensions.Logging;

namespace RuntimeWebMain.AI;

/// <summary>
/// Writes warning-level diagnostics for expected, bounded-only AI exceptions.
/// </summary>
public static class AiHandledExceptionLogger {
    /// <summary>
    /// Logs a handled exception through the preferred logger, falling back to tracing when no logger is given.
    /// </summary>
    /// <remarks>
    /// This helper intentionally uses warning level. Callers must only use it for expected provider or
    /// local I/O exceptions with a bounded diagnostic context and must not include secrets, raw bodies,
    /// paths, prompts, responses, or command text in that context.
    /// </remarks>
    public static void Log(
        ILogger? logger,
        Exception exception,
        string diagnosticContext) {
        // Empty or whitespace context is rejected, so every warning carries a usable label.
        ArgumentNullException.ThrowIfNull(exception);
        ArgumentException.ThrowIfNullOrWhiteSpace(diagnosticContext);

        if (logger is not null) {
            // The context goes in as a template argument. It stays a structured property, and
            // braces in it are not read as placeholders.
            logger.LogWarning(exception, "{DiagnosticContext}", diagnosticContext);
            return;
        }

        // Passing the context as a format argument keeps braces in it from breaking the composite
        // format.
        Trace.TraceWarning("{0}{1}{2}", diagnosticContext, Environment.NewLine, exception);
    }
}
