/*
 * Builds the fixed setup catalogue the administration screens offer for connecting AI services:
 * one catalogue entry per provider kind, plus a set of ready-made setup templates. Templates come
 * from a few factory methods that fill in shared defaults, so each listed template differs only in
 * key, texts, endpoint, rank and flags. Every public method rebuilds its lists from scratch on
 * each call, and no state is shared between calls. ListBuiltInTemplates gathers the vendor
 * templates first, then the OpenAI-compatible ones in rank order, and FindBuiltInTemplate searches
 * that combined list.
 */
using RuntimeWebMain.AI;
using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Localization;

namespace SybeNix.WebMvcApplication.Code.AI.Administration;

public sealed partial class AiProviderCatalog : IAiProviderCatalog
{
    /// <summary>
    /// Cloud-hosted OpenAI-compatible services, all built through CloudTemplate, so each one is
    /// grouped as Cloud, needs a protected secret and carries four guidance items. The integer is
    /// the popularity rank. These ranks (4, 8, 9, 12, 13, 16, 17) fill the gaps left by the local
    /// ranks, so after sorting the two groups interleave rather than follow each other. Only the
    /// first three entries here are featured.
    /// </summary>
    private static IEnumerable<AiSetupTemplate> CloudOpenAiCompatibleTemplates()
        =>
        [
            CloudTemplate(
                "builtin:groq-cloud", "Groq",
                AiProviderSetupLocalization.GroqTemplateDescription,
                "https://console.groq.com/docs/openai",
                "https://api.groq.com/openai/v1", 4, true,
                AiProviderSetupLocalization.GroqGuidanceHint),
            CloudTemplate(
                "builtin:mistral-cloud", "Mistral AI",
                AiProviderSetupLocalization.MistralTemplateDescription,
                "https://docs.mistral.ai/api/", "https://api.mistral.ai/v1", 8, true,
                AiProviderSetupLocalization.MistralGuidanceHint),
            CloudTemplate(
                "builtin:deepseek-cloud", "DeepSeek API",
                AiProviderSetupLocalization.DeepSeekTemplateDescription,
                "https://api-docs.deepseek.com/api/list-models",
                "https://api.deepseek.com", 9, true,
                AiProviderSetupLocalization.DeepSeekGuidanceHint),
            CloudTemplate(
                "builtin:together-cloud", "Together AI",
                AiProviderSetupLocalization.TogetherTemplateDescription,
                "https://docs.together.ai/docs/inference/openai-compatibility",
                "https://api.together.ai/v1", 12, false,
                AiProviderSetupLocalization.TogetherGuidanceHint),
            CloudTemplate(
                "builtin:hugging-face-inference-cloud", "Hugging Face Inference Providers",
                AiProviderSetupLocalization.HuggingFaceTemplateDescription,
                "https://huggingface.co/docs/inference-providers/main/index",
                "https://router.huggingface.co/v1", 13, false,
                AiProviderSetupLocalization.HuggingFaceRoutingHint),
            CloudTemplate(
                "builtin:xai-cloud", "xAI",
                AiProviderSetupLocalization.XAiTemplateDescription,
                "https://docs.x.ai/developers/rest-api-reference/inference/models",
                "https://api.x.ai/v1", 16, false,
                AiProviderSetupLocalization.XAiGuidanceHint),
            CloudTemplate(
                "builtin:cerebras-cloud", "Cerebras Inference",
                AiProviderSetupLocalization.CerebrasTemplateDescription,
                "https://inference-docs.cerebras.ai/api-reference/models/list-models",
                "https://api.cerebras.ai/v1", 17, false,
                AiProviderSetupLocalization.CerebrasGuidanceHint)
        ];

