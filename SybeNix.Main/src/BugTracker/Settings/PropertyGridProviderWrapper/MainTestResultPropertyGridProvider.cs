/*
 * Test result version of the provider wrapper, internal to this assembly. Only advanced settings
 * get a converter and editor. Project ID and bug-entering fields are still forwarded to the base
 * but are hidden from the grid, so a test result shows neither.
 */
using System.ComponentModel;
using System.Drawing.Design;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Properties;
using SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using MainProperties = SybeNix.Main.Properties;

namespace SybeNix.Main.BugTracker.Settings.PropertyGridProviderWrapper;

internal class MainTestResultPropertyGridProvider : SybeNix.Runtime.Code.BusinessLogic.BugTracker.Settings.PropertyGridProvider.TestResultPropertyGridProvider
{

    public MainTestResultPropertyGridProvider(IBugTrackerModuleBase module,IDynamicSettingsProvider settings) : base(module,settings)
    {
    }

    /// <summary>
    /// The one setting editable in the grid for test results.
    /// </summary>
    [TypeConverter(typeof(AdvancedSettingsConverter))]
    [Editor(typeof(AdvancedSettingsEditor), typeof(UITypeEditor))]
    public override AdvancedSettingsInformation BugTrackerAdvancedSettings
    {
        get => base.BugTrackerAdvancedSettings;
        set => base.BugTrackerAdvancedSettings = value;
    }

    /// <summary>
    /// Hidden from the grid and from code completion, and skipped by designer serialization; the
    /// getter and setter still pass through to the base.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override ProjectIDInformation BugTrackerProjectID
    {
        get => base.BugTrackerProjectID;
        set => base.BugTrackerProjectID = value;
    }

    /// <summary>
    /// Hidden the same way as the project ID, so bug-entering fields cannot be set for test results
    /// from the grid.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override ConfigureBugEnteringFieldInfoCollection BugEnteringFieldInfos
    {
        get => base.BugEnteringFieldInfos;
        set => base.BugEnteringFieldInfos = value;
    }

}
