/*
 * Keeps every LDAP import configuration of a project as a list stored in the project's dynamic
 * settings under the key LdapImportConfigurations as one XML string. The constructor loads that
 * string at once, and Store writes the whole list back or clears the key when the list is empty.
 * The selected configuration is remembered only by its UniqueID and looked up again on each read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using SybeNix.Runtime.Code.BusinessObjects.Projects;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement.Import
  {
  /// <summary>
  /// Ldap import configuration
  /// </summary>
  public class UserLdapImportConfigurationCollection : List<UserLdapImportConfiguration>
    {
    #region Constructors

    public UserLdapImportConfigurationCollection(ProjectSettings settings)
      {
      _settings = settings;
      Load();
      }
    #endregion

    #region Fields

    private readonly ProjectSettings _settings;

    private Guid _selectedConfigurationUniqueID;

    /// <summary>
    /// Gets the settings.
    /// </summary>
    /// <value>The settings.</value>
    public ProjectSettings Settings
      {
      get { return _settings; }
      }

    /// <summary>
    /// Gets or sets the selected configuration.
    /// </summary>
    /// <value>The selected configuration.</value>
    public UserLdapImportConfiguration SelectedConfiguration
      {
      get
        {
        var result = Find(delegate(UserLdapImportConfiguration o)
        {
        // Searched on every read, so the getter returns null once the selected configuration is
        // removed or if no entry carries the stored ID.
        return o != null && o.UniqueID == _selectedConfigurationUniqueID;
        });
        return result;
        }
      set
        {
        // Only the ID is kept, and null becomes Guid.Empty. Selecting an instance not in the list
        // records its ID anyway, and the getter returns it only once a matching entry is present.
        _selectedConfigurationUniqueID = value == null ? Guid.Empty : value.UniqueID;
        }
      }
    #endregion

    /// <summary>
    /// Factories the new configuration.
    /// </summary>
    /// <returns></returns>
    public UserLdapImportConfiguration FactoryNewConfiguration()
      {
      return new UserLdapImportConfiguration(this);
      }

    /// <summary>
    /// Adds the specified item.
    /// </summary>
    /// <param name="item">The item.</param>
    new public void Add(UserLdapImportConfiguration item)
      {
      // Because this hides List.Add with new, a call through a List<UserLdapImportConfiguration>
      // reference goes straight to the base method; this one only forwards.
      base.Add(item);
      }

    /// <summary>
    /// Gets the by name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns></returns>
    public UserLdapImportConfiguration GetByName(string name)
      {
      foreach (UserLdapImportConfiguration cfg in this)
        {
        // Names are compared ignoring case and the first match wins, so "Main" finds "MAIN". A
        // null name matches a configuration whose Name is null.
        if (string.Compare(name, cfg.Name, StringComparison.OrdinalIgnoreCase) ==
            0)
          {
          return cfg;
          }
        }
      return null;
      }

    #region Storage

    private void Load()
      {
      string xml = ConvertHelper.ToString(this._settings.DynamicSettings["LdapImportConfigurations"]);

      // Clear comes first, so reloading never leaves stale entries. An empty or missing setting
      // leaves the list empty.
      this.Clear();

      if (!string.IsNullOrEmpty(xml))
        {
        XmlDocument doc = new XmlDocument();
        // Malformed XML in the setting makes LoadXml throw, and the constructor then fails.
        doc.LoadXml(xml);

        XmlNode configurationsNode = doc.SelectSingleNode("/configurations");
        if (configurationsNode != null && (configurationsNode.Attributes != null))
          {
          XmlHelper.ReadAttribute(out _selectedConfigurationUniqueID, configurationsNode.Attributes["selectedConfigurationUniqueID"]);
          }

        XmlNodeList nl = doc.SelectNodes("/configurations/configuration");
        if (nl != null)
          {
          foreach (XmlNode n in nl)
            {
            UserLdapImportConfiguration cfg = new UserLdapImportConfiguration(this);
            cfg.Load(n);

            this.Add(cfg);
            }
          }
        }
      // Orders by Name ordinally, which is case-sensitive and puts null names first. This differs
      // from the case-insensitive matching in GetByName.
      this.Sort(delegate(UserLdapImportConfiguration a, UserLdapImportConfiguration b)
      {
      return string.CompareOrdinal(a.Name, b.Name);
      });
      }

    internal void Store()
      {
      if (this.Count <= 0)
        {
        // An empty list removes the stored XML instead of writing a bare configurations element.
        this._settings.DynamicSettings["LdapImportConfigurations"] = null;
        return;
        }

      XmlDocument doc = XmlHelper.CreateDocument();

      XmlElement el = doc.CreateElement("configurations");
      doc.AppendChild(el);
      el.SetAttribute("selectedConfigurationUniqueID", this._selectedConfigurationUniqueID.ToString());

      foreach (UserLdapImportConfiguration cfg in this)
        {
        XmlElement sub = doc.CreateElement("configuration");
        el.AppendChild(sub);

        cfg.Store(sub);
        }
      // The whole list replaces the previous setting value in one assignment.
      this._settings.DynamicSettings["LdapImportConfigurations"] = doc.OuterXml;
      }
    #endregion
    /// <summary>
    /// Gets the by unique ID.
    /// </summary>
    /// <param name="uniqueID">The unique ID.</param>
    /// <returns></returns>
    public UserLdapImportConfiguration GetByUniqueID(Guid uniqueID)
      {
      foreach (UserLdapImportConfiguration cfg in this)
        {
        // Returns the first configuration with this ID, or null when none matches. A clone shares
        // its source's ID, so this finds whichever of the two comes first.
        if (cfg.UniqueID == uniqueID)
          {
          return cfg;
          }
        }
      return null;
      }
    }
  }
