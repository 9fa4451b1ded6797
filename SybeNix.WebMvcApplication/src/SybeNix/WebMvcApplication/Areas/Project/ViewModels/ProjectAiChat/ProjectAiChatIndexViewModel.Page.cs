using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.AspNetCore.Mvc.Rendering;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiChat;

/// <summary>The chat page's conversation list, prompt templates and composer options.</summary>
public sealed partial class ProjectAiChatIndexViewModel
{
   /// <summary>The user's conversations: the stored chat history (token counts and costs are not kept, so 0 and "-").</summary>
   public IReadOnlyList<ProjectAiChatConversationViewModel> Conversations =>
      History.Select(item => new ProjectAiChatConversationViewModel(item.ChatId, item.Title, item.TurnCount, 0, "-", item.CreatedUtc)).ToList();

   public Guid? SelectedConversationId { get; init; }

   /// <summary>The local-storage key of the user's chat preferences on this project.</summary>
   public string UserPreferencesStorageKey => "garravio.projectAiChat." + ProjectName;

   /// <summary>The built-in prompt templates: the supported project questions.</summary>
   public ProjectAiChatPromptViewModel[] BuiltInPrompts =>
      Examples.Select(example => new ProjectAiChatPromptViewModel(example.ShortTitle, example.Description, example.Question)).ToArray();

   public ProjectAiChatPromptViewModel[] ProjectScopedPrompts { get; init; } = [];

   public ProjectAiChatPromptViewModel[] AllPrompts => BuiltInPrompts.Concat(ProjectScopedPrompts).ToArray();

   public ProjectAiChatQualityLensPresetViewModel[] QualityLensPresets { get; init; } = [];

   public ProjectAiQuestionPackCardViewModel[] ProjectSavedQuestionPacks { get; init; } = [];

   public IReadOnlyList<ProjectAiChatRoleViewModel> Roles { get; init; } = [];

   public string? DefaultRoleId { get; init; }

   public bool DefaultAttachRelatedUpdateSuggestions { get; init; }

   public IReadOnlyList<SelectListItem> PromptExecutionModeOptions { get; init; } = [];

   public int DefaultPromptExecutionMode { get; init; }

   public IReadOnlyList<SelectListItem> PromptRepetitionOptions { get; init; } = [];

   public int DefaultPromptRepetitionMode { get; init; }

   public IReadOnlyList<SelectListItem> PackageActionModeOptions { get; init; } = [];

   public int DefaultPackageActionMode { get; init; }
}

public sealed record ProjectAiChatConversationViewModel(Guid Id, string Title, int MessageCount, long TokenCount, string EstimatedCost, DateTime CreatedAt);

public sealed record ProjectAiChatPromptViewModel(string Title, string Description, string Prompt);

public sealed record ProjectAiChatQualityLensPresetViewModel(string Title, string Description, string SearchQuery);

public sealed record ProjectAiChatRoleViewModel(string Id, string Name);

/// <summary>ViewData keys the chat page sets for the layout.</summary>
public static class ProjectAiChatConstants
{
   public const string HideProjectCockpitBarOption = "HideProjectCockpitBar";

   public const string AiChatUserPreferencesKeyOption = "AiChatUserPreferencesKey";
}
