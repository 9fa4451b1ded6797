/*
 * Imports directory groups and users into the local user store through one method, ImportFromLdap,
 * which runs fixed passes in order: groups, users, then three optional passes (deactivate,
 * disconnect, connect) over all local users. Local records are matched to directory entries by
 * their stored import source identifier, which holds the entry's partial DN, so repeated runs
 * update existing records rather than duplicate them. Every pass checks the cancelable between
 * items and increments one shared result object. Groups are stored before the connect pass, which
 * finds them by that identifier. Any exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using SybeNix.Runtime.Code.LdapServices;
using LdapGroupInfo = SybeNix.Runtime.Code.LdapServices.LdapGroupInfo;
using LdapUserInfo = SybeNix.Runtime.Code.LdapServices.LdapUserInfo;


namespace SybeNix.Runtime.Code.BusinessObjects.UserManagement.Import
{
	public class UserLdapImportController
	{
		readonly UserManager _userManager;

		public UserLdapImportController(UserManager userManager)
		{
			_userManager = userManager;
		}

		/// <summary>
		/// Each record is stored as soon as it is changed. An exception or cancel partway through
		/// therefore leaves earlier changes in place, while the counts gathered so far are lost
		/// because the exception propagates.
		/// </summary>
		public UserLdapImportResultInfo ImportFromLdap(UserLdapImportConfiguration configuration, Cancelable progress)
		{
			LogCentral.Current.LogInfo(@"Starting to import from LDAP.");

			try
			{
				LdapImportController ldapImportController = new LdapImportController(configuration.LdapConfiguration);
				UserLdapImportResultInfo ret = new UserLdapImportResultInfo();

				LogCentral.Current.LogInfo(@"Starting to import groups during LDAP import.");
				// The configuration produces the list of group DNs, using the controller for any
				// directory queries it needs.
				List<string> groupUniqueIdentifiersToImport = configuration.GetEffectiveGroupUniqueIdentifiersToImport(ldapImportController, progress);
				LogCentral.Current.LogInfo(@"About to import {0} groups during LDAP import.", groupUniqueIdentifiersToImport.Count);
				int groupCount = 0;
				foreach (string groupUniqueIdentifierToImport in groupUniqueIdentifiersToImport)
				{
					groupCount++;
					LogCentral.Current.LogInfo(@"Importing group {0} of {1} during LDAP import.", groupCount, groupUniqueIdentifiersToImport.Count);

					// The cancel check runs once per item, before the directory lookup, so a
					// cancel is noticed between items.
					ThreadPooling.CancelHelper.CheckThrowCancel(progress);

					LdapGroupInfo ldapGroupInfo = ldapImportController.GetGroupInfoByDN(groupUniqueIdentifierToImport);

					// A DN that resolves to no directory group is skipped and is not counted in
					// any total.
					if (ldapGroupInfo != null)
					{
						UserGroup userGroup;
						// For an existing group this lookup runs twice, here and again in the else
						// branch. Groups signal "not found" with null, while users use the
						// User.NullElement sentinel.
						if (getUserGroupByImportSourceUniqueIdentifier(ldapGroupInfo.PartialDN) == null)
						{
							userGroup = _userManager.CreateNewUserGroup();
							userGroup.IsActive = true;

							userGroup.ImportSourceUniqueIdentifier = ldapGroupInfo.PartialDN;
							userGroup.ImportConfigurationID = configuration.UniqueID;
							// An empty or null ImportToGroupUICategoryName falls back to the
							// configuration Name. For example, "" with Name "HR" gives the
							// category "HR".
							userGroup.UICategoryName = string.IsNullOrEmpty(configuration.ImportToGroupUICategoryName) ? configuration.Name : configuration.ImportToGroupUICategoryName;

							ret.NewImportedGroupCount++;
						}
						else
						{
							userGroup = getUserGroupByImportSourceUniqueIdentifier(ldapGroupInfo.PartialDN);
							ret.UpdatedGroupCount++;
						}

						// Name and Description are overwritten on both new and existing groups, so
						// local edits to them are replaced on every run. IsActive is set only when
						// a group is created.
						userGroup.Name = ldapGroupInfo.Name;
						userGroup.Description = ldapGroupInfo.Description;

						userGroup.Store();
					}
				}
				LogCentral.Current.LogInfo(@"finished to import groups during LDAP import.");

				LogCentral.Current.LogInfo(@"Starting to import users during LDAP import.");
				List<string> userUniqueIdentifiersToImport = configuration.GetEffectiveUserUniqueIdentifiersToImport(ldapImportController, progress);
				LogCentral.Current.LogInfo(@"About to import {0} users during LDAP import.", userUniqueIdentifiersToImport.Count);
				int userCount = 0;
				foreach (string userUniqueIdentifierToImport in userUniqueIdentifiersToImport)
				{
					userCount++;
					LogCentral.Current.LogInfo(@"Importing user {0} of {1} during LDAP import.", userCount, userUniqueIdentifiersToImport.Count);

					ThreadPooling.CancelHelper.CheckThrowCancel(progress);

					LdapUserInfo ldapUserInfo = ldapImportController.GetUserInfoByDN(userUniqueIdentifierToImport);

					if (ldapUserInfo != null)
					{
						User user;
						// getUserByImportSourceUniqueIdentifier substitutes User.NullElement for a
						// missing row, so this test compares against that sentinel rather than
						// against null.
						if (getUserByImportSourceUniqueIdentifier(ldapUserInfo.PartialDN) == User.NullElement)
						{
							user = _userManager.CreateNewUser();
							// These defaults apply only to new users. Existing users keep their
							// IsActive and login flag, so a user deactivated by an earlier run is
							// not reactivated here.
							user.IsActive = configuration.DefaultForNewUserIsActive;
							user.AllowImplicitWindowsUserLogin = configuration.DefaultForNewUserAllowImplicitWindowsUserLogin;

							user.ImportSourceUniqueIdentifier = ldapUserInfo.PartialDN;
							user.ImportConfigurationID = configuration.UniqueID;
							user.UICategoryName = string.IsNullOrEmpty(configuration.ImportToUserUICategoryName) ? configuration.Name : configuration.ImportToUserUICategoryName;

							ret.NewImportedUserCount++;
						}
						else
						{
							user = getUserByImportSourceUniqueIdentifier(ldapUserInfo.PartialDN);
							ret.UpdatedUserCount++;
						}

						// These fields are rewritten on every run. IsLdapUser is what the later
						// passes filter on, so it must stay set.
						user.SamName = ldapUserInfo.Name;
						user.IsLdapUser = true;
						user.EMail = ldapUserInfo.EMail;

						user.Name = ldapUserInfo.DisplayNameIntelligent;

						user.Store();
					}
				}
				LogCentral.Current.LogInfo(@"finished to import users during LDAP import.");

				// All local users are loaded, not only imported ones. The logged count is that
				// total, not the number that end up deactivated.
				if (configuration.DeactivateNotFoundUsers)
				{
					LogCentral.Current.LogInfo(@"Starting to deactivate non-found users during LDAP import.");

					UserCollection users = _userManager.GetAllUsers();

					LogCentral.Current.LogInfo(@"About to deactive {0} non-found users during LDAP import.", users == null ? 0 : users.Count);

					if (users != null)
					{
						int deactivateCount = 0;
						foreach (User user in users)
						{
							deactivateCount++;
							LogCentral.Current.LogInfo(@"Deactivating non-found user {0} of {1} during LDAP import.", deactivateCount, users.Count);

							ThreadPooling.CancelHelper.CheckThrowCancel(progress);

							// Only active directory users created by this configuration are
							// checked. Users imported by another configuration are never touched.
							if (user.IsLdapUser && user.IsActive && user.ImportConfigurationID == configuration.UniqueID)
							{
								// A null result is read as "gone from the directory". The
								// directory is queried again for every candidate.
								LdapUserInfo ldapUserInfo = ldapImportController.GetUserInfoByDN(user.ImportSourceUniqueIdentifier);

								if (ldapUserInfo == null)
								{
									LogCentral.Current.LogInfo(@"User '{0}' not (anymore) found in AD. Deactivating user.", user);
									user.IsActive = false;
									user.Store();

									ret.DeactivateNotFoundUserCount++;
								}
							}
						}
					}

					LogCentral.Current.LogInfo(@"Finished to deactivate non-found users during LDAP import.");
				}

				if (configuration.DisconnectUsersFromNonMemberGroups)
				{
					LogCentral.Current.LogInfo(@"Starting to disconnect users from non-member groups during LDAP import.");

					UserCollection users = _userManager.GetAllUsers();

					LogCentral.Current.LogInfo(@"About to disconnect {0} users from non-member groups during LDAP import.", users == null ? 0 : users.Count);

					if (users != null)
					{
						int disconnectCount = 0;
						foreach (User user in users)
						{
							disconnectCount++;
							LogCentral.Current.LogInfo(@"Disconnecting user {0} of {1} from non-member group during LDAP import.", disconnectCount, users.Count);

							ThreadPooling.CancelHelper.CheckThrowCancel(progress);

							if (user.IsLdapUser && user.ImportConfigurationID == configuration.UniqueID)
							{
								LdapUserInfo ldapUserInfo = ldapImportController.GetUserInfoByDN(user.ImportSourceUniqueIdentifier);

								if (ldapUserInfo != null)
								{
									// Only groups flagged IsLdapGroup are examined, so membership
									// in locally created groups is kept.
									UserGroupCollection groups = user.Groups;
                                    foreach (UserGroup group in groups)
									{
                                        if (group.IsLdapGroup)
										{
                                            LdapGroupInfo adGroup = ldapImportController.GetGroupInfoByDN(group.ImportSourceUniqueIdentifier);

											// Membership is decided by comparing group names. If
											// the group's DN no longer resolves, adGroup is null,
											// IsADUserMemberOfADGroup returns false, and the user
											// is removed from that group.
											if (!IsADUserMemberOfADGroup(ldapUserInfo, adGroup, progress)
											    && UserManager.IsUserMemberOfGroup(user, group))
											{
												LogCentral.Current.LogInfo(@"User '{0}' is no (more) member of group '{1}'. Removing from group.", user, group);
												UserManager.RemoveUserFromGroup(user, group);

												ret.DisconnectUsersFromNonMemberGroupsCount++;
											}
										}
									}
								}
							}
						}
					}

					LogCentral.Current.LogInfo(@"Finished to disconnect users from non-member groups during LDAP import.");
				}

				if (configuration.ConnectUsersWithGroups)
				{
					LogCentral.Current.LogInfo(@"Starting to connect users with groups during LDAP import.");

					UserCollection users = _userManager.GetAllUsers();

					LogCentral.Current.LogInfo(@"About to connect {0} users with groups during LDAP import.", users == null ? 0 : users.Count);

					if (users != null)
					{
						int connectCount = 0;
						foreach (User user in users)
						{
							connectCount++;
							LogCentral.Current.LogInfo(@"Connecting user {0} of {1} with groups during LDAP import.", connectCount, users.Count);

							ThreadPooling.CancelHelper.CheckThrowCancel(progress);

							// Matches the disconnect pass: inactive users are included, and only
							// the user's own configuration counts.
							if (user.IsLdapUser && user.ImportConfigurationID == configuration.UniqueID)
							{
								LdapUserInfo ldapUserInfo = ldapImportController.GetUserInfoByDN(user.ImportSourceUniqueIdentifier);

								if (ldapUserInfo != null)
								{
									// Parent groups are fetched again for each user. A null array
									// means nothing is added.
									LdapGroupInfo[] groups = ldapUserInfo.GetParentGroups(progress);

									if (groups != null)
									{
										foreach (LdapGroupInfo group in groups)
										{
											// Directory groups never imported locally give null
											// and are skipped. The membership test prevents adding
											// a user twice and keeps the count to real additions.
											UserGroup userGroup = getUserGroupByImportSourceUniqueIdentifier(group.PartialDN);

											if (userGroup != null && !UserManager.IsUserMemberOfGroup(user, userGroup))
											{
												LogCentral.Current.LogInfo(@"Adding user '{0}' to group '{1}'.", user, userGroup);
												UserManager.AddUserToGroup(user, userGroup);

												ret.ConnectUsersWithGroupCount++;
											}
										}
									}
								}
							}
						}
					}

					LogCentral.Current.LogInfo(@"Finished to connect users with groups during LDAP import.");
				}

				LogCentral.Current.LogInfo(@"Successfully finished to import from LDAP.");

				return ret;
			}
			catch (Exception ex)
			{
				LogCentral.Current.LogError(@"Error during import from LDAP.", ex);
				throw;
			}
		}

		/// <summary>
		/// Returns false if either argument is null or the user has no parent groups. Otherwise it
		/// matches by Name, not DN. For example, parent groups "Sales" and "Staff" checked against
		/// a group named "Staff" return true at the second entry.
		/// </summary>
		internal static bool IsADUserMemberOfADGroup(LdapUserInfo adUser, LdapGroupInfo adGroup, Cancelable cancelable)
		{
			if (adUser == null
				|| adGroup == null)
				return false;

			LdapGroupInfo[] adGroups = adUser.GetParentGroups(cancelable);

			if (adGroups == null)
				return false;

			foreach (LdapGroupInfo currentAdGroup in adGroups)
			{
				if (currentAdGroup.Name == adGroup.Name)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Runs a parameterised query on Users keyed by the import identifier, passing cache
		/// information for the "Users" table. When no object is loaded it returns User.NullElement
		/// instead of null.
		/// </summary>
		User getUserByImportSourceUniqueIdentifier(string uniqueIdentifier)
		{
			User ret = _userManager.LoadObjectFromRow<User>(
				_userManager.Project.DataQuerier.ExecuteRow(@"SELECT *
						FROM [Users]
						WHERE [ImportSourceUniqueIdentifier]=@ID",
				                                            _userManager.Project.DataQuerier.CreateParameterCollection(_userManager.Project.DataQuerier.CreateParameter(@"@ID", uniqueIdentifier)), new DataCacheInformation("Users")));

			return ret ?? User.NullElement;
		}

		/// <summary>
		/// Same query against UserGroups but without a sentinel, so callers test the result against
		/// null.
		/// </summary>
		UserGroup getUserGroupByImportSourceUniqueIdentifier(string uniqueIdentifier)
		{
			return _userManager.LoadObjectFromRow<UserGroup>(
				_userManager.Project.DataQuerier.ExecuteRow(@"SELECT *
						FROM [UserGroups]
						WHERE [ImportSourceUniqueIdentifier]=@ID",
				                                            _userManager.Project.DataQuerier.CreateParameterCollection(_userManager.Project.DataQuerier.CreateParameter(@"@ID", uniqueIdentifier)), new DataCacheInformation("UserGroups")));
		}
	}
}
