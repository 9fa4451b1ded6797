using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Ralvenor.VoyagerLibrary.Core.Tools
{
    /// <summary>
    /// The Win32 logon call used to check Windows credentials (Windows only).
    /// </summary>
    public static class Impersonator
    {
        public const int LOGON32_LOGON_INTERACTIVE = 2;
        public const int LOGON32_PROVIDER_DEFAULT = 0;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword,
            int dwLogonType, int dwLogonProvider, out SafeAccessTokenHandle phToken);
    }
}
