/*
 * Checks whether a project still holds legacy Active Directory import configurations, stored as
 * XML in a dynamic setting, that have no counterpart among the newer LDAP import configurations.
 * Convert performs no conversion itself: it counts the legacy entries and throws with a localized
 * message when some exist but the new collection is empty.
 */
using System;
using System.Xml;
using Ralvenor.VoyagerLibrary.Core.Common;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.Projects.Settings;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement;

public class ConvertOldUserImportConfigurationToNewUserImportConfigurationController
{
    #region Fields

    private readonly Project _project;

    #endregion

    #region Constructor

    public ConvertOldUserImportConfigurationToNewUserImportConfigurationController(Project project)
    {
        _project = project;
    }

    #endregion

    #region Public Methods

    public void Convert()
    {
        var oldCount = getOldConfigurationCount(_project.Settings);
        var cfgRoot = _project.Settings.LdapImportConfigurations;

        // For example, two legacy entries with zero LDAP configurations throw, while two with one
        // pass silently.
        if (oldCount > 0 && cfgRoot.Count <= 0)
            throw new Exception(Resources.ActiveDirectoryConvertNotSupported);
    }

    #endregion

    #region Auxiliaries

    private static int getOldConfigurationCount(ProjectSettings settings)
    {
        var cfgs = ConvertHelper.ToString(settings.DynamicSettings["ActiveDirectoryImportConfigurations"]);
        // A missing or empty setting counts as zero, so LoadXml is never handed empty text.
        if (string.IsNullOrEmpty(cfgs))
            return 0;
        var doc = new XmlDocument();
        doc.LoadXml(cfgs);
        return doc.SelectNodes(@"/configurations/configuration")?.Count ?? 0;
    }

    #endregion
}
