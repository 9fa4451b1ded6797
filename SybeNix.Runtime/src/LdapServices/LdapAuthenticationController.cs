/*
 * Decides whether a user name and password may log in against the directory described by an
 * LdapConfiguration. CanUserLogIn picks one of two paths. For Active Directory with
 * UseADImpersonation, it checks the password through a Windows logon in LdapHelper.CanLogIn.
 * Otherwise it looks up the user through the LdapImportController built from the same
 * configuration, then binds to the LDAP server with that user's DN and the password. On both paths
 * the user record found by name is handed back through the out parameter along with the result.
 */
using SybeNix.Runtime.Properties;
using Ralvenor.VoyagerLibrary.Core.Logging;
using System;
using System.DirectoryServices;
using System.Runtime.InteropServices;

namespace SybeNix.Runtime.Code.LdapServices
{
    /// <summary>
    /// This class manages LDAP  user authentication.
    /// </summary>
    public class LdapAuthenticationController
    {
        private readonly LdapConfiguration _configuration;
        /// <summary>
        /// Created from the same configuration in the constructor, so user lookups use the same
        /// server and schema settings as the bind.
        /// </summary>
        private readonly LdapImportController _importController;

        /// <summary>
        /// Constructor.
        /// </summary>
        public LdapAuthenticationController(LdapConfiguration configuration)
        {
            _configuration = configuration;
            _importController = new LdapImportController(configuration);
        }

        /// <summary>
        /// Checks weather a combination of user/password is valid for log-in.
        /// </summary>
        public bool CanUserLogIn(string userName, string password, out LdapUserInfo userInfo)
        {
            LogCentral.Current.LogInfo(
                "+++ About to start user authentication for user with name '" + userName + "'. +++");

            // Both conditions are needed: UseADImpersonation chooses the Windows logon path only
            // when DirectoryType is also Active Directory.
            if (_configuration.DirectoryType == DirectoryType.MicrosoftActiveDirectory && _configuration.UseADImpersonation)
            {
                LogCentral.Current.LogInfo(
                    "Using Active Directory authentication to authenticate user with name '" + userName + "' [A].");

                bool result = canUserLogInByActiveDirectoryAuthentication(userName, password
                    );
                LogCentral.Current.LogInfo(
                    $"Result of Active Directory authentication via 'canUserLogInByActiveDirectoryAuthentication' to authenticate user with name '{userName}': '{result}' [D].");

                // This lookup runs whether or not the logon succeeded. Its result, which may be
                // null for an unknown name, is passed out as is.
                LdapUserInfo userInfo2 = _importController.GetUserInfoByName(userName);

                userInfo = userInfo2;

                return result;
            }
            else
            {
                LogCentral.Current.LogInfo(
                    "Using LDAP bind() authentication to authenticate user with name '" + userName + "' [B].");
            }


            // The bind path needs the stored DN, so an unknown name ends here with false and a
            // null userInfo before any connection is tried.
            LdapUserInfo userInfoCache = _importController.GetUserInfoByName(userName);

            LogCentral.Current.LogInfo(
                        $"Result of Active Directory authentication via 'canUserLogInByActiveDirectoryAuthentication' to authenticate user with name '{userName}': '{userInfoCache != null}'.");

            if (userInfoCache == null)
            {
                userInfo = null;

                return false;
            }

            // Binds with the stored PartialDN rather than the typed name. userInfo is set even
            // when the bind fails, so callers must decide on access by the returned bool.
            bool result2 = canUserLogInByDN(userInfoCache.PartialDN, password);

            LogCentral.Current.LogInfo(
                $"Result of Active Directory authentication via 'canUserLogInByDN' to authenticate user with name '{userName}': '{result2}' [C].");

            userInfo = userInfoCache;

            return result2;
        }

        /// <summary>
        /// Delegates to an interactive Windows logon in ADImpersonationDomain. A failure is logged
        /// with the exception from CanLogIn and mapped to false, so nothing here throws to the
        /// caller.
        /// </summary>
        private bool canUserLogInByActiveDirectoryAuthentication(string userName, string password
            )
        {
            LogCentral.Current.Info(
                $"Trying to log in user '{userName}' via Impersonator with AD domain '{_configuration.ADImpersonationDomain}'.");

            if (LdapHelper.CanLogIn(userName, _configuration.ADImpersonationDomain, password, out Exception exception))
                return true;

            LogCentral.Current.Error(exception, $"Error retrieving user info for user name '{userName}' in domain '{_configuration.ADImpersonationDomain}', returning FALSE.");

            return false;
        }