    /// <summary>
    /// Wraps CompatibleTemplate with the settings every cloud service shares. The group is fixed to
    /// Cloud, which makes the default data zone ExternalAi. requiresProtectedSecret is fixed to
    /// true, which selects the self-encrypted database string as the secret source. The guidance
    /// intro and the API-key hint are built from the display name. The service-specific hint goes
    /// between the key hint and the two shared hints about external data handling and live model
    /// lists.
    /// </summary>
    private static AiSetupTemplate CloudTemplate(
        string key,
        string displayName,
        string description,
        string documentationUrl,
        string baseUrl,
        int popularityRank,
        bool isFeatured,
        string providerHint)
        => CompatibleTemplate(
            key, displayName, description, documentationUrl, baseUrl,
            AiSetupTemplateGroup.Cloud, popularityRank, isFeatured, true,
            AiProviderSetupLocalization.CloudProviderGuidanceIntro(displayName),
            AiProviderSetupLocalization.CloudApiKeyHint(displayName),
            providerHint,
            AiProviderSetupLocalization.ExternalProviderDataHint,
            AiProviderSetupLocalization.LiveModelListHint);

    /// <summary>
    /// Locally run OpenAI-compatible servers, all grouped as Local, so their default data zone is
    /// Internal. Each passes four guidance items after its intro. Only "builtin:anythingllm-local"
    /// and "builtin:jan-local" pass true for requiresProtectedSecret, so only those two default to
    /// an encrypted stored secret. The rest get no secret source. Two entries share the same
    /// localhost:8080 base URL and are told apart only by key and texts.
    /// </summary>
    private static IEnumerable<AiSetupTemplate> LocalOpenAiCompatibleTemplates()
        =>
        [
            CompatibleTemplate(
                "builtin:ollama-local", "Ollama",
                AiProviderSetupLocalization.OllamaTemplateDescription,
                "https://docs.ollama.com/api/openai-compatibility",
                "http://localhost:11434/v1", AiSetupTemplateGroup.Local, 1, true, false,
                AiProviderSetupLocalization.OllamaGuidanceIntro,
                AiProviderSetupLocalization.OllamaSetupHint,
                AiProviderSetupLocalization.LocalhostServerHint,
                AiProviderSetupLocalization.LocalEndpointSecurityHint,
                AiProviderSetupLocalization.LocalModelQualityHint),
            CompatibleTemplate(
                "builtin:lm-studio-local", "LM Studio",
                AiProviderSetupLocalization.LmStudioTemplateDescription,
                "https://lmstudio.ai/docs/developer/rest",
                "http://localhost:1234/v1", AiSetupTemplateGroup.Local, 2, true, false,
                AiProviderSetupLocalization.LmStudioGuidanceIntro,
                AiProviderSetupLocalization.LmStudioSetupHint,
                AiProviderSetupLocalization.LmStudioAuthenticationHint,
                AiProviderSetupLocalization.LocalhostServerHint,
                AiProviderSetupLocalization.LocalModelQualityHint),
            CompatibleTemplate(
                "builtin:anythingllm-local", "AnythingLLM",
                AiProviderSetupLocalization.AnythingLlmTemplateDescription,
                "https://docs.anythingllm.com/features/api",
                "http://localhost:3001/api/v1/openai",
                AiSetupTemplateGroup.Local, 3, true, true,
                AiProviderSetupLocalization.AnythingLlmGuidanceIntro,
                AiProviderSetupLocalization.AnythingLlmApiKeyHint,
                AiProviderSetupLocalization.AnythingLlmWorkspaceHint,
                AiProviderSetupLocalization.AnythingLlmNetworkHint,
                AiProviderSetupLocalization.AnythingLlmLocalityHint),
            CompatibleTemplate(
                "builtin:llama-cpp-local", "llama.cpp",
                AiProviderSetupLocalization.LlamaCppTemplateDescription,
                "https://github.com/ggml-org/llama.cpp/blob/master/tools/server/README.md",
                "http://localhost:8080/v1", AiSetupTemplateGroup.Local, 5, false, false,
                AiProviderSetupLocalization.LlamaCppGuidanceIntro,
                AiProviderSetupLocalization.LlamaCppSetupHint,
                AiProviderSetupLocalization.LlamaCppChatTemplateHint,
                AiProviderSetupLocalization.LocalhostServerHint,
                AiProviderSetupLocalization.LocalEndpointSecurityHint),
            CompatibleTemplate(
                "builtin:vllm-local", "vLLM",
                AiProviderSetupLocalization.VllmTemplateDescription,
                "https://docs.vllm.ai/en/stable/getting_started/quickstart/",
                "http://localhost:8000/v1", AiSetupTemplateGroup.Local, 6, false, false,
                AiProviderSetupLocalization.VllmGuidanceIntro,
                AiProviderSetupLocalization.VllmSetupHint,
                AiProviderSetupLocalization.VllmChatTemplateHint,
                AiProviderSetupLocalization.VllmSecurityHint,
                AiProviderSetupLocalization.LocalhostServerHint),
            CompatibleTemplate(
                "builtin:gpt4all-local", "GPT4All",
                AiProviderSetupLocalization.Gpt4AllTemplateDescription,
                "https://docs.gpt4all.io/gpt4all_api_server/home.html",
                "http://localhost:4891/v1", AiSetupTemplateGroup.Local, 7, false, false,
                AiProviderSetupLocalization.Gpt4AllGuidanceIntro,
                AiProviderSetupLocalization.Gpt4AllSetupHint,
                AiProviderSetupLocalization.Gpt4AllLocalDocsHint,
                AiProviderSetupLocalization.LocalhostServerHint,
                AiProviderSetupLocalization.LocalModelQualityHint),
            CompatibleTemplate(
                "builtin:localai-local", "LocalAI",
                AiProviderSetupLocalization.LocalAiTemplateDescription,
                "https://localai.io/basics/getting_started/index.html",
                "http://localhost:8080/v1", AiSetupTemplateGroup.Local, 10, false, false,
                AiProviderSetupLocalization.LocalAiGuidanceIntro,
                AiProviderSetupLocalization.LocalAiSetupHint,
                AiProviderSetupLocalization.LocalAiAuthenticationHint,
                AiProviderSetupLocalization.LocalhostServerHint,
                AiProviderSetupLocalization.LocalEndpointSecurityHint),
            CompatibleTemplate(
                "builtin:text-generation-webui-local", "text-generation-webui",
                AiProviderSetupLocalization.TextGenerationWebUiTemplateDescription,
                "https://github.com/oobabooga/text-generation-webui/wiki/12-%E2%80%90-OpenAI-API",
                "http://127.0.0.1:5000/v1", AiSetupTemplateGroup.Local, 11, false, false,
                AiProviderSetupLocalization.TextGenerationWebUiGuidanceIntro,
                AiProviderSetupLocalization.TextGenerationWebUiSetupHint,
                AiProviderSetupLocalization.LocalhostServerHint,
                AiProviderSetupLocalization.LocalEndpointSecurityHint,
                AiProviderSetupLocalization.LocalModelQualityHint),
            CompatibleTemplate(
                "builtin:jan-local", "Jan",
                AiProviderSetupLocalization.JanTemplateDescription,
                "https://www.jan.ai/docs/desktop/api-server",
                "http://127.0.0.1:1337/v1", AiSetupTemplateGroup.Local, 14, false, true,
                AiProviderSetupLocalization.JanGuidanceIntro,
                AiProviderSetupLocalization.JanSetupHint,
                AiProviderSetupLocalization.JanAuthenticationHint,
                AiProviderSetupLocalization.LocalhostServerHint,
                AiProviderSetupLocalization.LocalModelQualityHint),
            CompatibleTemplate(
                "builtin:litellm-proxy-local", "LiteLLM Proxy",
                AiProviderSetupLocalization.LiteLlmTemplateDescription,
                "https://docs.litellm.ai/docs/proxy/quick_start",
                "http://localhost:4000/v1", AiSetupTemplateGroup.Local, 15, false, false,
                AiProviderSetupLocalization.LiteLlmGuidanceIntro,
                AiProviderSetupLocalization.LiteLlmSetupHint,
                AiProviderSetupLocalization.LiteLlmRoutingHint,
                AiProviderSetupLocalization.LocalhostServerHint,
                AiProviderSetupLocalization.LocalEndpointSecurityHint)
        ];

