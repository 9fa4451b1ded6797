/*
 * Holds one LDAP import configuration: the connection and directory-schema settings from
 * BaseLdapConfiguration, plus the choice of which groups and users to import, the connect,
 * disconnect and deactivate flags, target categories, a target role and role rules. Load fills it
 * from an XML element and fills blank schema attributes from per-directory defaults. Store writes
 * it back and re-emits attributes and child elements kept from load time. The GetEffective methods
 * turn each import mode into a concrete list of partial DNs, querying the directory only for All
 * and ExcludeSelected. Clone and CloneForImportingOneUserOnly both build on CopyFrom, and Delete
 * removes the instance from its OwningCollection by UniqueID.
 */
using System.Xml;
using System.DirectoryServices;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.LdapServices;
using SybeNix.Runtime.Code.BusinessLogic.Locking;
using Ralvenor.VoyagerLibrary.Core.Common;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using System.Globalization;
using Newtonsoft.Json;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import
{
   /// <summary>
   /// The ILockable identity comes from the hash of UniqueID, so anything that keeps or changes
   /// UniqueID also keeps or changes the lock identity.
   /// </summary>
   public class UserLdapImportConfiguration : BaseLdapConfiguration, ICloneable, ILockable
   {
      /// <summary>
      /// Returns a separate configuration that points at the same OwningCollection but is not added
      /// to it here. The new UniqueID makes Delete and ILockable.ID treat the clone and the source
      /// as different objects.
      /// </summary>
      public object Clone() {
         var copy = new UserLdapImportConfiguration(this.OwningCollection);
         copy.CopyFrom(this);
         // special attributes - are not copied by CopyFrom
         copy._uniqueID = Guid.NewGuid();
         // This must run after CopyFrom, because CopyFrom calls CopyRoleRules and would otherwise
         // overwrite the detached rules with plain copies.
         copy.DetachClonedRoleRules();
         return copy;
      }

      /// <summary>
      /// Unlike Clone, this keeps the source's UniqueID and its role rules, enabled state included.
      /// It narrows the selection to one user. An IncludeSelected group mode with an empty list
      /// makes GetEffectiveGroupUniqueIdentifiersToImport return an empty list without querying the
      /// directory.
      /// </summary>
      public UserLdapImportConfiguration CloneForImportingOneUserOnly(LdapUserInfo userInfo) {
         var copy = new UserLdapImportConfiguration(this.OwningCollection);
         copy.CopyFrom(this);
         // Functional: - only import this one user
         copy.ImportGroupMode = UserLdapImportMode.IncludeSelected;
         copy.SelectedGroupIDs.Clear();
         copy.ImportUserMode = UserLdapImportMode.IncludeSelected;
         copy.SelectedUserIDs.Clear();
         // PartialDN is the same form that GetEffectiveUserUniqueIdentifiersToImport compares
         // against, so the single entry matches the directory's identifier for this user.
         copy.SelectedUserIDs.Add(userInfo.PartialDN);
         // Functional: only connect/disconnect newly imported users
         copy.ConnectAndDisconnectOnlyNewlyImportedUsers = true;
         return copy;
      }

      /// <summary>
      /// Copies the base settings first, then role rules and originalXml, then the fields of this
      /// class. The selection lists are cleared and refilled rather than reassigned because the
      /// properties are get-only, so each instance keeps its own List object. OwningCollection is
      /// copied last, and a caller that needs a different owner must set it afterwards.
      /// </summary>
      private void CopyFrom (UserLdapImportConfiguration source) {
         this.CopyFrom((BaseLdapConfiguration)source);
         this.CopyRoleRules(source);
         this._name = source._name;
         this._uniqueID = source._uniqueID;
         this._deactivateNotFoundUsers = source._deactivateNotFoundUsers;
         this._disconnectUsersFromNonMemberGroups = source._disconnectUsersFromNonMemberGroups;
         this._connectUsersWithGroups = source._connectUsersWithGroups;
         this._connectAndDisconnectOnlyNewlyImportedUsers = source._connectAndDisconnectOnlyNewlyImportedUsers;
         this._importToUserUICategoryName = source._importToUserUICategoryName;
         this._importToGroupUICategoryName = source._importToGroupUICategoryName;
         this.ImportToGroupRole = source.ImportToGroupRole;
         this.ImportGroupMode = source.ImportGroupMode;
         this.ImportUserMode = source.ImportUserMode;
         this.SelectedGroupIDs.Clear();
         this.SelectedGroupIDs.AddRange(source.SelectedGroupIDs);
         this.SelectedUserIDs.Clear();
         this.SelectedUserIDs.AddRange(source.SelectedUserIDs);
         this.OwningCollection = source.OwningCollection;
      }

      // for owner copying mainly
      internal void CopyFromForOwningCollection(UserLdapImportConfiguration source, UserLdapImportConfigurationCollection owningCollection) {
         // CopyFrom has just set OwningCollection to the source's owner, so the next line has to
         // follow it to put the new owner in place.
         this.CopyFrom(source);
         this.OwningCollection = owningCollection;
      }

      /// <summary>
      /// How these lists are read depends on the mode. Under IncludeSelected they are the entries
      /// to import, under ExcludeSelected they are the entries to skip, and under All or None they
      /// are ignored. Entries are compared with LdapGroupInfo/LdapUserInfo.PartialDN using ordinal,
      /// case-sensitive List.Contains.
      /// </summary>
      public List<string> SelectedGroupIDs { get; } = new List<string>();
      public List<string> SelectedUserIDs { get; } = new List<string>();
      
      /// <summary>
      /// A new configuration starts with all three flags true. Load and CopyFrom write these fields
      /// directly rather than through the properties.
      /// </summary>
      bool _connectUsersWithGroups = true;
      bool _deactivateNotFoundUsers = true;
      bool _disconnectUsersFromNonMemberGroups = true;


      public UserLdapImportConfiguration (UserLdapImportConfigurationCollection owningCollection) {
         this.OwningCollection = owningCollection;
      }
      
      /// <summary>
      /// Builds a new LdapConfiguration on every get, so changes to the returned object never reach
      /// this configuration. The extra user attributes are the attribute names of enabled role
      /// rules, deduplicated without regard to case. For example, enabled rules on "department" and
      /// "Department" plus a disabled rule on "title" give ["department"].
      /// </summary>
      public LdapConfiguration LdapConfiguration {
         get {
            LdapConfiguration c = new LdapConfiguration();
            c.CopyFrom(this);
            c.AdditionalUserAttributes = RoleRules
               .Where(r => r.Rule.Enabled)
               .Select(r => r.Rule.AttributeName)
               .Distinct(StringComparer.OrdinalIgnoreCase)
               .ToArray();
            // When at least one enabled rule asks for an attribute, caching is switched off. With
            // no enabled rules, AllowForCaching keeps whatever CopyFrom copied from the base
            // settings.
            if (c.AdditionalUserAttributes.Count > 0) {
               c.AllowForCaching = false;
            }
            return c;
         }
      }

      /// <summary>
      /// Set only by the constructor and CopyFrom. Delete relies on it to find and remove this
      /// instance.
      /// </summary>
      public UserLdapImportConfigurationCollection OwningCollection { get; private set; }
      private String _name;
      public String Name {

         get { return _name; }
         set { _name = value; }
      }
      /// <summary>
      /// Each new instance gets a fresh Guid. Load replaces it with the stored "uniqueID"
      /// attribute, so a reloaded configuration keeps its identity across store and load.
      /// </summary>
      private Guid _uniqueID = Guid.NewGuid();
      public Guid UniqueID {
         get { return _uniqueID;}
         internal set { _uniqueID = value; }
      }
      public UserLdapImportMode ImportGroupMode { get; set; }
      public UserLdapImportMode ImportUserMode { get; set; }
      public bool DeactivateNotFoundUsers {
         get { return _deactivateNotFoundUsers; }
         set { _deactivateNotFoundUsers = value; }
      }
      public bool DisconnectUsersFromNonMemberGroups {
         get { return _disconnectUsersFromNonMemberGroups; }
         set { _disconnectUsersFromNonMemberGroups = value; }
      }
      public bool ConnectUsersWithGroups {
         get { return _connectUsersWithGroups; }
         set { _connectUsersWithGroups = value; }
      }
      private bool _connectAndDisconnectOnlyNewlyImportedUsers;
      public bool ConnectAndDisconnectOnlyNewlyImportedUsers {
         get { return _connectAndDisconnectOnlyNewlyImportedUsers; }
         set { _connectAndDisconnectOnlyNewlyImportedUsers = value; }
      }
      private string _importToUserUICategoryName;
      public string ImportToUserUICategoryName {
         get { return _importToUserUICategoryName; }
         set { _importToUserUICategoryName = value; }
      }
      private string _importToGroupUICategoryName;
      public string ImportToGroupUICategoryName {
         get {
            return _importToGroupUICategoryName;
         }
         set {
            _importToGroupUICategoryName = value;
         }
      }
      public UserRole ImportToGroupRole { get; set; }
      
      /// <summary>
      /// Derived from the Guid's hash. A copy made by CloneForImportingOneUserOnly therefore has
      /// the same lock ID as its source, while Clone produces a new one.
      /// </summary>
      int ILockable.ID {
         get { return _uniqueID.GetHashCode(); }
      }

      /// <summary>
      /// Uses the runtime type name, so a derived type would lock under its own name.
      /// </summary>
      string ILockable.Type {
         get { return GetType().Name; }
      }

      public override string ToString()
      {
         // Name can be null for a configuration that was never named or loaded without a "name"
         // attribute.
         return Name;
      }

      /// <summary>
      /// Refuses deletion while any role rule is enabled or applied, throwing before the collection
      /// is touched. Otherwise it removes the first entry with the same UniqueID, skipping null
      /// entries, and does nothing if there is no such entry.
      /// </summary>
      public void Delete()
      {
          if (RoleRules.Any(r => r.Rule.Enabled || r.Applied))
              throw new UserLdapRoleRuleException("RulesActive");
        int i = OwningCollection.FindIndex(
           delegate(UserLdapImportConfiguration o)
           {
              return o != null && o._uniqueID == this._uniqueID;
           });
        // A negative index means this configuration is no longer in the collection.
        if (i >= 0) {
           OwningCollection.RemoveAt(i);
        }
     }

      #region effective lists --------------------------------------------------------------
      /// <summary>
      /// IncludeSelected returns the live SelectedGroupIDs list, so a caller that changes the
      /// result changes this configuration. None returns a new empty list. For All, ExcludeSelected
      /// or any other value the directory is queried first, so an unknown mode throws only after
      /// GetGroupInfos has run.
      /// </summary>
      public List<string> GetEffectiveGroupUniqueIdentifiersToImport(LdapImportController ad,Cancelable cancelable) {
         switch (ImportGroupMode) {
            case UserLdapImportMode.IncludeSelected: return SelectedGroupIDs;
            case UserLdapImportMode.None: return new List<string>();
            case UserLdapImportMode.All:
            case UserLdapImportMode.ExcludeSelected:
            default:
               // import all groups from LDAP - include or exclude
               List<String> allLdapGroupIdentifiersToImport = new List<string>();
               LdapGroupInfo[] infos = ad.GetGroupInfos(cancelable);
               // A null answer from the controller is treated the same as a directory with no
               // groups.
               if (infos != null) {
                  allLdapGroupIdentifiersToImport.AddRange(infos.Select(info => info.PartialDN));
               }
               switch (ImportGroupMode) {
                  // For example, with directory groups A, B and C and SelectedGroupIDs [B], the
                  // result is [A, C]. Order follows the directory result, and duplicates it
                  // returns are kept.
                  case UserLdapImportMode.ExcludeSelected:
                     List<String> result = new List<string>();
                     foreach (var group in allLdapGroupIdentifiersToImport) {
                        // List.Contains is a linear scan, so this costs directory count times
                        // selection count comparisons.
                        if (!SelectedGroupIDs.Contains(group)) {
                           result.Add(@group);
                        }
                     }
                     return result;
                  case UserLdapImportMode.All:
                     return allLdapGroupIdentifiersToImport;
                  default:
                     throw new Exception($"Unknown group import mode {ImportGroupMode}.");
               }
         }
      }

      /// <summary>
      /// Same resolution as the group method, applied to users. IncludeSelected hands back the live
      /// SelectedUserIDs list, and an unknown mode throws only after GetUserInfos has queried the
      /// directory.
      /// </summary>
      public List<string> GetEffectiveUserUniqueIdentifiersToImport(LdapImportController ad,Cancelable cancelable) {
         switch (ImportUserMode) {
            case UserLdapImportMode.IncludeSelected: 
               return SelectedUserIDs;
            case UserLdapImportMode.None: 
               return new List<string>();
            case UserLdapImportMode.All:
            case UserLdapImportMode.ExcludeSelected:
            default: {
               // import all users from LDAP - include or exclude
               var allLdapUserIdentifiersToImport = new List<string>();
               var infos = ad.GetUserInfos(cancelable);
               // A null answer from the controller counts as an empty directory, so
               // ExcludeSelected and All then return empty lists.
               if (infos != null) {
                  foreach (var info in infos) {
                     allLdapUserIdentifiersToImport.Add(info.PartialDN);
                  }
               }
               switch (ImportUserMode) {
                  // For example, directory users u1, u2 and u3 with SelectedUserIDs [u3] give [u1,
                  // u2]. The comparison is ordinal, so "CN=u3" does not exclude "cn=u3".
                  case UserLdapImportMode.ExcludeSelected: {
                     List<String> result = new List<string>();
                     foreach (var user in allLdapUserIdentifiersToImport) {
                        if (!SelectedUserIDs.Contains(user)) {
                           result.Add(user);
                        }
                     }
                     return result;
                  }
                  case UserLdapImportMode.All:
                     return allLdapUserIdentifiersToImport;
                  default:
                     throw new Exception($"Unknown user import mode {ImportUserMode}.");
               }
            }
         }
      }
      #endregion

      #region xml
      /// <summary>
      /// Reads role rules first, which snapshots the whole node and can throw before any setting is
      /// read. The settings block runs only when node.Attributes is non-null, as it is for element
      /// nodes. Enum texts are parsed case-insensitively, and a text that names no member makes
      /// Enum.Parse throw.
      /// </summary>
      internal void Load(XmlNode node) {
         this.LoadRoleRules(node);
         if (node.Attributes != null) {
            XmlHelper.ReadAttribute(out _name, node.Attributes["name"]);
            XmlHelper.ReadAttribute(out _uniqueID, node.Attributes["uniqueID"]);

            string value;
            XmlHelper.ReadAttribute(out value, node.Attributes["ldapServer"]);
            this.LdapServer = value;
            int intValue;
            XmlHelper.ReadAttribute(out intValue, node.Attributes["ldapPort"]);
            this.LdapPort = intValue;
            XmlHelper.ReadAttribute(out value, node.Attributes["ldapBaseDN"]);
            this.LdapBaseDN = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["ldapAdditionalGroupDN"]);
            this.LdapAdditionalGroupDN = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["ldapAdditionalUserDN"]);
            this.LdapAdditionalUserDN = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["ldapUserName"]);
            this.LdapUserName = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["ldapPassword"]);
            this.LdapPassword = value;

            bool bValue;
            // These calls pass explicit fallbacks: true for the three booleans and 1000 for the
            // page size.
            XmlHelper.ReadAttribute(out bValue, node.Attributes["defaultForNewUserIsActive"], true);
            this.DefaultForNewUserIsActive = bValue;
            XmlHelper.ReadAttribute(out bValue, node.Attributes["defaultForNewUserAllowImplicitWindowsUserLogin"], true);
            this.DefaultForNewUserAllowImplicitWindowsUserLogin = bValue;
            XmlHelper.ReadAttribute(out bValue, node.Attributes["usePagedResults"], true);
            this.UsePagedResults = bValue;
            XmlHelper.ReadAttribute(out intValue, node.Attributes["pagedResultsSize"], 1000);
            this.PagedResultsSize = intValue;
            XmlHelper.ReadAttribute(out bValue, node.Attributes["useADImpersonation"]);
            this.UseADImpersonation = bValue;
            XmlHelper.ReadAttribute(out value, node.Attributes["adImpersonationDomain"]);
            this.ADImpersonationDomain = value;
            XmlHelper.ReadAttribute(out bValue, node.Attributes["adAllowUnknownUsersToLogin"]);
            this.ADAllowUnknownUsersToLogin = bValue;
            XmlHelper.ReadAttribute(out _deactivateNotFoundUsers, node.Attributes["deactivateNotFoundUsers"]);
            XmlHelper.ReadAttribute(out _disconnectUsersFromNonMemberGroups, node.Attributes["disconnectUsersFromNonMemberGroups"]);
            XmlHelper.ReadAttribute(out _connectUsersWithGroups, node.Attributes["connectUsersWithGroups"]);
            XmlHelper.ReadAttribute(out _connectAndDisconnectOnlyNewlyImportedUsers, node.Attributes["connectAndDisconnectOnlyNewlyImportedUsers"]);
            XmlHelper.ReadAttribute(out _importToUserUICategoryName, node.Attributes["importToUserUICategoryName"]);
            XmlHelper.ReadAttribute(out _importToGroupUICategoryName, node.Attributes["importToGroupUICategoryName"]);
            XmlHelper.ReadAttribute(out value, node.Attributes["importToGroupRole"]);
            // A missing or empty role falls back to UserRole.Tester.
            this.ImportToGroupRole = String.IsNullOrEmpty(value) 
               ? UserRole.Tester
               : (UserRole)Enum.Parse(typeof(UserRole), value, true);
            
            XmlHelper.ReadAttribute(out value, node.Attributes["directoryType"]);
            // DirectoryType must be set before checkSetDefaults runs, because that method picks
            // its defaults by this value.
            this.DirectoryType = String.IsNullOrEmpty(value) ? DirectoryType.MicrosoftActiveDirectory : (DirectoryType)Enum.Parse(typeof(DirectoryType), value, true);
            XmlHelper.ReadAttribute(out value, node.Attributes["authenticationType"]);
            this.AuthenticationType = String.IsNullOrEmpty(value) ? AuthenticationTypes.Secure : (AuthenticationTypes)Enum.Parse(typeof(AuthenticationTypes), value, true);
            XmlHelper.ReadAttribute(out value, node.Attributes["userMembershipLookupKind"]);
            // A missing lookup kind falls back to UsersContainedInGroup.
            this.UserMembershipLookupKind = String.IsNullOrEmpty(value) ? UserMembershipLookupKind.UsersContainedInGroup : (UserMembershipLookupKind)Enum.Parse(typeof(UserMembershipLookupKind), value, true);
            XmlHelper.ReadAttribute(out value, node.Attributes["userObjectClass"]);
            this.UserObjectClass = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["userObjectFilter"]);
            this.UserObjectFilter = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["userNameAttribute"]);
            this.UserNameAttribute = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["userNameRdnAttribute"]);
            this.UserNameRdnAttribute = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["userFirstNameAttribute"]);
            this.UserFirstNameAttribute = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["userLastNameAttribute"]);
            this.UserLastNameAttribute = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["userDisplayNameAttribute"]);
            this.UserDisplayNameAttribute = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["userEMailAttribute"]);
            this.UserEMailAttribute = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["userPasswordAttribute"]);
            this.UserPasswordAttribute = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["groupObjectClass"]);
            this.GroupObjectClass = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["groupObjectFilter"]);
            this.GroupObjectFilter = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["groupNameAttribute"]);
            this.GroupNameAttribute = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["groupDescriptionAttribute"]);
            this.GroupDescriptionAttribute = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["groupMembersAttribute"]);
            this.GroupMembersAttribute = value;
            XmlHelper.ReadAttribute(out value, node.Attributes["userMembershipAttribute"]);
            this.UserMembershipAttribute = value;

            // Runs after every schema attribute has been read, so defaults fill only the values
            // that came back blank.
            this.checkSetDefaults();
         }

         String importGroupMode;
         // The modes are read outside the attribute block, so a node without attributes still gets
         // a defined mode: All for both groups and users.
         if (node.Attributes != null) {
            XmlHelper.ReadAttribute(out importGroupMode, node.Attributes["importGroupMode"]);
         } else {
            importGroupMode = null;
         }
         this.ImportGroupMode = String.IsNullOrEmpty(importGroupMode) 
            ? UserLdapImportMode.All 
            : (UserLdapImportMode)Enum.Parse(typeof(UserLdapImportMode), importGroupMode, true);
        
         String importUserMode;
         if (node.Attributes != null) {
            XmlHelper.ReadAttribute(out importUserMode, node.Attributes["importUserMode"]);
         } else {
            importUserMode = null;
         }
         this.ImportUserMode = String.IsNullOrEmpty(importUserMode) 
            ? UserLdapImportMode.All 
            : (UserLdapImportMode)Enum.Parse(typeof(UserLdapImportMode), importUserMode, true);

         // Clearing first makes a second Load replace the list rather than add to it. Entries with
         // a missing or empty groupID are skipped, and duplicates are kept.
         this.SelectedGroupIDs.Clear();
         // The XPath is relative to the configuration node, matching what Store writes beneath
         // rootElement.
         var singleGroupNodes = node.SelectNodes("groupIDsToImport/groupIDToImport");
         if (singleGroupNodes!=null) {
            foreach (XmlNode singleGroupNode in singleGroupNodes) {
               String groupIdentifier;
               if (singleGroupNode.Attributes != null) {
                  XmlHelper.ReadAttribute(out groupIdentifier, singleGroupNode.Attributes["groupID"]);
               } else {
                  groupIdentifier = null;
               }
               if (!String.IsNullOrEmpty(groupIdentifier)) {
                  this.SelectedGroupIDs.Add(groupIdentifier!);
               }
            }
         }

         // Same rules as the group list: it is cleared first, blank userID values are skipped and
         // duplicates stay.
         this.SelectedUserIDs.Clear();
         var singleUserNodes = node.SelectNodes("userIDsToImport/userIDToImport");
         if (singleUserNodes != null) {
            foreach (XmlNode singleUserNode in singleUserNodes) {
               String userIdentifier;
               if (singleUserNode.Attributes != null) {
                  XmlHelper.ReadAttribute(out userIdentifier, singleUserNode.Attributes["userID"]);
               } else {
                  userIdentifier = null;
               }
               if (!String.IsNullOrEmpty(userIdentifier)) {
                  this.SelectedUserIDs.Add(userIdentifier!);
               }
            }
         }
      }

      /// <summary>
      /// Picks the default set for the current DirectoryType. Each schema value then takes the
      /// default only where it is blank.
      /// </summary>
      private void checkSetDefaults() {
         DirectoryDefaultInformation def = DirectoryDefaultInformation.GetByType(this.DirectoryType);
         this.UserObjectClass = checkSet(this.UserObjectClass, def.UserObjectClass);
         this.UserObjectFilter = checkSet(this.UserObjectFilter, def.UserObjectFilter);
         this.UserNameAttribute = checkSet(this.UserNameAttribute, def.UserNameAttribute);
         this.UserNameRdnAttribute = checkSet(this.UserNameRdnAttribute , def.UserNameRdnAttribute);
         this.UserFirstNameAttribute = checkSet(this.UserFirstNameAttribute , def.UserFirstNameAttribute);
         this.UserLastNameAttribute = checkSet(this.UserLastNameAttribute , def.UserLastNameAttribute);
         this.UserDisplayNameAttribute = checkSet(this.UserDisplayNameAttribute , def.UserDisplayNameAttribute);
         this.UserEMailAttribute = checkSet(this.UserEMailAttribute , def.UserEMailAttribute);
         this.UserPasswordAttribute = checkSet(this.UserPasswordAttribute , def.UserPasswordAttribute);
         this.GroupObjectClass = checkSet(this.GroupObjectClass , def.GroupObjectClass);
         this.GroupObjectFilter = checkSet(this.GroupObjectFilter , def.GroupObjectFilter);
         this.GroupNameAttribute = checkSet(this.GroupNameAttribute , def.GroupNameAttribute);
         this.GroupDescriptionAttribute = checkSet(this.GroupDescriptionAttribute , def.GroupDescriptionAttribute);
         this.GroupMembersAttribute = checkSet(this.GroupMembersAttribute , def.GroupMembersAttribute);
         this.UserMembershipAttribute = checkSet(this.UserMembershipAttribute , def.UserMembershipAttribute);
      }

      /// <summary>
      /// Worked cases: ("", "cn") gives "cn", ("uid", "cn") gives "uid", and (null, "") gives null.
      /// A blank default never replaces anything, not even another blank.
      /// </summary>
      private static string checkSet(string? itemToSet, string itemToSetWith) {
         if (string.IsNullOrEmpty(itemToSet) == true && !string.IsNullOrEmpty(itemToSetWith) == true) {
            return itemToSetWith;
         }
         return itemToSet;
      }

      /// <summary>
      /// Writes this configuration as attributes and children of rootElement. Numbers and booleans
      /// are written with the invariant culture so that Load can read them in any locale. The order
      /// matters: own attributes first, then StoreRoleRules, then the selection lists.
      /// </summary>
      internal void Store(XmlElement rootElement) {
         var doc = rootElement.OwnerDocument;
         rootElement.SetAttribute("name",_name);
         rootElement.SetAttribute("uniqueID",_uniqueID.ToString());

         rootElement.SetAttribute("ldapServer",this.LdapServer);
         rootElement.SetAttribute("ldapPort", this.LdapPort.ToString(CultureInfo.InvariantCulture));
         rootElement.SetAttribute("ldapBaseDN",this.LdapBaseDN);
         rootElement.SetAttribute("ldapAdditionalGroupDN",this.LdapAdditionalGroupDN);
         rootElement.SetAttribute("ldapAdditionalUserDN",this.LdapAdditionalUserDN);
         rootElement.SetAttribute("ldapUserName",this.LdapUserName);
         rootElement.SetAttribute("ldapPassword",this.LdapPassword);
         rootElement.SetAttribute("defaultForNewUserIsActive", this.DefaultForNewUserIsActive.ToString(CultureInfo.InvariantCulture)); 
         rootElement.SetAttribute("defaultForNewUserAllowImplicitWindowsUserLogin", this.DefaultForNewUserAllowImplicitWindowsUserLogin.ToString(CultureInfo.InvariantCulture)); 
         rootElement.SetAttribute("useADImpersonation", this.UseADImpersonation.ToString(CultureInfo.InvariantCulture)); 
         rootElement.SetAttribute("adImpersonationDomain", this.ADImpersonationDomain); 
         rootElement.SetAttribute("adAllowUnknownUsersToLogin", this.ADAllowUnknownUsersToLogin.ToString(CultureInfo.InvariantCulture)); 
         rootElement.SetAttribute("usePagedResults", this.UsePagedResults.ToString(CultureInfo.InvariantCulture)); 
         rootElement.SetAttribute("pagedResultsSize", this.PagedResultsSize.ToString(CultureInfo.InvariantCulture));
         rootElement.SetAttribute("deactivateNotFoundUsers",_deactivateNotFoundUsers.ToString(CultureInfo.InvariantCulture));
         rootElement.SetAttribute("disconnectUsersFromNonMemberGroups",_disconnectUsersFromNonMemberGroups.ToString(CultureInfo.InvariantCulture));
         rootElement.SetAttribute("connectUsersWithGroups",_connectUsersWithGroups.ToString(CultureInfo.InvariantCulture));
         rootElement.SetAttribute("connectAndDisconnectOnlyNewlyImportedUsers", _connectAndDisconnectOnlyNewlyImportedUsers.ToString(CultureInfo.InvariantCulture));
         rootElement.SetAttribute("importToUserUICategoryName", _importToUserUICategoryName);
         rootElement.SetAttribute("importToGroupUICategoryName", _importToGroupUICategoryName);
         rootElement.SetAttribute("importToGroupRole", this.ImportToGroupRole.ToString());

         // Modes and the lookup kind are written with DeclaredName, the others with ToString. Load
         // parses all of them with Enum.Parse, so the written text must be a member name.
         rootElement.SetAttribute("importGroupMode", this.ImportGroupMode.DeclaredName());
         rootElement.SetAttribute("importUserMode", this.ImportUserMode.DeclaredName());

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
         rootElement.SetAttribute("userMembershipLookupKind", this.UserMembershipLookupKind.DeclaredName());
         // Must come after the attributes above, because StoreRoleRules copies only original
         // attributes that are still missing on the element.
         this.StoreRoleRules(rootElement);

         // The lists are written only when non-empty. Load treats a missing list as empty, so a
         // store and load round trip keeps the selection.
         if (this.SelectedGroupIDs.Count > 0 && doc != null) {
            var singleGroupsNode = doc.CreateElement("groupIDsToImport");
            rootElement.AppendChild(singleGroupsNode);
            foreach (string groupIdentifier in this.SelectedGroupIDs) {
               var singleGroupNode = doc.CreateElement("groupIDToImport");
               singleGroupsNode.AppendChild(singleGroupNode);
               singleGroupNode.SetAttribute("groupID",groupIdentifier);
            }
         }

         if (this.SelectedUserIDs.Count > 0 && doc != null) {
            var singleUsersNode = doc.CreateElement("userIDsToImport");
            rootElement.AppendChild(singleUsersNode);
            foreach (string userIdentifier in this.SelectedUserIDs) {
               var singleUserNode = doc.CreateElement("userIDToImport");
               singleUsersNode.AppendChild(singleUserNode);
               singleUserNode.SetAttribute("userID",userIdentifier);
            }
         }
      }
      #endregion

      #region role rules
      /// <summary>
      /// Keeps a deep copy of the whole node so that Store can write back attributes and children
      /// this class does not model. A missing roleRules element means no rules. Otherwise the
      /// version attribute must be exactly "1", a missing one included, or loading fails with
      /// "UpgradeRequired".
      /// </summary>
      private void LoadRoleRules(XmlNode node) {
          this.originalXml = node.CloneNode(true);
          var roleRulesNode = node.SelectSingleNode("roleRules");
          if (roleRulesNode is null) {
              this.RoleRules = [];
              return;
          }
          if (roleRulesNode.Attributes?["version"]?.Value != "1")
              throw new UserLdapRoleRuleException("UpgradeRequired");
          // The element's text is JSON. Text that deserializes to null, such as "null", is
          // rejected as "InvalidRules".
          this.RoleRules = JsonConvert.DeserializeObject<List<UserLdapRoleRuleState>>(roleRulesNode.InnerText)
              ?? throw new UserLdapRoleRuleException("InvalidRules");
          // The rules are validated together as one set, so a problem in any rule stops the whole
          // Load.
          UserLdapRoleRuleEvaluator.Validate(this.RoleRules.Select(r => r.Rule).ToArray());
      }

      /// <summary>
      /// Adds back the original attributes that Store did not set, so attributes unknown to this
      /// class survive a store.
      /// </summary>
      private void StoreRoleRules(XmlElement element) {
          if (this.originalXml?.Attributes is not null) {
              foreach (XmlAttribute attribute in this.originalXml.Attributes) {
                  if (!element.HasAttribute(attribute.Name))
                      element.SetAttribute(attribute.Name, attribute.Value);
              }
          }
          if (this.originalXml is not null) {
              foreach (XmlNode child in this.originalXml.ChildNodes) {
                  // Skips the three elements this class writes itself, so they are not written
                  // twice.
                  if (child.Name is not ("roleRules" or "groupIDsToImport" or "userIDsToImport"))
                      element.AppendChild(element.OwnerDocument!.ImportNode(child, true));
              }
          }
          // With no rules, no roleRules element is written, and Load then yields an empty list.
          if (this.RoleRules.Count == 0)
              return;
          XmlElement roleRulesNode = element.OwnerDocument!.CreateElement("roleRules");
          // Writes the same version that LoadRoleRules requires.
          roleRulesNode.SetAttribute("version", "1");
          roleRulesNode.InnerText = JsonConvert.SerializeObject(this.RoleRules);
          element.AppendChild(roleRulesNode);
      }

      private void CopyRoleRules(UserLdapImportConfiguration source) {
          // Copies each state record and its Rule record with `with`, so changing the copy's rules
          // leaves the source's rules untouched. Any reference-typed members inside a rule are
          // still shared.
          this.RoleRules = source.RoleRules.Select(r => r with { Rule = r.Rule with { } }).ToList();
          // Copied deeply so the two configurations do not share one XmlNode.
          this.originalXml = source.originalXml?.CloneNode(true);
      }

      /// <summary>
      /// Gives every cloned rule a new Id and turns it off. Each state is rebuilt from the rule
      /// alone, so no other state from the source's rules carries over to the clone.
      /// </summary>
      private void DetachClonedRoleRules() {
          this.RoleRules = this.RoleRules
              .Select(r => new UserLdapRoleRuleState(r.Rule with { Id = Guid.NewGuid(), Enabled = false }, null, null, false))
              .ToList();
      }
      #endregion

      /// <summary>
      /// Never null: it starts empty, and LoadRoleRules either assigns a list or throws.
      /// </summary>
      internal List<UserLdapRoleRuleState> RoleRules { get; private set; } = [];
      /// <summary>
      /// Stays null until Load runs, or until this configuration is copied from one that was
      /// loaded. While it is null, StoreRoleRules adds nothing beyond the rules themselves.
      /// </summary>
      private XmlNode? originalXml;
   }
}
