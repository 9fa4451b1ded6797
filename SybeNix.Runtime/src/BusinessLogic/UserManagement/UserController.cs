/*
 * Decides whether a user may log in to a project and stamps the last-login time when they may. It
 * also sends invitation e-mails to tester users, validates user names, and lists the name forms of
 * the current OS account for an implicit login check. The login check is an ordered cascade: an
 * optional any-password shortcut, then rejection of empty, inactive or company-provisioned users,
 * then ad-hoc LDAP import for unknown users, then LDAP or local password verification. Every
 * success calls RecordSuccessfulLogin when recordLastLogin is set, and every failure returns a
 * resource message in additionalHint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeNix.Runtime.Code.BusinessLogic.Base;
using SybeNix.Runtime.Code.BusinessLogic.EMails;
using SybeNix.Runtime.Code.BusinessLogic.Projects;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestContainers;
using SybeNix.Runtime.Code.BusinessLogic.TestPlansAndRuns.TestPlans;
using SybeNix.Runtime.Code.BusinessLogic.WebAccess;
using SybeNix.Runtime.Code.LdapServices;
using SybeNix.Runtime.Code.BusinessLogic.UserManagement.Import;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Core.Logging;
using SybeNix.RuntimeBase.Code.Collections;
using Ralvenor.VoyagerLibrary.Core.Common.IO;
using Ralvenor.VoyagerLibrary.Core.Data.Caching;

namespace SybeNix.Runtime.Code.BusinessLogic.UserManagement
{
    /// <summary>
    /// The login helpers are static and take the project explicitly. Only the invitation sending
    /// needs an instance, because it uses the base class's Project.
    /// </summary>
    public sealed class UserController : BusinessLogicControllerBase
    {
        /// <summary>
        /// Same check as the full overload, with recordLastLogin fixed to true, so a successful
        /// login is always stored.
        /// </summary>
        public static bool CanUserLogin(Project project, ref User user, string userName, string password, bool allowAnyPassword, out string additionalHint)
        {
            return CanUserLogin(project, ref user, userName, password, allowAnyPassword, out additionalHint, true);
        }

        /// <summary>
        /// The ref user is both an input and an output. On success it holds the user record that
        /// logged in, which may be freshly looked up or imported. On some failure paths it is also
        /// replaced, for example by the any-password lookup.
        /// </summary>
        public static bool CanUserLogin(Project project, ref User user, string userName, string password, bool allowAnyPassword, out string additionalHint, bool recordLastLogin)
        {
            // The shortcut skips the password entirely, but only for an active user who is not
            // company-provisioned. Otherwise user has already been overwritten by the lookup and
            // the normal checks below judge that record, so an inactive match fails as inactive.
            if (allowAnyPassword)
            {
                user = project.UserManager.GetUserBySamName(userName.Trim(), DataCacheUsage.DefaultCacheUsage);
                if (user is { IsNull: false, IsActive: true } && !ProjectScimOffboarding.IsCompanyProvisioned(project, user.UniqueID))
                {
                    if (recordLastLogin)
                    {
                        RecordSuccessfulLogin(project, user);
                    }
                    additionalHint = string.Empty;
                    return true;
                }
            }

            // A real (non-null-object) user without a positive ID is refused before any password
            // is checked.
            if (user is { IsNull: false, ID : <= 0 })
            {
                LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is empty.");
                additionalHint = SybeNix.Runtime.Properties.Resources.UserIsEmpty;
                return false;
            }

            if (user is {IsNull: false, IsActive: false})
            {
                LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is inactive.");
                additionalHint = SybeNix.Runtime.Properties.Resources.UserIsInactive;
                return false;
            }

            // Company-provisioned users get the generic wrong-credentials hint rather than a
            // specific reason, and this branch writes no log line.
            if (user is { IsNull: false } && ProjectScimOffboarding.IsCompanyProvisioned(project, user.UniqueID))
            {
                additionalHint = SybeNix.Runtime.Properties.Resources.WrongUserOrPassword;
                return false;
            }

            // Unknown users can only get in by ad-hoc LDAP import. Only import configurations with
            // ADAllowUnknownUsersToLogin set take part.
            if (user == null || user.IsNull)
            {
                LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is empty or null, trying ad-hoc import.");
                var adhocEnabledConfigurations = project.Settings.LdapImportConfigurations
                    .Where(c => c.ADAllowUnknownUsersToLogin).ToList();
                if (adhocEnabledConfigurations.None())
                {
                    LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' Found no ad-hoc enabled import configurations.");
                    // IMPORTANT: Must not convey that ordinary users exist, thus, do not convey "user not found".
                    additionalHint = SybeNix.Runtime.Properties.Resources.WrongUserOrPassword;
                    return false;
                }
                LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' Found ad-hoc enabled import configurations. Trying now.");
                // Configurations are tried in list order, and those whose LDAP login fails are
                // skipped. The first one that accepts the credentials decides the outcome,
                // including a membership failure, which returns at once without trying the rest.
                foreach (var config in adhocEnabledConfigurations)
                {
                    var ladpAuthenticationController = new LdapAuthenticationController(config.LdapConfiguration);
                    LdapUserInfo userInfo;
                    if (ladpAuthenticationController.CanUserLogIn(userName, password, out userInfo))
                    {
                        LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User can log in to ad-hoc enabled import configuration. Trying to import now.");
                        var importController = new UserLdapImportController(project.UserManager);
                        bool? isBestRoleNone;
                        // Group membership is checked before importing, so a user outside every
                        // management group is never imported. isBestRoleNone is filled here and
                        // read after the import.
                        if (!importController.IsADUserMemberOfAnySybeNixManagementGroup(config, userInfo, null, out isBestRoleNone, "[UserController.CanUserLogIn]"))
                        {
                            LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is no member of an imported Active Directory group. Failure.");
                            additionalHint = SybeNix.Runtime.Properties.Resources.UserNotMemberOfImportedGroup;
                            return false;
                        }
                        // The cloned configuration limits the import to this one user. The
                        // Cancelable always answers CancelMode.NONE, so the import is never
                        // cancelled.
                        var overrideConfig = config.CloneForImportingOneUserOnly(userInfo);
                        var importResult = importController.ImportFromLdap(overrideConfig, new Cancelable(_ => CancelMode.NONE));
                        LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is member of an imported Active Directory group. Success.");
                        LogCentral.Current.Info("Ad-hoc user import result:");
                        LogCentral.Current.Info(JsonConvert.SerializeObject(importResult, Formatting.Indented));
                        // When the best matching AD group has role None, the freshly stored group
                        // assignments are checked again. Login succeeds only if some active group
                        // has a role other than None. The import has already run at this point, so
                        // on failure the user stays stored.
                        if (isBestRoleNone == true)
                        {
                            LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is no member of an imported Active Directory group with a sufficient role.");
                            user = project.UserManager.GetUserBySamName(userName, DataCacheUsage.DefaultCacheUsage);
                            if (project.UserManager.GetAllGroupsForUser(user.ID).Any(g => g.IsActive &&  g.Role != UserRole.None))
                            {
                                LogCentral.Current.Info("[UserController.CanUserLogIn] Yes, user '" + userName + "' IS member of a non-None role user group. Success.");
                            }
                            else
                            {
                                LogCentral.Current.Info("[UserController.CanUserLogIn] NO, user '" + userName + "' IS only member of None role user groups. Failure.");
                                additionalHint = SybeNix.Runtime.Properties.Resources.UserNotMemberOfImportedGroupWithRoles;
                                return false;
                            }
                        }
                        // The user is fetched again so that the ref parameter returns the imported
                        // record, not the null or null-object value passed in.
                        user = project.UserManager.GetUserBySamName(userName.Trim(), DataCacheUsage.DefaultCacheUsage);
                        if (recordLastLogin)
                        {
                            RecordSuccessfulLogin(project, user);
                        }
                        additionalHint = string.Empty;
                        return true;
                    }
                }
                LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' No match in any ad-hoc enabled import configurations.");
                // IMPORTANT: Must not convey that ordinary users exist, thus, do not convey "user not found".
                additionalHint = SybeNix.Runtime.Properties.Resources.WrongUserOrPassword;
                return false;
            }
            LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is not null/empty. Trying normally.");

            // LDAP users authenticate only against the import configuration recorded on the user,
            // and they use the stored SamName rather than the typed userName.
            if (user.IsLdapUser)
            {
                LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is LDAP user.");
                var config = project.Settings.LdapImportConfigurations.GetByUniqueID(user.ImportConfigurationID);
                if (config == null)
                {
                    LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' LDAP user's import configuration not found. Failure.");
                    // The hint names the missing configuration ID and the project folder, so the
                    // administrator can locate it.
                    additionalHint = string.Format(SybeNix.Runtime.Properties.Resources.LdapConfigNotFound, user.ImportConfigurationID, user.Project.BaseFolderPathFlat);
                    return false;
                }
                LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' LDAP user's import configuration found. Trying.");
                var ladpAuthenticationController = new LdapAuthenticationController(config.LdapConfiguration);
                LdapUserInfo userInfo;
                if (ladpAuthenticationController.CanUserLogIn(user.SamName, password, out userInfo))
                {
                    LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' LDAP user password is correct. Success.");
                    var importController = new UserLdapImportController(project.UserManager);
                    // A correct LDAP password is not enough. The group check must also pass,
                    // otherwise the hint is UserNotMemberOfGroupWithRoles.
                    if (!importController.IsUserMemberOfAnyNonRoleGroup(user.ID, "[UserController.CanUserLogIn]"))
                    {
                        LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is no member of an imported Active Directory group with a sufficient role. Failure.");
                        additionalHint = SybeNix.Runtime.Properties.Resources.UserNotMemberOfGroupWithRoles;
                        return false;
                    }
                    if (recordLastLogin)
                    {
                        RecordSuccessfulLogin(project, user);
                    }
                    additionalHint = string.Empty;
                    return true;
                }
                else
                {
                    LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' LDAP user password is wrong. Failure.");
                    additionalHint = SybeNix.Runtime.Properties.Resources.WrongUserOrPassword;
                    return false;
                }
            }

            LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is no LDAP user.");
            // Local users are verified against the locally stored password and then pass the same
            // group check as LDAP users.
            if (user.VerifyLocalPassword(password))
            {
                LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' Non-LDAP user password is correct.");
                var importController = new UserLdapImportController(project.UserManager);
                if (!importController.IsUserMemberOfAnyNonRoleGroup(user.ID, "[UserController.CanUserLogIn]"))
                {
                    LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' User is no member of a group with a sufficient role. Failure.");
                    additionalHint = SybeNix.Runtime.Properties.Resources.UserNotMemberOfGroupWithRoles;
                    return false;
                }
                if (recordLastLogin)
                {
                    // CompleteLocalPasswordLogin runs only when the login is being recorded. If it
                    // returns false, a verified password still ends in the wrong-credentials
                    // failure and LastLogin is not stored.
                    if (!user.CompleteLocalPasswordLogin(password, false))
                    {
                        additionalHint = SybeNix.Runtime.Properties.Resources.WrongUserOrPassword;
                        return false;
                    }
                    RecordSuccessfulLogin(project, user);
                }
                additionalHint = string.Empty;
                return true;
            }
            
            LogCentral.Current.Info("[UserController.CanUserLogIn] User '" + userName + "' Non-LDAP user password is wrong. Failure.");
            additionalHint = SybeNix.Runtime.Properties.Resources.WrongUserOrPassword;
            return false;
        }

        /// <summary>
        /// Shorthand for an already loaded user. user is dereferenced for its SamName, so it must
        /// not be null. The password is always checked, the login is recorded, and the hint is only
        /// logged, not returned.
        /// </summary>
        public static bool CanUserLogin(Project project, ref User user, string password)
        {
            var info = String.Empty;
            var ret = CanUserLogin(project, ref user, user.SamName, password, false, out info);
            LogCentral.Current.LogInfo($"Result from login check for user '{user}': {info}");
            return ret;
        }

        /// <summary>
        /// Stamps local time (DateTime.Now, not UTC) on the object and then persists only the
        /// last-login value through the project's user manager.
        /// </summary>
        public static void RecordSuccessfulLogin(Project project, User user)
        {
            user.LastLogin = DateTime.Now;
            project.UserManager.StoreLastLogin(user);
        }
        
        public UserController(Project project) : base(project)
        { }

        /// <summary>
        /// Read from resources on each access, so it follows the current UI culture of the resource
        /// lookup.
        /// </summary>
        public static string DefaultUICategoryName
        {
            get
            {
                return SybeNix.Runtime.Properties.Resources.SR_User_DefaultUICategoryName_Standard;
            }
        }

        /// <summary>
        /// A new array is returned on every call. It holds separators, wildcards, quotes, angle
        /// brackets and whitespace, including tab, CR and LF.
        /// </summary>
        private static IEnumerable<char> invalidUserNameCharacters
        {
            get
            {
                return new char[] {
                    '[',
                    ']',
                    ':',
                    ';',
                    '|',
                    '=',
                    '+',
                    '?',
                    '<',
                    '>',
                    '*',
                    '\"',
                    '/',
                    ',',
                    ' ',
                    '\t',
                    '\r',
                    '\n' };
            }
        }

        /// <summary>
        /// Send an invitation email to third parties user
        /// </summary>
        /// <param name="information"></param>
        public void SendInvitationEMailMessages(InvitationEMailSendingInformation information)
        {
            // Each receiver is handled on its own: a tester user is found or created, permissions
            // on the given test plans and test containers are ensured, and then an e-mail with
            // that user's placeholders filled in is sent to that address alone. A failure midway
            // leaves earlier receivers already processed.
            foreach (string receiver in information.ReceiverEMailAddresses)
            {
                //Access the project
                var wab = new WebAccessController(this.Project);

                //Create the user
                User user = wab.CheckCreateTesterUser(receiver);
                //Set the permission on the Testplan and Testcasegroup to which the user has access
                new TestPlanController(this.Project).EnsureTesterUserPermissionsSet(user, information.AccessToTestPlanIDs);
                // Permissions are set before the mail goes out, so the login link in the message
                // works as soon as the receiver uses it.
                new TestContainerController(this.Project).EnsureTesterUserPermissionsSet(user, information.AccessToTestContainerIDs);

                //Send the email
                IEMailSendingProvider provider = base.Project.Context.EMailSendingProvider;

                // Subject and body are filled separately with the same user, so both may use any
                // placeholder.
                var info = new EMailInformation();
                info.MessageSubject = this.replacePlaceHolders(information.MessageSubject, user, wab);
                info.MessageBody = this.replacePlaceHolders(information.MessageBody, user, wab);
                // The receiver list is limited to this single address, so no receiver sees the
                // other receivers.
                info.ReceiverEMailAddresses = new string[] { receiver };

                provider.SendEMail(info);
            }
        }

        /// <summary>
        /// Null or empty text is returned unchanged. Placeholders are matched by exact,
        /// case-sensitive text, so "{projectname}" is left as is. For example, "Log in at
        /// {LoginUrl}" becomes that user's login URL from the WebAccessController.
        /// </summary>
        private string replacePlaceHolders(string text, User user, WebAccessController wab)
        {
            if ((text == null) || (text.Length == 0)) { return text; }

            text = text.Replace("{ProjectName}", base.Project.TitleIntelligent);
            text = text.Replace("{LoginUrl}", wab.GetLoginUrl(user));
            text = text.Replace("{ReceiverEMailAddress}", user.EMail);
            // The receiver's user password is written into the message text.
            text = text.Replace("{ReceiverPassword}", user.Password);

            return text;
        }

        public static bool IsValidUserName(string userName)
        {
            if (string.IsNullOrEmpty(userName)) { return false; }
            var inv = new List<char>(invalidUserNameCharacters);
            return userName.All(c => !inv.Contains(c));
        }

        public static string[] GetSamNamesForImplicitLoginCheck()
        {
            var ret = new List<string> { Environment.UserName };
            if (!string.IsNullOrEmpty(Environment.UserDomainName))
            {
                ret.Add(Environment.UserDomainName + @"\" + Environment.UserName);
                ret.Add($@"{Environment.UserName}@{Environment.UserDomainName}");
            }
            return ret.ToArray();
        }

    }
}