    /// <summary>
    /// Merges local, cloud and the generic template into one sequence sorted by PopularityRank. The
    /// local and cloud ranks are distinct and together run from 1 to 17. For example, rank 3
    /// (local) is followed by rank 4 (cloud) and then rank 5 (local). The generic template sets no
    /// rank, so its position depends on the property's default value. OrderBy is a stable sort, so
    /// any tied ranks keep their concatenation order.
    /// </summary>
    private static IEnumerable<AiSetupTemplate> OpenAiCompatibleTemplates()
        =>
        LocalOpenAiCompatibleTemplates()
            .Concat(CloudOpenAiCompatibleTemplates())
            .Append(GenericOpenAiCompatibleTemplate())
            .OrderBy(static item => item.PopularityRank);

    /// <summary>
    /// Builds any OpenAI-compatible template; the group and the secret flag drive two derived
    /// defaults. Cloud maps to the ExternalAi data zone and every other group maps to Internal.
    /// requiresProtectedSecret sets both RequiresProtectedSecret and the secret source. DisplayName
    /// and DefaultDisplayName both receive the passed name. The API mode is always ChatCompletions
    /// and selection is always Manual. guidanceItems is stored as the passed array.
    /// </summary>
    private static AiSetupTemplate CompatibleTemplate(
        string key,
        string displayName,
        string description,
        string documentationUrl,
        string baseUrl,
        AiSetupTemplateGroup group,
        int popularityRank,
        bool isFeatured,
        bool requiresProtectedSecret,
        string guidanceIntro,
        params string[] guidanceItems)
        => new()
        {
            TemplateKey = key,
            DisplayName = displayName,
            DefaultDisplayName = displayName,
            ProviderKind = AiProviderKind.OpenAiCompatible,
            Description = description,
            DocumentationUrl = documentationUrl,
            DefaultBaseUrl = baseUrl,
            DefaultDataZone =
                group == AiSetupTemplateGroup.Cloud
                    ? AiDataZone.ExternalAi : AiDataZone.Internal,
            DefaultSecretSourceKind =
                requiresProtectedSecret
                    ? AiSecretSourceKind.SelfEncryptedDatabaseString
                    : AiSecretSourceKind.None,
            DefaultOpenAiApiMode = AiOpenAiApiMode.ChatCompletions,
            RequiresProtectedSecret = requiresProtectedSecret,
            GuidanceTitle = AiProviderSetupLocalization.ConnectProvider(displayName),
            GuidanceIntro = guidanceIntro,
            GuidanceItems = guidanceItems,
            Group = group,
            PopularityRank = popularityRank,
            IsFeatured = isFeatured,
            SelectionStrategy = AiModelSelectionStrategy.Manual,
            RequireZeroDataRetention = false,
            AllowProviderFallbacks = false,
            RequireParameters = false,
            IsBuiltIn = true,
            IsRecommended = string.Equals(
                key, "builtin:anythingllm-local", StringComparison.Ordinal)
        };

