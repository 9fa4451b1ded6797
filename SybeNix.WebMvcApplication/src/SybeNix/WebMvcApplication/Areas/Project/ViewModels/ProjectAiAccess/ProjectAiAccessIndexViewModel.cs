/*
 * Defines the view shape and the save shape for a project's AI access settings: an enabled switch,
 * a default effect, and user, group and role subjects that each carry their own effect. The index
 * model adds display data, the current user's decision and chat health. The save model keeps only
 * the editable parts, held in mutable lists.
 */
using System;
using System.Collections.Generic;
using SybeNix.WebMvcApplication.Code.AI.Access;
using SybeNix.WebMvcApplication.Code.AI.Administration;

namespace SybeNix.WebMvcApplication.Areas.Project.ViewModels.ProjectAiAccess
{
    /// <summary>View model for Project AI access administration.</summary>
    public sealed class ProjectAiAccessIndexViewModel
    {
        public string ProjectName { get; init; } = string.Empty;
        public bool IsEnabled { get; set; } = true;
        public AiAccessEffect DefaultEffect { get; set; }
        /// <summary>
        /// Defaults to the result of AiAccessDecision.Allow() when no initializer sets it.
        /// </summary>
        public AiAccessDecision CurrentUserDecision { get; init; } = AiAccessDecision.Allow();
        public bool IsProjectChatReady { get; init; }
        /// <summary>
        /// null! only silences the nullable warning; the property stays null unless an initializer
        /// sets it.
        /// </summary>
        public AiConfigurationHealthReport ChatConfigurationHealth { get; init; } = null!;
        public bool CanOpenAiSystemCheck { get; init; }
        public IReadOnlyList<ProjectAiAccessSubjectViewModel> Users { get; init; } = Array.Empty<ProjectAiAccessSubjectViewModel>();
        public IReadOnlyList<ProjectAiAccessSubjectViewModel> Groups { get; init; } = Array.Empty<ProjectAiAccessSubjectViewModel>();
        public IReadOnlyList<ProjectAiAccessSubjectViewModel> Roles { get; init; } = Array.Empty<ProjectAiAccessSubjectViewModel>();
    }

    /// <summary>One selectable administrative AI-access subject.</summary>
    public sealed class ProjectAiAccessSubjectViewModel
    {
        /// <summary>
        /// SubjectKind, SubjectReference and Effect can be set after construction, while the
        /// display fields are init-only.
        /// </summary>
        public AiAccessSubjectKind SubjectKind { get; set; }
        public string SubjectReference { get; set; } = string.Empty;
        public string DisplayName { get; init; } = string.Empty;
        public string Detail { get; init; } = string.Empty;
        public bool IsActive { get; init; } = true;
        public AiAccessEffect Effect { get; set; }
    }

    /// <summary>Full administrative AI-access draft with the current subject listings.</summary>
    public sealed class ProjectAiAccessSaveModel
    {
        /// <summary>
        /// Defaults to true here, as it does on the index model.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
        public AiAccessEffect DefaultEffect { get; set; }
        public List<ProjectAiAccessSubjectViewModel> Users { get; set; } = new List<ProjectAiAccessSubjectViewModel>();
        public List<ProjectAiAccessSubjectViewModel> Groups { get; set; } = new List<ProjectAiAccessSubjectViewModel>();
        public List<ProjectAiAccessSubjectViewModel> Roles { get; set; } = new List<ProjectAiAccessSubjectViewModel>();
    }
}
