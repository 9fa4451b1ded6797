using Ralvenor.VoyagerLibrary.Core.Tools;
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace SybeNix.Runtime.Code.LdapServices
{
    /// <summary>
    /// Helper functions for LDAP programming.
    /// </summary>
    public static class LdapHelper
    {
        /// <summary>
        /// Some implementations of System.DirectoryServices.DirectorySearcher.FindAll() seem to not release allocated unmanaged resources.
        /// This is a workaround to find all items reliably.
        /// </summary>
        public static SearchResult[] FindAllSafe(this DirectorySearcher searcher)
        {
            // ToArray drains the iterator completely, so the SearchResultCollection is disposed
            // before this method returns. A lazy sequence would hold it open until the caller
            // finished enumerating.
            return doSafeFindAll(searcher).ToArray();
        }

        private static IEnumerable<SearchResult> doSafeFindAll(DirectorySearcher searcher)
        {
            // The using block frees the unmanaged search handle once enumeration ends or is
            // abandoned.
            using (SearchResultCollection res = searcher.FindAll())
            {
                foreach (SearchResult sr in res)
                {
                    yield return sr;
                }
            }
        }

        /// <summary>
        /// Makes a GUID as a string for an LDAP filter method, e.g. "\A4\FC\AC\8E\F1\39\99\49\AC\6E\CE\18\7A\98\CD\12"
        /// </summary>
        public static string MakeGuidAsStringForFilter(Guid guid)
        {
            // Guid.ToByteArray stores the first three fields little-endian. This matches the byte
            // order of binary GUID attributes such as Active Directory's objectGUID, so the filter
            // compares the bytes as stored.
            return HexEscape(guid.ToByteArray());
        }

        private static string HexEscape(IEnumerable<byte> bytes)
        {
            StringBuilder hexRes = new StringBuilder();
            foreach (byte b in bytes)
                hexRes.AppendFormat(@"\{0:X2}", b);
            return hexRes.ToString();
        }
    
        /// <summary>
        /// Returns TRUE, if the user is a valid user to log in locally on the machine.
        /// Caution: This function will change to the provided user identity for the current thread, but will change it back before returning
        /// </summary>
        /// <param name="userName">User name to log in as.</param>
        /// <param name="domainName">Domain to log in to. Can be NULL, if no domain should be specified, then the current domain is used.</param>
        /// <param name="password">Password to use in the login.</param>
        /// <param name="exception">Returns the cached exception happening during the login process.</param>
        /// <returns>True, if login was successful; false, if login was invalid. The rest depends on the Impersonator, e.g. exception could be set to an error that happened while impersonating the user.</returns>
        public static bool CanLogIn(string userName, string domainName, string password, out Exception exception)
        {
            // An interactive logon type checks the credentials the same way a local sign-in would.
            return CanLogInValidUser(userName, domainName, password, Impersonator.LOGON32_LOGON_INTERACTIVE,
                out exception);
        }

        #region Private functions

        private static bool CanLogInValidUser(string userName, string domainName, string password, int loginType,
            out Exception exception)
        {
            Trace.TraceInformation("[Impersonation] About to check for login as domain '{0}', user '{1}'.",
                domainName, userName);

            // Stays null on success. A non-null value is what marks the logon as failed further
            // down.
            exception = null;

            // A NULL domainName must be replaced by an empty string
            if (domainName is { Length: <= 0 }) domainName = null;

            // Call the Win32 LogonUser method
            SafeAccessTokenHandle safeTokenHandle = SafeAccessTokenHandle.InvalidHandle;
            try
            {
                // Null arguments are passed as empty strings, so a null and an empty domain reach
                // LogonUser the same way.
                if (!Impersonator.LogonUser(
                        userName ?? string.Empty,
                        domainName ?? string.Empty,
                        password ?? string.Empty,
                        loginType,
                        Impersonator.LOGON32_PROVIDER_DEFAULT,
                        out safeTokenHandle))
                {
                    // Must be read right after the failed call, before any other call can
                    // overwrite the last Win32 error.
                    int lastErr = Marshal.GetLastWin32Error();
                    exception = new Win32Exception(lastErr);
                }
            }
            finally
            {
                // Close the token
                if (safeTokenHandle != null && safeTokenHandle != SafeAccessTokenHandle.InvalidHandle)
                    safeTokenHandle.Close();
            }

            // Success is decided only by whether LogonUser reported an error.
            if (exception == null)
            {
                Trace.TraceInformation("[Impersonation] Successfully check for login as domain '{0}', user '{1}'.",
                    domainName, userName);

                return true;
            }

            Trace.TraceError(
                "[Impersonation] Error check for login as domain '{0}', user '{1}': {2}",
                domainName, userName, exception);

            return false;
        }

        #endregion
    }
}