    /// <summary>
    /// The catch-all compatible template sets no base URL, data zone, secret source, rank, featured
    /// flag or default display name, so the administrator must supply an endpoint. Its group is
    /// General rather than Local or Cloud. Its documentation link matches the fallback arm of
    /// DocumentationFor.
    /// </summary>
    private static AiSetupTemplate GenericOpenAiCompatibleTemplate()
        => new()
        {
            TemplateKey = "builtin:openai-compatible",
            DisplayName = AiProviderSetupLocalization.CompatibleTemplateName,
            ProviderKind = AiProviderKind.OpenAiCompatible,
            Description = AiProviderSetupLocalization.CompatibleTemplateDescription,
            DocumentationUrl =
                "https://platform.openai.com/docs/api-reference",
            Group = AiSetupTemplateGroup.General,
            SelectionStrategy = AiModelSelectionStrategy.Manual,
            RequireZeroDataRetention = false,
            AllowProviderFallbacks = false,
            RequireParameters = false,
            IsBuiltIn = true
        };
    /// <summary>
    /// Rebuilds the provider list and returns the entry whose kind matches. The six entries in
    /// ListProviders have distinct kinds, so at most one can match. Any kind without an entry
    /// raises KeyNotFoundException instead of returning null.
    /// </summary>
    public AiProviderCatalogEntry GetProvider(AiProviderKind providerKind)
        => ListProviders().FirstOrDefault(item => item.ProviderKind == providerKind)
            ?? throw new KeyNotFoundException("Der KI-Provider ist im Einrichtungskatalog nicht vorhanden.");

