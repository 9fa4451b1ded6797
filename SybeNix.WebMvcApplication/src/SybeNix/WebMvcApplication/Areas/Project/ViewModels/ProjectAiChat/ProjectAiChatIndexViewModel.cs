/*
 * Holds the data the project AI chat page renders: captions, example intents, chat and
 * investigation history, question pack and capability cards, availability flags, the endpoint URLs
 * and URL templates, and an optional starting context with a separate error text. The two card
 * records hold positional data. Capability cards also accept alternate property names that write
 * to the same values.
 */
using System;
using System.Collections.Generic;

using RuntimeWebMain.AI.Context;
using RuntimeWebMain.AI.ProjectChat;

using SybeNix.WebMvcApplication.Code.AI.ProjectChat.Persistence;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

public sealed partial class ProjectAiChatIndexViewModel
{
   public string ProjectName { get; init; } = string.Empty;

   public string ProviderCaption { get; init; } = string.Empty;

   public string MemoryCaption { get; init; } = string.Empty;

   public string MemoryDescription { get; init; } = string.Empty;

   public IReadOnlyList<ProjectAiChatIntent> Examples { get; init; } = Array.Empty<ProjectAiChatIntent>();

   public IReadOnlyList<ProjectAiChatHistoryItem> History { get; init; } = Array.Empty<ProjectAiChatHistoryItem>();

   public IReadOnlyList<ProjectAiInvestigationHistoryItem> RecentInvestigations { get; init; } = Array.Empty<ProjectAiInvestigationHistoryItem>();

   public ProjectAiQuestionPackCardViewModel[] QuestionPacks { get; init; } = Array.Empty<ProjectAiQuestionPackCardViewModel>();

   public IReadOnlyList<ProjectAiCapabilityCardViewModel> Capabilities { get; init; } = Array.Empty<ProjectAiCapabilityCardViewModel>();

   public string QuestionPackRunUrl { get; init; } = string.Empty;

   public string SubmitUrl { get; init; } = string.Empty;

   public string HistoryUrl { get; init; } = string.Empty;

   public string FeedbackListUrlTemplate { get; init; } = string.Empty;

   public string FeedbackTurnUrlTemplate { get; init; } = string.Empty;

   public string FeedbackActionUrlTemplate { get; init; } = string.Empty;

   public string ChatUrlTemplate { get; init; } = string.Empty;

   public string RenameUrlTemplate { get; init; } = string.Empty;

   public string PinUrlTemplate { get; init; } = string.Empty;

   public string DeleteUrlTemplate { get; init; } = string.Empty;

   public string ExcelUrlTemplate { get; init; } = string.Empty;

   public string StatusUrlTemplate { get; init; } = string.Empty;

   public string ResultUrlTemplate { get; init; } = string.Empty;

   public string CancelUrlTemplate { get; init; } = string.Empty;

   public string SuggestedActionUrlTemplate { get; init; } = string.Empty;

   public string AnswerChallengeUrlTemplate { get; init; } = string.Empty;

   public string RequirementWordExportTargetsUrl { get; init; } = string.Empty;

   public string RequirementWordExportGenerateUrl { get; init; } = string.Empty;

   public string ActionTargetsUrl { get; init; } = string.Empty;

   public string ActionContextUrl { get; init; } = string.Empty;

   public string ActionAttachmentStageUrl { get; init; } = string.Empty;

   public string ActionPrepareUrl { get; init; } = string.Empty;

   public string ActionCommitUrl { get; init; } = string.Empty;

   public string QualityLensPrepareFromTurnUrl { get; init; } = string.Empty;

   public string InvestigationPlanUrl { get; init; } = string.Empty;

   /// <summary>
   /// Nullable, so no question pack is preselected unless this is set.
   /// </summary>
   public string? InitialQuestionPackId { get; init; }

   public bool ProjectActionsAvailable { get; init; }

   public ProjectAiChatActionAvailabilityState ProjectActionAvailability { get; init; }

   public string ProjectActionSettingsUrl { get; init; }

   public bool AdministrativeActionsAvailable { get; init; }

   public bool ProjectSettingsActionsAvailable { get; init; }

   public bool QualityLensActionsAvailable { get; init; }

   public bool RequirementWordExportAvailable { get; init; }

   public bool CanPublishProjectLenses { get; init; }

   /// <summary>
   /// Nullable, so the page must cope with having no starting context; any error text is kept
   /// separately in InitialContextError.
   /// </summary>
   public ProjectAiContextSnapshot? InitialContext { get; init; }

   public string? InitialContextError { get; init; }
}

public sealed record ProjectAiCapabilityCardViewModel(
   string CapabilityId,
   string Icon,
   string Title,
   string Description,
   string ActionKind,
   string ActionLabel,
   string ActionValue)
{
   /// <summary>
   /// Sets every positional value to an empty string, so a card can be built with an object
   /// initializer using either the positional names or the aliases below.
   /// </summary>
   public ProjectAiCapabilityCardViewModel() : this("", "", "", "", "", "", "") { }

   /// <summary>
   /// Each alias reads and writes its matching positional property, so both names share one value:
   /// { Id = "read", Copy = "Text" } leaves CapabilityId "read" and Description "Text". If an
   /// initializer sets both names, the one assigned last wins.
   /// </summary>
   public string Id { get => CapabilityId; init => CapabilityId = value; }
   public string Copy { get => Description; init => Description = value; }
   public string Caption { get => ActionKind; init => ActionKind = value; }
   public string ActionText { get => ActionLabel; init => ActionLabel = value; }
   public string DraftQuestion { get => ActionValue; init => ActionValue = value; }
}

/// <summary>
/// Positional card for a question pack; StepCount, MaximumRows and ProviderCallCount are per-pack
/// counts, and HasWriteEffects marks packs whose run changes data.
/// </summary>
public sealed record ProjectAiQuestionPackCardViewModel(
   string Id,
   string Version,
   string Icon,
   string Title,
   string Description,
   int StepCount,
   int MaximumRows,
   int ProviderCallCount,
   bool HasWriteEffects)
{
   /// <summary>What the page posts to run the pack: its ID.</summary>
   public string Prompt => Id;
}

/// <summary>
/// Carries only the pack ID; PackId stays an empty string when the body omits it.
/// </summary>
public sealed class ProjectAiQuestionPackRunRequest
{
   public string PackId { get; init; } = string.Empty;
}
