/*
 * Lists the built-in strings that GetDBStrings always includes. Both share one fallback key, so
 * NullTestResult falls back to the same resource text as EmptyTestResult.
 */
using SybeNix.Runtime.Properties;

namespace SybeNix.Runtime.Code.BusinessLogic.Strings;

public static class DBStringPredefines
{
	public static readonly DBStringPredefine EmptyTestResult = new DBStringPredefine("EmptyTestResult", "EmptyTestResult", typeof(Resources));
	public static readonly DBStringPredefine NullTestResult = new DBStringPredefine("NullTestResult", "EmptyTestResult", typeof(Resources));
}
