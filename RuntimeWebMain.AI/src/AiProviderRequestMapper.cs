using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace RuntimeWebMain.AI;

/// <summary>
/// Hands a contract request to an adapter as it is: every message keeps its role and its content
/// parts by kind, text and reference; no attachment bytes are loaded here.
/// </summary>
public static class AiProviderRequestMapper
{
    public static AiProviderRequest From(AiExecutionRequestModel request)
    {
        ArgumentNullException.ThrowIfNull(request);
        return new AiProviderRequest
        {
            Request = request,
            Messages = request.Messages
                .Select(message => new AiProviderMessage
                {
                    Role = message.Role,
                    ContentParts = message.ContentParts
                        .Select(part => new AiProviderContentPart
                        {
                            Kind = part.Kind,
                            Text = part.Text,
                            ReferenceId = part.ReferenceId,
                            FileName = part.FileName,
                            MimeType = part.MimeType
                        })
                        .ToArray()
                })
                .ToArray()
        };
    }
}
