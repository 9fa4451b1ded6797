using System.Globalization;
using SybeNix.Runtime.Code.Localization;
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Common;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement
{
  /// <summary>
  /// Benutzer spezifische Projekteinstellungen
  /// </summary>
  public class UserProjectSettings
  {
    /// <summary>
    /// Every setting reads and writes this user's dynamic settings, so two instances for the same
    /// user share one store.
    /// </summary>
    readonly User _user;
    UserProjectSettingsPropertyGridProvider _propertyGridProvider;

    /// <summary>
    /// Initialisiert eine neue Projekteinstellung
    /// </summary>
    /// <param name="user">Benutzer</param>
    public UserProjectSettings(User user)
    {
      _user = user;
    }

    /// <summary>
    /// Created on first access and then reused, so a property grid always edits through the same
    /// provider instance.
    /// </summary>
    public UserProjectSettingsPropertyGridProvider PropertyGridProvider
    {
      get
      {
        return _propertyGridProvider ?? (_propertyGridProvider = new UserProjectSettingsPropertyGridProvider(this));
      }
    }

    #region Hauptfenster

    /// <summary>
    /// Bestimmt, ob das Grid in unterschiedlichem Modus das oberste Tab sein soll, wenn verfügbar
    /// </summary>
    public bool MainTabShowGridAsFirstTabIfAvailable
    {
      // Booleans are stored as invariant text ("True"/"False"); the second argument is the default
      // when no value is stored. Here the default is false.
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["MainTabShowGridAsFirstTabIfAvailable"], false); }
      // The invariant culture keeps the stored text independent of the user's language, so the
      // getter can parse it back.
      set { _user.DynamicSettings["MainTabShowGridAsFirstTabIfAvailable"] = value.ToString(CultureInfo.InvariantCulture); }
    }


    /// <summary>
    /// Bestimmt, ob das Testraster angezeigt wird, auch wenn letztendlich die Daten aus der Testdatenvorlage geführt werden.
    /// </summary>
    public bool TreeShowTestTemplateIfAvailable
    {
      // Default is true, matching the DefaultValue attribute on the property grid provider.
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["TreeShowTestTemplateIfAvailable"], true); }
      set { _user.DynamicSettings["TreeShowTestTemplateIfAvailable"] = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Bestimmt, ob im Testgrid Prüfvarianten angezeigt werden.
    /// </summary>
    public bool TreeShowVariants
    {
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["TreeShowVariants"], true); }
      set { _user.DynamicSettings["TreeShowVariants"] = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Bestimmt, ob im Testgrid vom Benutzer inaktive Objekte angezeigt werden.
    /// </summary>
    public bool TreeShowInactiveItems
    {
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["TreeShowInactiveItems"], true); }
      set { _user.DynamicSettings["TreeShowInactiveItems"] = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Bestimmt, ob im Testgrid neben den Testläufen auch die Kinder dieser Testläufe (Tests und Lineale) angezeigt werden.
    /// </summary>
    public bool TreeShowTestRunChildren
    {
      // Default is false: test run children stay hidden until the user turns them on.
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["TreeShowTestRunChildren"], false); }
      set { _user.DynamicSettings["TreeShowTestRunChildren"] = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Bestimmt, ob im Hauptfenster die Informationsseiten angezeigt werden
    /// </summary>
    public bool ShowInformationTabPages
    {
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["ShowInformationTabPages"], false); }
      set { _user.DynamicSettings["ShowInformationTabPages"] = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Bestimmt, ob im Hauptfenster Dialoge auch für geplante Objekte gezeigt werden.
    /// </summary>
    public bool CanOpenDialogsForPlannedItems
    {
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["CanOpenDialogsForPlannedItems"], false); }
      set { _user.DynamicSettings["CanOpenDialogsForPlannedItems"] = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Bestimmt, ob im Hauptfenster die Root-Objektebene ausgeblendet wird, wenn nur ein Eintrag verfügbar ist.
    /// </summary>
    public bool TreeHideEnvironmentIfOnlyOne
    {
      // Default is true. The property grid shows this setting inverted, as TreeShowEnvironment.
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["TreeHideEnvironmentIfOnlyOne"], true); }
      set { _user.DynamicSettings["TreeHideEnvironmentIfOnlyOne"] = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Bestimmt, ob beim Doppelklick in der Hauptansicht intelligent reagiert wird:
    /// - Testdatenblock und Art wird zugewiesen => Start des Testdatentesters
    /// </summary>
    public bool UseIntelligentDoubleClickOnNodes
    {
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["UseIntelligentDoubleClickOnNodes"], true); }
      set { _user.DynamicSettings["UseIntelligentDoubleClickOnNodes"] = value.ToString(CultureInfo.InvariantCulture); }
    }


    /// <summary>
    /// Bestimmt, ob wo es möglich ist die einfachen Dialoge angezeigt werden sollen.
    /// </summary>
    public bool UseSimpleDialogsWhereApplicable
    {
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["UseSimpleDialogsWhereApplicable"], true); }
      set { _user.DynamicSettings["UseSimpleDialogsWhereApplicable"] = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Bestimmt, ob im Hauptfenster nur bestimmte Informationsobjekte angezeigt und geführt werden.
    /// - NULL oder Empty: Alle angezeigt
    /// </summary>
    public string TreeFilterInformationObjectID
    {
      // No stored value means no filter: all information objects are shown, as for null or empty.
      get { return ConvertHelper.ToString(_user.DynamicSettings["TreeFilterInformationObjectID"]); }
      set
      {
        // Stores the ID as given; a null or empty value is written through as well.
        _user.DynamicSettings["TreeFilterInformationObjectID"] = value;
        // This setter flushes the dynamic settings at once; the boolean setters only change the
        // stored value.
        _user.DynamicSettings.Flush();
      }
    }

    #endregion


    #region Main Tree

    /// <summary>
    /// Bestimmt, ob im Hauptfenster Drag-Drop möglich ist.
    /// </summary>
    public bool CanDragDropInMainTree
    {
      // Default is false, so drag and drop in the main tree must be switched on by the user.
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["CanDragDropInMainTree"], false); }
      set { _user.DynamicSettings["CanDragDropInMainTree"] = value.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Bestimmt, ob im Hauptfenster Mehrfachselektionen möglich ist.
    /// </summary>
    public bool CanMultiSelectInMainTree
    {
      get { return ConvertHelper.ToBoolean(_user.DynamicSettings["CanMultiSelectInMainTree"], false); }
      set { _user.DynamicSettings["CanMultiSelectInMainTree"] = value.ToString(CultureInfo.InvariantCulture); }
    }


    #endregion
  }
}
