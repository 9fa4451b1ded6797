/*
 * Backend access either goes directly to the database (0) or is cached (1).
 */
using System.ComponentModel;

namespace SybeNix.Runtime.Code.Caching
{
	public enum BackendAccessMode
	{
		[Description("Str_Description_DirectDatabase")]
		DirectDatabase,
		[Description("Str_Description_Cached")]
		Cached
	}
}
