/*
 * Brings local users and groups in line with an LDAP directory for one import configuration, and
 * answers membership questions for single users. ImportFromLdap snapshots the role-rule state,
 * reads the directory, imports groups and then users, optionally deactivates, disconnects and
 * connects users, and finally reconciles role rules. Local records are linked to directory entries
 * by ImportSourceUniqueIdentifier, which holds the entry's PartialDN, and by
 * ImportConfigurationID. The BeforeWrite hook fires before each persisting write or membership
 * change, and DirectoryFactory builds the directory controller that ImportFromLdap uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement;
using SybeNix.Runtime.Code.LdapServices;
using SybeNix.Runtime.Code.ThreadPooling;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import
{
	public class UserLdapImportController
	{
		private readonly UserManager _userManager;

		public UserLdapImportController(UserManager userManager)
		{
			_userManager = userManager;
			// Only ImportFromLdap goes through this factory.
			// IsADUserMemberOfAnySybeNixManagementGroup constructs its controller directly, so
			// replacing the factory does not affect that method.
			DirectoryFactory = static configuration => new LdapImportController(configuration);
		}

		public UserLdapImportResultInfo ImportFromLdap(UserLdapImportConfiguration configuration, Cancelable progress)
		{
			LogCentral.Current.LogInfo("Starting to import from LDAP.");
			try
			{
				LdapImportController ldapImportController = DirectoryFactory(configuration.LdapConfiguration);
				// Both snapshots are taken before anything is written, so Reconcile receives the
				// state as it was at the start of this run.
				string beforeRoleRulesJson = JsonConvert.SerializeObject(configuration.RoleRules);
				string beforeDirectoryRevision = UserLdapRoleRuleService.CaptureImportRevision(_userManager.Project, configuration);
				IReadOnlyDictionary<string, LdapUserLookupResult> roleRuleDirectory = UserLdapRoleRuleService.ReadDirectory(
					_userManager.Project,
					configuration,
					ldapImportController,
					progress);
				UserLdapImportResultInfo importResult = new UserLdapImportResultInfo();
				// Groups are imported before users so that the connect step can resolve parent
				// groups created in this same run by their PartialDN.
				ImportGroups(configuration, ldapImportController, progress, importResult);

				List<User> updatedUsers = new List<User>();
				LogCentral.Current.LogInfo("Starting to import users during LDAP import.");
				List<string> effectiveUserUniqueIdentifiersToImport = configuration.GetEffectiveUserUniqueIdentifiersToImport(ldapImportController, progress);
				LogCentral.Current.LogInfo($"About to import {effectiveUserUniqueIdentifiersToImport.Count} users during LDAP import.");
				int i = 0;
				foreach (string dn in effectiveUserUniqueIdentifiersToImport)
				{
					i++;
					LogCentral.Current.LogInfo($"Importing user {i} of {effectiveUserUniqueIdentifiersToImport.Count} during LDAP import.");
					CancelHelper.CheckThrowCancel(progress);
					LdapUserInfo userInfo = ldapImportController.GetUserInfoByDN(dn);
					if (userInfo != null)
					{
						User user;

						// The lookup returns User.NullElement rather than null on a miss, so the
						// check compares against that value. An empty PartialDN also yields
						// NullElement and therefore creates a new user.
						if (Equals(getUserByImportSourceUniqueIdentifier(userInfo.PartialDN), User.NullElement))
						{
							user = _userManager.CreateNewUser();
							user.IsActive = configuration.DefaultForNewUserIsActive;
							user.AllowImplicitWindowsUserLogin = configuration.DefaultForNewUserAllowImplicitWindowsUserLogin;
							user.ImportSourceUniqueIdentifier = userInfo.PartialDN;
							user.ImportConfigurationID = configuration.UniqueID;
							// Example: with an empty ImportToUserUICategoryName and a
							// configuration named "Corp", the new user's category becomes "Corp".
							user.UICategoryName = string.IsNullOrEmpty(configuration.ImportToUserUICategoryName)
								? configuration.Name
								: configuration.ImportToUserUICategoryName;
							importResult.NewImportedUserCount++;
						}
						else
						{
							user = getUserByImportSourceUniqueIdentifier(userInfo.PartialDN);
							importResult.UpdatedUserCount++;
						}

						// These fields are overwritten on every run for both new and existing
						// users. IsActive is set only for new users, so an existing deactivated
						// user stays deactivated.
						user.SamName = userInfo.Name;
						user.IsLdapUser = true;
						user.EMail = userInfo.EMail;
						user.Name = userInfo.DisplayNameIntelligent;
						BeforeWrite?.Invoke();
						user.Store(null);
						updatedUsers.Add(user);
					}
				}
				LogCentral.Current.LogInfo("finished to import users during LDAP import.");

				if (configuration.DeactivateNotFoundUsers == true)
				{
					LogCentral.Current.LogInfo("Starting to deactivate non-found users during LDAP import.");
					// With the flag set, the list holds every user stored in this run, whether new
					// or updated; otherwise it holds all users, which are then filtered by
					// configuration below.
					List<User> allUsersToBeConnectedOrDisconnected = configuration.ConnectAndDisconnectOnlyNewlyImportedUsers
						? updatedUsers
						: _userManager.GetAllUsers();

					LogCentral.Current.LogInfo($"About to deactive {allUsersToBeConnectedOrDisconnected?.Count ?? 0} non-found users during LDAP import.");
					if (allUsersToBeConnectedOrDisconnected != null)
					{
						int c = 0;
						foreach(User user in allUsersToBeConnectedOrDisconnected)
						{
							c++;
							LogCentral.Current.LogInfo($"Deactivating non-found user {c} of {allUsersToBeConnectedOrDisconnected.Count} during LDAP import.");
							CancelHelper.CheckThrowCancel(progress);
							// Only active LDAP users owned by this configuration whose stored DN
							// no longer resolves in the directory are deactivated. Each candidate
							// costs one directory lookup, and users from other configurations are
							// never touched.
							if (user != null && user.IsLdapUser == true && user.IsActive == true
							    && user.ImportConfigurationID == configuration.UniqueID &&
							    ldapImportController.GetUserInfoByDN(user.ImportSourceUniqueIdentifier) == null)
							{
								LogCentral.Current.LogInfo($"User '{user}' not (anymore) found in AD. Deactivating user.");
								user.IsActive = false;
								BeforeWrite?.Invoke();
								user.Store(null);
								importResult.DeactivateNotFoundUserCount++;
							}
						}
					}

					LogCentral.Current.LogInfo("Finished to deactivate non-found users during LDAP import.");
				}

				if (configuration.DisconnectUsersFromNonMemberGroups == true)
				{
					LogCentral.Current.LogInfo("Starting to disconnect users from non-member groups during LDAP import.");
					List<User> allUsersToBeConnectedOrDisconnected = configuration.ConnectAndDisconnectOnlyNewlyImportedUsers
						? updatedUsers
						: _userManager.GetAllUsers();

					LogCentral.Current.LogInfo($"About to disconnect {allUsersToBeConnectedOrDisconnected?.Count ?? 0} users from non-member groups during LDAP import.");
					if (allUsersToBeConnectedOrDisconnected != null)
					{
						int c = 0;
						foreach (User user in allUsersToBeConnectedOrDisconnected)
						{
							c++;
							LogCentral.Current.LogInfo($"Disconnecting user {c} of {allUsersToBeConnectedOrDisconnected.Count} from non-member group during LDAP import.");
							CancelHelper.CheckThrowCancel(progress);
							if (user.IsLdapUser == true && user.ImportConfigurationID == configuration.UniqueID)
							{
								LdapUserInfo ldapUserInfo = ldapImportController.GetUserInfoByDN(user.ImportSourceUniqueIdentifier);
								if (ldapUserInfo != null)
								{
									// Only LDAP-linked groups are checked, so manually managed
									// group memberships are never removed here.
									foreach (UserGroup currentUserGroup in _userManager.GetAllGroupsForUser(user))
										if (currentUserGroup.IsLdapGroup == true)
										{
											LdapGroupInfo ldapGroupInfo = ldapImportController.GetGroupInfoByDN(currentUserGroup.ImportSourceUniqueIdentifier);
											// If the group no longer resolves in the directory,
											// ldapGroupInfo is null, the membership test returns
											// false, and the user is removed from that local
											// group.
											if (IsADUserMemberOfADGroup(ldapUserInfo, ldapGroupInfo, progress) == false &&
											    UserManager.IsUserMemberOfGroup(user, currentUserGroup) == true)
											{
												LogCentral.Current.LogInfo($"User '{user}' is no (more) member of group '{currentUserGroup}'. Removing from group.");
												BeforeWrite?.Invoke();
												UserManager.RemoveUserFromGroup(user, currentUserGroup);
												importResult.DisconnectUsersFromNonMemberGroupsCount++;
											}
										}
								}
							}
						}
					}

					LogCentral.Current.LogInfo("Finished to disconnect users from non-member groups during LDAP import.");
				}

				if (configuration.ConnectUsersWithGroups == true)
				{
					LogCentral.Current.LogInfo("Starting to connect users with groups during LDAP import.");
					List<User> allUsersToBeConnectedOrDisconnected = configuration.ConnectAndDisconnectOnlyNewlyImportedUsers
						? updatedUsers
						: _userManager.GetAllUsers();

					LogCentral.Current.LogInfo($"About to connect {allUsersToBeConnectedOrDisconnected?.Count ?? 0} users with groups during LDAP import.");
					if (allUsersToBeConnectedOrDisconnected != null)
					{
						int c = 0;
						foreach (User user in allUsersToBeConnectedOrDisconnected)
						{
							c++;
							LogCentral.Current.LogInfo($"Connecting user {c} of {allUsersToBeConnectedOrDisconnected.Count} with groups during LDAP import.");
							CancelHelper.CheckThrowCancel(progress);
							if (user.IsLdapUser == true && user.ImportConfigurationID == configuration.UniqueID)
							{
								LdapUserInfo adUserInfo = ldapImportController.GetUserInfoByDN(user.ImportSourceUniqueIdentifier);
								// A user missing from the directory yields null here, so nothing
								// is added for that user.
								LdapGroupInfo[] adUserParentGroups = adUserInfo?.GetParentGroups(progress);
								if (adUserParentGroups != null)
									foreach (LdapGroupInfo parentGroup in adUserParentGroups)
									{
										// Parent groups that have no imported local group resolve
										// to null and are skipped. This step only adds memberships
										// and never removes them.
										UserGroup connectedUserGroup = getUserGroupByImportSourceUniqueIdentifier(parentGroup.PartialDN);
										if (connectedUserGroup != null && UserManager.IsUserMemberOfGroup(user, connectedUserGroup) == false)
										{
											LogCentral.Current.LogInfo($"Adding user '{user}' to group '{connectedUserGroup}'.");
											BeforeWrite?.Invoke();
											UserManager.AddUserToGroup(user, connectedUserGroup);
											importResult.ConnectUsersWithGroupCount++;
										}
									}
							}
						}
					}

					LogCentral.Current.LogInfo("Finished to connect users with groups during LDAP import.");
				}

				// The last cancellation point: cancelling here stops before Reconcile runs, after
				// the user and group writes above have already been stored.
				BeforeWrite?.Invoke();
				CancelHelper.CheckThrowCancel(progress);
				UserLdapRoleRuleService.Reconcile(
					_userManager.Project,
					configuration,
					roleRuleDirectory,
					beforeRoleRulesJson,
					beforeDirectoryRevision);
				LogCentral.Current.LogInfo("Successfully finished to import from LDAP.");
				return importResult;
			}
			catch (Exception ex)
			{
				LogCentral.Current.LogError("Error during import from LDAP.", ex);
				throw;
			}
		}

		private void ImportGroups(
			UserLdapImportConfiguration configuration,
			LdapImportController ldapImportController,
			Cancelable progress,
			UserLdapImportResultInfo result)
		{
			LogCentral.Current.LogInfo("Starting to import groups during LDAP import.");
			// New groups start active, take the configured role, and get a category that falls
			// back to the configuration name. Existing groups get only their name and description
			// refreshed, so their role, active state and category stay as they are.
			List<string> effectiveGroupUniqueIdentifiersToImport = configuration.GetEffectiveGroupUniqueIdentifiersToImport(ldapImportController, progress);
			LogCentral.Current.LogInfo($"About to import {effectiveGroupUniqueIdentifiersToImport.Count} groups during LDAP import.");
			int i = 0;
			foreach (string dn in effectiveGroupUniqueIdentifiersToImport)
			{
				i++;
				LogCentral.Current.LogInfo($"Importing group {i} of {effectiveGroupUniqueIdentifiersToImport.Count} during LDAP import.");
				CancelHelper.CheckThrowCancel(progress);
				LdapGroupInfo groupInfo = ldapImportController.GetGroupInfoByDN(dn);
				if (groupInfo != null)
				{
					UserGroup userGroup;

					// Unlike the user lookup, the group lookup returns null on a miss, so a null
					// check is enough here.
					if (getUserGroupByImportSourceUniqueIdentifier(groupInfo.PartialDN) == null)
					{
						userGroup = _userManager.CreateNewUserGroup();
						userGroup.IsActive = true;
						userGroup.ImportSourceUniqueIdentifier = groupInfo.PartialDN;
						userGroup.ImportConfigurationID = configuration.UniqueID;
						userGroup.Role = configuration.ImportToGroupRole;
						userGroup.UICategoryName = string.IsNullOrEmpty(configuration.ImportToGroupUICategoryName)
							? configuration.Name
							: configuration.ImportToGroupUICategoryName;
						result.NewImportedGroupCount++;
					}
					else
					{
						userGroup = getUserGroupByImportSourceUniqueIdentifier(groupInfo.PartialDN);
						result.UpdatedGroupCount++;
					}

					userGroup.Name = groupInfo.Name;
					userGroup.Description = groupInfo.Description;
					BeforeWrite?.Invoke();
					userGroup.Store(null);
				}
			}
			LogCentral.Current.LogInfo("finished to import groups during LDAP import.");
		}

		/// <summary>
		/// Returns true when the user belongs to at least one group whose role is not <see cref="UserRole.None"/>.
		/// </summary>
		public bool IsUserMemberOfAnyNonRoleGroup(int userID, string logMessagePrefix)
		{
			LogCentral.Current.Info($"{logMessagePrefix} [IAUMOANRG] Entering '{nameof(UserLdapImportController.IsUserMemberOfAnyNonRoleGroup)}' for user ID '{userID}'.");
			User user = _userManager.GetUserByID(userID);
			if (user == null)
			{
				LogCentral.Current.Info($"{logMessagePrefix} [IAUMOANRG] User is null. Finished. Returning FALSE");
				return false;
			}
			// The label is used only in log lines and falls back from NameIntelli to EMail to the
			// numeric ID.
			string label = user.NameIntelli;
			if (string.IsNullOrWhiteSpace(label))
			{
				label = user.EMail;
			}
			if (string.IsNullOrWhiteSpace(label))
			{
				label = user.ID.ToString();
			}

			LogCentral.Current.Info($"{logMessagePrefix} [IAUMOANRG] User '{label}' is non-null.");
			UserGroupCollection groups = _userManager.GetAllGroupsForUser(user);
			LogCentral.Current.Info($"{logMessagePrefix} [IAUMOANRG] User '{label}' is member of {groups.Count} groups.");
			// The first group whose role is not None returns true. A user with no groups, or with
			// only None-role groups, falls through to false.
			foreach (UserGroup group in groups)
			{
				if (group.Role == UserRole.None)
				{
					LogCentral.Current.Info($"{logMessagePrefix} [IAUMOANRG] User '{label}' is member of '{group.Name}' but has a {nameof(UserRole.None)}-role of '{group.RoleName}'. Trying next group.");
				}
				else
				{
					LogCentral.Current.Info($"{logMessagePrefix} [IAUMOANRG] User '{label}' is member of '{group.Name}' and has a role of '{group.RoleName}'. Finished. Returning TRUE.");
					return true;
				}
			}

			LogCentral.Current.Info($"{logMessagePrefix} [IAUMOANRG] Found no group for user '{label}' with a non-{nameof(UserRole.None)} role. Returning FALSE.");
			return false;
		}

		/// <summary>
		/// Returns true when the AD user is a member of at least one active local <see cref="UserGroup"/> that is
		/// linked to an Active Directory group. Sets <paramref name="isOnlyMemberOfNonRoleGroups"/> to false when
		/// any such membership carries a role other than <see cref="UserRole.None"/>, to true otherwise, and to null
		/// when there were no linked groups to probe.
		/// </summary>
		public bool IsADUserMemberOfAnySybeNixManagementGroup(
			UserLdapImportConfiguration configuration,
			LdapUserInfo adUser,
			Cancelable cancelable,
			out bool? isOnlyMemberOfNonRoleGroups,
			string logMessagePrefix)
		{
			LogCentral.Current.Info(logMessagePrefix + $" [IAUMOAZTM] Entering '{nameof(IsADUserMemberOfAnySybeNixManagementGroup)}'.");
			// Candidates are all active LDAP-linked groups, whatever their ImportConfigurationID,
			// so groups imported by other configurations are probed too.
			List<UserGroup> candidateGroups = _userManager.GetAllUserGroups()
				.Where(g => g != null && g.IsLdapGroup && g.IsActive)
				.ToList();
			if (candidateGroups.Any())
			{
				LogCentral.Current.Info($"{logMessagePrefix} [IAUMOAZTM] Did find {candidateGroups.Count} groups to probe.");
				LdapImportController controller = new LdapImportController(configuration?.LdapConfiguration);
				bool sawMembership = false;
				bool anyNotNonGroup = false;
				int i = 0;
				foreach (UserGroup group in candidateGroups)
				{
					LogCentral.Current.Info($"{logMessagePrefix} [IAUMOAZTM] Probing group {++i} of {candidateGroups.Count}: '{group.Name}', role '{group.RoleName}'.");
					LdapGroupInfo adGroup = controller.GetGroupInfoByDN(group.ImportSourceUniqueIdentifier);
					// Local groups whose stored DN no longer resolves are skipped and counted as
					// neither a membership nor a role.
					if (adGroup == null)
					{
						LogCentral.Current.Info(logMessagePrefix + " [IAUMOAZTM] Found no corresponding AD group.");
						continue;
					}

					LogCentral.Current.Info(logMessagePrefix + " [IAUMOAZTM] Found corresponding AD group.");
					if (IsADUserMemberOfADGroup(adUser, adGroup, cancelable))
					{
						LogCentral.Current.Info($"{logMessagePrefix} [IAUMOAZTM] User '{adUser?.DisplayNameIntelligent}' IS member of AD group '{adGroup.Name}'.");
						if (group.Role == UserRole.None)
						{
							LogCentral.Current.Info($"{logMessagePrefix} [IAUMOAZTM] Group's '{group.Name}' role IS '{group.RoleName}', i.e. NONE, not settings '{nameof(anyNotNonGroup)}' to anything, keeping value of '{anyNotNonGroup}'.");
						}
						else
						{
							LogCentral.Current.Info($"{logMessagePrefix} [IAUMOAZTM] Group's '{group.Name}' role is '{group.RoleName}', i.e. NOT none, thereforce settings '{nameof(anyNotNonGroup)}' to '{anyNotNonGroup}'.");
							anyNotNonGroup = true;
						}
						sawMembership = true;
					}
					else
					{
						LogCentral.Current.Info($"{logMessagePrefix} [IAUMOAZTM] User '{adUser?.DisplayNameIntelligent}' is NOT a member of AD group '{adGroup.Name}'.");
					}
				}

				// Example: membership in one None-role group and one group with another role sets
				// anyNotNonGroup, so the out value is false and the method returns true. With
				// candidates present but no membership at all, the out value is true while the
				// method returns false.
				isOnlyMemberOfNonRoleGroups = anyNotNonGroup == false;
				LogCentral.Current.Info($"{logMessagePrefix} [IAUMOAZTM] Leaving '{nameof(IsADUserMemberOfAnySybeNixManagementGroup)}', setting '{nameof(isOnlyMemberOfNonRoleGroups)}' to '{isOnlyMemberOfNonRoleGroups}', returning '{sawMembership}'.");
				return sawMembership;
			}

			LogCentral.Current.Info(logMessagePrefix + " [IAUMOAZTM] Did find NO active local user groups for user '" + adUser?.DisplayNameIntelligent + "' that are linked to Active Directory groups to probe.");

			isOnlyMemberOfNonRoleGroups = null;
			LogCentral.Current.Info($"{logMessagePrefix} [IAUMOAZTM] Leaving '{nameof(IsADUserMemberOfAnySybeNixManagementGroup)}', setting '{nameof(isOnlyMemberOfNonRoleGroups)}' to NULL, returning 'false'.");
			return false;
		}

		internal static bool IsADUserMemberOfADGroup(
			LdapUserInfo adUser,
			LdapGroupInfo adGroup,
			Cancelable cancelable)
		{
			if (adUser == null || adGroup == null)
				return false;

			// Membership is decided by comparing parent-group names with ordinal, case-sensitive
			// string equality, not by DN. Two directory groups with the same name in different
			// containers therefore match each other.
			LdapGroupInfo[] adUserParentGroups = adUser.GetParentGroups(cancelable);
			if (adUserParentGroups == null)
			{
				return false;
			}

			foreach (LdapGroupInfo parentGroup in adUserParentGroups)
			{
				if (parentGroup.Name == adGroup.Name)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Invoked, when set, right before each Store call and each group membership change during
		/// an import; when null, nothing happens.
		/// </summary>
		internal Action BeforeWrite { get; set; }

		/// <summary>
		/// Set by the constructor and used once per ImportFromLdap call to build the controller for
		/// the configuration's LdapConfiguration.
		/// </summary>
		internal Func<LdapConfiguration, LdapImportController> DirectoryFactory { get; set; }

		/// <summary>
		/// Returns User.NullElement, not null, when the argument is null, has no PartialDN, or
		/// matches no stored user.
		/// </summary>
		public User GetUserBySource(LdapUserInfo i)
		{
			return getUserByImportSourceUniqueIdentifier(i?.PartialDN);
		}

		private User getUserByImportSourceUniqueIdentifier(string uniqueIdentifier)
		{
			// A parameterized query on ImportSourceUniqueIdentifier, cached under "Users"; an
			// empty identifier skips the query, and both outcomes map to NullElement.
			User import = string.IsNullOrEmpty(uniqueIdentifier)
				? null
				: _userManager.LoadObjectFromRow<User>(_userManager.Project.DataQuerier.ExecuteRow(
					@"SELECT *
						FROM [Users]
						WHERE [ImportSourceUniqueIdentifier]=@ID",
					_userManager.Project.DataQuerier.CreateParameterCollection(
						_userManager.Project.DataQuerier.CreateParameter("@ID", uniqueIdentifier)),
					new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("Users")));
			if (import == null)
				import = User.NullElement;
			return import;
		}

		public UserGroup GetUserGroupBySource(LdapGroupInfo i)
		{
			return getUserGroupByImportSourceUniqueIdentifier(i?.PartialDN);
		}

		private UserGroup getUserGroupByImportSourceUniqueIdentifier(string uniqueIdentifier)
		{
			// The same lookup against UserGroups, cached under "UserGroups", but a miss or an
			// empty identifier returns null here.
			return string.IsNullOrEmpty(uniqueIdentifier)
				? null
				: _userManager.LoadObjectFromRow<UserGroup>(_userManager.Project.DataQuerier.ExecuteRow(
					@"SELECT *
						FROM [UserGroups]
						WHERE [ImportSourceUniqueIdentifier]=@ID",
					_userManager.Project.DataQuerier.CreateParameterCollection(
						_userManager.Project.DataQuerier.CreateParameter("@ID", uniqueIdentifier)),
					new Ralvenor.VoyagerLibrary.Core.Data.Caching.DataCacheInformation("UserGroups")));
		}
	}
}
