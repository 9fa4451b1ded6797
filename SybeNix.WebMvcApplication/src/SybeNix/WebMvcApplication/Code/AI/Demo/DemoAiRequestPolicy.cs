using System.Net.Http;
using System.Text.Json;

namespace SybeNix.WebMvcApplication.Code.AI.Demo;

/// <summary>
/// Only a body within the size limit that passes the demo whitelist for the scope's profile (its
/// model, provider kind and pinned OpenRouter provider) may reach the provider.
/// </summary>
internal static class DemoAiRequestPolicy
{
	public static void Validate(HttpRequestMessage request, byte[] body, RuntimeWebMain.AI.AiProviderProfile profile,
		int maximumRequestBytes, int maximumOutputTokens)
	{
		if (request.Method != HttpMethod.Post || body.Length == 0 || body.Length > maximumRequestBytes)
			throw DemoAiBudgetHandler.NotAllowed();
		var allowed = new DemoAiBudgetOptions
		{
			ModelId = profile.ModelId,
			OpenRouterProvider = profile.OpenRouterOptions.ProviderOrder.FirstOrDefault() ?? string.Empty,
			MaximumRequestBytes = maximumRequestBytes,
			MaximumOutputTokens = maximumOutputTokens
		};
		try
		{
			using JsonDocument document = JsonDocument.Parse(body);
			DemoAiRequestValidator.Validate(document.RootElement, allowed, profile.ProviderKind);
		}
		catch (JsonException)
		{
			throw DemoAiBudgetHandler.NotAllowed();
		}
	}
}
