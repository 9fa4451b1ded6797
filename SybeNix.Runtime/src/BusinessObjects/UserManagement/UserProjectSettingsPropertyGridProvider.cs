/*
 * Exposes a fixed set of the boolean user project settings to a property grid. Each property
 * passes its get and set straight through to the wrapped UserProjectSettings, which reads and
 * writes the user's DynamicSettings store, so this class holds no values of its own. The
 * localizable attributes supply the category, display name and description from resource keys.
 * BooleanLocalizedConverter controls how each value is shown and parsed.
 */
using System.ComponentModel;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Tools;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
  /// <summary>
  /// Created lazily by UserProjectSettings.PropertyGridProvider, so each settings object hands out
  /// the same provider on every access.
  /// </summary>
  public class UserProjectSettingsPropertyGridProvider
  {
    /// <summary>
    /// Every property reads and writes through this reference, so the grid always shows the current
    /// stored values. A null argument to the constructor only fails on the first property access.
    /// </summary>
    readonly UserProjectSettings _settings;

    /// <summary>
    /// Initialisiert einen neuen Zugriff auf die Projekteinstellungen für den PropertyGrid.
    /// </summary>
    /// <param name="settings">Wert</param>
    public UserProjectSettingsPropertyGridProvider(UserProjectSettings settings)
    {
      _settings = settings;
    }

    //-------- Hauptfenster

    #region Main Tree

    /// <summary>
    /// TreeShowTestTemplateIfAvailable
    /// </summary>
    [LocalizableDescription("SR_TreeShowTestTemplateIfAvailable_Description", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_TreeShowTestTemplateIfAvailable_DisplayName", typeof(Resources))]
    [DefaultValue(true)]
    public bool TreeShowTestTemplateIfAvailable
    {
      // The fallback used when no value is stored lives in the UserProjectSettings getter.
      // DefaultValue only tells the grid which value counts as default for display and reset, so
      // the two must be changed together.
      get { return _settings.TreeShowTestTemplateIfAvailable; }
      set { _settings.TreeShowTestTemplateIfAvailable = value; }
    }

    /// <summary>
    /// TreeShowVariants
    /// </summary>
    [LocalizableDisplayName("SR_TreeShowVariants_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_TreeShowVariants_Description", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
    [DefaultValue(true)]
    public bool TreeShowVariants
    {
      // The order of the attributes differs between properties but has no effect; the grid groups
      // and labels by the attribute values alone.
      get { return _settings.TreeShowVariants; }
      set { _settings.TreeShowVariants = value; }
    }

    /// <summary>
    /// TreeShowInactiveItems
    /// </summary>
    [LocalizableDescription("SR_TreeShowInactiveItems_Description", typeof(Resources))]
    [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [DefaultValue(true)]
    [LocalizableDisplayName("SR_TreeShowInactiveItems_DisplayName", typeof(Resources))]
    public bool TreeShowInactiveItems
    {
      get { return _settings.TreeShowInactiveItems; }
      set { _settings.TreeShowInactiveItems = value; }
    }

    /// <summary>
    /// TreeShowTestRunChildren
    /// </summary>
    [LocalizableDisplayName("SR_TreeShowTestRunChildren_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_TreeShowTestRunChildren_Description", typeof(Resources))]
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
    public bool TreeShowTestRunChildren
    {
      get { return _settings.TreeShowTestRunChildren; }
      set { _settings.TreeShowTestRunChildren = value; }
    }

    /// <summary>
    /// TreeHideEnvironmentIfOnlyOne
    /// </summary>
    [LocalizableDescription("SR_TreeHideEnvironmentIfOnlyOne_Description", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [DefaultValue(false)]
    [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
    [LocalizableDisplayName("SR_TreeHideEnvironmentIfOnlyOne_DisplayName", typeof(Resources))]
    public bool TreeShowEnvironment
    {
      // The grid shows the inverse of the stored flag. With no stored key,
      // TreeHideEnvironmentIfOnlyOne falls back to true, so this property reads false, which
      // matches DefaultValue(false). Ticking it stores "False" under the hide key.
      get { return !_settings.TreeHideEnvironmentIfOnlyOne; }
      set { _settings.TreeHideEnvironmentIfOnlyOne = !value; }
    }

    /// <summary>
    /// CanDragDropInMainTree
    /// </summary>
    [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
    [LocalizableDescription("SR_CanDragDropInMainTree_Description", typeof(Resources))]
    [LocalizableDisplayName("SR_CanDragDropInMainTree_DisplayName", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [DefaultValue(false)]
    public bool CanDragDropInMainTree
    {
      // A plain pass-through like the others. Its grid category comes from the LocalizableCategory
      // key, not from the region it sits in.
      get { return _settings.CanDragDropInMainTree; }
      set { _settings.CanDragDropInMainTree = value; }
    }

    /// <summary>
    /// CanMultiSelectInMainTree
    /// </summary>
    [LocalizableDisplayName("SR_CanMultiSelectInMainTree_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_CanMultiSelectInMainTree_Description", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [DefaultValue(false)]
    [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
    public bool CanMultiSelectInMainTree
    {
      get { return _settings.CanMultiSelectInMainTree; }
      set { _settings.CanMultiSelectInMainTree = value; }
    }

    /// <summary>
    /// UseIntelligentDoubleClickOnNodes
    /// </summary>
    [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableDisplayName("SR_UseIntelligentDoubleClickOnNodes_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_UseIntelligentDoubleClickOnNodes_Description", typeof(Resources))]
    [DefaultValue(true)]
    public bool UseIntelligentDoubleClickOnNodes
    {
      get { return _settings.UseIntelligentDoubleClickOnNodes; }
      set { _settings.UseIntelligentDoubleClickOnNodes = value; }
    }

    /// <summary>
    /// UseSimpleDialogsWhereApplicable
    /// </summary>
    [DefaultValue(true)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableDisplayName("SR_UseSimpleDialogsWhereApplicable_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_UseSimpleDialogsWhereApplicable_Description", typeof(Resources))]
    [LocalizableCategory("SR_MainTree_Category", typeof(Resources))]
    public bool UseSimpleDialogsWhereApplicable
    {
      // Shown under the main tree category even though UserProjectSettings keeps it with the main
      // window settings. Where a property appears in the grid depends only on its category
      // attribute.
      get { return _settings.UseSimpleDialogsWhereApplicable; }
      set { _settings.UseSimpleDialogsWhereApplicable = value; }
    }

    #endregion

    #region Main Tab

    /// <summary>
    /// MainTabShowGridAsFirstTabIfAvailable
    /// </summary>
    [LocalizableCategory("SR_MainTab_Category", typeof(Resources))]
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableDisplayName("SR_MainTabShowGridAsFirstTabIfAvailable_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_MainTabShowGridAsFirstTabIfAvailable_Description", typeof(Resources))]
    public bool MainTabShowGridAsFirstTabIfAvailable
    {
      // This is the only property in the main tab category, so the grid shows that group with a
      // single entry.
      get { return _settings.MainTabShowGridAsFirstTabIfAvailable; }
      set { _settings.MainTabShowGridAsFirstTabIfAvailable = value; }
    }

    #endregion


    #region Miscellaneous

    /// <summary>
    /// ShowInformationTabPages
    /// </summary>
    [LocalizableDescription("SR_ShowInformationTabPages_Description", typeof(Resources))]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableDisplayName("SR_ShowInformationTabPages_DisplayName", typeof(Resources))]
    [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
    [DefaultValue(false)]
    public bool ShowInformationTabPages
    {
      // Grouped under the miscellaneous category; the stored default in UserProjectSettings is
      // false, which matches DefaultValue(false).
      get { return _settings.ShowInformationTabPages; }
      set { _settings.ShowInformationTabPages = value; }
    }

    /// <summary>
    /// CanOpenDialogsForPlannedItems
    /// </summary>
    [LocalizableCategory("SR_Miscellaneous_Category", typeof(Resources))]
    [DefaultValue(false)]
    [TypeConverter(typeof(BooleanLocalizedConverter))]
    [LocalizableDisplayName("SR_CanOpenDialogsForPlannedItems_DisplayName", typeof(Resources))]
    [LocalizableDescription("SR_CanOpenDialogsForPlannedItems_Description", typeof(Resources))]
    public bool CanOpenDialogsForPlannedItems
    {
      // The setter writes into DynamicSettings without calling Flush. Among the settings, only the
      // TreeFilterInformationObjectID setter calls Flush, and that property is not exposed here,
      // so when these values are saved depends on the store.
      get { return _settings.CanOpenDialogsForPlannedItems; }
      set { _settings.CanOpenDialogsForPlannedItems = value; }
    }

    #endregion
  }
}
