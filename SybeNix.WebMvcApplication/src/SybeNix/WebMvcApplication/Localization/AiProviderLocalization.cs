/*
 * Exposes AI provider diagnostic and request-validation messages as static members that read their
 * text from the WorkflowText lexicon. Each property is expression-bodied, so every access reads
 * WorkflowText again and nothing is cached here. The members taking an argument pass a lexicon
 * template to string.Format with CurrentUICulture, so the value's rendering follows the current UI
 * culture. Members are grouped by provider (Anthropic, Gemini, Azure, OpenAi, Compatible), with
 * provider-neutral, generic-call and demo groups in between.
 */
namespace SybeNix.WebMvcApplication.Localization;

/// <summary>
/// AI provider diagnostics and request-validation text projected from the localized lexicon.
/// </summary>
public static class AiProviderLocalization
{
	/// <summary>
	/// Anthropic messages start with probe outcomes and transport or result failures, followed by
	/// the validation messages for endpoint, profile, model, token limit, parameters, messages and
	/// response format.
	/// </summary>
	public static string AnthropicProbeSucceeded => WorkflowText.AiProvider_AnthropicProbeSucceeded;
	public static string AnthropicProbeFailed => WorkflowText.AiProvider_AnthropicProbeFailed;
	public static string AnthropicTransportFailed => WorkflowText.AiProvider_AnthropicTransportFailed;
	public static string AnthropicInvalidOrOversizedResult => WorkflowText.AiProvider_AnthropicInvalidOrOversizedResult;
	public static string AnthropicEndpointInvalid => WorkflowText.AiProvider_AnthropicEndpointInvalid;
	public static string AnthropicProfileInvalid => WorkflowText.AiProvider_AnthropicProfileInvalid;
	public static string AnthropicModelMissing => WorkflowText.AiProvider_AnthropicModelMissing;
	public static string AnthropicOutputTokenLimitInvalid => WorkflowText.AiProvider_AnthropicOutputTokenLimitInvalid;
	public static string AnthropicParametersUnsupported => WorkflowText.AiProvider_AnthropicParametersUnsupported;
	public static string AnthropicMessageRoleInvalid => WorkflowText.AiProvider_AnthropicMessageRoleInvalid;
	public static string AnthropicMessageRequired => WorkflowText.AiProvider_AnthropicMessageRequired;
	/// <summary>
	/// The kind argument is typed as object and inserted into the lexicon template; string.Format
	/// substitutes an empty string for a null argument, and it throws FormatException if the
	/// template refers to a placeholder index above {0}.
	/// </summary>
	public static string AnthropicContentTypeUnsupported(object kind) =>
		string.Format(System.Globalization.CultureInfo.CurrentUICulture, WorkflowText.AiProvider_AnthropicContentTypeUnsupported, kind);
	public static string AnthropicMessageEmpty => WorkflowText.AiProvider_AnthropicMessageEmpty;
	public static string AnthropicSystemInstructionsTextOnly => WorkflowText.AiProvider_AnthropicSystemInstructionsTextOnly;
	public static string AnthropicResponseFormatInvalid => WorkflowText.AiProvider_AnthropicResponseFormatInvalid;

	/// <summary>
	/// These three messages carry no provider prefix, so they are shared wording rather than tied
	/// to one provider's group.
	/// </summary>
	public static string ToolMessagesNotAllowed => WorkflowText.AiProvider_ToolMessagesNotAllowed;
	public static string JsonSchemaInvalid => WorkflowText.AiProvider_JsonSchemaInvalid;
	public static string EmbeddingInputsEmpty => WorkflowText.AiProvider_EmbeddingInputsEmpty;

	/// <summary>
	/// Generic provider-call messages cover missing models, transport failures and invalid or
	/// oversized chat and embedding results, plus the response-format and JSON-schema checks for
	/// structured output.
	/// </summary>
	public static string ProviderCallModelMissing => WorkflowText.AiProvider_ProviderCallModelMissing;
	public static string ProviderCallTransportFailed => WorkflowText.AiProvider_ProviderCallTransportFailed;
	public static string ProviderInvalidOrOversizedResult => WorkflowText.AiProvider_ProviderInvalidOrOversizedResult;
	public static string ProviderEmbeddingTransportFailed => WorkflowText.AiProvider_ProviderEmbeddingTransportFailed;
	public static string ProviderInvalidOrOversizedEmbeddingResult => WorkflowText.AiProvider_ProviderInvalidOrOversizedEmbeddingResult;
	public static string ProviderEmbeddingModelMissing => WorkflowText.AiProvider_ProviderEmbeddingModelMissing;
	public static string InvalidResponseFormat => WorkflowText.AiProvider_InvalidResponseFormat;
	public static string StructuredOutputJsonSchemaMissing => WorkflowText.AiProvider_StructuredOutputJsonSchemaMissing;

