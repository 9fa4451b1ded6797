/*
 * Reads users and groups from an LDAP directory and turns search results into LdapUserInfo and
 * LdapGroupInfo objects for import. Every lookup opens a DirectoryEntry through getDirectoryEntry,
 * runs a DirectorySearcher with a configured filter and page size, and maps the first hit through
 * getUserInfoBySearcher or getGroupInfoBySearcher. The bulk methods GetUserInfos and GetGroupInfos
 * first list names, then resolve each name through its own by-name lookup. When caching is
 * enabled, the constructor creates two list-backed caches. The four by-name and by-DN lookups
 * check these caches before searching and append results afterwards. The caches have no removal
 * method, so entries live as long as the controller. Parent groups of a user are found in one of
 * two ways, chosen by configuration.
 */
#region [using] directives...
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using SybeNix.Runtime.Code.LdapServices;
using SybeNix.Runtime.Code.ThreadPooling;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
#endregion [using] directives...

namespace SybeNix.Runtime.Code.LdapServices
{
    #region Class LdapController

    public class LdapImportController
    {
        #region Private fields and constructor and properties
        /// <summary>
        /// Null unless AllowForCaching was true at construction. Every use tests the configuration
        /// flag rather than the field, so it relies on the flag keeping its constructor-time value.
        /// </summary>
        readonly LdapGroupCache _cacheForGroups;
        readonly LdapUserCache _cacheForUsers;
        readonly LdapConfiguration _configuration;
        /// <summary>
        /// Lists users under the combined user DN, loading only the name attribute, then resolves
        /// each name through GetUserInfoByName. That method searches again or hits the cache, so N
        /// users cost one list search plus up to N single lookups. Cancellation is checked before
        /// the search and before each user.
        /// </summary>
        public virtual LdapUserInfo[] GetUserInfos(Cancelable cancelable)
        {
            var list = new List<LdapUserInfo>();
            // search for all users, iterate...
            CancelHelper.CheckThrowCancel(cancelable);
            using DirectoryEntry searchRoot = getDirectoryEntry(string.Format("LDAP://{0}:{1}/{2}", _configuration.LdapServer, _configuration.LdapPort, _configuration.CombinedLdapUserDN));
            // The configured filter is wrapped as "(&" + filter + ")", so it must be one or more
            // parenthesized clauses. For example, "(objectClass=person)" becomes
            // "(&(objectClass=person))".
            using var searcher = new DirectorySearcher(searchRoot)
                                   {
                                       Filter = "(&" + _configuration.UserObjectFilter + ")"
                                   };

            LogCentral.Current.LogInfo($"Searching with search filter '{searcher.Filter}' and size limit {ADSizeReturn}.");
            searcher.PropertiesToLoad.Add(_configuration.UserNameAttribute);
            // A nonzero PageSize makes DirectorySearcher run a paged search, so result sets larger
            // than the server's per-query limit arrive in pages instead of being cut off.
            searcher.PageSize = ADSizeReturn; // add page size for Active Directory
            SearchResult[] results = LdapHelper.FindAllSafe(searcher);
            LogCentral.Current.LogInfo($"Searching returned {results.Length} items.");
            foreach (SearchResult result in results)
            {
                CancelHelper.CheckThrowCancel(cancelable);
                // Only the first value of the name attribute is used, and it is cast directly to
                // string.
                string name = (string)result.Properties[_configuration.UserNameAttribute][0];
                LdapUserInfo info = GetUserInfoByName(name);
                list.Add(info);
            }
            // An empty result gives null, not an empty array, so callers must test for null.
            // doGetUserParentGroupsByUsersContainedInGroup does this with the ?? operator.
            if (list.Count > 0)
            {
                return list.ToArray();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Mirrors GetUserInfos for groups: it lists group names under the combined group DN and
        /// resolves each through GetGroupInfoByName. Unlike the user version, cancellation is only
        /// checked inside the loop, not before the search.
        /// </summary>
        public virtual LdapGroupInfo[] GetGroupInfos(Cancelable cancelable)
        {
            var list = new List<LdapGroupInfo>();
            // search for all Groups, iterate...
            using DirectoryEntry searchRoot = getDirectoryEntry(string.Format("LDAP://{0}:{1}/{2}", _configuration.LdapServer, _configuration.LdapPort, _configuration.CombinedLdapGroupDN));
            using var searcher = new DirectorySearcher(searchRoot)
                                   {
                                       Filter = "(&" + _configuration.GroupObjectFilter + ")"
                                   };

            LogCentral.Current.LogInfo($"Searching with search filter '{searcher.Filter}' and size limit {ADSizeReturn}.");
            searcher.PropertiesToLoad.Add(_configuration.GroupNameAttribute);
            searcher.PageSize = ADSizeReturn; // add page size for Active Directory
            SearchResult[] results = LdapHelper.FindAllSafe(searcher);
            LogCentral.Current.LogInfo($"Searching returned {results.Length} items.");
            foreach (SearchResult result in results)
            {
                CancelHelper.CheckThrowCancel(cancelable);
                string name = (string)result.Properties[_configuration.GroupNameAttribute][0];
                LdapGroupInfo info = GetGroupInfoByName(name);
                list.Add(info);
            }
            if (list.Count > 0)
            {
                return list.ToArray();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Chooses how a user's groups are found from UserMembershipLookupKind. Only the
        /// group-scanning strategy receives the cancelable.
        /// </summary>
        public virtual LdapGroupInfo[] GetUserParentGroups(LdapUserInfo userInfo, Cancelable cancelable)
        {
            LdapGroupInfo[] ret;
            switch (_configuration.UserMembershipLookupKind)
            {
                case UserMembershipLookupKind.UsersContainedInGroup:
                    //do a brute force search for the user, because the active dir user structure doesnt know its parent groups
                    ret = doGetUserParentGroupsByUsersContainedInGroup(userInfo, cancelable);
                    break;
                case UserMembershipLookupKind.UserReferingGroups:
                    // Reads the membership attribute stored on the user entry itself. Each value
                    // there is a group DN.
                    ret = doGetUserParentGroupsByUserReferingGroups(userInfo);
                    break;
                default:
                    // Any enum value other than the two handled ones is rejected here.
                    throw new ArgumentOutOfRangeException();
            }
            return ret;
        }

        /// <summary>
        /// Resolves every group through GetGroupInfos, then reads each group's member attribute and
        /// compares every member with the user. This costs at least one search per group. The
        /// result is an empty array, never null, when the user belongs to no group.
        /// </summary>
        LdapGroupInfo[] doGetUserParentGroupsByUsersContainedInGroup(LdapUserInfo userInfo, Cancelable cancelable)
        {
            var list = new List<LdapGroupInfo>();
            //go through the groups
            foreach (LdapGroupInfo groupInfo in GetGroupInfos(cancelable) ?? Array.Empty<LdapGroupInfo>())
            {
                using DirectoryEntry groupEntry = getDirectoryEntry(makeFullDN(groupInfo.FullDN));
                using var searcher = new DirectorySearcher(groupEntry);
                searcher.PropertiesToLoad.Add(_configuration.GroupMembersAttribute);
                searcher.PageSize = ADSizeReturn; // add page size for Active Directory
                // The searcher is rooted at the group entry and has no filter. Its first hit
                // supplies the member values.
                foreach (var item in searcher.FindOne().Properties[_configuration.GroupMembersAttribute])
                {
                    string itemFullDN = makeFullDN((string)item);
                    string fullDN = makeFullDN(userInfo.FullDN);
                    if (itemFullDN == fullDN)
                    {
                        list.Add(groupInfo);
                        // Stops at the first match, so each group is added at most once.
                        break;
                    }
                }
            }
            return list.ToArray();
        }
        /// <summary>
        /// Each cache receives this controller so it can call makeFullDN when comparing DNs.
        /// </summary>
        public LdapImportController(LdapConfiguration configuration)
        {
            _configuration = configuration;
            if (configuration.AllowForCaching)
            {
                LogCentral.Current.LogInfo("Cache active, creating cache items.");
                _cacheForUsers = new LdapUserCache(this);
                _cacheForGroups = new LdapGroupCache(this);
            }
        }
        #endregion
        #region LDAP helper methods
        /// <summary>
        /// Serves both as the searcher page size and as the "size limit" in log messages. With
        /// UsePagedResults on and PagedResultsSize 200 it yields 200; with paging off it yields
        /// 500.
        /// </summary>
        int ADSizeReturn
        {
            get
            {
                if (_configuration.UsePagedResults)
                {
                    return _configuration.PagedResultsSize;
                }
                return 500;
            }
        }
        /// <summary>
        /// When a configured LdapUserName is present, the entry binds with that name, LdapPassword
        /// and AuthenticationType. Otherwise only AuthenticationType is set, and DirectoryEntry
        /// uses the current security context. DirectoryEntry binds lazily, so connection failures
        /// usually surface later from searcher calls, outside this try block.
        /// </summary>
        DirectoryEntry getDirectoryEntry(string ldapUrl)
        {
            try
            {
                string backgroundLdapUserName = _configuration.LdapUserName;
                string backgroundLdapPassword = _configuration.LdapPassword;
                if (!string.IsNullOrEmpty(backgroundLdapUserName))
                {
                    LogCentral.Current.LogInfo($"GetDirectoryEntry(): Connecting to LDAP with background ldapUserName '{backgroundLdapUserName}' and authentication type '{_configuration.AuthenticationType}'.");
                    traceThreadInfo();

                    string backgroundLdapUserNameFull = backgroundLdapUserName;
                    LogCentral.Current.LogInfo($"GetUserInfo(): (B) about to create DirectorySearcher with background LDAP user name '{backgroundLdapUserNameFull}'.");

                    return new DirectoryEntry(ldapUrl, backgroundLdapUserNameFull, backgroundLdapPassword, _configuration.AuthenticationType);
                }
                LogCentral.Current.LogInfo($"GetDirectoryEntry(): Connecting with empty ldapUserName and authentication type '{_configuration.AuthenticationType}.'");
                traceThreadInfo();
                return new DirectoryEntry(ldapUrl) { AuthenticationType = _configuration.AuthenticationType };
            }
            catch (Exception exc)
            {
                // Rethrows as a plain Exception that keeps the message and the inner exception and
                // adds the URL to Data, so logs show which URL failed.
                throw new Exception(exc.Message, exc)
                          {
                              Data =
                                  {
                                      ["LDAP url"] = ldapUrl
                                  }
                          };
            }
        }

        private static void traceThreadInfo()
        {
            // The null-conditional chain means a missing principal or identity logs empty values
            // instead of throwing.
            System.Security.Principal.IIdentity curIdentity = System.Threading.Thread.CurrentPrincipal?.Identity;
            string curThreadPrincipalIdentityName = curIdentity?.Name;
            string curThreadPrincipalIdentityAuthenticationType = curIdentity?.AuthenticationType;
            bool? curThreadPrincipalIdentityIsAuthenticated = curIdentity?.IsAuthenticated;
            string info = $"Information: The current thread (Thread.CurrentPrincipal.Identity) is running as user '{curThreadPrincipalIdentityName}', "
                          + $"with authentication type '{curThreadPrincipalIdentityAuthenticationType}' and IsAuthenticated = '{curThreadPrincipalIdentityIsAuthenticated}'.";
            LogCentral.Current.LogInfo(info);
        }

        /// <summary>
        /// Long DN for the active directory is something like: "LDAP://mydc.mydomain.myCompany.local:389/CN=Group1,OU=OUTest,DC=MyDomain,DC=myCompany,DC=local".
        /// </summary>
        /// <param name="memberOfDN"></param>
        /// <returns></returns>
        string makeFullDN(string memberOfDN)
        {
            if (string.IsNullOrEmpty(memberOfDN))
            {
                return memberOfDN;
            }
            if (memberOfDN.StartsWith("LDAP://", StringComparison.InvariantCultureIgnoreCase))
            {//its already a fulldn
                return memberOfDN;
            }
            //make a full dn
            string ret = "LDAP://" + _configuration.LdapServer + ":" + _configuration.LdapPort + "/" + memberOfDN;
            return ret;
        }
        internal static string MakePartialDN(string memberOfDN)
        {
            if (string.IsNullOrEmpty(memberOfDN))
            {
                return memberOfDN;
            }
            if (memberOfDN.StartsWith("LDAP://", StringComparison.InvariantCultureIgnoreCase))
            {//its a full dn, skip the path/part
                int iFind = memberOfDN.LastIndexOf('/');
                if (iFind >= 0 && iFind < memberOfDN.Length - 1)
                {
                    return memberOfDN.Substring(iFind + 1);
                }
                return memberOfDN;
            }
            return memberOfDN;
        }

        /// <summary>
        /// Replaces LDAP filter special characters with backslash hex escapes, so a name cannot
        /// change the filter's structure.
        /// </summary>
        static string escapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Backslash is replaced first so the escapes added afterwards are not escaped again.
            // "a*b" becomes "a\2ab"; if backslash were handled last, the result would be
            // "a\5c2ab".
            return value
                .Replace("\\", "\\5c")
                .Replace("*", "\\2a")
                .Replace("(", "\\28")
                .Replace(")", "\\29")
                .Replace("\0", "\\00");
        }

        /// <summary>
        /// Normalizes the DN so the cache compare and the bind URL use the same full form. On a
        /// cache miss it binds directly to the group's own entry and searches there with
        /// GroupObjectFilter.
        /// </summary>
        public virtual LdapGroupInfo GetGroupInfoByDN(string groupDN)
        {
            //make sure we have a full string
            groupDN = makeFullDN(groupDN);
            if (_configuration.AllowForCaching)
            {
                var cachedItem = _cacheForGroups.FindByDN(groupDN);
                if (cachedItem != null)
                {
                    LogCentral.Current.LogInfo($"Cache HIT for group by DN '{groupDN}'.");
                    return cachedItem;
                }
            }
            string ldapString = groupDN;

            LogCentral.Current.LogInfo($"About to get group info for LDAP string '{ldapString}'.");

            using DirectoryEntry searchRoot = getDirectoryEntry(ldapString);
            // GroupObjectFilter is used as is here, without the "(&...)" wrapper that
            // GetGroupInfos adds, so it must be a complete filter by itself.
            using var searcher = new DirectorySearcher(searchRoot)
            {
                PageSize = ADSizeReturn,
                Filter = _configuration.GroupObjectFilter
            };

            LdapGroupInfo info = getGroupInfoBySearcher(searcher);
            // The result is appended even when it is null. The cache's Find methods skip null
            // items, so the same DN is searched again on the next call.
            if (_configuration.AllowForCaching)
            {
                //add it to cache
                _cacheForGroups.Add(info);
            }
            return info;
        }

        /// <summary>
        /// Same flow as GetGroupInfoByDN, but only non-null results are cached, and any failure is
        /// rethrown with the normalized DN in Data.
        /// </summary>
        public virtual LdapUserInfo GetUserInfoByDN(string userDN)
        {
            try
            {
                //make sure we have a full string
                userDN = makeFullDN(userDN);
                if (_configuration.AllowForCaching)
                {
                    var cachedItem = _cacheForUsers.FindByDN(userDN);
                    if (cachedItem != null)
                    {
                        LogCentral.Current.LogInfo($"Cache HIT for user by DN '{userDN}'.");
                        return cachedItem;
                    }
                }

                string ldapString = userDN;
                LogCentral.Current.LogInfo($"About to get user info for LDAP string '{ldapString}'.");
                using DirectoryEntry searchRoot = getDirectoryEntry(ldapString);
                using var searcher = new DirectorySearcher(searchRoot)
                {
                    PageSize = ADSizeReturn,
                    Filter = _configuration.UserObjectFilter
                };
                LdapUserInfo info = getUserInfoBySearcher(searcher);
                // A null result means either no matching entry or the connection error that
                // getUserInfoBySearcher turns into null.
                if (info != null)
                {
                    if (_configuration.AllowForCaching)
                    {
                        //add it to cache
                        _cacheForUsers.Add(info);
                    }
                }
                return info;
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc)
                          {
                              Data =
                                  {
                                      ["LDAP string"] = userDN
                                  }
                          };
            }
        }

        /// <summary>
        /// Finds the user entry by name under the user DN and reads its membership attribute, whose
        /// values are group DNs. Each DN is then resolved to an LdapGroupInfo. The result is null
        /// when the user is not found, and an empty array when the user has no membership values.
        /// </summary>
        LdapGroupInfo[] doGetUserParentGroupsByUserReferingGroups(LdapUserInfo userInfo)
        {
            //build the main search url
            using DirectoryEntry searchRoot = getDirectoryEntry(string.Format("LDAP://{0}:{1}/{2}", _configuration.LdapServer, _configuration.LdapPort, _configuration.CombinedLdapUserDN));
            // With UserObjectClass "person", UserNameAttribute "uid" and name "j*doe", this builds
            // "(&(objectClass=person)(uid=j\2adoe))".
            string filter = string.Format("(&(objectClass={0})({1}={2}))", _configuration.UserObjectClass, _configuration.UserNameAttribute, escapeLdapFilterValue(userInfo.Name));
            using var searcher = new DirectorySearcher(searchRoot)
                               {
                                   Filter = filter
                               };
            searcher.PropertiesToLoad.Add(_configuration.UserMembershipAttribute);
            searcher.PageSize = ADSizeReturn;
            SearchResult ret = searcher.FindOne();
            if (ret == null)
            {
                LogCentral.Current.Info("GetUserGroups(): (B) searcher.FindOne() returned NULL, exiting with return value NULL.");
                return null;
            }
            var list = new List<LdapGroupInfo>();
            foreach (var item in ret.Properties[_configuration.UserMembershipAttribute])
            {
                LdapGroupInfo groupInfo;
                // With caching on, GetGroupInfoByDN already runs the full search on a miss and
                // caches the result. The code below therefore only runs when that call returned
                // null, or when caching is off.
                if (_configuration.AllowForCaching)
                {
                    //trivial cache usage first...
                    LdapGroupInfo cachedItem = GetGroupInfoByDN(Convert.ToString(item));
                    if (cachedItem != null)
                    {
                        list.Add(cachedItem);
                        continue; //go to next
                    }
                }
                using DirectoryEntry groupEntry = getDirectoryEntry(string.Format("LDAP://{0}:{1}/{2}", _configuration.LdapServer, _configuration.LdapPort, item));
                using var groupSearcher = new DirectorySearcher(groupEntry);
                groupInfo = getGroupInfoBySearcher(groupSearcher);
                if (_configuration.AllowForCaching)
                {
                    _cacheForGroups.Add(groupInfo);
                }
                list.Add(groupInfo);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Gets the LDAP user info.
        /// </summary>
        /// <param name="name">The name of the user.</param>
        /// <returns>Returns an <c>LdapUserInfo</c> value or NULL.</returns>
        public LdapUserInfo GetUserInfoByName(string name)
        {
            try
            {
                // The cache match on Name is exact and case-sensitive. A hit returns the same
                // cached instance, so callers share that object.
                if (_configuration.AllowForCaching)
                {
                    var cachedItem = _cacheForUsers.FindByName(name);
                    if (cachedItem != null)
                    {
                        LogCentral.Current.LogInfo($"Cache HIT for user by GUID '{name}'.");
                        return cachedItem;
                    }
                }


                string ldapQuery = string.Format("LDAP://{0}:{1}/{2}", _configuration.LdapServer, _configuration.LdapPort, _configuration.CombinedLdapUserDN);
                // The name is escaped before it goes into the filter, and objectClass narrows the
                // search to user entries.
                string searchString = string.Format("(&(objectClass={0})({1}={2}))", _configuration.UserObjectClass, _configuration.UserNameAttribute, escapeLdapFilterValue(name));
                LogCentral.Current.LogInfo($"GetUserInfo(): About to query LDAP server with LDAP string '{ldapQuery}' and filter string '{searchString}'.");
                using DirectoryEntry searchRoot = getDirectoryEntry(ldapQuery);
                using var searcher = new DirectorySearcher(searchRoot)
                                   {
                                       Filter = searchString,
                                       PageSize = ADSizeReturn
                                   };
                LdapUserInfo info = getUserInfoBySearcher(searcher);
                LogCentral.Current.LogInfo($"GetUserInfo(): Query SUCCEEDED on LDAP server with LDAP string '{ldapQuery}' and filter string '{searchString}'.");
                // The result is cached even when it is null. Null items are never matched by
                // FindByName, so a missing user is searched again each time.
                if (_configuration.AllowForCaching)
                {
                    //add it to cache
                    _cacheForUsers.Add(info);
                }
                return info;
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc)
                          {
                              Data =
                                  {
                                      ["LDAP user name"] = name
                                  }
                          };
            }
        }

        /// <summary>
        /// Gets the LDAP group info.
        /// </summary>
        /// <param name="name">The name of the group.</param>
        /// <returns>Returns an <c>LdapGroupInfo</c> value or NULL.</returns>
        public LdapGroupInfo GetGroupInfoByName(string name)
        {
            try
            {
                // Same cache-then-search flow as GetUserInfoByName, using the group DN, class and
                // name attribute.
                if (_configuration.AllowForCaching)
                {
                    var cachedItem = _cacheForGroups.FindByName(name);
                    if (cachedItem != null)
                    {
                        LogCentral.Current.LogInfo($"Cache HIT for group by GUID '{name}'.");
                        return cachedItem;
                    }
                }
                string ldapQuery = $"LDAP://{_configuration.LdapServer}:{_configuration.LdapPort}/{_configuration.CombinedLdapGroupDN}";
                string searchString = $"(&(objectClass={_configuration.GroupObjectClass})({_configuration.GroupNameAttribute}={escapeLdapFilterValue(name)}))";

                LogCentral.Current.LogInfo($"GetGroupInfo(): About to query LDAP server with LDAP string '{ldapQuery}' and filter string '{searchString}'.");
                using DirectoryEntry searchRoot = getDirectoryEntry(ldapQuery);
                using var searcher = new DirectorySearcher(searchRoot)
                                   {
                                       Filter = searchString,
                                       PageSize = ADSizeReturn
                                   };
                LdapGroupInfo info = getGroupInfoBySearcher(searcher);
                LogCentral.Current.LogInfo($"GetGroupInfo(): Query SUCCEEDED on LDAP server with LDAP string '{ldapQuery}' and filter string '{searchString}'.");
                if (_configuration.AllowForCaching)
                {
                    //add it to cache
                    _cacheForGroups.Add(info);
                }
                return info;
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc)
                          {
                              Data =
                                  {
                                      ["LDAP group name"] = name
                                  }
                          };
            }
        }

        /// <summary>
        /// Copies each configured additional user attribute into a dictionary with case-insensitive
        /// keys. It throws UserLdapRoleRuleException("DirectoryIncomplete") when the data looks
        /// partial or too large. An attribute missing from the result gives an empty array. A name
        /// listed twice overwrites the same key, but its values are counted twice.
        /// </summary>
        private IReadOnlyDictionary<string, string[]> ReadAdditionalAttributes(SearchResult result)
        {
            var attributes = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            int totalCharacters = 0;
            int totalValues = 0;

            foreach (string name in _configuration.AdditionalUserAttributes)
            {
                // A property name like "member;range=0-1499" means the server returned only a
                // slice of a large multi-valued attribute, so the values would be incomplete.
                bool truncated = result.Properties.PropertyNames
                    .Cast<string>()
                    .Any(property => property.StartsWith(name + ";range=", StringComparison.OrdinalIgnoreCase));

                if (truncated)
                {
                    throw new UserLdapRoleRuleException("DirectoryIncomplete");
                }

                // The value count adds up across all attributes. For example, three attributes
                // with 400 values each fail on the third, because 1200 exceeds 1000.
                totalValues += result.Properties[name].Count;
                if (totalValues > 1000)
                {
                    throw new UserLdapRoleRuleException("DirectoryIncomplete");
                }

                object[] rawValues = result.Properties[name].Cast<object>().ToArray();
                // Any non-string value, such as a byte array from a binary attribute, fails here,
                // as does any single string longer than 10000 characters.
                if (rawValues.Any(value => !(value is string) || ((string)value).Length > 10000))
                {
                    throw new UserLdapRoleRuleException("DirectoryIncomplete");
                }

                string[] values = rawValues.Cast<string>().ToArray();

                // The character total also adds up across attributes and is checked after each
                // attribute is added.
                totalCharacters += values.Sum(value => value.Length);
                if (totalCharacters > 64000)
                {
                    throw new UserLdapRoleRuleException("DirectoryIncomplete");
                }

                attributes[name] = values;
            }

            return attributes;
        }

        /// <summary>
        /// Appends the group name and description attributes to whatever the caller already loaded.
        /// The HashSet drops one of them if both are configured as the same attribute. Returns null
        /// when the search has no hit. Missing attributes become empty strings through getRP and
        /// readFieldString.
        /// </summary>
        LdapGroupInfo getGroupInfoBySearcher(DirectorySearcher searcher)
        {
            searcher.PageSize = ADSizeReturn;
            var additionalProperties = new HashSet<string>();
            additionalProperties.Add(_configuration.GroupNameAttribute);
            additionalProperties.Add(_configuration.GroupDescriptionAttribute);
            foreach (string additionalProperty in additionalProperties)
            {
                searcher.PropertiesToLoad.Add(additionalProperty);
            }
            SearchResult ret = searcher.FindOne();
            if (ret == null)
            {
                return null;
            }
            using DirectoryEntry entry = ret.GetDirectoryEntry();
            var oInfo = new LdapGroupInfo
                            {
                                Rdn = entry.Name,
                                FullDN = makeFullDN(entry.Path),
                                PartialDN = MakePartialDN(entry.Path), //path is in format LDAP://mydc.mydomain.myCompany.local:389/CN=Group1,OU=OUTest,DC=MyDomain,DC=myCompany,DC=local
                                Name = readFieldString(getRP(ret.Properties[_configuration.GroupNameAttribute])),
                                Description = readFieldString(getRP(ret.Properties[_configuration.GroupDescriptionAttribute]))
                            };
            return oInfo;
        }

        /// <summary>
        /// Loads the standard user attributes plus every AdditionalUserAttributes name, then maps
        /// the first hit into LdapUserInfo. ReadAdditionalAttributes may throw for oversized or
        /// partial attribute data.
        /// </summary>
        LdapUserInfo getUserInfoBySearcher(DirectorySearcher searcher)
        {
            searcher.PageSize = ADSizeReturn;
            var additionalProperties = new HashSet<string>();
            additionalProperties.Add(_configuration.UserNameAttribute);
            additionalProperties.Add(_configuration.UserNameRdnAttribute);
            additionalProperties.Add(_configuration.UserFirstNameAttribute);
            additionalProperties.Add(_configuration.UserLastNameAttribute);
            additionalProperties.Add(_configuration.UserDisplayNameAttribute);
            additionalProperties.Add(_configuration.UserEMailAttribute);
            additionalProperties.UnionWith(_configuration.AdditionalUserAttributes);
            foreach (string additionalProperty in additionalProperties)
            {
                searcher.PropertiesToLoad.Add(additionalProperty);
            }

            SearchResult ret;
            try
            {
                ret = searcher.FindOne();
            }
            catch (DirectoryServicesCOMException ldapEx)
            {
                if (ldapEx.ErrorCode == -2147016656)
                    {
                    // Error Code -2147016656 along with message "A local error occurred"
                    // indicates a problem connecting with the server at all, or if the server itself has issues.
                    LogCentral.Current.LogInfo($"GetUserInfo(): (B) searcher.FindOne() throwed DirectoryServicesCOMException, exiting with return value NULL (The LDAP query was '{searcher.Filter}').", ldapEx);
                    // Setting null here falls into the not-found path below, so the caller gets
                    // the same null as for an empty search. Other COM errors are rethrown with
                    // "throw;", which keeps the original stack.
                    ret = null;
                }
                else
                {
                    throw;
                }
            }
            if (ret == null)
            {
                LogCentral.Current.LogInfo($"GetUserInfo(): (A) searcher.FindOne() returned NULL, exiting with return value NULL (The LDAP query was '{searcher.Filter}').");
                return null;
            }
            // GetDirectoryEntry is called once and the entry object serves all three DN fields.
            using DirectoryEntry entry = ret.GetDirectoryEntry();
            var oInfo = new LdapUserInfo(this)
                            {
                                Rdn = entry.Name,
                                FullDN = makeFullDN(entry.Path),
                                PartialDN = MakePartialDN(entry.Path),
                                Name = readFieldString(getRP(ret.Properties[_configuration.UserNameAttribute])),
                                RdnName = readFieldString(getRP(ret.Properties[_configuration.UserNameRdnAttribute])),
                                FirstName = readFieldString(getRP(ret.Properties[_configuration.UserFirstNameAttribute])),
                                LastName = readFieldString(getRP(ret.Properties[_configuration.UserLastNameAttribute])),
                                DisplayName = readFieldString(getRP(ret.Properties[_configuration.UserDisplayNameAttribute])),
                                EMail = readFieldString(getRP(ret.Properties[_configuration.UserEMailAttribute])),
                                Attributes = ReadAdditionalAttributes(ret)
                            };
            return oInfo;
        }
        /// <summary>
        /// Builds a name-slice filter when paging is on. Slices 0 to 25 select one first letter,
        /// e.g. 2 gives "(uid=c*)" for UserNameAttribute "uid". Slice 26 gives "&lt;=a*", and any
        /// higher value gives "&gt;=z*". With paging off it returns an empty string.
        /// </summary>
        string getSliceLoopFilter(int i)
        {
            if (_configuration.UsePagedResults)
            {
                char firstChar = (char)('a' + i);
                string ret;
                if (i < 26)
                {
                    ret = "(" + _configuration.UserNameAttribute + "=" + firstChar + "*)";
                }
                else if (i == 26)
                {
                    ret = "(" + _configuration.UserNameAttribute + "<=a*)";
                }
                else
                {
                    ret = "(" + _configuration.UserNameAttribute + ">=z*)";
                }
                return ret;
            }
            else
            {
                return string.Empty;
            }
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Reduces a possibly multi-valued attribute to its first value, or null when the
        /// collection is null or empty. Every call is logged, including the value returned.
        /// </summary>
        static object getRP(ResultPropertyValueCollection rp)
        {
            if (rp == null)
            {
                LogCentral.Current.LogInfo("LdapController.getRP(): rp is null, returning NULL.");
                return null;
            }
            if (rp.Count <= 0)
            {
                LogCentral.Current.LogInfo("LdapController.getRP(): rp is empty, returning NULL.");
                return null;
            }
            object ret = rp[0];
            LogCentral.Current.LogInfo($"LdapController.getRP(): rp is non-null, returning rp[0] with a value of '{ret}'.");
            return ret;
        }

        /// <summary>
        /// Null and DBNull both become an empty string, so the mapped info fields are never null.
        /// Other values go through Convert.ToString; a byte array, for example, yields its type
        /// name.
        /// </summary>
        static string readFieldString(object fieldValue)
        {
            if (fieldValue == null || fieldValue == DBNull.Value)
            {
                return string.Empty;
            }
            return Convert.ToString(fieldValue);
        }
        #endregion
        #region Caching stuff
        #region Class LdapGroupCache
        /// <summary>
        /// An unbounded list with a linear scan per lookup. Adding does not remove duplicates, and
        /// Find returns the first match. The owner reference lets FindByDN normalize both sides
        /// with makeFullDN, so partial and full DNs match.
        /// </summary>
        class LdapGroupCache
        {
            public LdapGroupCache(LdapImportController owner)
            {
                owningController = owner;
                _cachedItems = new List<LdapGroupInfo>();
            }
            readonly LdapImportController owningController;
            readonly List<LdapGroupInfo> _cachedItems;
            public void Add(LdapGroupInfo item)
            {
                _cachedItems.Add(item);
            }
            public LdapGroupInfo FindByName(string name)
            {
                return _cachedItems.Find(item => item != null && item.Name == name);
            }
            public LdapGroupInfo FindByDN(string dn)
            {
                return _cachedItems.Find(item => item != null && owningController.makeFullDN(item.FullDN) == owningController.makeFullDN(dn));
            }
        }
        #endregion
        #region Class LdapUserCache
        /// <summary>
        /// Same structure and matching rules as LdapGroupCache, but holding LdapUserInfo items.
        /// </summary>
        class LdapUserCache
        {
            public LdapUserCache(LdapImportController owner)
            {
                owningController = owner;
                _cachedItems = new List<LdapUserInfo>();
            }
            readonly LdapImportController owningController;
            readonly List<LdapUserInfo> _cachedItems;
            public void Add(LdapUserInfo item)
            {
                _cachedItems.Add(item);
            }
            public LdapUserInfo FindByName(string name)
            {
                return _cachedItems.Find(item => item != null && item.Name == name);
            }
            public LdapUserInfo FindByDN(string dn)
            {
                return _cachedItems.Find(item => item != null && owningController.makeFullDN(item.FullDN) == owningController.makeFullDN(dn));
            }
        }
        #endregion
        #endregion
        #region Single user lookup result
        /// <summary>
        /// Turns GetUserInfoByDN's null into NotFound. The connection error that
        /// getUserInfoBySearcher swallows also ends up as NotFound, while any other failure
        /// propagates as an exception.
        /// </summary>
        public virtual LdapUserLookupResult LookupUserByDN(string distinguishedName)
        {
            LdapUserInfo hit = GetUserInfoByDN(distinguishedName);
            return new LdapUserLookupResult(hit == null ? LdapUserLookupStatus.NotFound : LdapUserLookupStatus.Found, hit);
        }
        #endregion
    }
    /// <summary>
    /// User is null whenever Status is NotFound.
    /// </summary>
    public sealed record LdapUserLookupResult(LdapUserLookupStatus Status, LdapUserInfo User);
}
#endregion
