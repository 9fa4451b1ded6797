/*
 * Fixed client names that separate probe, execution and embedding traffic; lookups must use
 * exactly these strings.
 */
namespace SybeNix.WebMvcApplication.Code.AI.Transport;

public static class AiHttpClientNames
{
    public const string Probe = "AI.Provider.Probe";
    public const string Execution = "AI.Provider.Execution";
    public const string Embedding = "AI.Provider.Embedding";
}