	/// <summary>
	/// These messages describe how a provider responded to a call: rejected authentication, a
	/// reached limit, an invalid request, temporary unavailability, or no response created.
	/// </summary>
	public static string ProviderAuthenticationRejected => WorkflowText.AiProvider_ProviderAuthenticationRejected;
	public static string ProviderLimitReached => WorkflowText.AiProvider_ProviderLimitReached;
	public static string ProviderRejectedInvalidRequest => WorkflowText.AiProvider_ProviderRejectedInvalidRequest;
	public static string ProviderTemporarilyUnavailable => WorkflowText.AiProvider_ProviderTemporarilyUnavailable;
	public static string ProviderCouldNotCreateResponse => WorkflowText.AiProvider_ProviderCouldNotCreateResponse;
	/// <summary>
	/// The status code is formatted with CurrentUICulture into the template's {0}, so a call with
	/// 429 yields the template text with "429" in place of the placeholder.
	/// </summary>
	public static string ProviderRejectedWithHttpStatus(int statusCode) =>
		string.Format(System.Globalization.CultureInfo.CurrentUICulture, WorkflowText.AiProvider_ProviderRejectedWithHttpStatus, statusCode);

	/// <summary>
	/// These messages carry the DemoAi prefix and cover unavailability, an exceeded budget and an
	/// operation that is not allowed.
	/// </summary>
	public static string DemoAiUnavailable => WorkflowText.AiProvider_DemoAiUnavailable;
	public static string DemoAiBudgetExceeded => WorkflowText.AiProvider_DemoAiBudgetExceeded;
	/// <summary>
	/// This alias has no lexicon entry of its own and returns exactly the DemoAiBudgetExceeded
	/// text, so editing AiProvider_DemoAiBudgetExceeded changes both members.
	/// </summary>
	public static string DemoAiOutOfBudget => DemoAiBudgetExceeded;
	public static string DemoAiOperationNotAllowed => WorkflowText.AiProvider_DemoAiOperationNotAllowed;

	/// <summary>
	/// The Gemini group mirrors the Anthropic one. It adds embedding failures, model-id,
	/// file-reference and reasoning-level messages, and it has no model-missing, token-limit or
	/// parameter messages.
	/// </summary>
	public static string GeminiProbeSucceeded => WorkflowText.AiProvider_GeminiProbeSucceeded;
	public static string GeminiProbeFailed => WorkflowText.AiProvider_GeminiProbeFailed;
	public static string GeminiTransportFailed => WorkflowText.AiProvider_GeminiTransportFailed;
	public static string GeminiInvalidOrOversizedResult => WorkflowText.AiProvider_GeminiInvalidOrOversizedResult;
	public static string GeminiEndpointInvalid => WorkflowText.AiProvider_GeminiEndpointInvalid;
	public static string GeminiModelIdInvalid => WorkflowText.AiProvider_GeminiModelIdInvalid;
	public static string GeminiProfileInvalid => WorkflowText.AiProvider_GeminiProfileInvalid;
	public static string GeminiEmbeddingTransportFailed => WorkflowText.AiProvider_GeminiEmbeddingTransportFailed;
	public static string GeminiInvalidOrOversizedEmbeddingResult => WorkflowText.AiProvider_GeminiInvalidOrOversizedEmbeddingResult;
	public static string GeminiMessageRoleInvalid => WorkflowText.AiProvider_GeminiMessageRoleInvalid;
	public static string GeminiMessageRequired => WorkflowText.AiProvider_GeminiMessageRequired;
	/// <summary>
	/// The format call works the same way as AnthropicContentTypeUnsupported, but it reads the
	/// Gemini template.
	/// </summary>
	public static string GeminiContentTypeUnsupported(object kind) =>
		string.Format(System.Globalization.CultureInfo.CurrentUICulture, WorkflowText.AiProvider_GeminiContentTypeUnsupported, kind);
	public static string GeminiMessageEmpty => WorkflowText.AiProvider_GeminiMessageEmpty;
	public static string GeminiProviderFileReferenceInvalid => WorkflowText.AiProvider_GeminiProviderFileReferenceInvalid;
	public static string GeminiSystemInstructionsTextOnly => WorkflowText.AiProvider_GeminiSystemInstructionsTextOnly;
	public static string GeminiReasoningLevelInvalid => WorkflowText.AiProvider_GeminiReasoningLevelInvalid;
	public static string GeminiResponseFormatInvalid => WorkflowText.AiProvider_GeminiResponseFormatInvalid;

