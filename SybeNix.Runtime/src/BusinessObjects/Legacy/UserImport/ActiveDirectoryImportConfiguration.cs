/*
 * Holds named settings for importing users and groups from an LDAP directory, and saves a list of
 * them as one XML string in a project's dynamic settings. The collection's constructor reads that
 * string, builds one configuration per configuration element through Load, and sorts them by name.
 * Store writes them back under a root element that also records which configuration is selected.
 * Each configuration keeps a reference to its collection so Delete can remove it, and is
 * identified by a GUID that survives cloning and the XML round trip. The GetEffective methods turn
 * the import modes and selected GUID lists into the GUIDs to import, querying the directory when
 * needed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Tools;
using Zeta.EnterpriseLibrary.Tools.DirectoryServices;
using SybeNix.Runtime.Code.BusinessObjects.Locking;

namespace SybeNix.Runtime.Code.BusinessObjects.Legacy.UserImport
{
    #region ActiveDirectoryImportConfiguration

    public class ActiveDirectoryImportConfiguration : ICloneable, ILockable
    {
        private string _name;
        /// <summary>
        /// A fresh GUID per instance; Load overwrites it with the stored one and CopyFrom copies
        /// it, so a clone shares its source's identity.
        /// </summary>
        private Guid _uniqueID = Guid.NewGuid();
        private string _ldapServer;
        private string _ldapBaseDN;
        private string _ldapUserName;
        /// <summary>
        /// Holds the encrypted form produced by the LdapPassword setter; Load and Store pass it
        /// through unchanged, so the XML never carries the plain text.
        /// </summary>
        private string _ldapPassword;
        private string _loginDomainName;
        /// <summary>
        /// Readonly so that references handed out by SelectedGroupIDs and
        /// GetEffectiveGroupIDsToImport stay tied to this instance; Load and CopyFrom refill it in
        /// place instead of replacing it.
        /// </summary>
        private readonly List<Guid> _selectedGroupIDs = new List<Guid>();
        private readonly List<Guid> _selectedUserIDs = new List<Guid>();
        private ActiveDirectoryImportMode _importGroupMode;
        private ActiveDirectoryImportMode _importUserMode;
        /// <summary>
        /// These three flags default to true for a new configuration.
        /// </summary>
        private bool _deactivateNotFoundUsers = true;
        private bool _disconnectUsersFromNonMemberGroups = true;
        private bool _connectUsersWithGroups = true;
        /// <summary>
        /// Needed by Delete and passed on to clones; FactoryNewConfiguration and the collection's
        /// Load set it to the collection itself.
        /// </summary>
        private ActiveDirectoryImportConfigurationCollection _owningCollection;

        public ActiveDirectoryImportConfiguration(ActiveDirectoryImportConfigurationCollection owningCollection)
        {
            _owningCollection = owningCollection;
        }

        public void Delete()
        {
            // Matches on the unique ID, not the reference, so calling Delete on a clone removes
            // the original entry from the collection. A configuration that was never added finds
            // no index and nothing happens.
            int index = _owningCollection.FindIndex(delegate(ActiveDirectoryImportConfiguration item) { return item != null && item._uniqueID == _uniqueID; });
            if (index >= 0)
                _owningCollection.RemoveAt(index);
        }

        /// <summary>
        /// For IncludeSelected, returns the selected list itself without querying the directory, so
        /// changes to the result change this configuration. The other modes query ad for every
        /// group and build a new list.
        /// </summary>
        public List<Guid> GetEffectiveGroupIDsToImport(ActiveDirectory ad)
        {
            if (_importGroupMode == ActiveDirectoryImportMode.IncludeSelected)
                return _selectedGroupIDs;
            List<Guid> allGroupIDs = new List<Guid>();
            ADGroupInfo[] groupInfos = ad.GetGroupInfos();
            if (groupInfos != null)
            {
                foreach (ADGroupInfo groupInfo in groupInfos)
                    allGroupIDs.Add(groupInfo.Guid);
            }
            switch (_importGroupMode)
            {
                case ActiveDirectoryImportMode.All:
                    return allGroupIDs;

                // Keeps each directory group whose GUID is not selected; for example, directory
                // groups {A, B, C} with B selected yield {A, C}. Contains makes this a linear scan
                // for each group.
                case ActiveDirectoryImportMode.ExcludeSelected:
                    List<Guid> retval = new List<Guid>();
                    foreach (Guid guid in allGroupIDs)
                    {
                        if (!_selectedGroupIDs.Contains(guid))
                            retval.Add(guid);
                    }
                    return retval;

                // Reached only for a mode value outside the three named members, and callers then
                // get null instead of a list.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same rules as the group version, applied to directory users and the selected user GUIDs.
        /// </summary>
        public List<Guid> GetEffectiveUserIDsToImport(ActiveDirectory ad)
        {
            if (_importUserMode == ActiveDirectoryImportMode.IncludeSelected)
                return _selectedUserIDs;
            List<Guid> allUserIDs = new List<Guid>();
            ADUserInfo[] userInfos = ad.GetUserInfos();
            if (userInfos != null)
            {
                foreach (ADUserInfo userInfo in userInfos)
                    allUserIDs.Add(userInfo.Guid);
            }
            switch (_importUserMode)
            {
                case ActiveDirectoryImportMode.All:
                    return allUserIDs;
                case ActiveDirectoryImportMode.ExcludeSelected:
                    List<Guid> retval = new List<Guid>();
                    foreach (Guid guid in allUserIDs)
                    {
                        if (!_selectedUserIDs.Contains(guid))
                            retval.Add(guid);
                    }
                    return retval;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads one configuration element written by Store. Boolean and string fields change only
        /// when the node has attributes; the two modes fall back to All when their attribute is
        /// missing or empty.
        /// </summary>
        internal void Load(XmlNode node)
        {
            if (node.Attributes != null)
            {
                XmlHelper.ReadAttribute(out _name, (XmlAttribute)node.Attributes["name"]);
                XmlHelper.ReadAttribute(out _uniqueID, (XmlAttribute)node.Attributes["uniqueID"]);
                XmlHelper.ReadAttribute(out _ldapServer, (XmlAttribute)node.Attributes["ldapServer"]);
                XmlHelper.ReadAttribute(out _ldapBaseDN, (XmlAttribute)node.Attributes["ldapBaseDN"]);
                XmlHelper.ReadAttribute(out _ldapUserName, (XmlAttribute)node.Attributes["ldapUserName"]);
                XmlHelper.ReadAttribute(out _ldapPassword, (XmlAttribute)node.Attributes["ldapPassword"]);
                XmlHelper.ReadAttribute(out _loginDomainName, (XmlAttribute)node.Attributes["loginDomainName"]);
                XmlHelper.ReadAttribute(out _deactivateNotFoundUsers, (XmlAttribute)node.Attributes["deactivateNotFoundUsers"]);
                XmlHelper.ReadAttribute(out _disconnectUsersFromNonMemberGroups, (XmlAttribute)node.Attributes["disconnectUsersFromNonMemberGroups"]);
                XmlHelper.ReadAttribute(out _connectUsersWithGroups, (XmlAttribute)node.Attributes["connectUsersWithGroups"]);
            }
            string importMode;
            if (node.Attributes != null)
                XmlHelper.ReadAttribute(out importMode, (XmlAttribute)node.Attributes["importGroupMode"]);
            else
                importMode = string.Empty;
            if (string.IsNullOrEmpty(importMode))
                _importGroupMode = ActiveDirectoryImportMode.All;
            else
                _importGroupMode = (ActiveDirectoryImportMode)Enum.Parse(typeof(ActiveDirectoryImportMode), importMode, true);
            if (node.Attributes != null)
                XmlHelper.ReadAttribute(out importMode, (XmlAttribute)node.Attributes["importUserMode"]);
            else
                importMode = string.Empty;
            if (string.IsNullOrEmpty(importMode))
                _importUserMode = ActiveDirectoryImportMode.All;
            else
                _importUserMode = (ActiveDirectoryImportMode)Enum.Parse(typeof(ActiveDirectoryImportMode), importMode, true);
            // Both lists are cleared first, so a stored configuration without a list element loads
            // with an empty selection. This matches Store, which omits empty lists.
            _selectedGroupIDs.Clear();
            XmlNodeList groupIDNodeList = node.SelectNodes("groupIDsToImport/groupIDToImport");
            if (groupIDNodeList != null)
            {
                foreach (XmlNode groupIDNode in groupIDNodeList)
                {
                    Guid groupID;
                    if (groupIDNode.Attributes != null)
                        XmlHelper.ReadAttribute(out groupID, (XmlAttribute)groupIDNode.Attributes["groupID"]);
                    else
                        groupID = Guid.Empty;
                    // An empty GUID is skipped, so a missing or blank groupID attribute adds
                    // nothing.
                    if (groupID != Guid.Empty)
                        _selectedGroupIDs.Add(groupID);
                }
            }
            _selectedUserIDs.Clear();
            XmlNodeList userIDNodeList = node.SelectNodes("userIDsToImport/userIDToImport");
            if (userIDNodeList != null)
            {
                foreach (XmlNode userIDNode in userIDNodeList)
                {
                    if (userIDNode.Attributes != null)
                    {
                        Guid userID;
                        XmlHelper.ReadAttribute(out userID, (XmlAttribute)userIDNode.Attributes["userID"]);
                        if (userID != Guid.Empty)
                            _selectedUserIDs.Add(userID);
                    }
                }
            }
        }

        /// <summary>
        /// Writes every field as an attribute of the given element, using the invariant culture for
        /// booleans and enum names for the modes. The collection creates the element and calls this
        /// once for each configuration.
        /// </summary>
        internal void Store(XmlElement rootElement)
        {
            XmlDocument document = rootElement.OwnerDocument;
            rootElement.SetAttribute("name", _name);
            rootElement.SetAttribute("uniqueID", _uniqueID.ToString());
            rootElement.SetAttribute("ldapServer", _ldapServer);
            rootElement.SetAttribute("ldapBaseDN", _ldapBaseDN);
            rootElement.SetAttribute("ldapUserName", _ldapUserName);
            rootElement.SetAttribute("ldapPassword", _ldapPassword);
            rootElement.SetAttribute("loginDomainName", _loginDomainName);
            rootElement.SetAttribute("deactivateNotFoundUsers", _deactivateNotFoundUsers.ToString(System.Globalization.CultureInfo.InvariantCulture));
            rootElement.SetAttribute("disconnectUsersFromNonMemberGroups", _disconnectUsersFromNonMemberGroups.ToString(System.Globalization.CultureInfo.InvariantCulture));
            rootElement.SetAttribute("connectUsersWithGroups", _connectUsersWithGroups.ToString(System.Globalization.CultureInfo.InvariantCulture));
            rootElement.SetAttribute("importGroupMode", _importGroupMode.ToString());
            rootElement.SetAttribute("importUserMode", _importUserMode.ToString());
            // The list elements are written only when there are selections and the element belongs
            // to a document, because CreateElement needs that document.
            if (_selectedGroupIDs.Count > 0 && document != null)
            {
                XmlElement elementGroupIDsToImport = document.CreateElement("groupIDsToImport");
                rootElement.AppendChild(elementGroupIDsToImport);
                foreach (Guid id in _selectedGroupIDs)
                {
                    XmlElement eleementGroupIDToImport = document.CreateElement("groupIDToImport");
                    elementGroupIDsToImport.AppendChild(eleementGroupIDToImport);
                    eleementGroupIDToImport.SetAttribute("groupID", id.ToString());
                }
            }
            if (_selectedUserIDs.Count > 0 && document != null)
            {
                XmlElement elementUserIDsToImport = document.CreateElement("userIDsToImport");
                rootElement.AppendChild(elementUserIDsToImport);
                foreach (Guid id in _selectedUserIDs)
                {
                    XmlElement eleementUserIDToImport = document.CreateElement("userIDToImport");
                    elementUserIDsToImport.AppendChild(eleementUserIDToImport);
                    eleementUserIDToImport.SetAttribute("userID", id.ToString());
                }
            }
        }

        /// <summary>
        /// Each read builds a new ActiveDirectory from the current fields, so later changes to
        /// server or credentials affect only objects built after them.
        /// </summary>
        public ActiveDirectory ActiveDirectory
        {
            get
            {
                // The password goes through the LdapPassword getter, so the connection gets the
                // decrypted value rather than the stored field.
                ActiveDirectoryConfiguration config = new ActiveDirectoryConfiguration
                {
                    LdapServer = _ldapServer,
                    LdapBaseDN = _ldapBaseDN,
                    LdapUserName = _ldapUserName,
                    LdapPassword = LdapPassword
                };
                return new ActiveDirectory(config);
            }
        }

        public ActiveDirectoryImportConfigurationCollection OwningCollection
        {
            get { return _owningCollection; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public Guid UniqueID
        {
            get { return _uniqueID; }
        }

        public string LdapServer
        {
            get { return _ldapServer; }
            set { _ldapServer = value; }
        }

        public string LdapBaseDN
        {
            get { return _ldapBaseDN; }
            set { _ldapBaseDN = value; }
        }

        public string LdapUserName
        {
            get { return _ldapUserName; }
            set { _ldapUserName = value; }
        }

        /// <summary>
        /// The getter decrypts on every read and the setter encrypts on every write, so callers
        /// always see plain text.
        /// </summary>
        public string LdapPassword
        {
            get { return StringHelper.DecryptString(_ldapPassword); }
            set { _ldapPassword = StringHelper.EncryptString(value); }
        }

        public string LoginDomainName
        {
            get { return _loginDomainName; }
            set { _loginDomainName = value; }
        }

        public ActiveDirectoryImportMode ImportGroupMode
        {
            get { return _importGroupMode; }
            set { _importGroupMode = value; }
        }

        public ActiveDirectoryImportMode ImportUserMode
        {
            get { return _importUserMode; }
            set { _importUserMode = value; }
        }

        /// <summary>
        /// Returns the live list; callers edit the selection by changing it directly, since there
        /// is no setter.
        /// </summary>
        public List<Guid> SelectedGroupIDs
        {
            get { return _selectedGroupIDs; }
        }

        public List<Guid> SelectedUserIDs
        {
            get { return _selectedUserIDs; }
        }

        public bool DeactivateNotFoundUsers
        {
            get { return _deactivateNotFoundUsers; }
            set { _deactivateNotFoundUsers = value; }
        }

        public bool DisconnectUsersFromNonMemberGroups
        {
            get { return _disconnectUsersFromNonMemberGroups; }
            set { _disconnectUsersFromNonMemberGroups = value; }
        }

        public bool ConnectUsersWithGroups
        {
            get { return _connectUsersWithGroups; }
            set { _connectUsersWithGroups = value; }
        }

        #region ICloneable Members

        /// <summary>
        /// The clone starts with the same owning collection, and CopyFrom then copies every field,
        /// including the unique ID.
        /// </summary>
        public object Clone()
        {
            ActiveDirectoryImportConfiguration retval = new ActiveDirectoryImportConfiguration(_owningCollection);
            retval.CopyFrom(this);
            return retval;
        }

        /// <summary>
        /// Copies the encrypted password field as it is, without decrypting and re-encrypting. The
        /// ID lists are copied element by element into this instance's own lists, so later edits to
        /// the source do not reach the clone.
        /// </summary>
        void CopyFrom(ActiveDirectoryImportConfiguration source)
        {
            _name = source._name;
            _uniqueID = source._uniqueID;
            _ldapServer = source._ldapServer;
            _ldapBaseDN = source._ldapBaseDN;
            _ldapUserName = source._ldapUserName;
            _ldapPassword = source._ldapPassword;
            _loginDomainName = source._loginDomainName;
            _deactivateNotFoundUsers = source._deactivateNotFoundUsers;
            _disconnectUsersFromNonMemberGroups = source._disconnectUsersFromNonMemberGroups;
            _connectUsersWithGroups = source._connectUsersWithGroups;
            _importGroupMode = source._importGroupMode;
            _importUserMode = source._importUserMode;
            _selectedGroupIDs.Clear();
            _selectedGroupIDs.AddRange(source._selectedGroupIDs);
            _selectedUserIDs.Clear();
            _selectedUserIDs.AddRange(source._selectedUserIDs);
            _owningCollection = source._owningCollection;
        }

        #endregion

        #region ILockable Members

        /// <summary>
        /// Derived from the GUID's hash code, so a clone gets the same lock ID as its original.
        /// Different GUIDs can share a hash code.
        /// </summary>
        int ILockable.ID
        {
            get { return _uniqueID.GetHashCode(); }
        }

        string ILockable.Type
        {
            get { return GetType().Name; }
        }

        #endregion
    }

    #endregion

    #region ActiveDirectoryImportConfigurationCollection

    /// <summary>
    /// A list of configurations tied to one project's settings, plus the unique ID of the selected
    /// configuration.
    /// </summary>
    public class ActiveDirectoryImportConfigurationCollection : List<ActiveDirectoryImportConfiguration>
    {
        private Guid _selectedConfigurationUniqueID;
        private readonly SybeNix.Runtime.Code.BusinessObjects.Projects.ProjectSettings _settings;

        public ActiveDirectoryImportConfigurationCollection(SybeNix.Runtime.Code.BusinessObjects.Projects.ProjectSettings settings)
        {
            _settings = settings;
            // Loading runs in the constructor, so a new collection already holds every
            // configuration stored in the settings.
            Load();
        }

        /// <summary>
        /// The new configuration points to this collection but is not in it; it must be passed to
        /// Add before Delete or Store can see it.
        /// </summary>
        public ActiveDirectoryImportConfiguration FactoryNewConfiguration()
        {
            ActiveDirectoryImportConfiguration retval = new ActiveDirectoryImportConfiguration(this);
            return retval;
        }

        public new void Add(ActiveDirectoryImportConfiguration item)
        {
            base.Add(item);
        }

        /// <summary>
        /// The comparison ignores case, and the first match in list order is returned, or null if
        /// none matches. The sort in Load, by contrast, is ordinal and case-sensitive.
        /// </summary>
        public ActiveDirectoryImportConfiguration GetByName(string name)
        {
            foreach (ActiveDirectoryImportConfiguration o in this)
            {
                if (string.Compare(name, o.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    return o;
            }
            return null;
        }

        /// <summary>
        /// Reads the XML string from the dynamic settings, rebuilds the list from it, and then
        /// sorts the result.
        /// </summary>
        private void Load()
        {
            string xml;
            xml = ConvertHelper.ToString(_settings.DynamicSettings["ActiveDirectoryImportConfigurations"]);
            // The list is cleared even when no XML is stored, so an empty or missing setting
            // leaves an empty collection.
            Clear();
            if (!string.IsNullOrEmpty(xml))
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);
                XmlNode nodeConfigurationsRoot = document.SelectSingleNode("/configurations");
                if (nodeConfigurationsRoot != null && nodeConfigurationsRoot.Attributes != null)
                    XmlHelper.ReadAttribute(out _selectedConfigurationUniqueID, (XmlAttribute)nodeConfigurationsRoot.Attributes["selectedConfigurationUniqueID"]);
                XmlNodeList configurationsNodes = document.SelectNodes("/configurations/configuration");
                if (configurationsNodes != null)
                {
                    foreach (XmlNode node in configurationsNodes)
                    {
                        ActiveDirectoryImportConfiguration configuration = new ActiveDirectoryImportConfiguration(this);
                        configuration.Load(node);
                        Add(configuration);
                    }
                }
            }
            // Ordinal comparison puts uppercase letters before lowercase ones, so "Zeta" sorts
            // before "alpha". The sort runs on every load, so the stored order does not matter.
            Sort(delegate(ActiveDirectoryImportConfiguration a, ActiveDirectoryImportConfiguration b)
            {
                return string.CompareOrdinal(a.Name, b.Name);
            });
        }

        /// <summary>
        /// Rebuilds the whole XML from the current list and replaces the stored string; nothing is
        /// written until this is called.
        /// </summary>
        internal void Store()
        {
            // With no configurations the setting is set to null and the selected ID is not stored,
            // so the selection is lost when the collection is empty.
            if (Count == 0)
            {
                _settings.DynamicSettings["ActiveDirectoryImportConfigurations"] = null;
                return;
            }
            XmlDocument document = XmlHelper.CreateDocument();
            XmlElement rootElement = document.CreateElement("configurations");
            document.AppendChild(rootElement);
            // Stored as a GUID string even when nothing is selected, in which case the empty GUID
            // is written.
            rootElement.SetAttribute("selectedConfigurationUniqueID", _selectedConfigurationUniqueID.ToString());
            foreach (ActiveDirectoryImportConfiguration configuration in this)
            {
                XmlElement configurationElement = document.CreateElement("configuration");
                rootElement.AppendChild(configurationElement);
                configuration.Store(configurationElement);
            }
            _settings.DynamicSettings["ActiveDirectoryImportConfigurations"] = document.OuterXml;
        }

        public SybeNix.Runtime.Code.BusinessObjects.Projects.ProjectSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// The getter searches by unique ID each time, so it returns null when the selected
        /// configuration has been deleted or the ID is empty. Any configuration with the same ID,
        /// including a clone that was added, also matches.
        /// </summary>
        public ActiveDirectoryImportConfiguration SelectedConfiguration
        {
            get { return Find(o => o != null && o.UniqueID == _selectedConfigurationUniqueID); }
            set
            {
                // Setting null stores the empty GUID, which no configuration has, so the getter
                // then returns null.
                _selectedConfigurationUniqueID = value == null ? Guid.Empty : value.UniqueID;
            }
        }
    }

    #endregion
}
