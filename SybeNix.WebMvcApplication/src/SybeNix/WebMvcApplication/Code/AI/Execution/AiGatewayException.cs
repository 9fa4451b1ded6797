using System.Net.Http.Json;
using System.Text.Json;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Execution;

/// <summary>
/// Transport-level failure returned by the internal AI Gateway. Protocol policy decides how it is shown to a user.
/// </summary>
public sealed class AiGatewayException : Exception
{
    public AiGatewayException(AiErrorModel? error, Exception? innerException = null)
        : base(error?.Message ?? "Das KI-Gateway hat nicht geantwortet.", innerException) => Error = error;

    /// <summary>The gateway error, or null when the transport failed before a response could be read.</summary>
    public AiErrorModel? Error { get; }
}
