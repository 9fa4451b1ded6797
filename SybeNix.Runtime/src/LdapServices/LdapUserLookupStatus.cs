/*
 * Result of an LDAP user lookup: found, not found or incomplete.
 */
namespace SybeNix.Runtime.Code.LdapServices
{
	public enum LdapUserLookupStatus
	{
		Found,
		NotFound,
		Incomplete,
	}
}
