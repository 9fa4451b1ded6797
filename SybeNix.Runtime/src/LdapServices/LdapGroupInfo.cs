using System.Diagnostics;

namespace SybeNix.Runtime.Code.LdapServices
{
    /// <summary>
    /// A LDAP group item that contains user information.
    /// </summary>
    [DebuggerDisplay("Name = {Name}, Description = {Description}")]
    public sealed class LdapGroupInfo
    {
        /// <summary>
        /// Gets the group RDN.
        /// </summary>
        public string Rdn { get; internal set; }

        /// <summary>
        /// Gets the full DN.
        /// </summary>
        public string FullDN { get; internal set; }

        /// <summary>
        /// Gets the partial DN.
        /// </summary>
        public string PartialDN { get; internal set; }

        /// <summary>
        /// Gets the user name.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Gets the user display name.
        /// </summary>
        public string Description { get; internal set; }

        /// <summary>
        /// Returns the name of the group.
        /// </summary>
        public override string ToString()
        {
            // Returns null if Name was never set.
            return Name;
        }
    }
}
