using System.Globalization;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.WebMvcApplication.Areas.Admin.Code.BusinessLogic.Settings;

namespace SybeNix.WebMvcApplication.Code.AI.Actions;

/// <summary>
/// Owns both sides of AI project-action enablement: one server-wide kill switch and one independently controlled
/// switch per project. Callers use <see cref="IsEffectiveEnabled"/> before exposing or accepting trusted project writes.
/// </summary>
public sealed class AiProjectActionFeatureSettingsService
{
   /// <summary>
   /// Both keys share one name but live in different stores: admin database settings and
   /// per-project dynamic settings.
   /// </summary>
   public const string GlobalEnabledSettingsKey = "AiProjectActionsEnabled";
   public const string ProjectEnabledSettingsKey = "AiProjectActionsEnabled";

   public bool IsGlobalEnabled()
   {
      // A missing or unparsable value reads as disabled.
      return ConvertHelper.ToBoolean(AdminDatabaseSettingsManager.GetValue(GlobalEnabledSettingsKey), false);
   }

   public void SetGlobalEnabled(bool enabled)
   {
      AdminDatabaseSettingsManager.SetValue(
         GlobalEnabledSettingsKey,
         enabled.ToString(CultureInfo.InvariantCulture));
   }

   public bool IsProjectEnabled(Project project)
   {
      return ConvertHelper.ToBoolean(project.Settings.DynamicSettings[ProjectEnabledSettingsKey], false);
   }

   /// <summary>
   /// Both switches must be on; either one alone turns the feature off.
   /// </summary>
   public bool IsEffectiveEnabled(Project project)
   {
      return IsGlobalEnabled() && IsProjectEnabled(project);
   }

   public void SetProjectEnabled(Project project, bool enabled)
   {
      project.Settings.DynamicSettings[ProjectEnabledSettingsKey] = enabled;
      // Flush writes the change through to storage; without it the assignment alone may not be
      // kept.
      project.Settings.DynamicSettings.Flush();
   }
}
