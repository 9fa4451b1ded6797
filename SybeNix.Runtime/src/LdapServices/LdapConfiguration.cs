using System;
using System.DirectoryServices;

namespace SybeNix.Runtime.Code.LdapServices
{
    /// <summary>
    /// The LDAP configuration used to import data from the LDAP source.
    /// </summary>
    public class LdapConfiguration
        : BaseLdapConfiguration
    {
        /// <summary>
        /// Defaults to an empty list so callers can enumerate it without a null check.
        /// </summary>
        internal System.Collections.Generic.IReadOnlyList<string> AdditionalUserAttributes { get; set; } = Array.Empty<string>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public LdapConfiguration()
        {
            // Caching is allowed by default.
            AllowForCaching = true;
            // The default is a secure bind, unlike the presets, which all use
            // AuthenticationTypes.None.
            AuthenticationType = AuthenticationTypes.Secure
                ;
        }
    }
}
