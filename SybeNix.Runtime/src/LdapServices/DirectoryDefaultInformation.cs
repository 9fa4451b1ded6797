/*
 * Holds preset LDAP schema settings for the known directory kinds, keyed by DirectoryType; each
 * instance is itself a BaseLdapConfiguration. The static All property is the one source of
 * presets. Every read of it builds a new array of new instances, with Blank first. ActiveDirectory
 * and GetByType both search that array by DirectoryType, so every value they return is a separate
 * object that a caller may change without affecting later lookups. Name and ToString turn an
 * instance's DirectoryType into display text through the enum's description.
 */
using Ralvenor.VoyagerLibrary.Core.Tools.Text;
using System.ComponentModel;
using System.DirectoryServices;
using System.Linq;

namespace SybeNix.Runtime.Code.LdapServices
{
    /// <summary>
    /// Represents some directories that are possible to be used for user management.
    /// </summary>
    public class DirectoryDefaultInformation
        : BaseLdapConfiguration
    {
        /// <summary>
        /// Starts every instance at DirectoryType.None. The object initializers in All run after
        /// this constructor and replace that value, so only Blank and instances created directly
        /// keep None. Properties not set here or in an initializer keep whatever defaults
        /// BaseLdapConfiguration gives them.
        /// </summary>
        public DirectoryDefaultInformation()
        {
            DirectoryType = DirectoryType.None;
        }

        /// <summary>
        /// Expression-bodied, so each read creates a new instance with DirectoryType.None and two
        /// reads never give the same object. It is also the first element of All, which is how a
        /// lookup for DirectoryType.None finds a match.
        /// </summary>
        public static DirectoryDefaultInformation Blank => new();

        /// <summary>
        /// Searches a freshly built All for the entry whose DirectoryType is
        /// MicrosoftActiveDirectory. Each read therefore allocates all thirteen instances and
        /// returns the one at index 1. FirstOrDefault would give null only if the list had no such
        /// entry, and the list below has exactly one.
        /// </summary>
        public static DirectoryDefaultInformation ActiveDirectory =>
            All.FirstOrDefault(information => information.DirectoryType == DirectoryType.MicrosoftActiveDirectory);

        /// <summary>
        /// The array has thirteen entries: Blank, then twelve presets that each hold a distinct
        /// DirectoryType, so a lookup by type can match at most one. Every preset sets
        /// AuthenticationType to None. Only the Active Directory entry sets UseADImpersonation and
        /// uses UserReferingGroups; all others use UsersContainedInGroup. The POSIX-style entries
        /// name users by uid and filter groups by posixGroup with memberUid as the member
        /// attribute. The two Apache entries differ only in DirectoryType. The array is rebuilt on
        /// every read, so a change made to one of its elements is gone on the next read.
        /// </summary>
        public static DirectoryDefaultInformation[] All =>
        [
            Blank,
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.MicrosoftActiveDirectory,
                UserObjectClass = "user",
                UserObjectFilter = "(&(objectCategory=Person)(sAMAccountName=*))",
                UserNameAttribute = "sAMAccountName",
                UserNameRdnAttribute = "cn",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "unicodePwd",
                GroupObjectClass = "group",
                GroupObjectFilter = "(objectCategory=Group)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "member",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UserReferingGroups,
                UseADImpersonation = true,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.ApacheDirectoryServer10X,
                UserObjectClass = "inetorgperson",
                UserObjectFilter = "(objectclass=inetorgperson)",
                UserNameAttribute = "cn",
                UserNameRdnAttribute = "cn",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userpassword",
                GroupObjectClass = "groupOfUniqueNames",
                GroupObjectFilter = "(objectclass=groupOfUniqueNames)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "uniqueMember",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.ApacheDirectoryServer15X,
                UserObjectClass = "inetorgperson",
                UserObjectFilter = "(objectclass=inetorgperson)",
                UserNameAttribute = "cn",
                UserNameRdnAttribute = "cn",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userpassword",
                GroupObjectClass = "groupOfUniqueNames",
                GroupObjectFilter = "(objectclass=groupOfUniqueNames)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "uniqueMember",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.AppleOpenDirectory,
                UserObjectClass = "posixAccount",
                UserObjectFilter = "(objectclass=posixAccount)",
                UserNameAttribute = "uid",
                UserNameRdnAttribute = "",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userPassword",
                GroupObjectClass = "groupOfUniqueNames",
                GroupObjectFilter = "(objectclass=posixGroup)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "memberUid",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.FedoraDSPosixSchema,
                UserObjectClass = "posixAccount",
                UserObjectFilter = "(objectclass=posixAccount)",
                UserNameAttribute = "uid",
                UserNameRdnAttribute = "",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userPassword",
                GroupObjectClass = "groupOfUniqueNames",
                GroupObjectFilter = "(objectclass=posixGroup)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "memberUid",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.GenericDirectoryServer,
                UserObjectClass = "inetorgperson",
                UserObjectFilter = "(objectclass=inetorgperson)",
                UserNameAttribute = "cn",
                UserNameRdnAttribute = "cn",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userPassword",
                GroupObjectClass = "groupOfUniqueNames",
                GroupObjectFilter = "(objectclass=groupOfUniqueNames)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "uniqueMember",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.NovelEDirectoryServer,
                UserObjectClass = "inetOrgPerson",
                UserObjectFilter = "(objectclass=inetOrgPerson)",
                UserNameAttribute = "cn",
                UserNameRdnAttribute = "cn",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userPassword",
                GroupObjectClass = "groupOfNames",
                GroupObjectFilter = "(objectclass=groupOfNames)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "member",
                UserMembershipAttribute = "groupMembership",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.OpenDS,
                UserObjectClass = "inetorgperson",
                UserObjectFilter = "(objectclass=inetorgperson)",
                UserNameAttribute = "uid",
                UserNameRdnAttribute = "uid",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "cn",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userPassword",
                GroupObjectClass = "groupOfUniqueNames",
                GroupObjectFilter = "(objectclass=groupOfUniqueNames)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "uniqueMember",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.OpenLdap,
                UserObjectClass = "inetorgperson",
                UserObjectFilter = "(objectclass=inetorgperson)",
                UserNameAttribute = "cn",
                UserNameRdnAttribute = "cn",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userPassword",
                GroupObjectClass = "groupOfUniqueNames",
                GroupObjectFilter = "(objectclass=groupOfUniqueNames)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "uniqueMember",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.OpenLdapPosixSchema,
                UserObjectClass = "posixAccount",
                UserObjectFilter = "(objectclass=posixAccount)",
                UserNameAttribute = "uid",
                UserNameRdnAttribute = "",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userPassword",
                GroupObjectClass = "groupOfUniqueNames",
                GroupObjectFilter = "(objectclass=posixGroup)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "memberUid",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.GenericPosixRfc2307Directory,
                UserObjectClass = "posixAccount",
                UserObjectFilter = "(objectclass=posixAccount)",
                UserNameAttribute = "uid",
                UserNameRdnAttribute = "",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userPassword",
                GroupObjectClass = "groupOfUniqueNames",
                GroupObjectFilter = "(objectclass=posixGroup)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "memberUid",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
            new DirectoryDefaultInformation
            {
                DirectoryType = DirectoryType.SunDirectoryServerEnterpriseEdition,
                UserObjectClass = "inetorgperson",
                UserObjectFilter = "(objectclass=inetorgperson)",
                UserNameAttribute = "cn",
                UserNameRdnAttribute = "cn",
                UserFirstNameAttribute = "givenName",
                UserLastNameAttribute = "sn",
                UserDisplayNameAttribute = "displayName",
                UserEMailAttribute = "mail",
                UserPasswordAttribute = "userPassword",
                GroupObjectClass = "groupOfUniqueNames",
                GroupObjectFilter = "(objectclass=groupOfUniqueNames)",
                GroupNameAttribute = "cn",
                GroupDescriptionAttribute = "description",
                GroupMembersAttribute = "uniqueMember",
                UserMembershipAttribute = "memberOf",
                AuthenticationType = AuthenticationTypes.None,
                UserMembershipLookupKind = UserMembershipLookupKind.UsersContainedInGroup,
            },
        ];

        /// <summary>
        /// Display text for the entry, taken from the description of its DirectoryType value
        /// through StringHelper.GetEnumDescription. It depends on nothing but DirectoryType, so two
        /// instances of the same type always show the same Name.
        /// </summary>
        public string Name => StringHelper.GetEnumDescription(DirectoryType, true);

        /// <summary>
        /// Returns the first entry in a freshly built All whose DirectoryType equals type.
        /// DirectoryType.None returns a Blank instance, and a preset type returns its own entry;
        /// for example, DirectoryType.OpenLdap matches the element at index 9. A value with no
        /// entry, such as an integer cast to the enum, falls through to the exception.
        /// </summary>
        public static DirectoryDefaultInformation GetByType(DirectoryType type)
        {
            // Equality on the enum value is the only test. Since every entry holds a distinct
            // type, the order of All does not change which entry is found, and the caller always
            // receives an object that no other call shares.
            foreach (DirectoryDefaultInformation current in All)
                if (current.DirectoryType == type)
                    return current;

            // Reports the parameter name "type", the numeric value and the enum type, so the
            // caller can see which value had no preset; this is the only way the method ends
            // without a result.
            throw new InvalidEnumArgumentException("type", (int)type, typeof(DirectoryType));
        }

        /// <summary>
        /// Returns Name, so any code that formats the entry as text shows the enum description
        /// instead of the class name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