    /// <summary>
    /// Passing null returns every built-in template. Passing a kind returns only that kind's
    /// templates, in the same relative order. For example, OpenRouter yields its four templates,
    /// and OpenAiCompatible yields the eighteen compatible ones.
    /// </summary>
    public IReadOnlyList<AiSetupTemplate> ListBuiltInTemplates(AiProviderKind? providerKind = null)
    {
        // The fourteen vendor templates come first in a fixed order, followed by the spread of the
        // rank-sorted compatible sequence, for thirty-two templates in all. Every key in the array
        // is distinct, which FindBuiltInTemplate relies on to get a single match. Manual vendor
        // templates pass null as the model id so that no model is preselected.
        AiSetupTemplate[] templates =
        [
            OpenRouterTemplate(
                "builtin:openrouter-balanced-zdr",
                AiProviderSetupLocalization.BalancedTemplateName,
                AiProviderSetupLocalization.BalancedTemplateDescription,
                AiModelSelectionStrategy.Recommended,
                allowFallbacks: true),
            OpenRouterTemplate(
                "builtin:openrouter-economical-zdr",
                AiProviderSetupLocalization.EconomicalTemplateName,
                AiProviderSetupLocalization.EconomicalTemplateDescription,
                AiModelSelectionStrategy.Economical,
                allowFallbacks: true),
            OpenRouterTemplate(
                "builtin:openrouter-strict-zdr",
                AiProviderSetupLocalization.StrictTemplateName,
                AiProviderSetupLocalization.StrictTemplateDescription,
                AiModelSelectionStrategy.Strict,
                allowFallbacks: false),
            OpenRouterTemplate(
                "builtin:openrouter-manual",
                AiProviderSetupLocalization.ManualTemplateName,
                AiProviderSetupLocalization.ManualTemplateDescription,
                AiModelSelectionStrategy.Manual,
                allowFallbacks: true),
            StandardTemplate(
                "builtin:openai-balanced",
                AiProviderKind.OpenAi,
                AiProviderSetupLocalization.BalancedTemplateName,
                AiProviderSetupLocalization.OpenAiBalancedDescription,
                "gpt-5.6-terra",
                AiModelSelectionStrategy.Recommended,
                recommended: true),
            StandardTemplate(
                "builtin:openai-powerful",
                AiProviderKind.OpenAi,
                AiProviderSetupLocalization.PowerfulTemplateName,
                AiProviderSetupLocalization.OpenAiPowerfulDescription,
                "gpt-5.6-sol",
                AiModelSelectionStrategy.Strict),
            StandardTemplate(
                "builtin:openai-economical",
                AiProviderKind.OpenAi,
                AiProviderSetupLocalization.EconomicalTemplateName,
                AiProviderSetupLocalization.OpenAiEconomicalDescription,
                "gpt-5.6-luna",
                AiModelSelectionStrategy.Economical),
            StandardTemplate(
                "builtin:openai-manual",
                AiProviderKind.OpenAi,
                AiProviderSetupLocalization.ManualTemplateName,
                AiProviderSetupLocalization.GenericManualDescription,
                null,
                AiModelSelectionStrategy.Manual),
            StandardTemplate(
                "builtin:azure-openai-deployment",
                AiProviderKind.AzureOpenAi,
                AiProviderSetupLocalization.AzureDeploymentTemplateName,
                AiProviderSetupLocalization.AzureDeploymentTemplateDescription,
                null,
                AiModelSelectionStrategy.Manual,
                recommended: true),
            StandardTemplate(
                "builtin:anthropic-balanced",
                AiProviderKind.Anthropic,
                AiProviderSetupLocalization.BalancedTemplateName,
                AiProviderSetupLocalization.AnthropicBalancedDescription,
                "claude-sonnet-4-6",
                AiModelSelectionStrategy.Recommended,
                recommended: true),
            StandardTemplate(
                "builtin:anthropic-manual",
                AiProviderKind.Anthropic,
                AiProviderSetupLocalization.ManualTemplateName,
                AiProviderSetupLocalization.GenericManualDescription,
                null,
                AiModelSelectionStrategy.Manual),
            StandardTemplate(
                "builtin:gemini-balanced",
                AiProviderKind.GeminiDeveloper,
                AiProviderSetupLocalization.BalancedTemplateName,
                AiProviderSetupLocalization.GeminiBalancedDescription,
                "gemini-3.6-flash",
                AiModelSelectionStrategy.Recommended,
                recommended: true),
            StandardTemplate(
                "builtin:gemini-economical",
                AiProviderKind.GeminiDeveloper,
                AiProviderSetupLocalization.EconomicalTemplateName,
                AiProviderSetupLocalization.GeminiEconomicalDescription,
                "gemini-3.5-flash-lite",
                AiModelSelectionStrategy.Economical),
            StandardTemplate(
                "builtin:gemini-manual",
                AiProviderKind.GeminiDeveloper,
                AiProviderSetupLocalization.ManualTemplateName,
                AiProviderSetupLocalization.GenericManualDescription,
                null,
                AiModelSelectionStrategy.Manual),
            ..OpenAiCompatibleTemplates()
        ];
        // Where keeps the array order, and ToArray hands each caller a new array, so callers can
        // hold the result without it changing under them.
        return templates
            .Where(item => !providerKind.HasValue || item.ProviderKind == providerKind.Value)
            .ToArray();
    }