        private bool canUserLogInByDN(string dn, string password)
        {
            LogCentral.Current.LogInfo("++++++++++++++++++++++++++++++++++++++++++++++++");
            LogCentral.Current.LogInfo("+++ About to start core user authentication for user with name '" + dn + "'. +++");

            try
            {
                if (string.IsNullOrEmpty(dn))
                {
                    LogCentral.Current.LogInfo(
                        "canUserLogInByDN: userName is NULL or empty, exiting with NULL return value.");

                    return false;
                }

                // A DN containing '*' is refused, so a wildcard never reaches the bind.
                if (dn.IndexOf("*", StringComparison.Ordinal) >= 0)
                {
                    LogCentral.Current.LogInfo("canUserLogInByDN: userName is '*', exiting with NULL return value.");

                    return false;
                }

                // An empty password must be refused here. An LDAP server may accept a bind with a
                // name and no password as an unauthenticated bind, and the base search below would
                // then succeed without any credential check.
                if (string.IsNullOrEmpty(password))
                {
                    LogCentral.Current.LogInfo(
                        "canUserLogInByDN: password is NULL or empty, exiting with FALSE return value.");

                    return false;
                }

                LogCentral.Current.LogInfo("canUserLogInByDN: userName is '" + dn + "'.");

                // A missing server or base DN throws instead of returning false. This throw lies
                // outside the inner catch blocks, so it reaches the caller of CanUserLogIn.
                if (string.IsNullOrEmpty(_configuration.LdapServer) ||
                    string.IsNullOrEmpty(_configuration.LdapBaseDN)) throw new Exception(Resources.Str_ZetaLib_Core_Common_Ldap_01);

                string directoryBindIP =
                    $"LDAP://{_configuration.LdapServer}:{_configuration.LdapPort}";

                LogCentral.Current.LogInfo("canUserLogInByDN: about to create DirectorySearcher with LDAP URL '" +
                                   directoryBindIP + "' and LDAP filter ''.");

                LogCentral.Current.LogInfo(
                    $"canUserLogInByDN: Authentication type is '{_configuration.AuthenticationType}'.");

                LogCentral.Current.LogInfo(
                    $"canUserLogInByDN: about to create DirectorySearcher with directory entry LDAP user name '{dn}'.");

                // The DirectoryEntry binds with these credentials on first use, which is FindOne
                // below. An empty filter with Base scope reads only the root entry, so the search
                // serves to test the bind.
                DirectorySearcher searcher = new DirectorySearcher(
                    new DirectoryEntry(directoryBindIP,
                                       LdapImportController.MakePartialDN(dn),
                                       password,
                                       _configuration.AuthenticationType))
                {
                    Filter = ""
                };

                searcher.SearchScope = SearchScope.Base;

                try
                {
                    SearchResult searchResult = searcher.FindOne();
                    if (searchResult == null)
                    {
                        LogCentral.Current.LogWarn(
                            "canUserLogInByDN: Returned NULL during logging in of user '" + dn + "'. Interpreting as 'Wrong user name or p.' and returning FALSE.");
                    }
                    return (searchResult != null);
                }
                catch (DirectoryServicesCOMException e)
                {
                    // If we get "The user name or password is incorrect" here, this means: no authentication possible for the given user name
                    LogCentral.Current.LogWarn("canUserLogInByDN: DirectoryServicesCOMException exception during logging in of user '" + dn + "'. Interpreting as 'Wrong user name or p.' and returning FALSE.", e);
                    // Wrong credentials surface as DirectoryServicesCOMException. Both COM
                    // exception kinds map to false, while other exception types propagate.
                    return false;
                }
                catch (COMException ex)
                {
                    LogCentral.Current.LogWarn("canUserLogInByDN: COMException exception during logging in of user '" + dn + "'. Interpreting as 'Wrong user name or p.' and returning FALSE.", ex);
                    // for example: The server committed a protocol violation. Section=ResponseStatusLine
                    return false;
                }
                finally
                {
                    // The searcher does not dispose its SearchRoot, so the DirectoryEntry created
                    // above is disposed explicitly to release its connection.
                    searcher.SearchRoot.Dispose();
                    searcher.Dispose();
                }
            }
            finally
            {
                // Runs on every exit, including the early returns and the configuration exception,
                // so each attempt's log block is always closed.
                LogCentral.Current.LogInfo("+++ /Finished core user authentication for user with name '" + dn + "'. +++");
                LogCentral.Current.LogInfo("++++++++++++++++++++++++++++++++++++++++++++++++");
            }
        }
    }
}
