using System.Globalization;
using RuntimeWebMain.AI;
using RuntimeWebMain.Services;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Api;

/// <summary>
/// Binds a Windows client session to the project and user it signed in with, so later requests of that session
/// (AI calls, desktop view resources) act for exactly that user. Kept in the server's memory cache.
/// </summary>
public static class AiWindowsSessionBinding
{
    private static string Key(string sessionId) => "ai-windows-session:" + sessionId;

    public static void Bind(IMemoryCaching cache, string sessionId, string projectReference, int userId) =>
        cache.SetValue(Key(sessionId), new AiRequestContext
        {
            CallerKind = AiCallerKind.WindowsClient,
            ProjectReference = projectReference,
            UserReference = userId.ToString(CultureInfo.InvariantCulture)
        });

    public static void Unbind(IMemoryCaching cache, string sessionId) => cache.RemoveValue(Key(sessionId));

    /// <summary>Null for an empty, unknown or expired session.</summary>
    public static AiRequestContext? Resolve(IMemoryCaching cache, string? sessionId) =>
        string.IsNullOrWhiteSpace(sessionId) ? null : cache.GetValue<AiRequestContext>(Key(sessionId));
}