    /// <summary>
    /// Searches the full, unfiltered template list by exact ordinal key, so case differences do not
    /// match. An unknown or null key finds nothing, and the result is the default value of the
    /// template type rather than an exception. Callers must check for that case, unlike with
    /// GetProvider.
    /// </summary>
    public AiSetupTemplate FindBuiltInTemplate(string templateKey)
        => ListBuiltInTemplates().FirstOrDefault(item => string.Equals(item.TemplateKey, templateKey, StringComparison.Ordinal));

    /// <summary>
    /// Shared factory for provider entries. It marks every entry as supporting quick setup and
    /// model discovery. The trailing zones become the entry's supported data zones in the order
    /// given. A null baseUrl together with requiresBaseUrl true means the administrator must enter
    /// the endpoint. Extra capabilities are added afterwards by callers through with-expressions.
    /// </summary>
    private static AiProviderCatalogEntry Provider(
        string key,
        AiProviderKind kind,
        string displayName,
        string description,
        string documentationUrl,
        string icon,
        string baseUrl,
        bool requiresBaseUrl,
        AiOpenAiApiMode apiMode,
        params AiDataZone[] zones)
        => new()
        {
            CatalogKey = key,
            ProviderKind = kind,
            DisplayName = displayName,
            Description = description,
            DocumentationUrl = documentationUrl,
            IconCssClass = icon,
            DefaultBaseUrl = baseUrl,
            SupportsQuickSetup = true,
            SupportsModelDiscovery = true,
            RequiresBaseUrl = requiresBaseUrl,
            DefaultOpenAiApiMode = apiMode,
            SupportedDataZones = zones
        };

    /// <summary>
    /// OpenRouter templates always require zero data retention and parameter support, and they all
    /// point to the provider-selection routing guide. Only the fallback flag and the strategy vary.
    /// The Strict template is the only one built with fallbacks off. A template counts as
    /// recommended only when its strategy is Recommended, so the balanced one is the single
    /// recommended OpenRouter template.
    /// </summary>
    private static AiSetupTemplate OpenRouterTemplate(
        string key,
        string displayName,
        string description,
        AiModelSelectionStrategy strategy,
        bool allowFallbacks)
        => new()
        {
            TemplateKey = key,
            DisplayName = displayName,
            ProviderKind = AiProviderKind.OpenRouter,
            Description = description,
            DocumentationUrl =
                "https://openrouter.ai/docs/guides/routing/provider-selection",
            SelectionStrategy = strategy,
            RequireZeroDataRetention = true,
            AllowProviderFallbacks = allowFallbacks,
            RequireParameters = true,
            IsBuiltIn = true,
            IsRecommended = strategy == AiModelSelectionStrategy.Recommended
        };

