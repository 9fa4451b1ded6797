/*
 * Lets an administrator configure any AI provider kind, except that DeterministicDevelopment is
 * allowed only when the environment is development.
 */
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public static class AiAdminProviderPolicy
{
    public static bool CanConfigure(AiProviderKind providerKind, bool isDevelopment)
    {
        return providerKind != AiProviderKind.DeterministicDevelopment || isDevelopment;
    }

    public static void EnsureCanConfigure(AiProviderKind providerKind, bool isDevelopment)
    {
        // Throws ArgumentException instead of returning false, so callers can use it as a guard.
        if (!CanConfigure(providerKind, isDevelopment))
            throw new ArgumentException("Der deterministische KI-Provider ist ausschließlich in Entwicklungsumgebungen verfügbar.");
    }
}
