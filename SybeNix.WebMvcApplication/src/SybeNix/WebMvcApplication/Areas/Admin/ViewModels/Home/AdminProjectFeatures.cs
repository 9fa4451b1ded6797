/*
 * Moves a project's feature switches between ProjectSettings and an admin form. Read copies the
 * current values out. Apply writes them back, skipping any switch whose submitted value equals the
 * optional snapshot, then flushes the dynamic settings. The five switches marked BindRequired must
 * be present in the posted form, while CommentsEnabled is optional.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;

namespace SybeNix.WebMvcApplication.Areas.Admin.ViewModels.Home;

public sealed class AdminProjectFeatures
{
    /// <summary>
    /// BindRequired makes model binding record an error when the field is missing from the request,
    /// instead of quietly binding false.
    /// </summary>
    [BindRequired]
    public bool RequirementsEnabled { get; set; }

    [BindRequired]
    public bool ExploratoryTestingEnabled { get; set; }

    [BindRequired]
    public bool ReferenceBaselinesEnabled { get; set; }

    [BindRequired]
    public bool ReusableTestStepsEnabled { get; set; }

    [BindRequired]
    public bool LibraryHealthEnabled { get; set; }

    /// <summary>
    /// Nullable, so a form that omits this field leaves the comments setting as it is in Apply.
    /// </summary>
    public bool? CommentsEnabled { get; set; }

    public static AdminProjectFeatures Read(ProjectSettings settings)
        => new()
        {
            RequirementsEnabled = settings.RequirementsEnabled,
            ExploratoryTestingEnabled = settings.ExploratoryTestingEnabled,
            ReferenceBaselinesEnabled = settings.ReferenceBaselinesEnabled,
            ReusableTestStepsEnabled = settings.ReusableTestStepsEnabled,
            LibraryHealthEnabled = settings.LibraryHealthEnabled,
            CommentsEnabled = settings.CommentsEnabled
        };

    public void Apply(
        ProjectSettings settings,
        IReadOnlyDictionary<string, bool> original = null)
    {
        // Returns true when there is no snapshot, the name is not in it, or the value differs. For
        // example, a snapshot with RequirementsEnabled=true and a submitted true gives false, so
        // that setting is not reassigned.
        bool Changed(string name, bool value) =>
            original == null
            || !original.TryGetValue(name, out bool wasOriginal)
            || wasOriginal != value;

        if (Changed("RequirementsEnabled", RequirementsEnabled))
            settings.RequirementsEnabled = RequirementsEnabled;
        if (Changed("ExploratoryTestingEnabled", ExploratoryTestingEnabled))
            settings.ExploratoryTestingEnabled = ExploratoryTestingEnabled;
        if (Changed("ReferenceBaselinesEnabled", ReferenceBaselinesEnabled))
            settings.ReferenceBaselinesEnabled = ReferenceBaselinesEnabled;
        if (Changed("ReusableTestStepsEnabled", ReusableTestStepsEnabled))
            settings.ReusableTestStepsEnabled = ReusableTestStepsEnabled;
        if (Changed("LibraryHealthEnabled", LibraryHealthEnabled))
            settings.LibraryHealthEnabled = LibraryHealthEnabled;

        if (CommentsEnabled is bool c && Changed("CommentsEnabled", c))
            settings.CommentsEnabled = c;

        // Runs on every call, even when no setting was assigned.
        settings.DynamicSettings.FlushSynchron();
    }
}
