/*
 * Form model for the admin AI provider setup page, used both to post the chosen provider settings
 * and to render the page. Validation attributes bound each text field, and the URL check reports
 * its error through the localized resource type. Defaults give a fresh form: a managed
 * OpenAI-compatible provider, a preselected built-in template, server-configured secrets and every
 * enable switch on. The catalog lists and already-enabled flags let the view show the options and
 * the current state.
 */
namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

using System.ComponentModel.DataAnnotations;

using RuntimeWebMain.AI;

using SybeNix.RuntimeClientServerShared.CommunicationModels.AI;
using SybeNix.WebMvcApplication.Code.AI.Administration;
using SybeNix.WebMvcApplication.Localization;

public sealed class AdminAiProviderSetupViewModel
{
   [AiRequired]
   [AiStringLength(200)]
   public string ProfileId { get; set; } = string.Empty;

   [AiRequired]
   [AiStringLength(200)]
   public string ConnectionId { get; set; } = string.Empty;

   [AiRequired]
   [AiStringLength(300)]
   public string DisplayName { get; set; } = string.Empty;

   /// <summary>
   /// Defaults choose the managed OpenAI-compatible kind, so an untouched form targets that
   /// provider type.
   /// </summary>
   public AiProviderKind ProviderKind { get; set; } = AiProviderKind.ManagedOpenAiCompatible;

   /// <summary>
   /// BaseUrl is optional; the DataAnnotations Url check accepts null, so only a supplied value
   /// must be a well-formed URL of at most 1000 characters.
   /// </summary>
   [AiStringLength(1000)]
   [System.ComponentModel.DataAnnotations.Url(
      ErrorMessageResourceType = typeof(AiWebLocalization),
      ErrorMessageResourceName = nameof(AiWebLocalization.FieldInvalidUrl))]
   public string? BaseUrl { get; set; }

   [AiRequired]
   [AiStringLength(300)]
   public string TemplateKey { get; set; } = "builtin:openrouter-balanced-zdr";
   public AiDataZone DataZone { get; set; } = AiDataZone.ProviderManagedOrUnknown;
   public AiSecretSourceKind SecretSourceKind { get; set; } = AiSecretSourceKind.ServerConfiguration;

   [AiStringLength(300)]
   public string? ModelId { get; set; }

   public string? SecretValue { get; set; }
   public AiOpenAiApiMode OpenAiApiMode { get; set; } = AiOpenAiApiMode.ResponsesWithChatCompletionsFallback;
   /// <summary>
   /// The enable and activate switches default to true, so submitting without unticking them opts
   /// in.
   /// </summary>
   public bool EnableAiFeatures { get; set; } = true;
   public bool EnableExternalEgress { get; set; } = true;
   public bool ActivateProfile { get; set; } = true;

   [AiStringLength(300)]
   public string? ResponsibleParty { get; set; }

   [AiStringLength(10_000)]
   public string? InternalNotes { get; set; }

   /// <summary>
   /// These two flags describe the state already in place, separate from the requested switches
   /// above.
   /// </summary>
   public bool ExternalEgressAlreadyEnabled { get; set; }
   public bool AiAlreadyEnabled { get; set; }
   /// <summary>
   /// Provider catalog and template lists start as empty arrays, so the view can enumerate them
   /// before they are filled.
   /// </summary>
   public IReadOnlyList<AiProviderCatalogEntry> Providers { get; set; } =
      Array.Empty<AiProviderCatalogEntry>();
   public IReadOnlyList<AiSetupTemplate> Templates { get; set; } = Array.Empty<AiSetupTemplate>();
}
