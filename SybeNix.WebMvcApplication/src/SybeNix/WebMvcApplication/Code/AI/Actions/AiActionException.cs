using System.Diagnostics.CodeAnalysis;
using RuntimeWebMain.AI.Actions;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>Aktionsfehler mit oeffentlichem Code (ORD-27).</summary>
[SuppressMessage("Design", "CA1032:Implement standard exception constructors",
    Justification = "Oeffentlicher AI-Action-Fehlercode ist semantisch noetig; Bus faengt diesen Typ gezielt.")]
public sealed class AiActionException : Exception
{
    /// <summary>
    /// Without an explicit message, the text comes from the localized default for the code, so the
    /// message always matches the public error code.
    /// </summary>
    /// <summary>
    /// Without a code, the request itself was invalid.
    /// </summary>
    public AiActionException()
        : this(AiActionErrorCode.InvalidInput)
    {
    }

    /// <remarks>Preferred over the message form when the second argument is a bare null.</remarks>
    [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
    public AiActionException(AiActionErrorCode code, Exception? innerException = null)
        : base(AiActionLocalization.Error(code), innerException)
        => Code = code;

    /// <summary>
    /// The caller supplies an already localized message; it replaces the default text for the code.
    /// </summary>
    public AiActionException(AiActionErrorCode code, string localizedMessage)
        : base(localizedMessage) => Code = code;

    public AiActionException(AiActionErrorCode code, string localizedMessage, Exception innerException)
        : base(localizedMessage, innerException) => Code = code;

    public AiActionErrorCode Code { get; }
}