	/// <summary>
	/// The Azure group contains only probe, transport, result, profile and embedding messages and
	/// has no request-validation entries.
	/// </summary>
	public static string AzureProbeSucceeded => WorkflowText.AiProvider_AzureProbeSucceeded;
	public static string AzureProbeFailed => WorkflowText.AiProvider_AzureProbeFailed;
	public static string AzureTransportFailed => WorkflowText.AiProvider_AzureTransportFailed;
	public static string AzureInvalidOrOversizedResult => WorkflowText.AiProvider_AzureInvalidOrOversizedResult;
	public static string AzureProfileInvalid => WorkflowText.AiProvider_AzureProfileInvalid;
	public static string AzureEmbeddingTransportFailed => WorkflowText.AiProvider_AzureEmbeddingTransportFailed;
	public static string AzureInvalidEmbeddings => WorkflowText.AiProvider_AzureInvalidEmbeddings;

	/// <summary>
	/// OpenAi has just two members here, for an invalid profile and an invalid endpoint.
	/// </summary>
	public static string OpenAiProfileInvalid => WorkflowText.AiProvider_OpenAiProfileInvalid;
	public static string OpenAiEndpointInvalid => WorkflowText.AiProvider_OpenAiEndpointInvalid;

	/// <summary>
	/// The Compatible group starts with probe messages, split between general, model-endpoint and
	/// embedding probes, and the invalid-response messages for probes and model queries.
	/// </summary>
	public static string CompatibleProbeSucceeded => WorkflowText.AiProvider_CompatibleProbeSucceeded;
	public static string CompatibleModelEndpointProbeSucceeded => WorkflowText.AiProvider_CompatibleModelEndpointProbeSucceeded;
	public static string CompatibleEmbeddingProbeSucceeded => WorkflowText.AiProvider_CompatibleEmbeddingProbeSucceeded;
	public static string CompatibleProbeInvalidResponse => WorkflowText.AiProvider_CompatibleProbeInvalidResponse;
	public static string CompatibleModelQueryInvalidResponse => WorkflowText.AiProvider_CompatibleModelQueryInvalidResponse;
	public static string CompatibleProbeFailed => WorkflowText.AiProvider_CompatibleProbeFailed;
	/// <summary>
	/// These messages cover configuration checks: the API mode, the base URL, and an endpoint that
	/// leaves the base URL's authority.
	/// </summary>
	public static string CompatibleApiModeInvalid => WorkflowText.AiProvider_CompatibleApiModeInvalid;
	public static string CompatibleBaseUrlInvalid => WorkflowText.AiProvider_CompatibleBaseUrlInvalid;
	public static string CompatibleEndpointLeavesAuthority => WorkflowText.AiProvider_CompatibleEndpointLeavesAuthority;

	/// <summary>
	/// The members named with Chat form their own set of content and role messages, kept apart from
	/// the Responses-named set below.
	/// </summary>
	public static string CompatibleMultimodalUserMessagesOnly => WorkflowText.AiProvider_CompatibleMultimodalUserMessagesOnly;
	/// <summary>
	/// The format call works the same way as the other content-type members; only the lexicon
	/// template differs.
	/// </summary>
	public static string CompatibleChatContentTypeUnsupported(object kind) =>
		string.Format(System.Globalization.CultureInfo.CurrentUICulture, WorkflowText.AiProvider_CompatibleChatContentTypeUnsupported, kind);
	public static string CompatibleMessageRoleInvalid => WorkflowText.AiProvider_CompatibleMessageRoleInvalid;

	/// <summary>
	/// The Responses-named set has its own messages for unsupported parameters, attachments
	/// restricted to user messages, content types and missing provider file references.
	/// </summary>
	public static string CompatibleResponsesParametersUnsupported => WorkflowText.AiProvider_CompatibleResponsesParametersUnsupported;
	public static string CompatibleAttachmentsUserMessagesOnly => WorkflowText.AiProvider_CompatibleAttachmentsUserMessagesOnly;
	/// <summary>
	/// This uses the same culture-aware formatting as CompatibleChatContentTypeUnsupported, but
	/// with the Responses template, so the two modes can word the same rejection differently.
	/// </summary>
	public static string CompatibleResponsesContentTypeUnsupported(object kind) =>
		string.Format(System.Globalization.CultureInfo.CurrentUICulture, WorkflowText.AiProvider_CompatibleResponsesContentTypeUnsupported, kind);
	public static string CompatibleProviderFileReferenceMissing => WorkflowText.AiProvider_CompatibleProviderFileReferenceMissing;
}
