/*
 * Holds one named LDAP user and group import setup: the connection and attribute settings
 * inherited from BaseLdapConfiguration, plus flags, target category names, import modes and lists
 * of selected group and user IDs. The owning collection creates instances, fills them with Load
 * from one XML element and writes them back with Store. After Load, empty attribute names are
 * filled from the defaults for the chosen directory type. At import time the GetEffective methods
 * turn the import mode and selection lists into the partial DNs to import, asking the
 * LdapImportController for the full directory list unless only selected entries are wanted. Clone
 * and CopyFrom copy every field, including UniqueID, so a copy is matched by Delete and lookups
 * exactly like its source.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using SybeNix.Runtime.Code.BusinessObjects.Locking;
using SybeNix.Runtime.Code.BusinessObjects.Projects;
using SybeNix.Runtime.Code.LdapServices;

namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement.Import
  {
  /// <summary>
  /// Ldap import configuration
  /// </summary>
  public class UserLdapImportConfiguration : BaseLdapConfiguration, ICloneable, ILockable
    {
    /// <summary>
    /// Undefined id
    /// </summary>
    public static readonly Guid UndefinedGroupConfigurationID = new Guid("FC5C0275-F269-4364-B778-C28F09EABF19");

    #region Constructors

    /// <summary>
    /// The owning collection is kept so Delete can remove this entry and Clone can give the copy
    /// the same owner.
    /// </summary>
    public UserLdapImportConfiguration(UserLdapImportConfigurationCollection owningCollection)
      {
      OwningCollection = owningCollection;
      }

    /// <summary>
    /// Gets the ldap configuration.
    /// </summary>
    /// <value>The ldap configuration.</value>
    public LdapConfiguration LdapConfiguration
      {
      get
        {
        // Each read builds a new LdapConfiguration from the current settings, so every caller gets
        // its own separate object.
        LdapConfiguration lc = new LdapConfiguration();
        lc.CopyFrom(this);
        return lc;
        }
      }

    #endregion

    #region Fields

    /// <summary>
    /// These three flags start as true only for instances that are never loaded. Load assigns all
    /// three through out parameters with no default argument, so the loaded value always replaces
    /// them.
    /// </summary>
    private bool _deactivateNotFoundUsers = true;
    private bool _disconnectUsersFromNonMemberGroups = true;
    private bool _connectUsersWithGroups = true;
    private string _importToUserUICategoryName;
    private string _importToGroupUICategoryName;
    private string _name;
    /// <summary>
    /// A new configuration gets a fresh identifier; Load and CopyFrom overwrite it with the stored
    /// or source value.
    /// </summary>
    private Guid _uniqueID = Guid.NewGuid();
    private UserLdapImportMode _importGroupMode;
    private UserLdapImportMode _importUserMode;
    /// <summary>
    /// Readonly keeps the list instance fixed for the object's lifetime. That is why Load and
    /// CopyFrom clear and refill it instead of replacing it.
    /// </summary>
    private readonly List<string> _selectedGroupIDs = new List<string>();
    private readonly List<string> _selectedUserIDs = new List<string>();

    #endregion

    /// <summary>
    /// Gets the owning collection.
    /// </summary>
    /// <value>The owning collection.</value>
    public UserLdapImportConfigurationCollection OwningCollection { get; private set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
      {
      get { return _name; }
      set { _name = value; }
      }

    /// <summary>
    /// Gets or sets the unique ID.
    /// </summary>
    /// <value>The unique ID.</value>
    public Guid UniqueID
      {
      get { return _uniqueID; }
      internal set { _uniqueID = value; }
      }

    /// <summary>
    /// Gets or sets the import group mode.
    /// </summary>
    /// <value>The import group mode.</value>
    public UserLdapImportMode ImportGroupMode
      {
      get { return _importGroupMode; }
      set { _importGroupMode = value; }
      }

    /// <summary>
    /// Gets or sets the import user mode.
    /// </summary>
    /// <value>The import user mode.</value>
    public UserLdapImportMode ImportUserMode
      {
      get { return _importUserMode; }
      set { _importUserMode = value; }
      }

    /// <summary>
    /// Gets the selected group I ds.
    /// </summary>
    /// <value>The selected group I ds.</value>
    public List<string> SelectedGroupIDs
      {
      // Returns the live list, so callers add or remove IDs directly and the change is part of
      // this configuration.
      get { return _selectedGroupIDs; }
      }

    /// <summary>
    /// Gets the selected user I ds.
    /// </summary>
    /// <value>The selected user I ds.</value>
    public List<string> SelectedUserIDs
      {
      get { return _selectedUserIDs; }
      }

    /// <summary>
    /// Gets or sets a value indicating whether [deactivate not found users].
    /// </summary>
    /// <value><c>true</c> if [deactivate not found users]; otherwise, <c>false</c>.</value>
    public bool DeactivateNotFoundUsers
      {
      get { return _deactivateNotFoundUsers; }
      set { _deactivateNotFoundUsers = value; }
      }

    /// <summary>
    /// Gets or sets a value indicating whether disconnect users from non member groups or not.
    /// </summary>
    /// <value><c>true</c> if [disconnect users from non member groups]; otherwise, <c>false</c>.</value>
    public bool DisconnectUsersFromNonMemberGroups
      {
      get { return _disconnectUsersFromNonMemberGroups; }
      set { _disconnectUsersFromNonMemberGroups = value; }
      }

    /// <summary>
    /// Gets or sets a value indicating whether [connect users with groups].
    /// </summary>
    /// <value><c>true</c> if [connect users with groups]; otherwise, <c>false</c>.</value>
    public bool ConnectUsersWithGroups
      {
      get { return _connectUsersWithGroups; }
      set { _connectUsersWithGroups = value; }
      }

    /// <summary>
    /// Gets or sets the import to user UI category name.
    /// </summary>
    /// <value>The import to user UI category name.</value>
    public string ImportToUserUICategoryName
      {
      get { return _importToUserUICategoryName; }
      set { _importToUserUICategoryName = value; }
      }

    /// <summary>
    /// Gets or sets the import to group UI category name.
    /// </summary>
    /// <value>The import to group UI category name.</value>
    public string ImportToGroupUICategoryName
      {
      get { return _importToGroupUICategoryName; }
      set { _importToGroupUICategoryName = value; }
      }

    #region ICloneable Members

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>
    /// A new object that is a copy of this instance.
    /// </returns>
    public object Clone()
      {
      // CopyFrom also copies UniqueID, so the clone has the same identifier as this instance.
      // Delete or GetByUniqueID on either one therefore finds whichever entry in the collection
      // carries that ID.
      UserLdapImportConfiguration result = new UserLdapImportConfiguration(OwningCollection);
      result.CopyFrom(this);
      return result;
      }

    #endregion

    #region ILockable Members

    int ILockable.ID
      {
      // The lock ID comes from the Guid's hash code, so a clone locks under the same ID as its
      // source.
      get { return _uniqueID.GetHashCode(); }
      }

    string ILockable.Type
      {
      // Uses the runtime type name, so a derived class would report its own name rather than this
      // class's.
      get { return GetType().Name; }
      }

    #endregion

    /// <summary>
    /// Converts to string.
    /// </summary>
    /// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
    public override string ToString()
      {
      // Name can be null for a configuration that was never named or loaded, and then this returns
      // null.
      return Name;
      }

    /// <summary>
    /// Deletes this instance.
    /// </summary>
    public void Delete()
      {
      // Matches by UniqueID rather than by reference, so calling Delete on a clone removes the
      // stored original. Only the first match is removed, and nothing happens when no entry
      // matches.
      int index = OwningCollection.FindIndex(delegate(UserLdapImportConfiguration o)
      {
      return o != null && o._uniqueID == _uniqueID;
      });

      if (index >= 0)
        OwningCollection.RemoveAt(index);
      }

    #region Helpers

    /// <summary>
    /// Gets the UIDs of the groups to import.
    /// Respect import mode
    /// </summary>
    public List<string> GetEffectiveGroupUniqueIdentifiersToImport(LdapImportController ad, Cancelable cancelable)
      {
      // In IncludeSelected mode the directory is never queried and the live selection list itself
      // is returned. Changing the result therefore changes this configuration's selection.
      if (_importGroupMode == UserLdapImportMode.IncludeSelected)
        {
        return _selectedGroupIDs;
        }

      List<string> list = new List<string>();
      // A null result from the controller is treated as an empty directory, so All and
      // ExcludeSelected then return an empty list.
      var groups = ad.GetGroupInfos(cancelable);
      if (groups != null)
        {
        foreach (LdapGroupInfo groupInfo in groups)
          {
          list.Add(groupInfo.PartialDN);
          }
        }

      switch (_importGroupMode)
        {
        case UserLdapImportMode.All:
          return list;

        // Keeps directory groups whose partial DN is not selected. For example, directory A, B, C
        // with B selected gives A, C. List.Contains compares strings case-sensitively, so "b"
        // would not exclude "B".
        case UserLdapImportMode.ExcludeSelected:
          List<string> list2 = new List<string>();
          foreach (string uid in list)
            {
            if (!_selectedGroupIDs.Contains(uid))
              {
              list2.Add(uid);
              }
            }
          return list2;

        default:
          // Any mode value other than the three handled ones throws, but only after the directory
          // has already been queried.
          throw new Exception(string.Format("Unknown group import mode {0}.", _importGroupMode));
        }
      }

    /// <summary>
    /// Gets the effective user unique identifiers to import.
    /// </summary>
    /// <returns></returns>
    public List<string> GetEffectiveUserUniqueIdentifiersToImport(LdapImportController ad, Cancelable cancelable)
      {
      // This mirrors the group method: IncludeSelected returns the live selection list without
      // contacting the directory.
      if (_importUserMode == UserLdapImportMode.IncludeSelected)
        {
        return _selectedUserIDs;
        }

      List<string> list = new List<string>();
      // A null user list yields an empty result for both All and ExcludeSelected.
      var users = ad.GetUserInfos(cancelable);
      if (users != null)
        {
        foreach (var userInfo in users)
          {
          list.Add(userInfo.PartialDN);
          }
        }

      switch (_importUserMode)
        {
        case UserLdapImportMode.All:
          return list;

        case UserLdapImportMode.ExcludeSelected:
          // Example: directory users X, Y with Y selected gives X. Matching is an exact,
          // case-sensitive comparison of partial DNs.
          List<string> list2 = new List<string>();
          foreach (string uid in list)
            {
            if (!_selectedUserIDs.Contains(uid))
              {
              list2.Add(uid);
              }
            }
          return list2;

        default:
          throw new Exception(string.Format("Unknown user import mode {0}.", _importUserMode));
        }
      }

    #endregion Helpers

    #region Storage

    /// <summary>
    /// Loads the specified node.
    /// </summary>
    /// <param name="node">The node.</param>
    internal void Load(XmlNode node)
      {
      // All connection, flag and attribute-name settings are read only when the node has
      // attributes. The default filling in checkSetDefaults runs only inside this block.
      if (node.Attributes != null)
        {
        XmlHelper.ReadAttribute(out _name, node.Attributes["name"]);

        XmlHelper.ReadAttribute(out _uniqueID, node.Attributes["uniqueID"]);

        string s;
        int i;
        bool b;

        XmlHelper.ReadAttribute(out s, node.Attributes["ldapServer"]);
        this.LdapServer = s;
        XmlHelper.ReadAttribute(out i, node.Attributes["ldapPort"]);
        this.LdapPort = i;
        XmlHelper.ReadAttribute(out s, node.Attributes["ldapBaseDN"]);
        this.LdapBaseDN = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["ldapAdditionalGroupDN"]);
        this.LdapAdditionalGroupDN = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["ldapAdditionalUserDN"]);
        this.LdapAdditionalUserDN = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["ldapUserName"]);
        this.LdapUserName = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["ldapPassword"]);
        this.LdapPassword = s;
        // These reads pass an explicit default, true or 1000, unlike most other reads here, where
        // the value when the attribute is absent is left to XmlHelper.
        XmlHelper.ReadAttribute(out b, node.Attributes["defaultForNewUserIsActive"], true);
        this.DefaultForNewUserIsActive = b;
        XmlHelper.ReadAttribute(out b, node.Attributes["defaultForNewUserAllowImplicitWindowsUserLogin"], true);
        this.DefaultForNewUserAllowImplicitWindowsUserLogin = b;

        XmlHelper.ReadAttribute(out b, node.Attributes["usePagedResults"], true);
        this.UsePagedResults = b;
        XmlHelper.ReadAttribute(out i, node.Attributes["pagedResultsSize"], 1000);
        this.PagedResultsSize = i;

        XmlHelper.ReadAttribute(out b, node.Attributes["useADImpersonation"]);
        this.UseADImpersonation = b;
        XmlHelper.ReadAttribute(out s, node.Attributes["adImpersonationDomain"]);
        this.ADImpersonationDomain = s;

        XmlHelper.ReadAttribute(out _deactivateNotFoundUsers, node.Attributes["deactivateNotFoundUsers"]);
        XmlHelper.ReadAttribute(out _disconnectUsersFromNonMemberGroups, node.Attributes["disconnectUsersFromNonMemberGroups"]);
        XmlHelper.ReadAttribute(out _connectUsersWithGroups, node.Attributes["connectUsersWithGroups"]);

        XmlHelper.ReadAttribute(out _importToUserUICategoryName, node.Attributes["importToUserUICategoryName"]);
        XmlHelper.ReadAttribute(out _importToGroupUICategoryName, node.Attributes["importToGroupUICategoryName"]);

        XmlHelper.ReadAttribute(out s, node.Attributes["directoryType"]);
        // An empty value falls back to MicrosoftActiveDirectory. Otherwise Enum.Parse matches the
        // name without regard to case, so "microsoftactivedirectory" is accepted, while text that
        // names no member throws ArgumentException.
        this.DirectoryType = string.IsNullOrEmpty(s) ? DirectoryType.MicrosoftActiveDirectory : (DirectoryType)Enum.Parse(typeof(DirectoryType), s, ignoreCase: true);
        XmlHelper.ReadAttribute(out s, node.Attributes["authenticationType"]);
        // The same pattern applies here and on the next pair: empty text picks Secure or
        // UsersContainedInGroup, and unknown text makes Enum.Parse throw.
        this.AuthenticationType = string.IsNullOrEmpty(s) ? System.DirectoryServices.AuthenticationTypes.Secure : (System.DirectoryServices.AuthenticationTypes)Enum.Parse(typeof(System.DirectoryServices.AuthenticationTypes), s, ignoreCase: true);
        XmlHelper.ReadAttribute(out s, node.Attributes["userMembershipLookupKind"]);
        this.UserMembershipLookupKind = string.IsNullOrEmpty(s) ? UserMembershipLookupKind.UsersContainedInGroup : (UserMembershipLookupKind)Enum.Parse(typeof(UserMembershipLookupKind), s, ignoreCase: true);

        XmlHelper.ReadAttribute(out s, node.Attributes["userObjectClass"]);
        this.UserObjectClass = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["userObjectFilter"]);
        this.UserObjectFilter = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["userNameAttribute"]);
        this.UserNameAttribute = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["userNameRdnAttribute"]);
        this.UserNameRdnAttribute = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["userFirstNameAttribute"]);
        this.UserFirstNameAttribute = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["userLastNameAttribute"]);
        this.UserLastNameAttribute = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["userDisplayNameAttribute"]);
        this.UserDisplayNameAttribute = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["userEMailAttribute"]);
        this.UserEMailAttribute = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["userPasswordAttribute"]);
        this.UserPasswordAttribute = s;

        XmlHelper.ReadAttribute(out s, node.Attributes["groupObjectClass"]);
        this.GroupObjectClass = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["groupObjectFilter"]);
        this.GroupObjectFilter = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["groupNameAttribute"]);
        this.GroupNameAttribute = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["groupDescriptionAttribute"]);
        this.GroupDescriptionAttribute = s;
        XmlHelper.ReadAttribute(out s, node.Attributes["groupMembersAttribute"]);
        this.GroupMembersAttribute = s;

        XmlHelper.ReadAttribute(out s, node.Attributes["userMembershipAttribute"]);
        this.UserMembershipAttribute = s;

        // This must run after DirectoryType is read, because the defaults are chosen by directory
        // type. It also comes after every attribute name is read, so only the ones still empty get
        // defaults.
        checkSetDefaults();
        }

      string str;

      if (node.Attributes == null)
        str = null;
      else
        XmlHelper.ReadAttribute(out str, node.Attributes["importGroupMode"]);
      // A missing or empty importGroupMode means All, so stored data without the attribute imports
      // every group. Values are matched to enum names ignoring case.
      this._importGroupMode = string.IsNullOrEmpty(str) ? UserLdapImportMode.All : (UserLdapImportMode)Enum.Parse(typeof(UserLdapImportMode), str, ignoreCase: true);
      if (node.Attributes == null)
        str = null;
      else
        XmlHelper.ReadAttribute(out str, node.Attributes["importUserMode"]);
      this._importUserMode = string.IsNullOrEmpty(str) ? UserLdapImportMode.All : (UserLdapImportMode)Enum.Parse(typeof(UserLdapImportMode), str, ignoreCase: true);

      // The list is cleared first, so loading into an existing instance replaces its selection
      // rather than adding to it.
      this._selectedGroupIDs.Clear();
      XmlNodeList nl = node.SelectNodes("groupIDsToImport/groupIDToImport");
      string groupID;
      if (nl != null)
        foreach (XmlNode n in nl)
          {
          if (n.Attributes == null)
            groupID = null;
          else
            XmlHelper.ReadAttribute(out groupID, n.Attributes["groupID"]);
          // Child elements with a missing or empty groupID are skipped, so the list never holds
          // empty entries.
          if (!string.IsNullOrEmpty(groupID))
            this._selectedGroupIDs.Add(groupID);
          }

      // User IDs follow the same rule: the old selection is dropped and blank userID values are
      // ignored.
      this._selectedUserIDs.Clear();
      string userID;
      nl = node.SelectNodes("userIDsToImport/userIDToImport");
      if (nl != null)
        foreach (XmlNode n in nl)
          {
          if (n.Attributes == null)
            userID = null;
          else
            XmlHelper.ReadAttribute(out userID, n.Attributes["userID"]);
          if (!string.IsNullOrEmpty(userID))
            this._selectedUserIDs.Add(userID);
          }
      }

    private void checkSetDefaults()
      {
      // Looks up the defaults for the current DirectoryType and applies them through checkSet. A
      // value that is already set is never overwritten.
      DirectoryDefaultInformation defaults = DirectoryDefaultInformation.GetByType(this.DirectoryType);
      UserObjectClass = checkSet(UserObjectClass, defaults.UserObjectClass);
      UserObjectFilter = checkSet(UserObjectFilter, defaults.UserObjectFilter);
      UserNameAttribute = checkSet(UserNameAttribute, defaults.UserNameAttribute);
      UserNameRdnAttribute = checkSet(UserNameRdnAttribute, defaults.UserNameRdnAttribute);
      UserFirstNameAttribute = checkSet(UserFirstNameAttribute, defaults.UserFirstNameAttribute);
      UserLastNameAttribute = checkSet(UserLastNameAttribute, defaults.UserLastNameAttribute);
      UserDisplayNameAttribute = checkSet(UserDisplayNameAttribute, defaults.UserDisplayNameAttribute);
      UserEMailAttribute = checkSet(UserEMailAttribute, defaults.UserEMailAttribute);
      UserPasswordAttribute = checkSet(UserPasswordAttribute, defaults.UserPasswordAttribute);

      GroupObjectClass = checkSet(GroupObjectClass, defaults.GroupObjectClass);
      GroupObjectFilter = checkSet(GroupObjectFilter, defaults.GroupObjectFilter);
      GroupNameAttribute = checkSet(GroupNameAttribute, defaults.GroupNameAttribute);
      GroupDescriptionAttribute = checkSet(GroupDescriptionAttribute, defaults.GroupDescriptionAttribute);
      GroupMembersAttribute = checkSet(GroupMembersAttribute, defaults.GroupMembersAttribute);

      UserMembershipAttribute = checkSet(UserMembershipAttribute, defaults.UserMembershipAttribute);
      }

    private static string checkSet(string itemToSet, string itemToSetWith)
      {
      // A default is used only when the current value is empty and the default is not. For
      // example, ("", "cn") gives "cn", ("uid", "cn") gives "uid", and ("", "") returns the
      // original empty value.
      if (string.IsNullOrEmpty(itemToSet) && !string.IsNullOrEmpty(itemToSetWith))
        {
        return itemToSetWith;
        }

      return itemToSet;
      }

    /// <summary>
    /// Stores the specified root element.
    /// </summary>
    /// <param name="rootElement">The root element.</param>
    internal void Store(XmlElement rootElement)
      {
      // Used below to create child elements. When it is null the ID lists are not written at all.
      XmlDocument doc = rootElement.OwnerDocument;

      rootElement.SetAttribute("name", this._name);
      rootElement.SetAttribute("uniqueID", this._uniqueID.ToString());
      rootElement.SetAttribute("ldapServer", this.LdapServer);
      // Numbers and booleans are written with the invariant culture, so the text does not depend
      // on the machine's locale. Booleans come out as True or False.
      rootElement.SetAttribute("ldapPort", this.LdapPort.ToString(CultureInfo.InvariantCulture));
      rootElement.SetAttribute("ldapBaseDN", this.LdapBaseDN);
      rootElement.SetAttribute("ldapAdditionalGroupDN", this.LdapAdditionalGroupDN);
      rootElement.SetAttribute("ldapAdditionalUserDN", this.LdapAdditionalUserDN);
      rootElement.SetAttribute("ldapUserName", this.LdapUserName);
      rootElement.SetAttribute("ldapPassword", this.LdapPassword);
      rootElement.SetAttribute("defaultForNewUserIsActive", this.DefaultForNewUserIsActive.ToString(CultureInfo.InvariantCulture));
      rootElement.SetAttribute("defaultForNewUserAllowImplicitWindowsUserLogin", this.DefaultForNewUserAllowImplicitWindowsUserLogin.ToString(CultureInfo.InvariantCulture));
      rootElement.SetAttribute("useADImpersonation", this.UseADImpersonation.ToString(CultureInfo.InvariantCulture));
      rootElement.SetAttribute("adImpersonationDomain", this.ADImpersonationDomain);

      rootElement.SetAttribute("usePagedResults", this.UsePagedResults.ToString(CultureInfo.InvariantCulture));
      rootElement.SetAttribute("pagedResultsSize", this.PagedResultsSize.ToString(CultureInfo.InvariantCulture));

      rootElement.SetAttribute("deactivateNotFoundUsers", this._deactivateNotFoundUsers.ToString(CultureInfo.InvariantCulture));
      rootElement.SetAttribute("disconnectUsersFromNonMemberGroups", this._disconnectUsersFromNonMemberGroups.ToString(CultureInfo.InvariantCulture));
      rootElement.SetAttribute("connectUsersWithGroups", this._connectUsersWithGroups.ToString(CultureInfo.InvariantCulture));

      rootElement.SetAttribute("importToUserUICategoryName", this._importToUserUICategoryName);
      rootElement.SetAttribute("importToGroupUICategoryName", this._importToGroupUICategoryName);

      // Enum values are written by name, which Load parses back ignoring case.
      rootElement.SetAttribute("importGroupMode", this._importGroupMode.ToString());
      rootElement.SetAttribute("importUserMode", this._importUserMode.ToString());

      rootElement.SetAttribute("directoryType", this.DirectoryType.ToString());
      rootElement.SetAttribute("authenticationType", this.AuthenticationType.ToString());
      rootElement.SetAttribute("userObjectClass", this.UserObjectClass);
      rootElement.SetAttribute("userObjectFilter", this.UserObjectFilter);
      rootElement.SetAttribute("userNameAttribute", this.UserNameAttribute);
      rootElement.SetAttribute("userNameRdnAttribute", this.UserNameRdnAttribute);
      rootElement.SetAttribute("userFirstNameAttribute", this.UserFirstNameAttribute);
      rootElement.SetAttribute("userLastNameAttribute", this.UserLastNameAttribute);
      rootElement.SetAttribute("userDisplayNameAttribute", this.UserDisplayNameAttribute);
      rootElement.SetAttribute("userEMailAttribute", this.UserEMailAttribute);
      rootElement.SetAttribute("userPasswordAttribute", this.UserPasswordAttribute);
      rootElement.SetAttribute("groupObjectClass", this.GroupObjectClass);
      rootElement.SetAttribute("groupObjectFilter", this.GroupObjectFilter);
      rootElement.SetAttribute("groupNameAttribute", this.GroupNameAttribute);
      rootElement.SetAttribute("groupDescriptionAttribute", this.GroupDescriptionAttribute);
      rootElement.SetAttribute("groupMembersAttribute", this.GroupMembersAttribute);
      rootElement.SetAttribute("userMembershipAttribute", this.UserMembershipAttribute);
      rootElement.SetAttribute("userMembershipLookupKind", this.UserMembershipLookupKind.ToString());

      // The list elements are written only when non-empty. Load treats absent elements as empty
      // lists, so an empty selection still round-trips. Nothing existing is removed here, so the
      // caller is expected to pass a fresh element.
      if (this._selectedGroupIDs.Count > 0 && doc != null)
        {
        XmlElement groupIDsToImport = doc.CreateElement("groupIDsToImport");
        rootElement.AppendChild(groupIDsToImport);

        foreach (string groupID in this.SelectedGroupIDs)
          {
          XmlElement groupIDToImport = doc.CreateElement("groupIDToImport");
          groupIDsToImport.AppendChild(groupIDToImport);
          groupIDToImport.SetAttribute("groupID", groupID);
          }
        }

      if (this._selectedUserIDs.Count > 0 && doc != null)
        {
        XmlElement userIDsToImport = doc.CreateElement("userIDsToImport");
        rootElement.AppendChild(userIDsToImport);

        foreach (string userID in this.SelectedUserIDs)
          {
          XmlElement userIDToImport = doc.CreateElement("userIDToImport");
          userIDsToImport.AppendChild(userIDToImport);
          userIDToImport.SetAttribute("userID", userID);
          }
        }
      }
    #endregion

    private void CopyFrom(UserLdapImportConfiguration source)
      {
      // Base settings are copied first, then this class's own fields, including UniqueID, so the
      // copy is identical in identity as well.
      base.CopyFrom(source);
      _name = source._name;
      _uniqueID = source._uniqueID;

      _deactivateNotFoundUsers = source._deactivateNotFoundUsers;
      _disconnectUsersFromNonMemberGroups = source._disconnectUsersFromNonMemberGroups;
      _connectUsersWithGroups = source._connectUsersWithGroups;

      _importToUserUICategoryName = source._importToUserUICategoryName;
      _importToGroupUICategoryName = source._importToGroupUICategoryName;

      _importGroupMode = source._importGroupMode;
      _importUserMode = source._importUserMode;

      // The IDs are copied element by element into this instance's own lists, so later edits to
      // the source selection do not affect the copy.
      _selectedGroupIDs.Clear();
      _selectedGroupIDs.AddRange(source.SelectedGroupIDs);
      _selectedUserIDs.Clear();
      _selectedUserIDs.AddRange(source.SelectedUserIDs);

      // The copy joins the same owning collection, but it is not added to it, so the collection's
      // contents do not change.
      this.OwningCollection = source.OwningCollection;
      }
    }
  }
