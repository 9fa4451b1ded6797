/*
 * Kinds of LDAP directory server, each with a display name in its Description attribute. None is 0
 * and has an empty description.
 */
using System.ComponentModel;

namespace SybeNix.Runtime.Code.LdapServices
{
	public enum DirectoryType
	{
		[Description("")]
		None = 0,
		/// <summary>
		/// The members after None take implicit values 1 to 12 in order, so inserting a member
		/// shifts every later value.
		/// </summary>
		[Description("Microsoft Active Directory")]
		MicrosoftActiveDirectory,
		[Description("Apache Directory Server 1.0.x")]
		ApacheDirectoryServer10X,
		[Description("Apache Directory Server 1.5.x")]
		ApacheDirectoryServer15X,
		[Description("Apple Open Directory")]
		AppleOpenDirectory,
		[Description("FedoraDS Posix Schema")]
		FedoraDSPosixSchema,
		[Description("Generic Directory Server")]
		GenericDirectoryServer,
		[Description("Novel eDirectory Server")]
		NovelEDirectoryServer,
		[Description("OpenDS")]
		OpenDS,
		[Description("OpenLDAP")]
		OpenLdap,
		[Description("OpenLDAP Posix Schema")]
		OpenLdapPosixSchema,
		[Description("Generic Posix/RFC2307 Directory")]
		GenericPosixRfc2307Directory,
		[Description("Sun Directory Server Enterprise Edition")]
		SunDirectoryServerEnterpriseEdition
	}
}
