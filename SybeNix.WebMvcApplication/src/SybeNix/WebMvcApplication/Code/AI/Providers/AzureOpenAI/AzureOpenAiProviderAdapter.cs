namespace SybeNix.WebMvcApplication.Code.AI.Providers.AzureOpenAI;

public static class AzureOpenAiProviderAdapter
{
    /// <summary>
    /// An Azure OpenAI resource endpoint (HTTPS, default port, an *.openai.azure.com or
    /// *.cognitiveservices.azure.com host, no credentials, query or fragment) gives the resource's
    /// OpenAI v1 API base.
    /// </summary>
    public static bool TryCreateApiBase(string? endpoint, out Uri? apiBase)
    {
        apiBase = null;
        if (!Uri.TryCreate(endpoint?.Trim(), UriKind.Absolute, out var uri) ||
            uri.Scheme != Uri.UriSchemeHttps || !uri.IsDefaultPort ||
            !string.IsNullOrEmpty(uri.UserInfo) || !string.IsNullOrEmpty(uri.Query) || !string.IsNullOrEmpty(uri.Fragment) ||
            !(uri.Host.EndsWith(".openai.azure.com", StringComparison.OrdinalIgnoreCase) ||
              uri.Host.EndsWith(".cognitiveservices.azure.com", StringComparison.OrdinalIgnoreCase)))
            return false;
        apiBase = new Uri(uri.GetLeftPart(UriPartial.Authority) + "/openai/v1/");
        return true;
    }
}