    /// <summary>
    /// Template factory for the vendor APIs. The documentation link is derived from the provider
    /// kind through DocumentationFor. A null modelId leaves the model to be chosen later. Zero data
    /// retention, fallbacks and required parameters are all off, and the recommended flag stays
    /// false unless the caller passes true.
    /// </summary>
    private static AiSetupTemplate StandardTemplate(
        string key,
        AiProviderKind providerKind,
        string displayName,
        string description,
        string? modelId,
        AiModelSelectionStrategy strategy,
        bool recommended = false)
        => new()
        {
            TemplateKey = key,
            DisplayName = displayName,
            ProviderKind = providerKind,
            Description = description,
            DocumentationUrl = DocumentationFor(providerKind),
            ModelId = modelId,
            SelectionStrategy = strategy,
            RequireZeroDataRetention = false,
            AllowProviderFallbacks = false,
            RequireParameters = false,
            IsBuiltIn = true,
            IsRecommended = recommended
        };

    /// <summary>
    /// One entry per service type that has templates; the compatible and Azure entries take a
    /// typed model id and need the administrator's base URL.
    /// </summary>
    public IReadOnlyList<AiProviderCatalogEntry> ListProviders()
        =>
        [
            Provider("openrouter", AiProviderKind.OpenRouter, "OpenRouter", AiProviderSetupLocalization.OpenRouterDescription,
                "https://openrouter.ai/docs", "bi bi-shuffle", "https://openrouter.ai/api/v1", false,
                AiOpenAiApiMode.ChatCompletions, AiDataZone.OpenRouterEu, AiDataZone.Global),
            Provider("openai", AiProviderKind.OpenAi, "OpenAI", AiProviderSetupLocalization.OpenAiDescription,
                DocumentationFor(AiProviderKind.OpenAi), "bi bi-stars", "https://api.openai.com/v1", false,
                AiOpenAiApiMode.Responses, AiDataZone.Global),
            Provider("azure-openai", AiProviderKind.AzureOpenAi, "Azure OpenAI", AiProviderSetupLocalization.AzureOpenAiDescription,
                DocumentationFor(AiProviderKind.AzureOpenAi), "bi bi-microsoft", null, true,
                AiOpenAiApiMode.ChatCompletions, AiDataZone.Eu, AiDataZone.Global) with { SupportsManualModelEntry = true, SupportsAzureEntraAuthentication = true },
            Provider("anthropic", AiProviderKind.Anthropic, "Anthropic", AiProviderSetupLocalization.AnthropicDescription,
                DocumentationFor(AiProviderKind.Anthropic), "bi bi-chat-square-text", "https://api.anthropic.com/v1", false,
                AiOpenAiApiMode.ChatCompletions, AiDataZone.Global),
            Provider("google-gemini", AiProviderKind.GeminiDeveloper, "Google Gemini", AiProviderSetupLocalization.GoogleGeminiDescription,
                DocumentationFor(AiProviderKind.GeminiDeveloper), "bi bi-google", "https://generativelanguage.googleapis.com/v1beta", false,
                AiOpenAiApiMode.ChatCompletions, AiDataZone.Global),
            Provider("openai-compatible", AiProviderKind.OpenAiCompatible, AiProviderSetupLocalization.OpenAiCompatibleName, AiProviderSetupLocalization.OpenAiCompatibleDescription,
                DocumentationFor(AiProviderKind.OpenAiCompatible), "bi bi-plug", null, true,
                AiOpenAiApiMode.ChatCompletions, AiDataZone.Local, AiDataZone.OnPremises, AiDataZone.Global) with { SupportsManualModelEntry = true, SupportsAnonymousAuthentication = true }
        ];

    /// <summary>
    /// Maps a provider kind to its documentation link. The default arm covers every kind without
    /// its own case, including OpenAiCompatible, which therefore shares the generic API reference
    /// link. OpenRouter also has no case here, and its entries and templates pass their own links
    /// directly instead.
    /// </summary>
    private static string DocumentationFor(AiProviderKind providerKind)
        => providerKind switch
        {
            AiProviderKind.OpenAi => "https://developers.openai.com/api/docs/models",
            AiProviderKind.AzureOpenAi =>
                "https://learn.microsoft.com/azure/ai-foundry/openai/api-version-lifecycle",
            AiProviderKind.Anthropic =>
                "https://platform.claude.com/docs/en/about-claude/models/overview",
            AiProviderKind.GeminiDeveloper =>
                "https://ai.google.dev/gemini-api/docs/models",
            _ => "https://platform.openai.com/docs/api-reference"
        };
}
