/*
 * Checks a JSON chat-completion request against a fixed demo shape and returns its validated
 * output-token limit. Validate walks the root, each message and the optional provider object, and
 * any failed check throws the exception built by DemoAiBudgetHandler.NotAllowed. RequireProperties
 * only allows listed names, each once; the TryGetProperty checks after it decide which names must
 * be present.
 */
using System.Text.Json;

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;

namespace SybeNix.WebMvcApplication.Code.AI.Demo;

internal static class DemoAiRequestValidator
{
    public static int Validate(JsonElement root, DemoAiBudgetOptions options,
        AiProviderKind kind)
    {
        // Listed names may appear but are not required by this call, so seed, stop, temperature,
        // top_p and response_format are accepted without further checks.
        RequireProperties(root, ["model", "messages", "stream", "n", "max_tokens",
            "max_completion_tokens", "temperature", "top_p", "seed", "stop", "response_format",
            "provider"]);
        bool legacy = root.TryGetProperty("max_tokens", out JsonElement rejectedLegacyLimit);
        bool current = root.TryGetProperty("max_completion_tokens", out JsonElement limit);
        // max_completion_tokens is expected only for OpenRouter with a configured provider of
        // exactly "azure" or "azure/" plus at least one character; a bare "azure/" fails the
        // length test, so it expects max_tokens like every other case.
        bool experimentalProviderObject = kind == AiProviderKind.OpenRouter
            && !string.IsNullOrWhiteSpace(options.OpenRouterProvider)
            && (options.OpenRouterProvider == "azure"
                || options.OpenRouterProvider.StartsWith("azure/", StringComparison.Ordinal)
                    && options.OpenRouterProvider.Length > "azure/".Length);
        // Throws when both limit fields or neither are sent, or the wrong one is sent; for
        // example, OpenRouter with "azure/x" and only max_tokens gives current false against true.
        if (legacy == current || current != experimentalProviderObject)
            throw DemoAiBudgetHandler.NotAllowed();
        JsonElement completionLimit = current ? limit : rejectedLegacyLimit;
        // The limit must be an integer from 1 to MaximumOutputTokens, and n and stream must be
        // present as 1 and the literal false. With a maximum of 512, 512 passes while 513 and 12.5
        // fail.
        if (!root.TryGetProperty("model", out JsonElement model)
            || model.ValueKind != JsonValueKind.String
            || model.GetString() != options.ModelId
            || completionLimit.ValueKind != JsonValueKind.Number
            || !completionLimit.TryGetInt32(out int tokens)
            || tokens < 1 || tokens > options.MaximumOutputTokens
            || !root.TryGetProperty("n", out JsonElement choices)
            || choices.ValueKind != JsonValueKind.Number
            || !choices.TryGetInt32(out int choiceCount)
            || choiceCount != 1
            || !root.TryGetProperty("stream", out JsonElement stream)
            || stream.ValueKind != JsonValueKind.False)
            throw DemoAiBudgetHandler.NotAllowed();
        if (!root.TryGetProperty("messages", out JsonElement messages)
            || messages.ValueKind != JsonValueKind.Array)
            throw DemoAiBudgetHandler.NotAllowed();
        int count = messages.GetArrayLength();
        if (count is < 1 or > 64)
            throw DemoAiBudgetHandler.NotAllowed();
        foreach (JsonElement message in messages.EnumerateArray())
        {
            // Each message is an object with exactly a role and a content, and content must be a
            // plain string, so an array of content parts is rejected.
            RequireProperties(message, ["role", "content"]);
            if (!message.TryGetProperty("role", out JsonElement role)
                || role.ValueKind != JsonValueKind.String
                || role.GetString() is not ("system" or "user" or "assistant")
                || !message.TryGetProperty("content", out JsonElement content)
                || content.ValueKind != JsonValueKind.String)
                throw DemoAiBudgetHandler.NotAllowed();
        }
        // The provider object is required for OpenRouter and refused for every other kind. zdr,
        // data_collection and order may appear but are not inspected.
        if (root.TryGetProperty("provider", out JsonElement provider))
        {
            if (kind != AiProviderKind.OpenRouter)
                throw DemoAiBudgetHandler.NotAllowed();
            RequireProperties(provider, ["zdr", "data_collection", "allow_fallbacks",
                "require_parameters", "only", "order"]);
            if (!provider.TryGetProperty("allow_fallbacks", out JsonElement fallback)
                || fallback.ValueKind != JsonValueKind.False
                || !provider.TryGetProperty("require_parameters", out JsonElement required)
                || required.ValueKind != JsonValueKind.True
                || !provider.TryGetProperty("only", out JsonElement only)
                || only.ValueKind != JsonValueKind.Array
                || only.GetArrayLength() != 1
                || only[0].ValueKind != JsonValueKind.String
                || string.IsNullOrWhiteSpace(options.OpenRouterProvider)
                || only[0].GetString() != options.OpenRouterProvider)
                throw DemoAiBudgetHandler.NotAllowed();
        }
        else if (kind == AiProviderKind.OpenRouter)
            throw DemoAiBudgetHandler.NotAllowed();
        return tokens;
    }

    /// <summary>
    /// Throws for a non-object or any unknown or repeated name, so each later TryGetProperty sees
    /// the single value under its name; an empty object passes.
    /// </summary>
    private static void RequireProperties(JsonElement value, string[] allowed)
    {
        if (value.ValueKind != JsonValueKind.Object)
            throw DemoAiBudgetHandler.NotAllowed();
        HashSet<string> names = new(StringComparer.Ordinal);
        foreach (JsonProperty property in value.EnumerateObject())
        {
            if (!names.Add(property.Name) || !allowed.Contains(property.Name, StringComparer.Ordinal))
                throw DemoAiBudgetHandler.NotAllowed();
        }
    }
}
